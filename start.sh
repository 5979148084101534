#!/bin/bash
# Builds, makes the database from App_Data/UID02151A.sql when missing, starts
# fastcgi-mono-server4 (127.0.0.1:9000) behind nginx (127.0.0.1:8080) and prints the address.
set -e
cd "$(dirname "$0")"
bash install.sh
dotnet build src
ROOT="$PWD/src"
RUN="$PWD/.run"
mkdir -p "$RUN"
[ -f "$ROOT/App_Data/UID02151A.db" ] || sqlite3 "$ROOT/App_Data/UID02151A.db" < "$ROOT/App_Data/UID02151A.sql"
for pid in "$RUN"/*.pid; do [ -f "$pid" ] && kill "$(cat "$pid")" 2>/dev/null || true; done
sleep 1
cat > "$RUN/nginx.conf" <<CONF
daemon off;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events {}
http {
  access_log $RUN/nginx-access.log;
  client_body_temp_path $RUN/body;
  fastcgi_temp_path $RUN/fastcgi;
  proxy_temp_path $RUN/proxy;
  uwsgi_temp_path $RUN/uwsgi;
  scgi_temp_path $RUN/scgi;
  server {
    listen 127.0.0.1:8080;
    location / {
      root $ROOT;
      fastcgi_pass 127.0.0.1:9000;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
    }
  }
}
CONF
nohup fastcgi-mono-server4 /applications=/:"$ROOT"/ /socket=tcp:127.0.0.1:9000 > "$RUN/fastcgi.log" 2>&1 &
echo $! > "$RUN/fastcgi.pid"
nohup nginx -c "$RUN/nginx.conf" > "$RUN/nginx.log" 2>&1 &
sleep 2
echo "Open http://127.0.0.1:8080/UID02151A.ashx?ZZLiveBlock=DEMO"
