#!/usr/bin/env bash
# The Mediation Portal's commands.
#   ./run.sh build          build the solution (the site's assemblies go to 002_MediationPortalWeb/src/bin)
#   ./run.sh start [PORT]   build, start PostgreSQL (schema and seed when new), then serve the site on
#                           127.0.0.1:PORT (8080) and print its address
#   ./run.sh stop [PORT]    stop what start started
#   ./run.sh test           build and run the tests (they start the site themselves)
set -euo pipefail
cd "$(dirname "$0")"
ROOT="$PWD"
SITE="$ROOT/002_MediationPortalWeb/src"
RUNDIR="$ROOT/.run"

build() {
    dotnet build "$ROOT/MediationPortal.sln" -nologo -v q -clp:ErrorsOnly
}

database() {
    # PostgreSQL (Debian's cluster 15/main) with the portal's role and database; schema and seed when new.
    pg_lsclusters -h | grep -q online || pg_ctlcluster 15 main start
    local psql="runuser -u postgres -- psql -qAt -v ON_ERROR_STOP=1"
    $psql -c "SELECT 1 FROM pg_roles WHERE rolname = 'mediationportal'" | grep -q 1 ||
        $psql -c "CREATE ROLE mediationportal LOGIN PASSWORD 'mediationportal'"
    if ! $psql -c "SELECT 1 FROM pg_database WHERE datname = 'mediationportal'" | grep -q 1; then
        $psql -c "CREATE DATABASE mediationportal OWNER mediationportal ENCODING 'UTF8' TEMPLATE template0"
        $psql -d mediationportal -c "CREATE EXTENSION citext"
        PGPASSWORD=mediationportal PGOPTIONS="-c client_min_messages=warning" psql -qAt -v ON_ERROR_STOP=1 -h 127.0.0.1 -U mediationportal -d mediationportal \
            -f "$ROOT/001_MediationPortalRegisterData/sql/schema.sql" -f "$ROOT/001_MediationPortalRegisterData/sql/seed.sql"
    fi
}

certificates() {
    # Keys and certificates of the stand-ins, made once and never committed; the portal's copies go under
    # the site's Content/cert.
    local dir="$RUNDIR/standins"
    mkdir -p "$dir" "$SITE/Content/cert/eAuthentication"
    if [ ! -f "$dir/eauth.pfx" ]; then
        openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=eAuth stand-in" \
            -keyout "$dir/eauth.key" -out "$dir/eauth.crt" 2> /dev/null
        openssl pkcs12 -export -in "$dir/eauth.crt" -inkey "$dir/eauth.key" -out "$dir/eauth.pfx" -passout pass:eauth \
            -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1
    fi
    openssl x509 -in "$dir/eauth.crt" -outform der -out "$SITE/Content/cert/eAuthentication/bgEgovEAuthenticatorSigning.cer"
    # The portal's own key, which signs its AuthnRequest (eAuth.pfx, with the password the code gives); the
    # eAuth stand-in checks the request against portal.crt.
    [ -f "$dir/portal.crt" ] || openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=Mediation Portal" \
        -keyout "$dir/portal.key" -out "$dir/portal.crt" 2> /dev/null
    openssl pkcs12 -export -in "$dir/portal.crt" -inkey "$dir/portal.key" -out "$SITE/Content/cert/eAuthentication/eAuth.pfx" \
        -passout pass:CERTIFICATE_PASSWORD -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1
    if [ ! -f "$dir/smtp.pfx" ]; then
        # The mail stand-in's certificate, for 127.0.0.1, added to Mono's trusted store so that the portal's
        # SmtpClient accepts it.
        openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=127.0.0.1/O=Mail stand-in $(date +%s%N)" -addext "subjectAltName=IP:127.0.0.1" \
            -keyout "$dir/smtp.key" -out "$dir/smtp.crt" 2> /dev/null
        openssl pkcs12 -export -in "$dir/smtp.crt" -inkey "$dir/smtp.key" -out "$dir/smtp.pfx" -passout pass:smtp \
            -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1
        cert-sync --quiet --user "$dir/smtp.crt"
    fi
    # The client certificates the RegiX and eDelivery clients open, with the passwords their code gives.
    mkdir -p "$SITE/Content/cert/regix" "$SITE/Content/cert/edelivery"
    [ -f "$SITE/Content/cert/regix/SRV-MED_PK.pfx" ] || openssl pkcs12 -export -in "$dir/eauth.crt" -inkey "$dir/eauth.key" \
        -out "$SITE/Content/cert/regix/SRV-MED_PK.pfx" -passout 'pass:<certificate-password>' -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1
    [ -f "$SITE/Content/cert/edelivery/eDelivery-welvirix.pfx" ] || openssl pkcs12 -export -in "$dir/eauth.crt" -inkey "$dir/eauth.key" \
        -out "$SITE/Content/cert/edelivery/eDelivery-welvirix.pfx" -passout pass:CERTIFICATE_PASSWORD -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1
}

