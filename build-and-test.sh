#!/usr/bin/env bash
# Builds every part (TalraRo.sln) and runs every test project under Mono and Xvfb.
# The stand-in services must be running: stubs/start-services.sh starts them.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build TalraRo.sln -nologo -v minimal
runner=$(ls -d ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48)/xunit.console.exe
# The tests write the Mono registry and settings files: keep them in a home of their own.
test_home=$(mktemp -d)
status=0
shopt -s nullglob
for dll in tests/*/bin/Debug/*.Tests.dll; do
	echo "== $dll"
	HOME=$test_home xvfb-run -a mono "$runner" "$dll" -noshadow || status=1
done
exit $status
