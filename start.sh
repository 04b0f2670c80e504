#!/usr/bin/env bash
# Starts one plug-in in the stand-in terminal (stubs/FrontHost), with the services stand-in (stubs/Services)
# running beside it on 127.0.0.1; cashier commands are read from standard input ("help" lists them).
# Usage: ./start.sh test|zendenix|sailplay|ixtano   (after `dotnet build Enterprise.sln`)
set -euo pipefail
cd "$(dirname "$0")"
out=bin/Debug/net48
port=5080
case "${1:-}" in
  test) plugin=Plugin/$out/Plugin.dll; port=7001 ;;  # the test plug-in's POS settings name port 7001
  zendenix) plugin=Plugin.ZendeNix/$out/Plugin.ZendeNix.dll ;;
  sailplay) plugin=Plugin.SailPlay/$out/Plugin.SailPlay.dll ;;
  ixtano) plugin="Plugin.Ixtano/$out/Plugin.Ixtano.dll --dir Plugin.Ixtano/$out/run" ;;
  *) echo "usage: $0 test|zendenix|sailplay|ixtano" >&2; exit 2 ;;
esac
exec 3< <(exec sleep infinity)  # the services stand-in runs until its standard input ends
keeper=$!
mono stubs/Services/$out/Services.exe $port <&3 &
services=$!
exec 3<&-
trap 'kill $services $keeper 2>/dev/null' EXIT
sleep 1
mono stubs/FrontHost/$out/FrontHost.exe $plugin
