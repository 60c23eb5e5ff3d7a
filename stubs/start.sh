#!/usr/bin/env bash
# Starts the lookups service stand-in (stubs/LookupsApi) on this machine, then the phone stand-in
# (stubs/Device) against it; the service stops when the phone stand-in ends.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build LookupsApi -nologo -v q >&2
dotnet build Device -nologo -v q >&2
api="${LOOKUPS_API:-http://127.0.0.1:5080/}"
(cd LookupsApi && exec dotnet bin/Debug/net10.0/LookupsApi.dll --urls "${api%/}") >/dev/null 2>&1 &
service=$!
trap 'kill $service 2>/dev/null' EXIT
for _ in $(seq 50); do curl -fs "${api}api/countries" >/dev/null 2>&1 && break; sleep 0.2; done
LOOKUPS_API="$api" dotnet Device/bin/Debug/net10.0/Device.dll
