#!/usr/bin/env bash
# Prepares this machine for the app and its stand-ins (run as root; idempotent):
# - Debian's libgdiplus (System.Drawing on Linux), gcc and libssl-dev (stubs/OpenSslLib), curl
#   (start.sh waits for the API stand-in with it);
# - the user's Documents folder, which Windows always has (the app writes its log zips there);
# - the media server's self-signed certificate for 127.0.0.1 (stubs/ApiServer serves chunks and
#   files over HTTPS with it), made trusted by this machine, so the app's own certificate checks
#   pass unchanged.
set -euo pipefail

need=()
dpkg -s libgdiplus >/dev/null 2>&1 || need+=(libgdiplus)
dpkg -s libssl-dev >/dev/null 2>&1 || need+=(libssl-dev)
command -v gcc >/dev/null 2>&1 || need+=(gcc)
command -v openssl >/dev/null 2>&1 || need+=(openssl)
command -v curl >/dev/null 2>&1 || need+=(curl)
command -v pdftotext >/dev/null 2>&1 || need+=(poppler-utils) # the tests read PDF text with it
if [ ${#need[@]} -gt 0 ]; then
  export DEBIAN_FRONTEND=noninteractive
  apt-get update
  apt-get install -y "${need[@]}"
fi

mkdir -p "$HOME/Documents"

cert_dir="${APISERVER_CERT_DIR:-/var/lib/lantavia-media}"
if [ ! -f "$cert_dir/cert.pem" ] || [ ! -f "$cert_dir/key.pem" ]; then
  mkdir -p "$cert_dir"
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=127.0.0.1" \
    -addext "subjectAltName=IP:127.0.0.1,DNS:localhost" \
    -keyout "$cert_dir/key.pem" -out "$cert_dir/cert.pem" 2>/dev/null
fi
if ! cmp -s "$cert_dir/cert.pem" /usr/local/share/ca-certificates/lantavia-media.crt; then
  cp "$cert_dir/cert.pem" /usr/local/share/ca-certificates/lantavia-media.crt
  update-ca-certificates >/dev/null
fi
