#!/usr/bin/env bash
# Builds both libraries and runs every test against a local PostgreSQL 15.
# Installs (where missing) Mono, libgdiplus, Xvfb and PostgreSQL 15 from Debian,
# starts the server, and creates dbhospital from db/schema.sql.
set -euo pipefail
cd "$(dirname "$0")/.."

need=()
command -v mono >/dev/null || need+=(mono-devel)
[ -e /usr/lib/libgdiplus.so ] || [ -e /usr/lib/libgdiplus.so.0 ] || ls /usr/lib/*/libgdiplus.so* >/dev/null 2>&1 || need+=(libgdiplus)
command -v xvfb-run >/dev/null || need+=(xvfb xauth)
[ -x /usr/lib/postgresql/15/bin/postgres ] || need+=(postgresql-15)
if [ ${#need[@]} -gt 0 ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${need[@]}" >/dev/null
fi

pg_lsclusters -h | grep -q '^15 \+main' || pg_createcluster 15 main >/dev/null
pg_ctlcluster 15 main start 2>/dev/null || pg_ctlcluster 15 main status >/dev/null
for i in $(seq 1 30); do su postgres -c "pg_isready -q" && break; sleep 1; done
su postgres -c "psql -q -c \"ALTER USER postgres PASSWORD 'postgres'\""
su postgres -c "dropdb --if-exists dbhospital && createdb dbhospital"
su postgres -c "PGOPTIONS='-c client_min_messages=warning' psql -q -v ON_ERROR_STOP=1 -d dbhospital" < db/schema.sql

dotnet build Program.sln -nologo -v q
xvfb-run -a dotnet test tests/Program.Tests/Program.Tests.csproj --no-build -nologo
