#!/usr/bin/env bash
# Builds the install folder and runs all tests under Mono, starting pcscd when it is not running;
# the dialog tests show their forms on an Xvfb display.
set -euo pipefail
cd "$(dirname "$0")/.."
bash scripts/pcscd.sh
dotnet build Smartcard.sln
xvfb-run -a dotnet test Smartcard.sln --no-build
