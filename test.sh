#!/usr/bin/env bash
# Builds everything, starts the stand-in services on 127.0.0.1 (the licence server and s3rver for
# Amazon S3) and runs all tests (under Xvfb, as WinForms needs a display).
set -eu
cd "$(dirname "$0")"
export MONO_IOMAP=all
export MONO_EVENTLOG_TYPE="local:$PWD/.testdata/eventlog"
export BRILATO_LOG_FOLDER="$PWD/.testdata/logs"
export LICENSE_SERVER_PORT="${LICENSE_SERVER_PORT:-8733}"
export PRODUCT_LICENSE_SERVER_URL="http://127.0.0.1:$LICENSE_SERVER_PORT/ProductLicenseService/ProductLicenseServer.asmx"
export S3_PORT="${S3_PORT:-4568}"
export AS3_SERVICE_URL="http://127.0.0.1:$S3_PORT"
rm -rf .testdata && mkdir -p .testdata/eventlog .testdata/logs .testdata/s3
[ -d stubs/s3/node_modules/s3rver ] || npm ci --prefix stubs/s3 --no-audit --no-fund
dotnet build stubs/LicenseServer/LicenseServer.csproj -v q -nologo
mono stubs/LicenseServer/bin/Debug/net48/LicenseServer.exe "$LICENSE_SERVER_PORT" > .testdata/license-server.log &
server=$!
stubs/s3/node_modules/.bin/s3rver -d .testdata/s3 -a 127.0.0.1 -p "$S3_PORT" --silent &
s3=$!
trap 'kill $server $s3' EXIT
for port in "$LICENSE_SERVER_PORT" "$S3_PORT"; do
  until (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null; do sleep 0.2; done
done
xvfb-run -a dotnet test tests/BririMex.Tests.csproj
