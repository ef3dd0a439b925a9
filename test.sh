#!/usr/bin/env bash
# Builds every part and runs every test: bash test.sh
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build ProofsAndAlgorithms.sln -nologo -v q -clp:NoSummary
status=0
dotnet test tests/Algorithms.Tests/Algorithms.Tests.csproj -nologo -v q --no-build || status=$?
bash tests/Addin.Tests/run.sh || status=$?
exit $status
