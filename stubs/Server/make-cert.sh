#!/usr/bin/env bash
# Makes the stand-in server's TLS certificate for IP 127.0.0.1 (cert/server.pfx) and adds it to
# the machine's trust store, so the client's https:// and its certificate checks stay as written.
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p cert
if [ ! -f cert/server.pfx ]; then
    openssl req -x509 -newkey rsa:2048 -nodes -days 365 -subj "/CN=127.0.0.1" \
        -addext "subjectAltName=IP:127.0.0.1,DNS:localhost" \
        -addext "basicConstraints=critical,CA:TRUE" \
        -keyout cert/server.key -out cert/server.crt 2>/dev/null
    openssl pkcs12 -export -out cert/server.pfx -inkey cert/server.key -in cert/server.crt -passout pass:
fi
SUDO=""
if [ "$(id -u)" != "0" ]; then SUDO="sudo"; fi
$SUDO cp cert/server.crt /usr/local/share/ca-certificates/stand-in-server.crt
$SUDO update-ca-certificates >/dev/null
