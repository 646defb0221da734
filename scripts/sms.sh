#!/usr/bin/env bash
# Starts the SMS gateway stand-in (stubs/SmsGateway) in the background at the address that
# src/appsettings.json names under SmsGateway:Url, unless something already answers there.
set -euo pipefail
cd "$(dirname "$0")/.."

url=$(grep -A1 '"SmsGateway"' src/appsettings.json | sed -n 's/.*"Url": *"\([^"]*\)".*/\1/p')
hostport=${url#*://}; hostport=${hostport%%/*}
host=${hostport%:*}; port=${hostport##*:}

escucha() { (exec 3<>"/dev/tcp/$host/$port") 2>/dev/null; }

if ! escucha; then
    dotnet build stubs/SmsGateway -v q -nologo >/dev/null
    nohup dotnet run --no-build --project stubs/SmsGateway -- --urls "http://$hostport" >/tmp/sms-gateway.log 2>&1 &
    for _ in $(seq 60); do escucha && break; sleep 1; done
fi
escucha && echo "SMS gateway stand-in ready at $url"
