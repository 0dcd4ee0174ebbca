#!/usr/bin/env bash
# Builds everything and runs the tests; WPF's managed assemblies are first made loadable here.
set -euo pipefail
cd "$(dirname "$0")/.."
bash tests/wpf-on-linux/install.sh
dotnet test MetaPiping.sln
