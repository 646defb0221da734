#!/usr/bin/env bash
# Starts everything the API needs (MariaDB with the schema, the SMS gateway stand-in), then the API
# itself on ports 5000 and 5001.
set -euo pipefail
cd "$(dirname "$0")/.."
scripts/db.sh
scripts/sms.sh
exec dotnet run --project src/Api.csproj
