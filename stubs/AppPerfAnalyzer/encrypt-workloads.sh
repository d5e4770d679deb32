#!/bin/sh
# Encrypts the workload descriptions SRC/wN.xml into DEST/wN.dpx as the vendor ships them for 035's ScoreCalculator:
# the UTF-8 text and a NUL, zero-padded to the AES block, AES-256-CBC with a zero IV under the SHA-256 of DpxFile's
# 7-byte secret.
set -e
src=$1 dest=$2
mkdir -p "$dest"
key=$(printf '\175\025\050\340\100\003\370' | openssl dgst -sha256 -hex | sed 's/.*= *//')
for xml in "$src"/w*.xml; do
    name=$(basename "$xml" .xml)
    tmp="$dest/$name.plain"
    { cat "$xml"; printf '\000'; } > "$tmp"
    size=$(wc -c < "$tmp")
    pad=$(( (16 - size % 16) % 16 ))
    [ "$pad" -gt 0 ] && head -c "$pad" /dev/zero >> "$tmp"
    openssl enc -aes-256-cbc -nopad -K "$key" -iv 00000000000000000000000000000000 -in "$tmp" -out "$dest/$name.dpx"
    rm -f "$tmp"
done
