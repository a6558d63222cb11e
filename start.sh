#!/usr/bin/env bash
# Builds LanraZo and starts the site on 127.0.0.1: MariaDB (its own data folder, the schema
# and seed loaded when the folder is new), the SQL Server stand-in, fastcgi-mono-server4 and
# nginx.  Ports and the run folder are settings; `./start.sh stop` stops it all.
set -euo pipefail
ROOT="$(cd "$(dirname "$0")" && pwd)"
RUN="${LANRAZO_RUN:-/tmp/lanrazo}"
HTTP_PORT="${LANRAZO_HTTP_PORT:-8080}"
FASTCGI_PORT="${LANRAZO_FASTCGI_PORT:-9000}"
SQL_PORT="${LANRAZO_SQL_PORT:-14330}"
MARIADB_PORT="${LANRAZO_MARIADB_PORT:-33060}"
LDAP_PORT="${LANRAZO_LDAP_PORT:-3890}"
WEB="$ROOT/003_LanraZo/web"
URL="http://127.0.0.1:$HTTP_PORT/page.aspx"

stop() {
	for name in nginx fastcgi sqlserver slapd mariadb; do
		if [ -f "$RUN/$name.pid" ]; then kill "$(cat "$RUN/$name.pid")" 2>/dev/null || true; rm -f "$RUN/$name.pid"; fi
	done
	sleep 1
}

wait_for() { # command, what
	for _ in $(seq 1 120); do
		if eval "$1" >/dev/null 2>&1; then return 0; fi
		sleep 1
	done
	echo "$2 did not start; see $RUN" >&2
	exit 1
}

if [ "${1:-}" = "stop" ]; then stop; exit 0; fi
if curl -sf -o /dev/null "$URL"; then echo "LanraZo is running at $URL"; exit 0; fi
stop
mkdir -p "$RUN"
chmod 755 "$RUN"
if [ -z "${LANRAZO_SKIP_BUILD:-}" ]; then
	dotnet build "$ROOT/LanraZo.sln" -nologo -v q >"$RUN/build.log" || { cat "$RUN/build.log"; exit 1; }
fi

# MariaDB
if [ ! -d "$RUN/mariadb" ]; then
	mariadb-install-db --no-defaults --datadir="$RUN/mariadb" --user=root --auth-root-authentication-method=normal --skip-test-db >"$RUN/mariadb-install.log"
	FRESH=1
fi
mariadbd --no-defaults --datadir="$RUN/mariadb" --user=root --bind-address=127.0.0.1 --port="$MARIADB_PORT" \
	--socket="$RUN/mariadb.sock" --pid-file="$RUN/mariadb.pid" --log-error="$RUN/mariadb.log" >/dev/null 2>&1 &
wait_for "mariadb --no-defaults -uroot --socket='$RUN/mariadb.sock' -e 'SELECT 1'" MariaDB
if [ "${FRESH:-0}" = 1 ]; then
	for sql in "$ROOT"/003_LanraZo/db/*.sql; do
		mariadb --no-defaults -uroot --socket="$RUN/mariadb.sock" <"$sql"
	done
fi

# The library folders of the sections (EditSections makes them for a section it adds)
for section in $(mariadb --no-defaults -uroot --socket="$RUN/mariadb.sock" -N -e 'SELECT SectionID FROM LanraZo.Section'); do
	mkdir -p "$WEB/Library/$section/images" "$WEB/Library/$section/documents"
done

# The SQL Server stand-in
dotnet "$ROOT/stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll" "$SQL_PORT" "$MARIADB_PORT" >"$RUN/sqlserver.log" 2>&1 &
echo $! >"$RUN/sqlserver.pid"
wait_for "bash -c '</dev/tcp/127.0.0.1/$SQL_PORT'" "The SQL Server stand-in"

# The LDAP directory
sed "s|@RUN@|$RUN|g" "$ROOT/003_LanraZo/ldap/slapd.conf" >"$RUN/slapd.conf"
if [ ! -d "$RUN/ldap" ]; then
	mkdir -p "$RUN/ldap"
	slapadd -f "$RUN/slapd.conf" -l "$ROOT/003_LanraZo/ldap/seed.ldif" >"$RUN/slapadd.log" 2>&1
fi
slapd -f "$RUN/slapd.conf" -h "ldap://127.0.0.1:$LDAP_PORT/" >"$RUN/slapd.log" 2>&1
wait_for "bash -c '</dev/tcp/127.0.0.1/$LDAP_PORT'" "slapd"

# The web application, with the ActivePDF Toolkit stand-in in place of its interop
cp "$ROOT"/stubs/APToolkit/bin/Debug/net48/*.dll "$WEB/bin/"
sed -i "s/127\.0\.0\.1,[0-9]*;/127.0.0.1,$SQL_PORT;/g" "$WEB/Web.config"
sed -i "s/\(key=\"LdapServerPort\" value=\"\)[0-9]*/\1$LDAP_PORT/" "$WEB/Sites/Intranet/Site.config"
fastcgi-mono-server4 /applications=/:"$WEB" /socket=tcp:127.0.0.1:"$FASTCGI_PORT" /logfile="$RUN/fastcgi.log" >"$RUN/fastcgi.out" 2>&1 &
echo $! >"$RUN/fastcgi.pid"
mkdir -p "$RUN/nginx"
cat >"$RUN/nginx.conf" <<EOF
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events {}
http {
	include /etc/nginx/mime.types;
	access_log off;
	client_max_body_size 20m;
	client_body_temp_path $RUN/nginx/body;
	fastcgi_temp_path $RUN/nginx/fastcgi;
	proxy_temp_path $RUN/nginx/proxy;
	uwsgi_temp_path $RUN/nginx/uwsgi;
	scgi_temp_path $RUN/nginx/scgi;
	server {
		listen 127.0.0.1:$HTTP_PORT;
		root $WEB;
		location ~* \.(css|js|gif|png|jpg|pdf)$ { }
		location / {
			include /etc/nginx/fastcgi_params;
			fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
			fastcgi_param PATH_INFO "";
			fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
		}
	}
}
EOF
nginx -c "$RUN/nginx.conf" >/dev/null 2>&1
wait_for "curl -sf -o /dev/null '$URL'" "The site"
echo "LanraZo is running at $URL"
