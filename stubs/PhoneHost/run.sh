#!/usr/bin/env bash
# Starts the classroom mobile app on the phone stand-in (stubs/PhoneHost) against the portal
# stand-in (stubs/Portal) on 127.0.0.1:$PORTAL_PORT (default 5080); the portal ends with the app.
set -euo pipefail
cd "$(dirname "$0")/../.."
port=${PORTAL_PORT:-5080}
for project in stubs/Portal stubs/PhoneHost; do
  dotnet build "$project" -nologo -v q > /tmp/classroom-build.log 2>&1 || { cat /tmp/classroom-build.log; exit 1; }
done
PORTAL_PORT=$port dotnet stubs/Portal/bin/Debug/net10.0/Portal.dll &
portal=$!
trap 'kill $portal' EXIT
until (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null; do sleep 0.2; done
CLASSROOM_API_URL=http://127.0.0.1:$port/API/Mobile/ CLASSROOM_PORTAL=http://127.0.0.1:$port \
  dotnet stubs/PhoneHost/bin/Debug/net10.0/PhoneHost.dll