standins() {
    # The outside systems' stand-ins (stubs/StandIns), one process for all, unless another start runs them.
    local dir="$1"
    curl -s -o /dev/null "http://127.0.0.1:8093/" && return 0
    nohup mono "$ROOT/stubs/StandIns/bin/StandIns.exe" "$RUNDIR/standins" "$SITE/Web.config" > "$dir/standins.log" 2>&1 &
    echo $! > "$dir/standins.pid"
    for _ in $(seq 1 30); do
        curl -s -o /dev/null "http://127.0.0.1:8093/" && return 0
        sleep 0.5
    done
}

start() {
    local port="${1:-8080}"
    local fcgi=$(( port + 1000 )) dir="$RUNDIR/$port"
    mkdir -p "$dir"
    stop "$port" || true
    database
    certificates
    standins "$dir"
    # Mono's ASP.NET server (the FastCGI one of the xsp family) behind nginx on loopback.
    MONO_IOMAP=all nohup fastcgi-mono-server4 /applications=/:"$SITE" /socket=tcp:127.0.0.1:$fcgi \
        > "$dir/site.log" 2>&1 &
    echo $! > "$dir/site.pid"
    sed -e "s#@PORT@#$port#g" -e "s#@FCGI@#$fcgi#g" -e "s#@DIR@#$dir#g" "$ROOT/nginx.conf.in" > "$dir/nginx.conf"
    nginx -c "$dir/nginx.conf"
    for _ in $(seq 1 60); do
        if curl -sf -o /dev/null "http://127.0.0.1:$port/Home/Index"; then break; fi
        sleep 1
    done
    echo "Mediation Portal: http://127.0.0.1:$port/"
}

stop() {
    local dir="$RUNDIR/${1:-8080}"
    [ -f "$dir/nginx.pid" ] && kill "$(cat "$dir/nginx.pid")" 2>/dev/null || true
    [ -f "$dir/site.pid" ] && kill "$(cat "$dir/site.pid")" 2>/dev/null || true
    [ -f "$dir/standins.pid" ] && kill "$(cat "$dir/standins.pid")" 2>/dev/null || true
    rm -f "$dir/nginx.pid" "$dir/site.pid" "$dir/standins.pid"
}

runtests() {
    build
    local runner
    runner=$(ls "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe)
    mkdir -p "$RUNDIR"
    local rc=0
    MONO_IOMAP=all mono "$runner" "$ROOT/tests/MediationPortal.Tests/bin/MediationPortal.Tests.dll" -noshadow \
        -xml "$RUNDIR/tests.xml" || rc=$?
    python3 -c 'import sys,xml.etree.ElementTree as E; a=E.parse(sys.argv[1]).getroot().find("assembly"); print("%s passed, %s failed" % (a.get("passed"), int(a.get("failed"))+int(a.get("errors","0"))))' "$RUNDIR/tests.xml" || true
    return $rc
}

case "${1:-}" in
    build) build ;;
    start) build; start "${2:-8080}" ;;
    stop) stop "${2:-8080}" ;;
    test) runtests ;;
    *) sed -n '2,7p' "$0"; exit 2 ;;
esac
