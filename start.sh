#!/usr/bin/env bash
# The start: builds, starts the Firebase stand-in server on this machine unless one answers on
# the port already (it keeps running after the game, so a restart finds the accounts), and runs
# the example, which reads a player's commands from standard input.
set -e
cd "$(dirname "$0")"
build=$(dotnet build Program.slnx -nologo -v q 2>&1) || { echo "$build"; exit 1; }
port=${FIREBASE_PORT:-9099}
export FIREBASE_EMULATOR_HOST=127.0.0.1:$port
export PLAYERPREFS_PATH=${PLAYERPREFS_PATH:-$PWD/playerprefs.json}
if ! (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null; then
    : > firebase-server.log
    nohup dotnet stubs/FirebaseServer/bin/Debug/net10.0/FirebaseServer.dll "$FIREBASE_EMULATOR_HOST" > firebase-server.log 2>&1 &
    server=$!
    until grep -q "listening on" firebase-server.log; do
        kill -0 $server 2>/dev/null || { cat firebase-server.log; exit 1; }
        sleep 0.1
    done
fi
exec dotnet example/bin/Debug/net10.0/Example.dll
