#!/usr/bin/env bash
# Serves the panel-server stand-in (stubs/PanelServer, the panel REST and event-log servers) for a run of the app:
# maps rest.demo.example and rest.euro.example to 127.0.0.1 in /etc/hosts when missing and serves on port 443
# (runs are as root). Arguments go on to the server (--data FILE, --pem FILE, --port N); see README.md.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
for host in rest.demo.example rest.euro.example; do
    if ! grep -qE "^[^#]*[[:space:]]${host//./\\.}([[:space:]]|$)" /etc/hosts; then
        echo "127.0.0.1 $host" >> /etc/hosts
        echo "serve-hosts: mapped $host to 127.0.0.1 in /etc/hosts"
    fi
done
dotnet build "$here/PanelServer/PanelServer.csproj" -nologo -v quiet -clp:ErrorsOnly -clp:NoSummary
exec dotnet "$here/PanelServer/bin/Debug/net10.0/PanelServer.dll" "$@"
