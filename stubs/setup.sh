#!/usr/bin/env bash
# Setup for the stand-ins (run as root): Debian's libvlc for LibVLCSharp, the hosts-file entries
# that point the car park's host names at this machine, and the certificate that the car park
# stand-in (stubs/CarParkService) makes for those names, put into the system trust store.
set -euo pipefail
cd "$(dirname "$0")/.."
if ! dpkg -s libvlc-dev vlc-plugin-base >/dev/null 2>&1; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq libvlc-dev vlc-plugin-base >/dev/null
fi
for name in api.parking-operator.example carpark-users.example carpark-server.example carpark-service.example \
            carpark.example parking-host.example parking-server.example server.example smtp-mail.outlook.com; do
  grep -qE "^127\.0\.0\.1([[:space:]]+[^[:space:]]+)*[[:space:]]+$name([[:space:]]|$)" /etc/hosts || echo "127.0.0.1 $name" >> /etc/hosts
done
crt=$(dotnet run --project stubs/CarParkService -- --make-cert | tail -n 1)
if ! cmp -s "$crt" /usr/local/share/ca-certificates/carpark-standin.crt; then
  cp "$crt" /usr/local/share/ca-certificates/carpark-standin.crt
  update-ca-certificates >/dev/null
fi
