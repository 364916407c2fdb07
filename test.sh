#!/bin/sh
# Builds every part in the solution and runs the tests under Mono (Windows Forms under Xvfb).
set -e
cd "$(dirname "$0")"
dotnet build VelleVio.slnx -nologo -v q
cd bin
# The tests write settings to the registry: Mono keeps it in files, here under a fresh folder.
export MONO_IOMAP=all
export MONO_REGISTRY_PATH="$(mktemp -d)"
export HOME="$MONO_REGISTRY_PATH"
timeout 1200 xvfb-run -a mono xunit/xunit.console.exe VelleVio.Tests.dll -noshadow "$@"
