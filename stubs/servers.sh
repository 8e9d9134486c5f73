#!/usr/bin/env bash
# Starts or stops the local stand-ins that the program talks to: dovecot (IMAP, and the Exchange
# replacement's mailbox) on 127.0.0.1:10143 and the product server on localhost:18080.
# Usage: stubs/servers.sh start|stop. Needs the stubs built (dotnet build) for the product server.
set -eu
stubs=$(cd "$(dirname "$0")" && pwd)
run=${MAILIMPORT_RUN:-/tmp/mailimport-servers}
alive() { [ -f "$1" ] && kill -0 "$(cat "$1")" 2>/dev/null; }
wait_port() { for _ in $(seq 50); do (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null && return 0; sleep 0.2; done; echo "port $1 did not open" >&2; return 1; }
case "${1:-}" in
start)
	mkdir -p "$run/base" "$run/state" "$run/mail"
	chmod 1777 "$run/mail"
	sed -e "s#@RUN@#$run#g" -e "s#@STUBS@#$stubs#g" "$stubs/dovecot/dovecot.conf" > "$run/dovecot.conf"
	alive "$run/base/master.pid" || dovecot -c "$run/dovecot.conf" < /dev/null > "$run/dovecot.out" 2>&1
	if ! alive "$run/product.pid"; then
		nohup mono "$stubs/bin/Debug/net48/Stubs.exe" < /dev/null > "$run/product.log" 2>&1 &
		echo $! > "$run/product.pid"
	fi
	wait_port 10143
	wait_port 18080
	;;
stop)
	for pid in "$run/base/master.pid" "$run/product.pid"; do alive "$pid" && kill "$(cat "$pid")"; done
	rm -f "$run/product.pid"
	;;
*)
	echo "usage: $0 start|stop" >&2
	exit 2
	;;
esac
