#!/usr/bin/env bash
# The start: builds, runs the content-server stand-in on 127.0.0.1:$CMS_PORT (8765 by default) and the host, whose
# input lines come from this script's standard input; the app's requests reach the stand-in through http_proxy.
set -euo pipefail
cd "$(dirname "$0")/.."
port="${CMS_PORT:-8765}"

if ! build=$(dotnet build Galaxy.slnx -v q -nologo 2>&1); then
    echo "$build" >&2
    exit 1
fi

dotnet stubs/Cms/bin/Debug/net10.0/Cms.dll "$port" >/dev/null </dev/null &
cms=$!
trap 'kill "$cms" 2>/dev/null || true' EXIT
for _ in $(seq 100); do
    (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break
    kill -0 "$cms" 2>/dev/null || { echo "the content-server stand-in did not start on port $port" >&2; exit 1; }
    sleep 0.1
done

env -u no_proxy -u NO_PROXY http_proxy="http://127.0.0.1:$port" dotnet host/bin/Debug/net10.0/Host.dll
