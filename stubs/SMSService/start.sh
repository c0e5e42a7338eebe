#!/usr/bin/env bash
# Starts the stand-in of the server smsservice.asmx. Makes a self-signed certificate for localhost once for
# this user (one for every checkout: cert-sync keeps only the certificates it is given), trusts it for Mono,
# then runs the server; its settings (see Program.cs) may follow on the command line.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
cert="${XDG_CONFIG_HOME:-$HOME/.config}/ralvono-smsservice"
if [ ! -f "$cert/localhost.pfx" ]; then
  mkdir -p "$cert"
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj /CN=localhost -addext subjectAltName=DNS:localhost \
    -keyout "$cert/localhost.key" -out "$cert/localhost.crt" 2>/dev/null
  openssl pkcs12 -export -passout pass:localhost -inkey "$cert/localhost.key" -in "$cert/localhost.crt" -out "$cert/localhost.pfx"
fi
cert-sync --user "$cert/localhost.crt" >/dev/null
[ -f "$here/bin/Debug/net10.0/SMSService.dll" ] || dotnet build "$here/SMSService.csproj" -v q >/dev/null
exec dotnet "$here/bin/Debug/net10.0/SMSService.dll" --cert "$cert/localhost.pfx" --cert-password localhost \
  --users "$here/users.txt" --outbox "$here/outbox.txt" "$@"
