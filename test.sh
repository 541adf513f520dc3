#!/bin/bash
# Builds the library and its tests, prepares the test database and runs every test under Mono.
set -euo pipefail
cd "$(dirname "$0")"
db/setup.sh
dotnet build tests/Tests.csproj -c Release -nologo -v q
RUNNER=$(ls -d "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe)
mono "$RUNNER" tests/bin/Release/net48/Tests.dll -parallel none -noshadow "$@"
