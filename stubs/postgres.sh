#!/usr/bin/env bash
# Stand-in for the SQL Server that pelvaRia Server is written for: installs PostgreSQL from Debian's packages when it
# is missing, starts it on 127.0.0.1:5432, and creates the role and database that appsettings.json names
# (role pelvaria, password pelvaria, allowed to create the tests' own databases).
set -euo pipefail
if ! ls /usr/lib/postgresql/*/bin/postgres >/dev/null 2>&1; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq postgresql >/dev/null
fi
version=$(ls /usr/lib/postgresql | sort -n | tail -n 1)
if ! pg_lsclusters -h | grep -q "^$version main"; then
    pg_createcluster "$version" main >/dev/null
fi
pg_ctlcluster "$version" main start 2>/dev/null || pg_ctlcluster "$version" main status >/dev/null
for _ in $(seq 30); do pg_isready -q -h 127.0.0.1 && break; sleep 1; done
as_postgres() { su postgres -c "psql -q -v ON_ERROR_STOP=1 -c \"$1\""; }
su postgres -c "psql -tAc \"SELECT 1 FROM pg_roles WHERE rolname = 'pelvaria'\"" | grep -q 1 \
    || as_postgres "CREATE ROLE pelvaria LOGIN CREATEDB PASSWORD 'pelvaria'"
su postgres -c "psql -tAc \"SELECT 1 FROM pg_database WHERE datname = 'pelvaria'\"" | grep -q 1 \
    || as_postgres "CREATE DATABASE pelvaria OWNER pelvaria"
echo "PostgreSQL is running on 127.0.0.1:5432 (database pelvaria)."
