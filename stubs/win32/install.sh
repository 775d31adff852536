#!/usr/bin/env bash
# Builds the Windows device-call stand-in into the folder given (where Rentalor.Devices.dll is) and
# writes the Mono dllmap beside that assembly, so its setupapi, hid and kernel32 calls reach it.
set -euo pipefail
out=$(cd "${1:?usage: install.sh OUTPUT_FOLDER}" && pwd)
gcc -shared -fPIC -O2 -Wall -o "$out/libwin32stub.so" "$(dirname "$0")/win32.c"
cat > "$out/Rentalor.Devices.dll.config" <<CONFIG
<configuration>
  <dllmap dll="i:setupapi.dll" target="$out/libwin32stub.so" />
  <dllmap dll="i:hid.dll" target="$out/libwin32stub.so" />
  <dllmap dll="i:kernel32.dll" target="$out/libwin32stub.so" />
</configuration>
CONFIG
