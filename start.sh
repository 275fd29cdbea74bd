#!/bin/bash
# Starts the stand-in server on 127.0.0.1:5080, plays the game with the typed commands on standard input
# (the ad host is reached through http_proxy, pointed at the server), then stops the server.
cd "$(dirname "$0")"
dotnet build stubs/SyranexServer -v q -nologo -clp:ErrorsOnly >&2 && dotnet build example -v q -nologo -clp:ErrorsOnly >&2 || exit 1
dotnet stubs/SyranexServer/bin/Debug/net10.0/SyranexServer.dll --urls http://127.0.0.1:5080 &
server=$!
trap 'kill $server' EXIT
until (exec 3<>/dev/tcp/127.0.0.1/5080) 2>/dev/null; do sleep 0.2; done
http_proxy=http://127.0.0.1:5080 no_proxy=127.0.0.1,localhost dotnet example/bin/Debug/net10.0/Example.dll http://127.0.0.1:5080/
