#!/usr/bin/env bash
# Brings up what the tests need (MariaDB with the schema, the SMS gateway stand-in), builds and runs
# the tests, and ends with the line "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")/.."
scripts/db.sh || exit 1
scripts/sms.sh || exit 1
salida=$(mktemp)
dotnet test tests/Api.Tests 2>&1 | tee "$salida"
estado=${PIPESTATUS[0]}
resumen=$(grep -E '(Passed|Failed)! +- ' "$salida" | tail -1)
pasaron=$(sed -n 's/.*Passed: *\([0-9]*\).*/\1/p' <<<"$resumen")
fallaron=$(sed -n 's/.*Failed: *\([0-9]*\),.*/\1/p' <<<"$resumen")
echo "${pasaron:-0} passed, ${fallaron:-0} failed"
[ "$estado" -eq 0 ] && [ "${pasaron:-0}" -gt 0 ]
