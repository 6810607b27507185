#!/usr/bin/env bash
# Serves the site on http://127.0.0.1:${PORT:-8080}/ : fastcgi-mono-server4 behind nginx, both in the foreground.
# Builds the site first when it isn't built; stops both when it ends.
set -e
cd "$(dirname "$0")"
site=$PWD/src/Samples/WebApplication1/WebApplication1
[ -f "$site/bin/WebApplication1.dll" ] || dotnet build "$site"
run=$(mktemp -d)
trap 'kill $(jobs -p) 2>/dev/null; rm -rf "$run"' EXIT
trap exit INT TERM
cat > "$run/nginx.conf" <<CONF
daemon off;
master_process off;
pid $run/nginx.pid;
error_log stderr;
events {}
http {
    access_log off;
    client_body_temp_path $run;
    fastcgi_temp_path $run;
    server {
        listen 127.0.0.1:${PORT:-8080};
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass unix:$run/fastcgi.sock;
        }
    }
}
CONF
fastcgi-mono-server4 /applications=/:"$site" /socket=unix:"$run/fastcgi.sock" &
nginx -c "$run/nginx.conf" &
wait -n
