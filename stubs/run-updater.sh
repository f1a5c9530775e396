#!/usr/bin/env bash
# Lays the updater out as it is deployed, beside the maker, and starts it against the stand-in
# update server (stubs/UpdateServer) on 127.0.0.1.
# Usage: bash stubs/run-updater.sh [installed version] [server's version]   (1.0.0 and 1.1.0)
# DEPLOY_DIR (default /tmp/czmaker-deploy) receives app/ (updater and maker) and package/.
set -e
cd "$(dirname "$0")/.."
installed=${1:-1.0.0}
offered=${2:-1.1.0}
out=${DEPLOY_DIR:-/tmp/czmaker-deploy}
rm -rf "$out"
mkdir -p "$out/package"
dotnet build 002_GeneralUpdater/src -o "$out/app"
dotnet build 001_IxbeMex/src -o "$out/app" -p:Version="$installed"
# On Windows the maker's executable is CZMaker.exe; here a copy of the maker's assembly stands for
# it, so the updater reads the installed version from its file version.
cp "$out/app/CZMaker.dll" "$out/app/CZMaker.exe"
chmod +x "$out/app/CZMaker.exe"
# The package is the files of the maker and its stand-ins built at the server's version; its CZMaker.exe is a start
# script, which the updater can start on Linux after the update.
dotnet build 001_IxbeMex/src -o "$out/new" -p:Version="$offered"
cp "$out/new"/{CZMaker,GroupBox,Projektanker}.* "$out/package/"
printf '#!/bin/sh\nexec dotnet "$(dirname "$0")/CZMaker.dll" "$@"\n' > "$out/package/CZMaker.exe"
chmod +x "$out/package/CZMaker.exe"
dotnet build stubs/UpdateServer -o "$out/server"
dotnet "$out/server/UpdateServer.dll" "$offered" "$out/package" 5080 &
server=$!
trap 'kill $server' EXIT
sleep 1
GENERALUPDATER_SERVER=http://127.0.0.1:5080 dotnet "$out/app/GeneralUpdater.dll"
