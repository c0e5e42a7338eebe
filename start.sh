#!/usr/bin/env bash
# Starts the app from the launcher on a device whose data folder is $1 (one folder a user), after starting
# the server stand-in when it is not running. Options after the folder: --no-network, --boot.
set -euo pipefail
cd "$(dirname "$0")"
# Mono stops threads with Thread.Abort (RALVONOService.OnDestroy) safely in hybrid suspend mode; on arm64 its
# default mode crashes when the thread aborted is busy.
export MONO_THREADS_SUSPEND=hybrid
[ -f stubs/Launcher/bin/Debug/net48/Launcher.exe ] || dotnet build RALVONO.sln -v q -nologo >/dev/null
if ! (exec 3<>/dev/tcp/localhost/44380) 2>/dev/null; then
  bash stubs/SMSService/start.sh > server.log 2>&1 &
  until grep -q smsservice.asmx server.log; do sleep 0.5; done
fi
exec mono stubs/Launcher/bin/Debug/net48/Launcher.exe "$@"
