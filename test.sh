#!/usr/bin/env bash
# Builds the back end and its tests, then runs every test under Mono (inside Xvfb, so that a test
# can create a Windows Forms control). Ends with one line "N passed, N failed". Arguments go to the
# xunit console runner, e.g. ./test.sh -class BackEnd.Tests.ListTests
set -euo pipefail
cd "$(dirname "$0")"
dotnet build tests/BackEnd.Tests.csproj -v q -nologo
export MONO_IOMAP=all
runner="$(find "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3" -name xunit.console.exe -path '*net48*' | head -n 1)"
log="$(mktemp)"
set +e
xvfb-run -a mono "$runner" tests/bin/Debug/net48/BackEnd.Tests.dll -parallel none -noshadow "$@" | tee "$log"
status=${PIPESTATUS[0]}
set -e
summary="$(grep -E 'Total: [0-9]+' "$log" | tail -n 1)"
rm -f "$log"
total=$(sed -E 's/.*Total: ([0-9]+).*/\1/' <<<"$summary")
failed=$(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<<"$summary")
errors=$(sed -E 's/.*Errors: ([0-9]+).*/\1/' <<<"$summary")
skipped=$(sed -E 's/.*Skipped: ([0-9]+).*/\1/' <<<"$summary")
echo "$((total - failed - skipped)) passed, $((failed + errors)) failed"
exit "$status"
