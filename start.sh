#!/usr/bin/env bash
# Starts the example host with the plug-in and the stand-ins it needs. Usage: ./start.sh [ModuleName]
set -euo pipefail
cd "$(dirname "$0")"
# The local database: the SQL Server stand-in over PostgreSQL, loaded fresh from db/.
stubs/SqlServer/start.sh db 14330
# The services stand-in (web API and central database, update server, tax/insurance/payment services).
stubs/Services/start.sh
dotnet build example/ExampleHost.csproj -v q -nologo
cd example/bin/Debug/net48
# The plug-in names its files with Windows separators (StartupPath + "\\x.cfg"); Mono maps them.
export MONO_IOMAP=all
exec mono ExampleHost.exe "$@"
