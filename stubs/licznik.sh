#!/usr/bin/env bash
# Stand-in meter line: joins a pseudo-terminal named <port> to the stand-in meter program (stubs/Licznik),
# which answers from <memory file>. A program that opens <port> as its serial port needs
# LD_PRELOAD=stubs/pty/libptyserial.so (see the README). Runs until stopped.
# Usage: stubs/licznik.sh <port> <memory file>
set -euo pipefail
tu=$(cd "$(dirname "$0")" && pwd)
licznik="$tu/Licznik/bin/Debug/net10.0/Licznik"
[ -x "$licznik" ] || dotnet build -v q "$tu/Licznik" >&2
[ -f "$tu/pty/libptyserial.so" ] || gcc -shared -fPIC -o "$tu/pty/libptyserial.so" "$tu/pty/ptyserial.c" -ldl
pamiec=$(realpath "$2")
exec socat PTY,link="$1",raw,echo=0 EXEC:"$licznik $pamiec"
