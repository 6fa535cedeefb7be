#!/bin/bash
# Stand-in of the PC exchange program: the PC's side of the status files in the device's Download folder.
d=$1
for i in $(seq 300); do [ -f "$d/StatusPC.txt" ] && break; sleep 0.1; done
[ -f "$d/StatusPC.txt" ] || { echo "the device offers no database" >&2; exit 1; }
touch "$d/StatusPC1.txt"
cp "$d/BranoNoDatabase3.5v4.db" "$2" && touch "$d/StatusPC2.txt" "$d/StatusPC4.txt"
[ -z "$3" ] || cp "$3" "$d/BranoNoDatabase3.5v4.db"
touch "$d/StatusPC5.txt"
