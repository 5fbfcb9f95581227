#!/usr/bin/env bash
# Stand-in for SQL Server: starts PostgreSQL (installing and creating its cluster if needed, as root), builds
# the stand-in and starts it in the background, then waits until its port answers.
# Usage: stubs/SqlServer/start.sh [[NAME=]DB_FOLDER] [PORT] [NAME=FOLDER ...]
#   DB_FOLDER defaults to the repo's db/ (database name "local"), PORT to 14330; each NAME=FOLDER adds a database
#   (e.g. StaffGlobalDB=path). Every database is created afresh from its folder. The first one is the default.
#   Log: ${TMPDIR:-/tmp}/adspanel-sqlserver-PORT.log
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
first="${1:-$here/../../db}"; port="${2:-14330}"; shift $(( $# < 2 ? $# : 2 ))
[[ "$first" == *=* ]] || first="local=$first"
dbs=(--database "${first%%=*}=$(cd "${first#*=}" && pwd)")
for kv in "$@"; do dbs+=(--database "${kv%%=*}=$(cd "${kv#*=}" && pwd)"); done
run="${TMPDIR:-/tmp}/adspanel-sqlserver-$port"

# PostgreSQL: install, create the cluster, start it, and the stand-in's role (idempotent).
if ! command -v pg_lsclusters >/dev/null || [ -z "$(ls /usr/lib/postgresql 2>/dev/null)" ]; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq postgresql >/dev/null
fi
ver="$(ls /usr/lib/postgresql | sort -n | tail -1)"
pg_lsclusters -h | grep -q "^$ver main" || pg_createcluster "$ver" main >/dev/null
pg_lsclusters -h | grep -q "^$ver main .* online" || pg_ctlcluster "$ver" main start
pgport="$(pg_lsclusters -h | awk -v v="$ver" '$1 == v && $2 == "main" {print $3}')"
su postgres -s /bin/sh -c "cd / && psql -q -p $pgport" <<'SQL'
DO $$BEGIN
  IF NOT EXISTS (SELECT FROM pg_roles WHERE rolname = 'adspanel') THEN
    CREATE ROLE adspanel LOGIN SUPERUSER PASSWORD 'adspanel';
  END IF;
END$$;
SQL

# The stand-in: stop the one this script started before on this port, build, start, wait for the port.
if [ -f "$run.pid" ]; then
  pid="$(cat "$run.pid")"; rm -f "$run.pid"
  if grep -qs SqlServer.dll "/proc/$pid/cmdline"; then kill "$pid"; sleep 1; fi
fi
if ! out="$(dotnet build "$here/SqlServer.csproj" -c Release -v q -nologo 2>&1)"; then echo "$out" >&2; exit 1; fi
nohup dotnet "$here/bin/Release/net10.0/SqlServer.dll" --port "$port" "${dbs[@]}" \
  --pg "Host=127.0.0.1;Port=$pgport;Username=adspanel;Password=adspanel" >"$run.log" 2>&1 &
echo $! >"$run.pid"
for _ in $(seq 240); do
  kill -0 "$(cat "$run.pid")" 2>/dev/null || break
  if (echo >"/dev/tcp/127.0.0.1/$port") 2>/dev/null; then
    grep -E "failed|loaded" "$run.log" || true
    echo "SQL Server stand-in on 127.0.0.1,$port (log: $run.log)"; exit 0
  fi
  sleep 0.5
done
cat "$run.log" >&2; echo "SQL Server stand-in did not start" >&2; exit 1
