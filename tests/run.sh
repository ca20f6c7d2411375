#!/bin/bash
# Builds everything (the tests project references every project) and runs the tests under Mono,
# inside Xvfb when there is no display. Ends with the line "N passed, N failed".
set -u
cd "$(dirname "$0")/.."
dotnet build tests/Tests.csproj -nologo -v q || exit 1
export MONO_IOMAP=all
rm -f out/tests/TestResult.xml
runner=$(ls ~/.nuget/packages/nunit.consolerunner/*/tools/nunit3-console.exe | tail -n 1)
x=""; [ -n "${DISPLAY:-}" ] || x="xvfb-run -a"
# The run's output goes through a file, so a server that a failed test left running cannot hold
# this script's output open; such servers are ended afterwards.
$x mono "$runner" out/tests/Tests.dll --inprocess --noheader --result=out/tests/TestResult.xml "$@" \
	> out/tests/run.log 2>&1 < /dev/null
rc=$?
cat out/tests/run.log
pkill -f "$(pwd)/stubs/" ; pkill -f "aiosmtpd -n -l 127.0.0.1:"
line=$(grep -o '<test-run [^>]*>' out/tests/TestResult.xml 2>/dev/null | head -n 1)
passed=$(echo "$line" | sed -n 's/.* passed="\([0-9]*\)".*/\1/p')
failed=$(echo "$line" | sed -n 's/.* failed="\([0-9]*\)".*/\1/p')
echo "${passed:-0} passed, ${failed:-0} failed"
[ "$rc" = 0 ] && [ "${failed:-1}" = 0 ] && [ "${passed:-0}" != 0 ]
