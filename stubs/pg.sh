#!/usr/bin/env bash
# Throwaway PostgreSQL in place of the original database: its own folder, 127.0.0.1, port PGPORT (default 55432).
#   bash stubs/pg.sh start [FILE.sql ...]  fresh database with the schema, the interface log and the given files
#   bash stubs/pg.sh stop
#   bash stubs/pg.sh run CMD [ARG ...]      start, run CMD with POS_DB set, stop; exits with CMD's status
# The connection string is Host=127.0.0.1;Port=$PGPORT;Username=postgres;Database=postgres.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
port=${PGPORT:-55432}
dir=/tmp/belmetra-pg-$port
export POS_DB="Host=127.0.0.1;Port=$port;Username=postgres;Database=postgres"

as_postgres() {
  if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi
}

bin=$(dirname "$(readlink -f "$(command -v initdb || ls /usr/lib/postgresql/*/bin/initdb 2>/dev/null | tail -n 1)")")
if [ ! -x "$bin/initdb" ]; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq postgresql >/dev/null
  bin=$(dirname "$(ls /usr/lib/postgresql/*/bin/initdb | tail -n 1)")
fi

stop() {
  [ -f "$dir/PG_VERSION" ] && as_postgres "$bin/pg_ctl" -D "$dir" -m fast stop >/dev/null 2>&1 || true
  rm -rf "$dir"
}

start() {
  stop
  mkdir -p "$dir" && chmod 700 "$dir"
  [ "$(id -u)" = 0 ] && chown postgres "$dir"
  as_postgres "$bin/initdb" -D "$dir" -U postgres --auth=trust -E UTF8 >/dev/null
  as_postgres "$bin/pg_ctl" -D "$dir" -l "$dir/server.log" -w \
    -o "-h 127.0.0.1 -p $port -k $dir" start >/dev/null
  for f in "$here/../src/Sql/schema.sql" "$here/CommonService/interface_log.sql" "$@"; do
    "$bin/psql" -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -p "$port" -U postgres -d postgres -f "$f" >/dev/null
  done
  echo "PostgreSQL on 127.0.0.1:$port; export POS_DB='$POS_DB'"
}

case "${1:-}" in
  start) shift; start "$@" ;;
  stop) stop ;;
  run)
    shift
    start
    trap stop EXIT
    "$@"
    ;;
  *) echo "usage: $0 start [FILE.sql ...] | stop | run CMD [ARG ...]" >&2; exit 2 ;;
esac
