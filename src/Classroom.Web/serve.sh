#!/usr/bin/env bash
# Builds the Classroom web app and serves it on 127.0.0.1:$PORT (default 8080) through nginx and
# fastcgi-mono-server4 (on $FCGI_PORT, default PORT+1); both stop when this script ends.
set -euo pipefail
root=$(cd "$(dirname "$0")" && pwd)
port=${PORT:-8080}
fcgi_port=${FCGI_PORT:-$((port + 1))}
prefix=$(mktemp -d /tmp/classroom-web.XXXXXX)
dotnet build "$root/Classroom.Web.csproj" -nologo -v q > "$prefix/build.log" 2>&1 || { cat "$prefix/build.log"; exit 1; }
mkdir -p "$root/images" "$root/TeacherData" "$root/Assignments"
sed -e "s|@PREFIX@|$prefix|g" -e "s|@ROOT@|$root|g" -e "s|@PORT@|$port|g" -e "s|@FCGI_PORT@|$fcgi_port|g" \
  "$root/nginx.conf" > "$prefix/nginx.conf"
cd "$root"
fastcgi-mono-server4 /applications=/:"$root" /socket=tcp:127.0.0.1:"$fcgi_port" &
mono_pid=$!
nginx -p "$prefix" -c "$prefix/nginx.conf" &
nginx_pid=$!
trap 'kill $nginx_pid $mono_pid 2>/dev/null; wait $nginx_pid $mono_pid 2>/dev/null || true; rm -rf "$prefix"' EXIT
trap 'exit 0' INT TERM
echo "Classroom web app: http://127.0.0.1:$port/"
wait -n $mono_pid $nginx_pid
