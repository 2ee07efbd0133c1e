#!/usr/bin/env bash
# Builds the program, its stand-ins and the tests, then runs the tests under Mono inside Xvfb with
# xunit's console runner, the vendor server stand-in up; ends with "N passed, N failed".
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build tests/JalvoFen.Tests -nologo -v q
source stubs/env.sh
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
cd tests/JalvoFen.Tests/bin/Debug/net48
log=$(mktemp)
status=0
xvfb-run -a mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" JalvoFen.Tests.dll -noshadow 2>&1 | tee "$log" || status=$?
summary=$(grep -o 'Total: [0-9]*, Errors: [0-9]*, Failed: [0-9]*, Skipped: [0-9]*' "$log" | tail -1 | tr -dc '0-9 ')
read -r total errors failed skipped <<< "$summary"
echo "$((total - errors - failed - skipped)) passed, $((errors + failed)) failed, $skipped skipped"
[ -n "$summary" ] && exit $status || exit 1
