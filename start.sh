#!/usr/bin/env bash
# Starts the map view API with what it needs: RabbitMQ, the backend and identity stand-in
# (stubs/BackendStandIn, http://localhost:5090), then the API itself (http://localhost:5080).
set -euo pipefail
cd "$(dirname "$0")"

rabbitmq-diagnostics -q ping >/dev/null 2>&1 || rabbitmq-server -detached
until rabbitmq-diagnostics -q ping >/dev/null 2>&1; do sleep 2; done

dotnet build Ixdalin.MapView.slnx
dotnet run --no-build --project stubs/BackendStandIn &
stand_in=$!
trap 'kill $stand_in 2>/dev/null' EXIT
until curl -sf http://localhost:5090/.well-known/openid-configuration >/dev/null; do sleep 1; done

cd src && dotnet run --no-build
