#!/usr/bin/env bash
# Starts s3rver (for Amazon S3) and BrilaTo's example host on 127.0.0.1.
set -eu
cd "$(dirname "$0")/../.."
[ -d stubs/s3/node_modules/s3rver ] || npm ci --prefix stubs/s3 --no-audit --no-fund
dotnet build BririMex.BrilaTo/example/BrilaToExample.csproj -v q -nologo
export MONO_IOMAP=all
export BRILATO_EXAMPLE_PORT="${BRILATO_EXAMPLE_PORT:-8090}"
export BRILATO_LOG_FOLDER="${BRILATO_LOG_FOLDER:-$PWD/.exampledata/logs}"
export AS3_SERVICE_URL="http://127.0.0.1:${S3_PORT:-4568}"
mkdir -p .exampledata/s3 "$BRILATO_LOG_FOLDER"
stubs/s3/node_modules/.bin/s3rver -d .exampledata/s3 -a 127.0.0.1 -p "${S3_PORT:-4568}" --silent &
s3=$!
trap 'kill $s3' EXIT
mono BririMex.BrilaTo/example/bin/Debug/net48/BrilaToExample.exe
