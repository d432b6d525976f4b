#!/usr/bin/env bash
# Builds QuariRio and serves a site folder with fastcgi-mono-server4 behind nginx on 127.0.0.1.
#   ./run.sh example   serves example/ at http://127.0.0.1:${PORT:-8080}/ until stopped
#   ./run.sh test      serves tests/site/ and runs the tests against it
set -eu
cd "$(dirname "$0")"
mode=${1:-example}
site=$PWD/example
port=${PORT:-8080}
if [ "$mode" = test ]; then
    site=$PWD/tests/site
    port=${PORT:-8091}
fi
dotnet build src -c Release -nologo -v q
mkdir -p "$site/bin"
cp src/bin/Release/net48/QuariRio.dll src/bin/Release/net48/AjaxControlToolkit.dll "$site/bin/"

work=$(mktemp -d)
cat > "$work/nginx.conf" <<CONF
daemon off; pid $work/nginx.pid; error_log $work/error.log;
events {}
http {
  access_log off;
  server {
    listen 127.0.0.1:$port;
    root $site;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
      fastcgi_pass 127.0.0.1:$((port + 1000));
    }
  }
}
CONF
fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:$((port + 1000)) > "$work/fastcgi.log" 2>&1 &
fastcgi=$!
nginx -p "$work" -c "$work/nginx.conf" &
web=$!
trap 'kill $fastcgi $web 2>/dev/null; wait 2>/dev/null; rm -rf "$work"' EXIT

# The first request compiles the page; wait until the site answers.
for i in $(seq 120); do
    curl -sf -o /dev/null "http://127.0.0.1:$port/" && break
    sleep 1
done
echo "Serving $site at http://127.0.0.1:$port/"
if [ "$mode" = test ]; then
    QUARIRIO_URL="http://127.0.0.1:$port/" dotnet test tests/QuariRio.Tests
else
    wait $web
fi
