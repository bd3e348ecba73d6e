#!/usr/bin/env bash
# Installs what a new machine lacks, builds, starts the stand-in server and runs all the tests.
set -euo pipefail
cd "$(dirname "$0")/.."
if ! command -v mono >/dev/null || ! command -v xvfb-run >/dev/null || ! command -v xauth >/dev/null; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete xvfb xauth >/dev/null
fi
dotnet build tests/RapMan.Tests.csproj -v q -nologo
python3 stubs/server.py 2>/dev/null &
server=$!
trap 'kill $server' EXIT
for i in $(seq 50); do curl -s http://127.0.0.1:8765/imdb/find >/dev/null && break; sleep 0.2; done
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
status=0
xvfb-run -a mono "$runner" tests/bin/Debug/net48/RapMan.Tests.dll -parallel none | tee /tmp/rapman-tests.log || status=$?
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' /tmp/rapman-tests.log |
  awk '{ print $1 - $2 - $3 - $4 " passed, " $2 + $3 " failed, " $4 " skipped" }'
exit $status
