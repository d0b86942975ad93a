#!/usr/bin/env bash
# Builds everything, starts the stand-in services on 127.0.0.1 and runs all tests
# (under Xvfb, as WinForms needs a display).
set -eu
cd "$(dirname "$0")"
export MONO_IOMAP=all
export MONO_EVENTLOG_TYPE="local:$PWD/.eventlog"
export LICENSE_SERVER_PORT="${LICENSE_SERVER_PORT:-8733}"
export PRODUCT_LICENSE_SERVER_URL="http://127.0.0.1:$LICENSE_SERVER_PORT/ProductLicenseService/ProductLicenseServer.asmx"
mkdir -p .eventlog
dotnet build stubs/LicenseServer/LicenseServer.csproj -v q -nologo
mono stubs/LicenseServer/bin/Debug/net48/LicenseServer.exe "$LICENSE_SERVER_PORT" > .eventlog/license-server.log &
server=$!
trap 'kill $server' EXIT
until (exec 3<>/dev/tcp/127.0.0.1/$LICENSE_SERVER_PORT) 2>/dev/null; do sleep 0.2; done
xvfb-run -a dotnet test tests/BririMex.Tests.csproj
