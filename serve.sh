#!/bin/bash
# Builds the site and serves it at http://127.0.0.1:$PORT/ (default 8080) through nginx and mono's FastCGI server
# on port $PORT+1. With a command as arguments, runs it against the site and stops the site when it ends.
set -e
cd "$(dirname "$0")"
PORT=${PORT:-8080}
export PORT
run=$(mktemp -d)
dotnet build src -v q -nologo
mkdir -p src/App_Data
sed "s|FASTCGI_PORT|$((PORT + 1))|; s|PORT|$PORT|; s|ROOT|$PWD/src|" nginx.conf > "$run/nginx.conf"
trap 'kill $(jobs -p) 2>/dev/null; wait; rm -rf "$run"' EXIT
fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:$((PORT + 1)) &
nginx -p "$run" -c nginx.conf -e stderr -g 'daemon off;' &
for i in {1..30}; do curl -sf -o /dev/null 127.0.0.1:$PORT/ && break; sleep 1; done
if [ $# -gt 0 ]; then "$@"; else wait; fi
