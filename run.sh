#!/usr/bin/env bash
# bash run.sh start: installs what is missing, builds, loads the schema and starts PostgreSQL,
#                    fastcgi-mono-server4 and nginx on 127.0.0.1:8080.
# bash run.sh test:  the same, then runs the tests and stops what it started.
# bash run.sh stop:  stops the FastCGI server and nginx.
set -e
cd "$(dirname "$0")"
root=$PWD
mkdir -p .run

install() {
    local missing=""
    for p in mono-complete mono-fastcgi-server4 nginx-light postgresql; do
        dpkg -s $p >/dev/null 2>&1 || missing="$missing $p"
    done
    if [ -n "$missing" ]; then
        apt-get update
        DEBIAN_FRONTEND=noninteractive apt-get install -y $missing
    fi
}

psql_app() {
    PGOPTIONS=--client-min-messages=warning PGPASSWORD=dalmelix psql -q -h 127.0.0.1 -U dalmelix -d dalmelix -v ON_ERROR_STOP=1 "$@"
}

database() {
    pg_lsclusters -h | grep -q online || service postgresql start
    su postgres -c "psql -tAc \"SELECT 1 FROM pg_roles WHERE rolname = 'dalmelix'\"" | grep -q 1 ||
        su postgres -c "psql -c \"CREATE ROLE dalmelix LOGIN PASSWORD 'dalmelix'\""
    su postgres -c "psql -tAc \"SELECT 1 FROM pg_database WHERE datname = 'dalmelix'\"" | grep -q 1 ||
        su postgres -c "createdb -O dalmelix dalmelix"
    psql_app -f src/schema.sql
}

stop() {
    for name in nginx fastcgi; do
        [ -f .run/$name.pid ] || continue
        pid=$(cat .run/$name.pid)
        kill "$pid" 2>/dev/null || true
        while kill -0 "$pid" 2>/dev/null; do sleep 0.2; done
        rm -f .run/$name.pid
    done
}

start() {
    install
    dotnet build src/Dalmelix.csproj
    database
    stop
    nohup fastcgi-mono-server4 --applications=/:"$root/src" --socket=tcp:127.0.0.1:9000 \
        > .run/fastcgi.log 2>&1 &
    echo $! > .run/fastcgi.pid
    nginx -p "$root" -c deploy/nginx.conf
    for i in $(seq 1 120); do
        curl -sf -o /dev/null http://127.0.0.1:8080/ && { echo "Service ready on http://127.0.0.1:8080/"; return; }
        sleep 1
    done
    echo "Service did not answer; see .run/fastcgi.log" >&2
    return 1
}

case "$1" in
    start) start ;;
    stop) stop ;;
    test)
        pg_lsclusters -h 2>/dev/null | grep -q online && had_postgresql=yes || had_postgresql=
        start
        psql_app -f tests/admins.sql
        status=0
        dotnet test tests/Dalmelix.Tests || status=$?
        stop
        [ -n "$had_postgresql" ] || service postgresql stop
        exit $status ;;
    *) echo "usage: bash run.sh start|stop|test" >&2; exit 2 ;;
esac
