#!/usr/bin/env bash
# Builds the add-in, its package and the stand-ins in stubs/, then runs the add-in's tests under
# Mono with xunit's console runner. Run from anywhere; exits non-zero when a test fails.
set -euo pipefail
cd "$(dirname "$0")/../.."

project=tests/Addin.Tests/Addin.Tests.csproj
dotnet build "$project" -nologo -v quiet
packages=$(dotnet msbuild "$project" -nologo -getProperty:NuGetPackageRoot)
results=$(mktemp -d)
trap 'rm -rf "$results"' EXIT

status=0
(cd tests/Addin.Tests/bin/Debug/net48 && mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
    Addin.Tests.dll -noshadow -xml "$results/results.xml") || status=$?

total=$(grep -o 'total="[0-9]*"' "$results/results.xml" | head -1 | tr -dc 0-9)
failed=$(grep -o 'failed="[0-9]*"' "$results/results.xml" | head -1 | tr -dc 0-9)
skipped=$(grep -o 'skipped="[0-9]*"' "$results/results.xml" | head -1 | tr -dc 0-9)
echo "addin: $((total - failed - skipped)) passed, $failed failed, $skipped skipped"
exit $status
