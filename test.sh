#!/usr/bin/env bash
# Builds rootcap and runs its tests against the R2 stand-in (s3rver, see stubs/) on 127.0.0.1.
set -euo pipefail
cd "$(dirname "$0")"

npm ci --prefix stubs
data=$(mktemp -d)
# Started as the installed program itself (not through npx) so that its own process id stops it
stubs/node_modules/.bin/s3rver -d "$data" -a 127.0.0.1 -p 4568 -s --configure-bucket rootcap-test &
s3rver_pid=$!
trap 'kill "$s3rver_pid" 2>/dev/null; rm -rf "$data"' EXIT

for _ in $(seq 100); do
    (echo >/dev/tcp/127.0.0.1/4568) 2>/dev/null && break
    sleep 0.1
done

dotnet test tests/rootcap.Tests
