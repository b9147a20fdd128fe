#!/usr/bin/env bash
# Starts the stand-in web server on loopback, then the game, which reaches it through http_proxy.
# Commands for the game are read from standard input (see README).
set -e
cd "$(dirname "$0")"
port="${PORT:-8765}"
dotnet build Game.slnx -v q -nologo > /dev/null
# the stand-in keeps its players and games in the game's data folder (as Application.persistentDataPath)
data="${PERSISTENT_DATA_PATH:-$HOME/.local/share/tilegame}"
mkdir -p "$data"
dotnet run --no-build --project stubs/WebServer -- "$port" "$data/score-server.txt" > /dev/null &
server=$!
trap 'kill $server 2> /dev/null' EXIT
for i in $(seq 100); do (echo > "/dev/tcp/127.0.0.1/$port") 2> /dev/null && break; sleep 0.1; done
http_proxy="http://127.0.0.1:$port" dotnet run --no-build --project example
