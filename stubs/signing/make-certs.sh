#!/bin/sh
# Makes the stand-in code-signing certificates (stand in for Torritix's publisher certificate and the public root
# that issued it): root.crt, the anchor that only the trust provider's stand-in (stubs/native/wintrust.c) trusts,
# and publisher.crt/publisher.key (CN=Torritix Inc.), which sign.sh uses. They sign stand-in binaries only.
# The root's key is thrown away once the publisher certificate is issued.
set -e
cd "$(dirname "$0")"
tmp=$(mktemp -d)
trap 'rm -rf "$tmp"' EXIT

openssl req -x509 -newkey rsa:2048 -nodes -days 36500 -keyout "$tmp/root.key" -out root.crt \
    -subj "/O=RalveZa stand-ins/CN=RalveZa Stand-in Code Signing Root" \
    -addext "basicConstraints=critical,CA:TRUE" -addext "keyUsage=critical,keyCertSign,cRLSign"
openssl req -newkey rsa:2048 -nodes -keyout publisher.key -out "$tmp/publisher.csr" -subj "/O=Torritix Inc./CN=Torritix Inc."
printf 'basicConstraints=critical,CA:FALSE\nkeyUsage=critical,digitalSignature\nextendedKeyUsage=codeSigning\n' > "$tmp/ext"
openssl x509 -req -in "$tmp/publisher.csr" -CA root.crt -CAkey "$tmp/root.key" -set_serial 0x$(openssl rand -hex 8) \
    -days 36500 -extfile "$tmp/ext" -out publisher.crt
