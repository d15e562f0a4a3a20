#!/bin/bash
# Setup, as root: what the programs need from Debian.
set -e
apt-get update
DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete xvfb xdotool
bash stubs/installers.sh
