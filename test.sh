#!/usr/bin/env bash
# Builds everything and runs the tests (xunit on net48, under Mono).
set -euo pipefail
cd "$(dirname "$0")"
dotnet test RALVONO.sln
