#!/usr/bin/env bash
# 启动 MariaDB（未运行时），建 netcoredev（MySQL 库）与 datacollect（SQL Server 替身所用的库）、
# App.config 连接字符串里的用户 dcs，并载入两库的表结构。可重复执行：已有的库与数据保留。
set -e
cd "$(dirname "$0")"
mysqladmin ping >/dev/null 2>&1 || service mariadb start
mysql <<'SQL'
CREATE DATABASE IF NOT EXISTS netcoredev CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'dcs'@'localhost' IDENTIFIED BY 'dcs123';
GRANT ALL ON netcoredev.* TO 'dcs'@'localhost';
GRANT ALL ON datacollect.* TO 'dcs'@'localhost';
SQL
mysql netcoredev < netcoredev.sql
if ! mysql -e "USE datacollect" 2>/dev/null; then
    mysql -e "CREATE DATABASE datacollect CHARACTER SET utf8mb4"
    mysql datacollect < datacollect.sql
fi
