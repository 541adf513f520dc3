#!/bin/bash
# Starts MariaDB on 127.0.0.1:3306 with the project's settings (Oracle mode, lower-case table names)
# when none is running there, then creates the test database and its user and loads db/schema.sql.
set -euo pipefail
cd "$(dirname "$0")"
DIR=${VIPCORE_DB_DIR:-/tmp/vipcore-mariadb}
SOCK=$DIR/mysqld.sock
DB=${VIPCORE_DB:-vipcore_test}
if ! mariadb-admin -h127.0.0.1 -P3306 -uvipcore -pvipcore ping >/dev/null 2>&1 && ! mariadb-admin -S "$SOCK" ping >/dev/null 2>&1; then
  if [ ! -d "$DIR/data/mysql" ]; then
    mkdir -p "$DIR"
    mariadb-install-db --user=root --datadir="$DIR/data" >"$DIR/install.log" 2>&1
  fi
  mariadbd --user=root --datadir="$DIR/data" --socket="$SOCK" --port=3306 --bind-address=127.0.0.1 \
    --lower-case-table-names=1 --sql-mode=ORACLE --character-set-server=utf8mb4 \
    --collation-server=utf8mb4_general_ci --log-error="$DIR/error.log" --pid-file="$DIR/mysqld.pid" &
  for i in $(seq 1 60); do mariadb-admin -S "$SOCK" ping >/dev/null 2>&1 && break; sleep 1; done
fi
ROOT=(mariadb -S "$SOCK" -uroot)
"${ROOT[@]}" -e "DROP DATABASE IF EXISTS $DB; CREATE DATABASE $DB CHARACTER SET utf8mb4;
  CREATE USER IF NOT EXISTS 'vipcore'@'127.0.0.1' IDENTIFIED BY 'vipcore';
  CREATE USER IF NOT EXISTS 'vipcore'@'localhost' IDENTIFIED BY 'vipcore';
  GRANT ALL ON $DB.* TO 'vipcore'@'127.0.0.1'; GRANT ALL ON $DB.* TO 'vipcore'@'localhost';"
"${ROOT[@]}" "$DB" < schema.sql
echo "MariaDB ready: database $DB on 127.0.0.1:3306"
