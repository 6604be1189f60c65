#!/usr/bin/env bash
# Starts the car park stand-in on a data folder (a fresh copy of stubs/CarParkService/data the
# first time; default /tmp/valrodor-data), then the app on the platform stand-in. Ctrl+C stops both.
set -euo pipefail
cd "$(dirname "$0")/.."
data=${1:-/tmp/valrodor-data}
[ -d "$data" ] || cp -r stubs/CarParkService/data "$data"
dotnet build -v:q -nologo start >/dev/null
dotnet run --no-build --project stubs/CarParkService -- "$data" &
service=$!
trap 'kill $service 2>/dev/null' EXIT
until (exec 3<>/dev/tcp/127.0.0.1/80) 2>/dev/null; do sleep 0.5; done
dotnet run --no-build --project start
