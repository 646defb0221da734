#!/usr/bin/env bash
# Installs MariaDB from Debian's packages when it is missing, starts it on 127.0.0.1:3306,
# creates the database and user that src/appsettings.json names, and loads db/schema.sql
# (loading it again is harmless).
set -euo pipefail
cd "$(dirname "$0")/.."

if ! command -v mariadbd >/dev/null; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y --no-install-recommends mariadb-server mariadb-client
fi

if ! mysqladmin --protocol=socket -uroot ping >/dev/null 2>&1; then
    [ -d /var/lib/mysql/mysql ] || mariadb-install-db --user=mysql --datadir=/var/lib/mysql >/dev/null
    mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
    nohup mariadbd --user=mysql --bind-address=127.0.0.1 --port=3306 >/tmp/mariadb.log 2>&1 &
    for _ in $(seq 60); do
        mysqladmin --protocol=socket -uroot ping >/dev/null 2>&1 && break
        sleep 1
    done
fi

mariadb -uroot <<'SQL'
CREATE DATABASE IF NOT EXISTS captura CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'captura'@'127.0.0.1' IDENTIFIED BY 'captura';
CREATE USER IF NOT EXISTS 'captura'@'localhost' IDENTIFIED BY 'captura';
GRANT ALL PRIVILEGES ON captura.* TO 'captura'@'127.0.0.1', 'captura'@'localhost';
SQL
mariadb -uroot captura < db/schema.sql
echo "MariaDB ready on 127.0.0.1:3306, database captura"
