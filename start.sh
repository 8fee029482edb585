#!/usr/bin/env bash
# Starts the stand-in for the FMP analytics server (stubs/FMPServer, written from FMPClient's
# calls), then the example program, which reaches it through HTTP_PROXY; stops the server after.
set -euo pipefail
cd "$(dirname "$0")"

dotnet build stubs/FMPServer/FMPServer.csproj -nologo -v q
dotnet build example/Example.csproj -nologo -v q

out=$(mktemp)
dotnet stubs/FMPServer/bin/Debug/net10.0/FMPServer.dll --port 0 > >(tee "$out") 2>&1 &
server=$!
trap 'kill $server 2>/dev/null || true; wait $server 2>/dev/null || true; rm -f "$out"' EXIT

port=""
for _ in $(seq 300); do
  port=$(sed -n 's|^FMPServer listening on http://127\.0\.0\.1:\([0-9]*\)$|\1|p' "$out")
  [ -n "$port" ] && break
  kill -0 $server 2>/dev/null || { echo "FMPServer exited" >&2; exit 1; }
  sleep 0.1
done
[ -n "$port" ] || { echo "FMPServer did not start within 30 s" >&2; exit 1; }

# .NET reads http_proxy before HTTP_PROXY, so set both.
HTTP_PROXY=http://127.0.0.1:$port http_proxy=http://127.0.0.1:$port dotnet run --no-build --project example
sleep 2
