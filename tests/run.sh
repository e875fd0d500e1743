#!/usr/bin/env bash
# Builds everything, starts the stand-in server, runs all the tests through it and stops it.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build TelleDex.slnx
port=18443
cert=$(mktemp -d)/stand-in-server.pem
dotnet stubs/Server/bin/Debug/net10.0/Server.dll "$port" "$cert" > "$(dirname "$cert")/server.log" &
server=$!
trap 'kill $server' EXIT
for _ in $(seq 100); do [ -s "$cert" ] && break; sleep 0.1; done
[ -s "$cert" ] || { echo "the stand-in server did not start on port $port"; exit 1; }
HTTPS_PROXY="http://127.0.0.1:$port" SSL_CERT_FILE="$cert" dotnet test TelleDex.slnx --no-build
