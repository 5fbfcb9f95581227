#!/usr/bin/env bash
# Starts the example host with the plug-in and the stand-ins it needs. Usage: ./start.sh [ModuleName]
set -euo pipefail
cd "$(dirname "$0")"
dotnet build example/ExampleHost.csproj -v q -nologo
cd example/bin/Debug/net48
exec mono ExampleHost.exe "$@"
