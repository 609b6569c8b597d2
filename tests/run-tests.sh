#!/usr/bin/env bash
# The project's one test command: PostgreSQL + psqlODBC in a throwaway cluster, then dotnet test.
set -euo pipefail
cd "$(dirname "$0")/.."

# Debian packages the tests need, installed only where missing.
missing=()
for p in postgresql odbc-postgresql unixodbc libsqliteodbc; do
  dpkg-query -W -f='${Status}' "$p" 2>/dev/null | grep -q 'ok installed' || missing+=("$p")
done
if ((${#missing[@]})); then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y --no-install-recommends "${missing[@]}"
fi
grep -q '^\[PostgreSQL Unicode\]' /etc/odbcinst.ini 2>/dev/null ||
  odbcinst -i -d -f /usr/share/psqlodbc/odbcinst.ini.template
grep -q '^\[SQLite3\]' /etc/odbcinst.ini 2>/dev/null ||
  odbcinst -i -d -f /usr/share/sqliteodbc/unixodbc.ini

pgbin=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -n1)
tmp=$(mktemp -d)
chown postgres: "$tmp"
pg() { (cd "$tmp" && runuser -u postgres -- "$pgbin/$1" "${@:2}"); }
cleanup() {
  [[ -f $tmp/data/postmaster.pid ]] && pg pg_ctl -D "$tmp/data" -m fast -w stop >/dev/null 2>&1 || true
  rm -rf "$tmp"
}
trap cleanup EXIT

# Local socket logins use peer auth (postgres only), TCP logins need a password.
pg initdb -D "$tmp/data" -U postgres --auth-host=scram-sha-256 --auth-local=peer >/dev/null
port=55432
until pg pg_ctl -D "$tmp/data" -l "$tmp/log" -w -s start \
  -o "-c listen_addresses=127.0.0.1 -c port=$port -c unix_socket_directories=$tmp"; do
  ((++port < 55532)) || { cat "$tmp/log"; exit 1; }
done
pg psql -qX -v ON_ERROR_STOP=1 -h "$tmp" -p "$port" -d postgres \
  -c "CREATE ROLE eden LOGIN PASSWORD 'eden_pw'" -c "CREATE DATABASE eden OWNER eden"

# [eden_login] takes UID/PWD from the connection string, as the ODBC dialog stores them.
# [eden_sqlite] is a database whose tables have no schema.
cat > "$tmp/odbc.ini" <<INI
[eden_login]
Driver=PostgreSQL Unicode
Servername=127.0.0.1
Port=$port
Database=eden

[eden_sqlite]
Driver=SQLite3
Database=$tmp/eden.sqlite
INI
export ODBCINI=$tmp/odbc.ini

dotnet test "$@"
