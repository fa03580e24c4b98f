#!/usr/bin/env bash
# Starts the loyalty API stand-in on 127.0.0.1:5080, then the phone stand-in, which launches the app.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build stubs/WeltaRioApi/WeltaRioApi.csproj -v q -nologo
dotnet build stubs/Device/Device.csproj -v q -nologo
mkdir -p run
dotnet stubs/WeltaRioApi/bin/Debug/net10.0/WeltaRioApi.dll --port 5080 > run/api.log 2>&1 &
API=$!
trap 'kill $API 2>/dev/null || true' EXIT
until (exec 3<>/dev/tcp/127.0.0.1/5080) 2>/dev/null; do sleep 0.2; done
export LOYALTYAPP_API_URL=http://127.0.0.1:5080/ LOYALTYAPP_FACEBOOK_GRAPH_URL=http://127.0.0.1:5080/ MELREVIO_ERRORHANDLER_URL=http://127.0.0.1:5080/
dotnet stubs/Device/bin/Debug/net10.0/Device.dll --data run/device
