#!/usr/bin/env bash
# End-to-end tests: the real build/Launcher.exe against the stand-ins in stubs/, one case a job.
# Run under X (xvfb-run -a bash tests/run.sh); dialogs are answered with xdotool.
cd "$(dirname "$0")/.."
passed=0 failed=0

# run DIALOG KEYS COMMAND...: runs COMMAND and answers the dialog titled DIALOG (if any) with KEYS.
run() {
	rm -f build/started.log
	timeout 60 "${@:3}" > build/case.log 2>&1 &
	[ -z "$1" ] || timeout 30 xdotool search --sync --name "$1" key $2 2> /dev/null
	{ wait $!; } 2> /dev/null
	for i in $(seq 50); do [ -s build/started.log ] && break; sleep 0.2; done
}

check() {
	if eval "$2"; then passed=$((passed + 1)); else failed=$((failed + 1)); echo "FAIL: $1"; cat build/case.log; fi
}

mkdir -p build && cp /bin/sleep build/TorrentFeed2
build/TorrentFeed2 600 &
sleeper=$!
touch build/installer.exe
run "" "" bash stubs/start.sh 2.0.0
kill $sleeper 2> /dev/null; { wait $sleeper; } 2> /dev/null; ended=$?
check "same version: running client ended, client started, left-over installer removed" \
	'[ $ended -eq 137 ] && [ "$(cat build/started.log)" = torrentfeed2.exe ] && [ ! -e build/installer.exe ]'

run "New version available" Return bash stubs/start.sh 2.1.0
check "newer version, Yes: installer downloaded and started" \
	'[ "$(cat build/started.log)" = installer.exe ] && cmp -s build/installer.exe build/www/torrentfeed/current/installer.exe'

rm build/installer.exe
run "New version available" "Tab Return" bash stubs/start.sh 2.1.0
check "newer version, No: client started, no installer downloaded" \
	'[ "$(cat build/started.log)" = torrentfeed2.exe ] && [ ! -e build/installer.exe ]'

run "Proxy error" Return env -C build MONO_IOMAP=all http_proxy=http://127.0.0.1:9 mono Launcher.exe
check "server unreachable: Proxy error shown, then client started" '[ "$(cat build/started.log)" = torrentfeed2.exe ]'

# An update server that offers a newer version but has no installer, then one that answers with no XML.
mkdir -p build/bad/torrentfeed/current
echo "<version><current>2.1.0</current></version>" > build/bad/torrentfeed/current/version.xml
python3 stubs/update_server.py 8432 build/bad 2> /dev/null &
server=$!
sleep 1
launch="env -C build MONO_IOMAP=all http_proxy=http://127.0.0.1:8432 mono Launcher.exe"
run "New version available" "Return search --sync --name Proxy.error key Return" $launch
check "newer version, Yes, download fails: Proxy error shown, then client started" \
	'[ "$(cat build/started.log)" = torrentfeed2.exe ] && [ ! -e build/installer.exe ]'

echo "Service unavailable" > build/bad/torrentfeed/current/version.xml
run "Proxy error" Return $launch
check "version.xml not XML: Proxy error shown, then client started" '[ "$(cat build/started.log)" = torrentfeed2.exe ]'
kill $server

echo "$passed passed, $failed failed"
[ $failed -eq 0 ]
