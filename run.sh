#!/usr/bin/env bash
# Starts the game server stand-in on a save file, then the host example with a script of input
# lines (or standard input), then stops the server.
#   bash run.sh [script]
# Settings: GAME_SERVER_HOST (127.0.0.1), GAME_SERVER_PORT (9527), GAME_DATA_DIR (./run),
# GAME_SAVE (the save file, copied from the sample on first use).
set -eu
cd "$(dirname "$0")"
export GAME_SERVER_HOST="${GAME_SERVER_HOST:-127.0.0.1}"
export GAME_SERVER_PORT="${GAME_SERVER_PORT:-9527}"
export GAME_DATA_DIR="${GAME_DATA_DIR:-$PWD/run}"
export GAME_ASSETS="${GAME_ASSETS:-$PWD/Assets}"
save="${GAME_SAVE:-$GAME_DATA_DIR/save.json}"
mkdir -p "$GAME_DATA_DIR"
[ -f "$save" ] || cp stubs/GameServer/save.sample.json "$save"
dotnet build Game.sln -v q -nologo >/dev/null
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll "$save" &
server=$!
trap 'kill $server 2>/dev/null || true' EXIT
for _ in $(seq 50); do
    (exec 3<>"/dev/tcp/$GAME_SERVER_HOST/$GAME_SERVER_PORT") 2>/dev/null && break
    sleep 0.2
done
dotnet example/bin/Debug/net10.0/Example.dll "$@"
