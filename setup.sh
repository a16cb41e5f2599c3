#!/usr/bin/env bash
# Installs from Debian's packages what building, testing and starting need, and starts the
# samples' PostgreSQL database (reached through the ODBC DSN SampleA of 002_CS/Database/odbc.ini).
set -euo pipefail
cd "$(dirname "$0")"
export DEBIAN_FRONTEND=noninteractive
apt-get update -qq
apt-get install -y -qq mono-complete xvfb xauth postgresql unixodbc odbc-postgresql >/dev/null

cluster=$(pg_lsclusters -h | awk 'NR==1 {print $1" "$2}')
if [ -z "$cluster" ]; then
	cluster="$(ls /usr/lib/postgresql | sort -n | tail -1) main"
	pg_createcluster $cluster >/dev/null
fi
pg_ctlcluster $cluster start >/dev/null 2>&1 || true
as_postgres() { su postgres -c "$*"; }
as_postgres "psql -qtAc \"SELECT 1 FROM pg_roles WHERE rolname='sample'\"" | grep -q 1 ||
	as_postgres "psql -qc \"CREATE ROLE sample LOGIN PASSWORD 'sample'\""
as_postgres "psql -qtAc \"SELECT 1 FROM pg_database WHERE datname='sample'\"" | grep -q 1 ||
	as_postgres "createdb -O sample sample"
PGPASSWORD=sample PGOPTIONS=--client-min-messages=warning psql -q -v ON_ERROR_STOP=1 -h localhost -U sample -d sample -f 002_CS/Database/schema.sql
