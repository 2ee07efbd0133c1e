# Sourced by tests/run.sh and stubs/start.sh: starts the vendor server stand-in on a free port of
# 127.0.0.1 (stopped when the shell exits) and sets what running under Mono needs: MONO_IOMAP for
# the program's backslash paths, http_proxy so that the vendor's host names reach the stand-in,
# and stubs/ on PATH for the regsvr32 stand-in. The stand-in's HTTPS certificate (VENDOR_CERT) is
# made here and trusted in a Mono certificate store of this run's own (XDG_CONFIG_HOME).
stubs=$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)
certs=$(mktemp -d)
openssl req -x509 -newkey rsa:2048 -nodes -days 1 -subj /CN=apps.bid-keys.example -addext subjectAltName=DNS:apps.bid-keys.example \
    -keyout "$certs/vendor.pem" -out "$certs/cert.pem" 2> /dev/null
cat "$certs/cert.pem" >> "$certs/vendor.pem"
export VENDOR_CERT="$certs/vendor.pem" XDG_CONFIG_HOME="$certs"
cert-sync --quiet --user "$certs/cert.pem"
port=$(python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
python3 "$stubs/vendor_server.py" "$port" > "${TMPDIR:-/tmp}/vendor_server.log" 2>&1 &
server=$!
trap 'kill $server 2>/dev/null; rm -rf "$certs"' EXIT
for _ in $(seq 50); do (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break; sleep 0.1; done
export MONO_IOMAP=all http_proxy="http://127.0.0.1:$port" PATH="$stubs:$PATH"
