#!/usr/bin/env bash
# Builds everything and runs all tests (under Xvfb, as WinForms needs a display).
set -eu
cd "$(dirname "$0")"
export MONO_IOMAP=all
export MONO_EVENTLOG_TYPE="local:$PWD/.eventlog"
mkdir -p .eventlog
xvfb-run -a dotnet test tests/BririMex.Tests.csproj
