#!/usr/bin/env bash
# Starts one plug-in in the example host (stubs/SearchHost) with the stand-in search service
# (stubs/SearchService) on a free loopback port as its proxy: stubs/start.sh 001 | 002
set -euo pipefail
cd "$(dirname "$0")/.."
case "${1:-}" in
	001) dll=WebMediaSearchPlugin/bin/Debug/net48/WebMediaSearchPlugin.dll ;;
	002) dll=WebSearchPlugin/bin/Debug/net48/WebSearchPlugin.dll ;;
	*) echo "usage: $0 001|002" >&2; exit 2 ;;
esac
host=stubs/SearchHost/bin/Debug/net48/SearchHost.exe
service=stubs/SearchService/bin/Debug/net48/SearchService.exe
[ -f "$dll" ] && [ -f "$host" ] && [ -f "$service" ] || dotnet build SearchPlugins.slnx
port=$(python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
mono "$service" "$port" &
trap 'kill $!' EXIT
http_proxy=http://127.0.0.1:$port mono "$host" "$dll"
