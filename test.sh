#!/usr/bin/env bash
# Builds every part and runs every test: bash test.sh
set -euo pipefail
cd "$(dirname "$0")"
dotnet build ProofsAndAlgorithms.sln -nologo -v q -clp:NoSummary
dotnet test tests/Algorithms.Tests/Algorithms.Tests.csproj -nologo -v q --no-build
