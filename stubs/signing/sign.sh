#!/bin/sh
# Signs stand-in binaries (which stand in for the vendor's Authenticode-signed binaries) with the stand-in publisher
# certificate: writes a detached PKCS#7 signature FILE.p7s beside each FILE, which the trust provider's stand-in
# (stubs/native/wintrust.c) verifies. Usage: sign.sh FILE...
# With -e the signature goes into the file itself, as Authenticode signs a CAB: appended, then its length (4 bytes,
# little-endian) and "P7SE". Usage: sign.sh -e FILE...
set -e
dir=$(dirname "$0")
embed=
[ "$1" = "-e" ] && embed=1 && shift
for file in "$@"
do
    openssl cms -sign -binary -md sha256 -nosmimecap -in "$file" -signer "$dir/publisher.crt" -inkey "$dir/publisher.key" \
        -outform DER -out "$file.p7s"
    if [ -n "$embed" ]
    then
        length=$(wc -c < "$file.p7s")
        cat "$file.p7s" >> "$file"
        printf "$(printf '\\%03o\\%03o\\%03o\\%03o' $((length & 255)) $((length >> 8 & 255)) $((length >> 16 & 255)) $((length >> 24 & 255)))P7SE" >> "$file"
        rm "$file.p7s"
    fi
done
