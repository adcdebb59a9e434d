#!/usr/bin/env bash
# Stand-in for the store's Oracle database: Debian's PostgreSQL, installed if missing and started here, with the
# role and database that DbHelper's default connection names, the schema from src/DBProc/schema.sql, and Oracle's
# dual (sysdate) as a view over the server's clock. Safe to run again.
set -euo pipefail
cd "$(dirname "$0")/.."
if ! ls /usr/lib/postgresql/*/bin/postgres >/dev/null 2>&1; then
  apt-get update -q && DEBIAN_FRONTEND=noninteractive apt-get install -yq postgresql
fi
version=$(ls /usr/lib/postgresql | sort -n | tail -n 1)
pg_lsclusters -h | grep -q "^$version main" || pg_createcluster "$version" main
if ! pg_lsclusters -h | grep -q "^$version main .* online"; then
  # A socket lock left by this cluster when it last ran (as in a machine image) may name a pid now held by another
  # process, which would stop the server from starting: the cluster is down, so the lock is stale.
  data=$(pg_lsclusters -h | awk -v v="$version" '$1 == v && $2 == "main" { print $6 }')
  for lock in /var/run/postgresql/.s.PGSQL.*.lock; do
    if [ "$(sed -n 2p "$lock" 2>/dev/null)" = "$data" ]; then rm -f "$lock"; fi
  done
  pg_ctlcluster "$version" main start
fi
admin() { runuser -u postgres -- psql -qtA -v ON_ERROR_STOP=1 -c "$1"; }
[ -n "$(admin "select 1 from pg_roles where rolname = 'welvario'")" ] || admin "create role welvario login password 'welvario'"
[ -n "$(admin "select 1 from pg_database where datname = 'welvario'")" ] || admin "create database welvario owner welvario"
PGPASSWORD=welvario PGOPTIONS=--client-min-messages=warning psql -q -v ON_ERROR_STOP=1 -h localhost -U welvario -d welvario -f src/DBProc/schema.sql \
  -c "create or replace view dual as select localtimestamp as sysdate"
