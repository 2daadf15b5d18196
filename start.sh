#!/usr/bin/env bash
# Starts the game server stand-in, then the player with QUAVOTO_SERVER pointing at it; stops the server when the player ends.
set -e
cd "$(dirname "$0")"
port=${QUAVOTO_PORT:-8086}
dotnet build QuavoTo.sln -v q -nologo >&2
mkdir -p "${QUAVOTO_DATA:-$HOME/.quavoto}"; dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll "$port" "${QUAVOTO_DATA:-$HOME/.quavoto}/server-state.json" >&2 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
for i in $(seq 300); do (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 0.1; done  # the server listens
export QUAVOTO_SERVER=${QUAVOTO_SERVER:-http://127.0.0.1:$port}
dotnet player/bin/Debug/net10.0/Player.dll
