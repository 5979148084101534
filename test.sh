#!/bin/bash
# Installs what is missing, builds, and runs the tests (xunit under Mono).
set -e
cd "$(dirname "$0")"
bash install.sh
dotnet test tests
