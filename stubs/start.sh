#!/usr/bin/env bash
# Starts the program under Xvfb with its stand-ins: the vendor server (stubs/env.sh), regsvr32 on
# PATH, and LiveUpdate.exe and an installer for each program of stubs/version.json beside the exe.
# Arguments go to the program (a bid file to open).
set -euo pipefail
cd "$(dirname "$0")/.."
for project in src stubs/LiveUpdate stubs/Installer; do dotnet build "$project" -nologo -v q; done
source stubs/env.sh
cd src/bin/Debug/net48
for setup in $(python3 -c 'import json, sys; d = json.load(open(sys.argv[1])); print(" ".join(s["path"] for s in d["software"] + [s for p in d["platformlist"] for s in p["softlist"]]))' "$stubs/version.json"); do
    cp Installer.exe "$setup"
done
xvfb-run -a -s "-screen 0 1600x1000x24" mono JalvoFen.exe "$@"
