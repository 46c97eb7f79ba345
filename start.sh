#!/usr/bin/env bash
# Starts the program with what it needs from stubs/: the API stand-in on 127.0.0.1, then the app
# (headless) pointed at it. The server stops when the app ends.
set -euo pipefail
cd "$(dirname "$0")"
bash stubs/setup.sh

export APISERVER_DATA="${APISERVER_DATA:-${TMPDIR:-/tmp}/lantavia-api}"
api_url="${LANTAVIA_API_URL:-http://127.0.0.1:5080}"

dotnet build stubs/ApiServer -v quiet -nologo
dotnet stubs/ApiServer/bin/Debug/net10.0/ApiServer.dll --urls "$api_url" --media-urls "${MEDIA_URL:-https://127.0.0.1:5081}" &
server=$!
trap 'kill $server 2>/dev/null' EXIT
until curl -s -o /dev/null "$api_url/api/personal-info/"; do
  kill -0 $server 2>/dev/null || { echo "the API stand-in stopped (see its output above)" >&2; exit 1; }
  sleep 0.2
done

LANTAVIA_API_URL="$api_url" dotnet run --project src
