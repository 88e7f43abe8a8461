#!/usr/bin/env bash
# Installs what Webdisk needs to build and run here: Mono (runs the site and the tests), the FastCGI host,
# nginx in front of it, sqlite3 (creates the data file) and libgdiplus (System.Drawing). Idempotent.
set -e
PACKAGES="mono-complete mono-fastcgi-server4 nginx-light sqlite3 libgdiplus ca-certificates-mono"
missing=""
for p in $PACKAGES; do
  dpkg-query -W -f='${Status}' "$p" 2>/dev/null | grep -q "install ok installed" || missing="$missing $p"
done
if [ -n "$missing" ]; then
  export DEBIAN_FRONTEND=noninteractive
  apt-get update -qq
  apt-get install -y -qq $missing
fi
