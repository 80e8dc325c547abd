#!/usr/bin/env bash
# Builds the solution and runs the tests. Installs and starts what the tests need: MariaDB with the
# database, user and schema that src/App.config names, and an SMTP server with STARTTLS on
# 127.0.0.1:2525 (MailPropertiesNew) that stores what it receives under /tmp/caldavel-mail. Its
# certificate is trusted on this machine, so the tests' Exchange stand-in serves HTTPS with it too.
set -euo pipefail
cd "$(dirname "$0")/.."

missing=()
command -v mysqld >/dev/null || missing+=(mariadb-server)
/usr/bin/python3 -c "import aiosmtpd" 2>/dev/null || missing+=(python3-aiosmtpd)
command -v openssl >/dev/null || missing+=(openssl)
command -v update-ca-certificates >/dev/null || missing+=(ca-certificates)
if [ ${#missing[@]} -gt 0 ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${missing[@]}" >/dev/null
fi

mysqladmin ping >/dev/null 2>&1 || service mariadb start >/dev/null
for i in $(seq 30); do mysqladmin ping >/dev/null 2>&1 && break; sleep 1; done
mysql <<'SQL'
CREATE DATABASE IF NOT EXISTS syvodex_web_pro CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'syvodex_web_pro'@'localhost' IDENTIFIED BY 'caldavel';
CREATE USER IF NOT EXISTS 'syvodex_web_pro'@'127.0.0.1' IDENTIFIED BY 'caldavel';
GRANT ALL ON syvodex_web_pro.* TO 'syvodex_web_pro'@'localhost';
GRANT ALL ON syvodex_web_pro.* TO 'syvodex_web_pro'@'127.0.0.1';
FLUSH PRIVILEGES;
SQL
mysql syvodex_web_pro < src/Models/prod/syvodex_web_pro.sql

mail=/tmp/caldavel-mail
mkdir -p "$mail"
if ! (exec 3<>/dev/tcp/127.0.0.1/2525) 2>/dev/null; then
  [ -f "$mail.key" ] || openssl req -x509 -newkey rsa:2048 -nodes -days 30 -subj /CN=127.0.0.1 \
    -addext subjectAltName=IP:127.0.0.1 -keyout "$mail.key" -out "$mail.crt" 2>/dev/null
  nohup /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:2525 --tlscert "$mail.crt" --tlskey "$mail.key" \
    -c aiosmtpd.handlers.Mailbox "$mail/box" >"$mail.log" 2>&1 &
  for i in $(seq 30); do (exec 3<>/dev/tcp/127.0.0.1/2525) 2>/dev/null && break; sleep 0.5; done
fi
trusted=/usr/local/share/ca-certificates/caldavel-mail.crt
cmp -s "$mail.crt" "$trusted" || { cp "$mail.crt" "$trusted"; update-ca-certificates >/dev/null 2>&1; }

dotnet test CaldaVel.slnx
