#!/usr/bin/env bash
# Builds and starts the services stand-in in the background (log: stubs/Services/services.log) and waits
# for its port. It needs PostgreSQL (Debian's package): started here when it does not answer, with a role
# "services" that may create the central database (central_PORT), which the stand-in drops, creates and
# loads from central/*.sql at each start. Usage: stubs/Services/start.sh [port] [files folder]
# (defaults: 5080, stubs/Services/files; host.cfg's webapi_url names the same port). SERVICES_DATA may name
# a folder of *.sql files (T-SQL rows for a try) that runs on the central database after its schema.
set -euo pipefail
cd "$(dirname "$0")"
here=$(pwd)
port=${1:-${SERVICES_PORT:-5080}}
files=${2:-${SERVICES_FILES:-$here/files}}
mkdir -p "$files"

# PostgreSQL: installed, its cluster created and started when missing, and the stand-in's role (idempotent).
if ! command -v pg_lsclusters >/dev/null || [ -z "$(ls /usr/lib/postgresql 2>/dev/null)" ]; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq postgresql >/dev/null
fi
ver="$(ls /usr/lib/postgresql | sort -n | tail -1)"
pg_lsclusters -h | grep -q "^$ver main" || pg_createcluster "$ver" main >/dev/null
pg_lsclusters -h | grep -q "^$ver main .* online" || pg_ctlcluster "$ver" main start
pgport="$(pg_lsclusters -h | awk -v v="$ver" '$1 == v && $2 == "main" {print $3}')"
runuser -u postgres -- psql -q -p "$pgport" -v ON_ERROR_STOP=1 -c "DO \$\$ BEGIN
  IF NOT EXISTS (SELECT 1 FROM pg_roles WHERE rolname = 'services') THEN CREATE ROLE services LOGIN CREATEDB PASSWORD 'services'; END IF;
END \$\$;" >/dev/null

# One already listening on the port is stopped first (it was started by this script: its pid file).
if [ -f services.pid ] && kill -0 "$(cat services.pid)" 2>/dev/null; then
  kill "$(cat services.pid)"; sleep 1
fi
if (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; then
  echo "port $port is in use (another services stand-in?): not started" >&2
  exit 1
fi
dotnet build Services.csproj -v q -nologo -o bin/out >/dev/null
nohup dotnet bin/out/Services.dll --port "$port" --files "$files" --central "$here/central" --data "${SERVICES_DATA:-}" \
  --pg "Host=127.0.0.1;Port=$pgport;Username=services;Password=services;Database=postgres" >services.log 2>&1 &
echo $! >services.pid
for _ in $(seq 1 60); do
  if (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; then
    echo "services stand-in on http://127.0.0.1:$port (files: $files, log: $here/services.log)"
    exit 0
  fi
  if ! kill -0 "$(cat services.pid)" 2>/dev/null; then break; fi
  sleep 1
done
echo "services stand-in did not start; its log:" >&2
cat services.log >&2
exit 1
