#!/bin/bash
# Runs the example against the database of the test command (run ./test.sh first).
set -euo pipefail
cd "$(dirname "$0")"
mariadb -h127.0.0.1 -P3306 -uvipcore -pvipcore vipcore_test < examples/setup.sql
dotnet build examples/Example.csproj -c Release -nologo -v q
mono examples/bin/Release/net48/Example.exe
