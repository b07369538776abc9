#!/usr/bin/env bash
# Runs a command beside a throwaway PostgreSQL server on 127.0.0.1, then stops the server.
# Installs what is missing first: postgresql, unixodbc and odbc-postgresql (psqlODBC).
# The command finds the server through PGHOST and PGPORT and creates its own databases.
set -euo pipefail

need=()
dpkg -s postgresql >/dev/null 2>&1 || need+=(postgresql)
dpkg -s unixodbc >/dev/null 2>&1 || need+=(unixodbc)
dpkg -s odbc-postgresql >/dev/null 2>&1 || need+=(odbc-postgresql)
if [ ${#need[@]} -gt 0 ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${need[@]}" >/dev/null
fi

bin=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -n 1)
data=$(mktemp -d /tmp/pgdata.XXXXXX)
port=$(python3 -c 'import socket; s=socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
as_pg=()
if [ "$(id -u)" = 0 ]; then chown postgres "$data"; as_pg=(runuser -u postgres --); fi

stop() { "${as_pg[@]}" "$bin/pg_ctl" -D "$data" -m immediate stop >/dev/null 2>&1 || true; rm -rf "$data"; }
trap stop EXIT

"${as_pg[@]}" "$bin/initdb" -D "$data" -U postgres --auth=trust -E UTF8 --locale=C.UTF-8 >/dev/null
"${as_pg[@]}" "$bin/pg_ctl" -D "$data" -w -l "$data/log" \
  -o "-h 127.0.0.1 -p $port -k $data -c fsync=off -c max_connections=200" start >/dev/null

export PGHOST=127.0.0.1 PGPORT=$port
"$@"
