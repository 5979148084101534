#!/bin/bash
# Installs the Debian packages the project needs: Mono, its FastCGI server, nginx and sqlite3.
set -e
need=""
for p in mono-complete mono-fastcgi-server4 nginx-light sqlite3; do
  dpkg -s "$p" >/dev/null 2>&1 || need="$need $p"
done
if [ -n "$need" ]; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y $need
fi
