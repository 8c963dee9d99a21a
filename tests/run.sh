#!/bin/bash
# Builds everything and runs all tests under Xvfb. The serial tests open a pseudo-terminal with
# Mono's SerialPort, which needs the stand-in stubs/ptyioctl.c preloaded.
set -e
cd "$(dirname "$0")/.."
gcc -shared -fPIC -o stubs/libptyioctl.so stubs/ptyioctl.c -ldl
LD_PRELOAD="$PWD/stubs/libptyioctl.so" MONO_IOMAP=all xvfb-run -a dotnet test tests/Olcus.Tests.csproj "$@"
