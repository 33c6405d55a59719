#!/usr/bin/env bash
# Installs what the machine lacks (Mono, fastcgi-mono-server4, nginx, the PowerShell tool), builds the tool set and runs all tests.
set -euo pipefail
cd "$(dirname "$0")"
if ! command -v mono >/dev/null || ! command -v fastcgi-mono-server4 >/dev/null || ! command -v nginx >/dev/null; then
    apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete mono-fastcgi-server4 nginx-light
fi
[ -x .tools/pwsh/pwsh ] || dotnet tool install PowerShell --version 7.6.10 --tool-path .tools/pwsh
dotnet build VALDATRO.slnx
stubs/HostSite/start.sh
dotnet test VALDATRO.slnx --no-build
