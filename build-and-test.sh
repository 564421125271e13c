#!/usr/bin/env bash
# Builds the solution (every part, the stand-ins, the example programs and the tests) and runs the tests
# under Mono, with a virtual display for the forms.
set -uo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build SYREDOR.slnx -nologo -v q || exit 1
runner=~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe
cd tests/bin
xvfb-run -a mono "$runner" SYREDOR.Tests.dll -parallel none 2>&1 | tee ../../test-output.txt
status=${PIPESTATUS[0]}
cd ../..
summary=$(grep -E "Total: [0-9]+" test-output.txt | tail -1)
total=$(sed -E 's/.*Total: ([0-9]+).*/\1/' <<<"$summary")
failed=$(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<<"$summary")
errors=$(sed -E 's/.*Errors: ([0-9]+).*/\1/' <<<"$summary")
echo "$((total - failed)) passed, $((failed + errors)) failed"
exit $status
