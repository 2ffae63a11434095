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
# AzureXplorer's development key (its PersistenceHelper) beside the SDK's well-known one, by azurite's own account setting;
# a second account, devstoreaccount2, is reached as a cloud account through AzureXplorer's BlobServiceUrl.
export AZURITE_ACCOUNTS="devstoreaccount1:Eby8djF68fZOymErkQaUDKoiSdiMVHT9EHtVF86pTJU9HHzoVc5UWYiRs5R4dw/L4HSREFDoq/CQRLkqfkJDOg==:Eby8vdM02xNOcqFlqUwJPLlmEtlCDXJ1OUzFT50uSRZ6IFsuFq2UVErCz4I6tq/K1SZFPTOtr/KBHBeksoGMGw==;devstoreaccount2:Eby8djF68fZOymErkQaUDKoiSdiMVHT9EHtVF86pTJU9HHzoVc5UWYiRs5R4dw/L4HSREFDoq/CQRLkqfkJDOg=="
start azurite node stubs/servers/AzuriteLegacySigning/azurite.js --silent --location .services/azurite --blobHost 127.0.0.1 --queueHost 127.0.0.1 --tableHost 127.0.0.1
# Amazon S3: moto_server (Python moto, on the machine image); it needs flask_cors, a wheel of which the image holds.
if ! python3 -c "import flask_cors" 2>/dev/null; then
	wheel=$(ls /opt/pypi/files/flask_cors*.whl 2>/dev/null || find / -name 'flask_cors*.whl' -print -quit 2>/dev/null)
	pip install -q --no-index --find-links "$(dirname "$wheel")" flask_cors
fi
start moto moto_server -H 127.0.0.1 -p 10097
# The C# stand-in servers (stubs/servers), each on its own port.
for server in FeedbackServer AzureFilesServer DataLakeServer SimpleDBServer CloudDriveServer AtomTableServer B2Server OneDriveServer GoogleDriveServer GoogleStorageServer TdsServer SqlAzureServer ServiceBusServer ManagementServer; do
	dotnet build stubs/servers/$server/$server.csproj -nologo -v q >/dev/null
done
start feedback mono stubs/servers/FeedbackServer/bin/Debug/FeedbackServer.exe 127.0.0.1:10090 .services/feedback.txt
start azurefiles mono stubs/servers/AzureFilesServer/bin/Debug/AzureFilesServer.exe 127.0.0.1:10004
start datalake mono stubs/servers/DataLakeServer/bin/Debug/DataLakeServer.exe 127.0.0.1:10093 .services/datalake
start simpledb mono stubs/servers/SimpleDBServer/bin/Debug/SimpleDBServer.exe 127.0.0.1:10085
start atomtables mono stubs/servers/AtomTableServer/bin/Debug/AtomTableServer.exe 127.0.0.1:10012 .services/atomtables
start clouddrive mono stubs/servers/CloudDriveServer/bin/Debug/CloudDriveServer.exe 127.0.0.1:10105 .services/clouddrive
start b2 mono stubs/servers/B2Server/bin/Debug/B2Server.exe 127.0.0.1:10005 .services/b2
start onedrive mono stubs/servers/OneDriveServer/bin/Debug/OneDriveServer.exe 127.0.0.1:10104 .services/onedrive
start googledrive mono stubs/servers/GoogleDriveServer/bin/Debug/GoogleDriveServer.exe 127.0.0.1:10119 .services/googledrive
start googlestorage mono stubs/servers/GoogleStorageServer/bin/Debug/GoogleStorageServer.exe 127.0.0.1:10116 local-project=local-secret
start management mono stubs/servers/ManagementServer/bin/Debug/ManagementServer.exe 127.0.0.1:10026 .services/management
start sqlazure mono stubs/servers/SqlAzureServer/bin/Debug/SqlAzureServer.exe 127.0.0.1:10124 .services/sqlazure
start servicebus mono stubs/servers/ServiceBusServer/bin/Debug/ServiceBusServer.exe 127.0.0.1:10125 .services/servicebus
start tds mono stubs/servers/TdsServer/bin/Debug/TdsServer.exe 127.0.0.1:10433 stubs/servers/TdsServer/Sample.sql
for port in 10000 10001 10002 10012 10004 10085 10090 10093 10097 10105 10005 10104 10119 10116 10026 10124 10125 10433; do
	for _ in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 0.2; done
done
