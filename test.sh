#!/usr/bin/env bash
# Builds everything, starts fresh server stand-ins for the run, runs the tests (xunit on net48, under Mono)
# and stops the servers. The second server lists a server where nothing listens and lets tokens live 2 s.
set -euo pipefail
cd "$(dirname "$0")"
# Mono stops threads with Thread.Abort (RALVONOService.OnDestroy) safely in hybrid suspend mode; on arm64 its
# default mode crashes when the thread aborted is busy.
export MONO_THREADS_SUSPEND=hybrid
dotnet build RALVONO.sln -v q -nologo
export RALVONO_TEST_DIR=$(mktemp -d)
pids=()
trap 'kill "${pids[@]}" 2>/dev/null || true' EXIT
for server in "44380 localhost:44380 3600" "44390 localhost:44390,localhost:44399 2"; do
  set -- $server
  bash stubs/SMSService/start.sh --port $1 --servers $2 --token-lifetime $3 --outbox "$RALVONO_TEST_DIR/outbox$1.txt" \
    > "$RALVONO_TEST_DIR/server$1.log" 2>&1 & pids+=($!)
  until grep -q smsservice.asmx "$RALVONO_TEST_DIR/server$1.log"; do
    kill -0 $! || { cat "$RALVONO_TEST_DIR/server$1.log"; exit 1; }
    sleep 0.5
  done
done
timeout 1500 dotnet test RALVONO.sln --no-build
