#!/usr/bin/env bash
# The download server of the data check (phases 60/61): python3's http.server serving this folder
# on 127.0.0.1 at the port of GAME_DATA_URL (default http://127.0.0.1:8000/).
#   serve.sh start    start it in the background and wait until it answers
#   serve.sh stop     stop the server that start started
#   serve.sh digest   write dataNN_hs.bin (the 16-byte MD5 of dataNN.bin) after a data file changed
cd "$(dirname "$0")"
url=${GAME_DATA_URL:-http://127.0.0.1:8000/}
port=${url##*:}
port=${port%%/*}
case $1 in
start)
	python3 -m http.server "$port" --bind 127.0.0.1 >/dev/null 2>&1 &
	echo $! > .pid
	for i in $(seq 50); do
		sleep 0.1
		kill -0 "$(cat .pid)" 2>/dev/null || break
		curl -sf -o /dev/null "$url" && exit 0
	done
	echo "serve.sh: no answer at $url" >&2
	exit 1;;
stop)
	kill "$(cat .pid)" && rm .pid;;
digest)
	for f in apk_files/AD00760000/data??.bin; do openssl md5 -binary "$f" > "${f%.bin}_hs.bin"; done;;
*)
	echo "usage: serve.sh start|stop|digest" >&2
	exit 2;;
esac
