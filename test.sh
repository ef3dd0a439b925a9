#!/usr/bin/env bash
# Builds every part and runs every test: bash test.sh
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build ProofsAndAlgorithms.sln -nologo -v q -clp:NoSummary
out=$(mktemp)
trap 'rm -f "$out"' EXIT
status=0
dotnet test tests/Algorithms.Tests/Algorithms.Tests.csproj -nologo -v q --no-build 2>&1 | tee "$out" || status=$?
bash tests/Addin.Tests/run.sh 2>&1 | tee -a "$out" || status=$?
passed=$(( $(grep -oE 'Passed: +[0-9]+' "$out" | grep -oE '[0-9]+' | paste -sd+ - || echo 0) + $(grep -oE '^addin: [0-9]+ passed' "$out" | grep -oE '[0-9]+' || echo 0) ))
failed=$(( $(grep -oE 'Failed: +[0-9]+' "$out" | grep -oE '[0-9]+' | paste -sd+ - || echo 0) + $(grep -oE ', [0-9]+ failed' "$out" | grep -oE '[0-9]+' || echo 0) ))
echo "tests: $passed passed, $failed failed"
exit $status
