#!/usr/bin/env bash
# Starts the app as a user would on a phone: the panel-server stand-in (stubs/serve-hosts.sh: port 443, /etc/hosts, as root)
# and then the app on the Android stand-in host (stubs/Host), with the stand-in's certificate trusted (SSL_CERT_FILE).
# Commands one a line on standard input (README.md lists them under stubs/Host: show, tap ID, type ID TEXT, back, ...);
# the screen on standard output; on standard error build errors, serve-hosts.sh's messages, the server's start line
# and its requests, the stand-in's log lines (Android.Util.Log) and the stack traces of failed commands and crashes.
# Arguments go on to the host (--data DIR keeps the app's data between runs).
set -euo pipefail
stubs="$(cd "$(dirname "$0")" && pwd)"
pem=/tmp/panel-server-stand-in.pem
dotnet build "$stubs/Host/Host.csproj" -nologo -v quiet -clp:ErrorsOnly >&2
rm -f "$pem"
"$stubs/serve-hosts.sh" --pem "$pem" >&2 &
server=$!
trap 'kill $server 2>/dev/null || true' EXIT
for _ in $(seq 1 60); do
    [ -s "$pem" ] && (exec 3<>/dev/tcp/127.0.0.1/443) 2>/dev/null && break
    kill -0 $server 2>/dev/null || { echo "start-app: the panel-server stand-in did not start" >&2; exit 1; }
    sleep 1
done
SSL_CERT_FILE="$pem" dotnet "$stubs/Host/bin/Debug/net10.0/AndroidHost.dll" "$@"
