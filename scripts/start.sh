#!/usr/bin/env bash
# Starts the site: builds Webdisk.dll into web/bin, lays the site out, creates the data file from
# web/App_Data/webdisk.sql when it is absent, and runs fastcgi-mono-server4 behind nginx on 127.0.0.1.
#   scripts/start.sh PORT [SITE_DIR]   start (SITE_DIR: a copy of web/ is laid there; default: web/ itself)
#   scripts/start.sh stop PORT         stop the site started on PORT
set -e
ROOT="$(cd "$(dirname "$0")/.." && pwd)"
if [ "$1" = "stop" ]; then
  RUN="$ROOT/.run/$2"
  for f in "$RUN/nginx.pid" "$RUN/fastcgi.pid"; do
    [ -f "$f" ] || continue
    pid="$(cat "$f")"
    kill "$pid" 2>/dev/null || true
    for i in $(seq 1 50); do kill -0 "$pid" 2>/dev/null || break; sleep 0.2; done
    rm -f "$f"
  done
  exit 0
fi
PORT="${1:-8080}"
SITE="${2:-$ROOT/web}"
RUN="$ROOT/.run/$PORT"
FCGI_PORT=$((PORT + 10000))
mkdir -p "$RUN/tmp" "$SITE"
SITE="$(cd "$SITE" && pwd)"

(cd "$ROOT" && dotnet build Webdisk.csproj -v q -nologo) > "$RUN/build.log" 2>&1 || { cat "$RUN/build.log"; exit 1; }
if [ "$SITE" != "$ROOT/web" ]; then
  cp -r "$ROOT/web/." "$SITE/"
  rm -f "$SITE/App_Data/webdisk.db"
fi
if [ ! -f "$SITE/App_Data/webdisk.db" ]; then
  sqlite3 "$SITE/App_Data/webdisk.db" < "$SITE/App_Data/webdisk.sql"
fi

"$0" stop "$PORT"
cat > "$RUN/nginx.conf" <<CONF
worker_processes 1;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events { worker_connections 256; }
http {
  access_log $RUN/nginx-access.log;
  client_body_temp_path $RUN/tmp/body;
  fastcgi_temp_path $RUN/tmp/fastcgi;
  proxy_temp_path $RUN/tmp/proxy;
  uwsgi_temp_path $RUN/tmp/uwsgi;
  scgi_temp_path $RUN/tmp/scgi;
  client_max_body_size 200m;
  server {
    listen 127.0.0.1:$PORT;
    root $SITE;
    location / {
      fastcgi_pass 127.0.0.1:$FCGI_PORT;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param APPL_PHYSICAL_PATH $SITE/;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
    }
  }
}
CONF
MONO_IOMAP=all nohup fastcgi-mono-server4 /applications=/:"$SITE/" /socket=tcp:127.0.0.1:$FCGI_PORT \
  > "$RUN/fastcgi.log" 2>&1 &
echo $! > "$RUN/fastcgi.pid"
nginx -c "$RUN/nginx.conf" -p "$RUN" -g "daemon on;" 2> "$RUN/nginx-start.log" || { cat "$RUN/nginx-start.log"; exit 1; }

for i in $(seq 1 120); do
  if curl -s -o /dev/null -w '%{http_code}' "http://127.0.0.1:$PORT/index.aspx" 2>/dev/null | grep -q '^[23]'; then
    echo "Webdisk is running at http://127.0.0.1:$PORT/index.aspx (site: $SITE)"
    exit 0
  fi
  sleep 1
done
echo "the site did not answer on port $PORT; see $RUN/fastcgi.log" >&2
exit 1
