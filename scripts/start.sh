#!/usr/bin/env bash
# Starts the example on a sample card: bash scripts/start.sh CARDFILE [READER] [--events]
# Starts pcscd when it is not running, inserts CARDFILE into "Virtual PCD 00 00" and runs the
# example from the install folder (build it first: dotnet build Smartcard.sln).
set -u
cd "$(dirname "$0")/.."
card=$1; shift
bash scripts/pcscd.sh || exit 1
python3 stubs/virtual-card/vcard.py "$card" &
cardpid=$!
# On exit the card is taken out, and pcscd given time to see it go before another start.
trap 'kill $cardpid 2>/dev/null; wait $cardpid 2>/dev/null; sleep 1' EXIT
sleep 1
mono install/CardReaderExample.exe "$@"
