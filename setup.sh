#!/usr/bin/env bash
# Sets this machine up for the project, and may be run again: installs Mono and PostgreSQL where
# they are missing, starts the PostgreSQL cluster, makes the billing role and database, and loads
# the Billing components' schema (src/Billing.sql).
set -euo pipefail
cd "$(dirname "$0")"

missing=""
command -v mono >/dev/null || missing="$missing mono-complete"
command -v pg_ctlcluster >/dev/null || missing="$missing postgresql"
if [ -n "$missing" ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y $missing
fi

set -- $(pg_lsclusters --no-header | head -n 1)
if [ $# -eq 0 ]; then
    pg_createcluster "$(ls /usr/lib/postgresql | sort -V | tail -n 1)" main
    set -- $(pg_lsclusters --no-header | head -n 1)
fi
[ "$4" = online ] || pg_ctlcluster "$1" "$2" start

admin() { runuser -u postgres -- psql -v ON_ERROR_STOP=1 -qtA "$@"; }
[ "$(admin -c "SELECT 1 FROM pg_roles WHERE rolname = 'billing'")" = 1 ] ||
    admin -c "CREATE ROLE billing LOGIN PASSWORD 'billing'"
[ "$(admin -c "SELECT 1 FROM pg_database WHERE datname = 'billing'")" = 1 ] ||
    admin -c "CREATE DATABASE billing OWNER billing"
PGPASSWORD=billing PGOPTIONS="-c client_min_messages=warning" psql -h localhost -U billing -d billing -v ON_ERROR_STOP=1 -q -f src/Billing.sql
