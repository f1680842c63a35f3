#!/usr/bin/env bash
# Starts pcscd (with Debian's vpcd virtual reader driver) when it is not running, and waits for it.
if ! pgrep -x pcscd >/dev/null; then
  pcscd || exit 1
fi
for _ in $(seq 50); do
  [ -S /run/pcscd/pcscd.comm ] && exit 0
  sleep 0.2
done
echo "pcscd did not start" >&2
exit 1
