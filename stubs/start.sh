#!/usr/bin/env bash
# Start command: builds the launcher and the stand-ins, lays out the client beside the launcher and the
# update server's folder (version.xml offering VERSION, default 2.0.0, and installer.exe), then runs the
# launcher in build/ with the update server stand-in as its proxy. Usage: stubs/start.sh [VERSION]
set -e
cd "$(dirname "$0")/.."
port=8431
dotnet build src -o build -v q -nologo > /dev/null
dotnet build stubs -o build/stubs -v q -nologo > /dev/null
mkdir -p build/www/torrentfeed/current
cp build/stubs/StandIn.exe build/torrentfeed2.exe
cp build/stubs/StandIn.exe build/www/torrentfeed/current/installer.exe
echo "<version><current>${1:-2.0.0}</current></version>" > build/www/torrentfeed/current/version.xml
python3 stubs/update_server.py "$port" build/www 2> build/server.log &
server=$!
trap 'kill $server' EXIT
sleep 1
cd build
MONO_IOMAP=all http_proxy=http://127.0.0.1:$port mono Launcher.exe
