#!/usr/bin/env bash
# Starts the stand-in services on 127.0.0.1 (or stops them with "stop"); logs and data under .services/.
set -euo pipefail
cd "$(dirname "$0")/.."
mkdir -p .services
if [ "${1:-}" = stop ]; then
	for pid in .services/*.pid; do [ -e "$pid" ] && kill "$(cat "$pid")" 2>/dev/null || true; rm -f "$pid"; done
	exit 0
fi
start() { # name, command...
	local name=$1; shift
	nohup "$@" > ".services/$name.log" 2>&1 &
	echo $! > ".services/$name.pid"
}
[ -d node_modules/azurite ] || npm install --no-audit --no-fund --silent
# AzureXplorer's development key (018 PersistenceHelper) beside the SDK's well-known one, by azurite's own account setting.
export AZURITE_ACCOUNTS="devstoreaccount1:Eby8djF68fZOymErkQaUDKoiSdiMVHT9EHtVF86pTJU9HHzoVc5UWYiRs5R4dw/L4HSREFDoq/CQRLkqfkJDOg==:Eby8vdM02xNOcqFlqUwJPLlmEtlCDXJ1OUzFT50uSRZ6IFsuFq2UVErCz4I6tq/K1SZFPTOtr/KBHBeksoGMGw=="
start azurite node_modules/.bin/azurite --silent --location .services/azurite --blobHost 127.0.0.1 --queueHost 127.0.0.1 --tableHost 127.0.0.1
for port in 10000 10001 10002; do
	for _ in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 0.2; done
done
