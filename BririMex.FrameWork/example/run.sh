#!/usr/bin/env bash
# Starts the licence server stand-in and the framework's example (under Xvfb when there is no display).
set -eu
cd "$(dirname "$0")/../.."
dotnet build stubs/LicenseServer/LicenseServer.csproj -v q -nologo
dotnet build BririMex.FrameWork/example/FrameWorkExample.csproj -v q -nologo
export MONO_IOMAP=all
export PRODUCT_LICENSE_SERVER_URL="http://127.0.0.1:${LICENSE_SERVER_PORT:-8733}/ProductLicenseService/ProductLicenseServer.asmx"
mono stubs/LicenseServer/bin/Debug/net48/LicenseServer.exe "${LICENSE_SERVER_PORT:-8733}" &
server=$!
trap 'kill $server' EXIT
sleep 1
if [ -n "${DISPLAY:-}" ]; then run=""; else run="xvfb-run -a"; fi
$run mono BririMex.FrameWork/example/bin/Debug/net48/FrameWorkExample.exe
