#!/usr/bin/env bash
# Starts the app as Android would, on its stand-ins: builds, starts the backend stand-in (stubs/SismologiaApi) on
# 127.0.0.1 (port $PORT, or 5080 / the next free one) with its sample data, then runs the host (stubs/Android.Host)
# with SISMOLOGIA_URL pointing at it. Arguments are commands run first (e.g. ./start.sh "tap Chile" quit); then
# commands are read from standard input. The server stops when the host quits. Server log: .appdata/server.log.
set -euo pipefail
root="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
export SISMOLOGIA_DATA="${SISMOLOGIA_DATA:-$root/.appdata}"
mkdir -p "$SISMOLOGIA_DATA" "$root/.appdata"

for p in stubs/SismologiaApi/SismologiaApi.csproj stubs/Android.Host/Android.Host.csproj; do
  dotnet build "$root/$p" -nologo -v q > "$root/.appdata/build.log" 2>&1 || { cat "$root/.appdata/build.log" >&2; exit 1; }
done

answers() { (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null; }
port="${PORT:-5080}"
if [ -z "${PORT:-}" ]; then while answers "$port"; do port=$((port + 1)); done
elif answers "$port"; then echo "start.sh: el puerto $port ya está en uso" >&2; exit 1; fi

dotnet "$root/stubs/SismologiaApi/bin/Debug/net10.0/SismologiaApi.dll" --urls "http://127.0.0.1:$port" \
  --data "$root/stubs/SismologiaApi/sample-quakes.json" > "$root/.appdata/server.log" 2>&1 &
server=$!
trap 'kill $server 2>/dev/null; wait $server 2>/dev/null || true' EXIT
for _ in $(seq 100); do
  answers "$port" && break
  kill -0 $server 2>/dev/null || { cat "$root/.appdata/server.log" >&2; exit 1; }
  sleep 0.2
done
answers "$port" || { echo "start.sh: el servidor no contesta en el puerto $port" >&2; exit 1; }

export SISMOLOGIA_URL="http://127.0.0.1:$port"
dotnet "$root/stubs/Android.Host/bin/Debug/net10.0/Android.Host.dll" "$@"
