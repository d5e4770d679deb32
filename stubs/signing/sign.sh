#!/bin/sh
# Signs stand-in binaries (which stand in for the vendor's Authenticode-signed binaries) with the stand-in publisher
# certificate: writes a detached PKCS#7 signature FILE.p7s beside each FILE, which the trust provider's stand-in
# (stubs/native/wintrust.c) verifies. Usage: sign.sh FILE...
set -e
dir=$(dirname "$0")
for file in "$@"
do
    openssl cms -sign -binary -md sha256 -nosmimecap -in "$file" -signer "$dir/publisher.crt" -inkey "$dir/publisher.key" \
        -outform DER -out "$file.p7s"
done
