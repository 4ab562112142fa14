#!/usr/bin/env bash
# Starts the server stand-in (stubs/Server) on this machine and the app in the host stand-in
# (stubs/Host), which reads the person's commands from standard input. The server stops when the
# host quits. Usage: ./start.sh [DATA_FOLDER]   (a new folder starts fresh, an old one goes on)
set -euo pipefail
cd "$(dirname "$0")"
data=$(realpath -m "${1:-run-data}")
port=${PORT:-7443}
mkdir -p "$data/server" "$data/cert"

# A certificate for 127.0.0.1, which the host trusts as a device trusts an installed certificate.
if [ ! -f "$data/cert/cert.pfx" ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -keyout "$data/cert/key.pem" -out "$data/cert/cert.pem" \
    -days 365 -subj "/CN=127.0.0.1" -addext "subjectAltName=IP:127.0.0.1" 2>/dev/null
  openssl pkcs12 -export -in "$data/cert/cert.pem" -inkey "$data/cert/key.pem" \
    -out "$data/cert/cert.pfx" -passout pass:
fi

dotnet build stubs/Server/Server.csproj -v q -nologo >/dev/null
dotnet build stubs/Host/ZalreTia.Host.csproj -v q -nologo >/dev/null
dotnet stubs/Server/bin/Debug/net10.0/ZalreTia.Server.dll --urls "https://127.0.0.1:$port" \
  --data "$data/server" --cert "$data/cert/cert.pfx" >"$data/server.log" 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
for _ in $(seq 50); do
  (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break
  sleep 0.2
done

export SSL_CERT_FILE="$data/cert/cert.pem"
export ZALRETIA_SERVER_URL_TEMPLATE="https://127.0.0.1:$port/jobsite-{}/api/"
dotnet stubs/Host/bin/Debug/net10.0/ZalreTia.Host.dll --data "$data/app"
