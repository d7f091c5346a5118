#!/bin/sh
# Builds everything, then runs all tests under Xvfb in a network namespace of their own, with
# lo up, multicast on and a 224.0.0.0/4 route on lo (../shared/NOTES.md, "Network rule"); the
# route names 127.0.0.1 as its source, as without it multicast arrives from 0.0.0.0 here. The
# settings file (/usr/share/EasyMessenger.ini under Mono) is written to a throwaway overlay.
set -e
cd "$(dirname "$0")"
dotnet build EasyMessenger.sln
export MONO_IOMAP=all
scratch=$(mktemp -d)
trap 'rm -rf "$scratch"' EXIT
mkdir "$scratch/up" "$scratch/work" "$scratch/tmp"
export TMPDIR="$scratch/tmp"
unshare -n -m sh -c "ip link set lo up && ip link set lo multicast on && ip route add 224.0.0.0/4 dev lo src 127.0.0.1 &&
  mount -t overlay overlay -o lowerdir=/usr/share,upperdir=$scratch/up,workdir=$scratch/work /usr/share &&
  exec xvfb-run -a dotnet test --no-build EasyMessenger.sln"
