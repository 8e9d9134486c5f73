#!/usr/bin/env bash
# Builds the program, starts the local stand-in servers (stubs/servers.sh start) and opens the main window,
# under Xvfb where there is no display. Stop the servers with stubs/servers.sh stop.
set -eu
cd "$(dirname "$0")"
dotnet build GarroMex/GarroMex.csproj -nologo -v q -clp:ErrorsOnly
stubs/servers.sh start
xvfb=()
[ -n "${DISPLAY:-}" ] || xvfb=(xvfb-run -a -s "-screen 0 1280x1024x24")
exec "${xvfb[@]}" mono GarroMex/bin/Debug/net48/GarroMex.exe
