#!/usr/bin/env bash
# Starts the car park stand-in on a data folder (a fresh copy of stubs/CarParkService/data the
# first time; default /tmp/valrodor-data), then the app on the platform stand-in. Ctrl+C stops both.
set -euo pipefail
cd "$(dirname "$0")/.."
data=${1:-/tmp/valrodor-data}
[ -d "$data" ] || cp -r stubs/CarParkService/data "$data"
dotnet build -v:q -nologo start >/dev/null
dotnet build -v:q -nologo stubs/CarParkService >/dev/null
dotnet stubs/CarParkService/bin/Debug/net10.0/CarParkService.dll "$data" &
service=$!
trap 'kill $service 2>/dev/null' EXIT INT TERM
until (exec 3<>/dev/tcp/127.0.0.1/80) 2>/dev/null; do sleep 0.5; done
dotnet start/bin/Debug/net10.0/ValroDor.Start.dll
