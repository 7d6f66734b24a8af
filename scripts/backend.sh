#!/usr/bin/env bash
# Builds and starts the back end's programs on this machine, each in the background.
#   scripts/backend.sh build            build every project
#   scripts/backend.sh start-database   the SQL Server stand-in on its database file
#   scripts/backend.sh start-chat       the database, then ChatApplication's services
#   scripts/backend.sh start-site       the database, the mail server, then Yo.Web under nginx
#   scripts/backend.sh stop             stop all that was started
# RUN_DIR (default /tmp/backend-run) holds the database, logs, pid files and the deployed site.
set -euo pipefail
ROOT=$(cd "$(dirname "$0")/.." && pwd)
RUN_DIR=${RUN_DIR:-/tmp/backend-run}
SQL_PORT=14330
SITE_PORT=${SITE_PORT:-8080}
FASTCGI_PORT=${FASTCGI_PORT:-9000}
SMTP_PORT=2525
export MONO_IOMAP=all
mkdir -p "$RUN_DIR"

wait_port() {
    for _ in $(seq 1 120); do
        (echo > "/dev/tcp/127.0.0.1/$1") 2>/dev/null && return 0
        sleep 0.5
    done
    echo "port $1 did not open; see $RUN_DIR/*.log" >&2
    return 1
}

started() {
    [ -f "$RUN_DIR/$1.pid" ] && kill -0 "$(cat "$RUN_DIR/$1.pid")" 2>/dev/null
}

run() {
    local name=$1; shift
    started "$name" && return 0
    nohup "$@" > "$RUN_DIR/$name.log" 2>&1 &
    echo $! > "$RUN_DIR/$name.pid"
}

case "${1:-}" in
build)
    dotnet build "$ROOT/Backend.sln" -nologo -v q
    ;;
start-database)
    run database mono "$ROOT/stubs/SqlServerStandIn/bin/SqlServerStandIn.exe" "$SQL_PORT" "$RUN_DIR/OnlineChat.db" "$ROOT/002_Yo/src/Database/OnlineChat.sql"
    wait_port "$SQL_PORT"
    ;;
start-chat)
    "$0" start-database
    mkdir -p "$RUN_DIR/chat/photos"
    # Mono's WCF keeps a pool thread blocked for each open session; give the pool room.
    (cd "$RUN_DIR/chat" && MONO_THREADS_PER_CPU=50 run chat mono "$ROOT/002_Yo/src/ChatApplication/bin/Debug/net48/ChatApplication.exe")
    wait_port 8732 && wait_port 8733
    ;;
start-site)
    "$0" start-database
    mkdir -p "$RUN_DIR/mail/tmp" "$RUN_DIR/mail/new" "$RUN_DIR/mail/cur"
    run smtp /usr/bin/python3 -m aiosmtpd -n -l "localhost:$SMTP_PORT" -c aiosmtpd.handlers.Mailbox "$RUN_DIR/mail"
    site="$RUN_DIR/site/yo"; images="$RUN_DIR/site/yoimage/"
    if ! started fastcgi; then
        web="$ROOT/002_Yo/src/Yo/Web"
        mkdir -p "$site/App_Data" "$images"
        cp -r "$web/Default.aspx" "$web/bin" "$site/"
        cp "$web/dummy.jpg" "$images"
        sed "s#/var/www/yoimage/#$images#" "$web/Web.config" > "$site/Web.config"
        [ -f "$site/App_Data/membership.db" ] || sqlite3 "$site/App_Data/membership.db" < "$web/App_Data/Membership.sql"
        sed "s#SITE_PORT#$SITE_PORT#; s#FASTCGI_PORT#$FASTCGI_PORT#; s#SITE_DIR#$site#; s#RUN_DIR#$RUN_DIR#g" "$web/nginx.conf" > "$RUN_DIR/nginx.conf"
        run fastcgi fastcgi-mono-server4 "/applications=/:$site" "/socket=tcp:127.0.0.1:$FASTCGI_PORT"
    fi
    run nginx nginx -c "$RUN_DIR/nginx.conf" -p "$RUN_DIR"
    wait_port "$SMTP_PORT" && wait_port "$FASTCGI_PORT" && wait_port "$SITE_PORT"
    ;;
stop)
    for name in nginx fastcgi smtp chat database; do
        if started "$name"; then kill "$(cat "$RUN_DIR/$name.pid")"; fi
        rm -f "$RUN_DIR/$name.pid"
    done
    ;;
*)
    sed -n '2,8p' "$0"; exit 2
    ;;
esac
