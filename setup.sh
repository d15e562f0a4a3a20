#!/bin/bash
# Setup, as root: what the programs need from Debian, CUPS with the queue Office printing into
# /tmp/office.pdf as the default printer, the user32 stand-in and the installers' stand-in.
set -e
apt-get update
DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete xvfb xdotool cups cups-filters poppler-utils gcc
grep -q '^FileDevice Yes' /etc/cups/cups-files.conf || echo 'FileDevice Yes' >> /etc/cups/cups-files.conf
pgrep -x cupsd || cupsd
lpadmin -p Office -E -v file:///tmp/office.pdf -m lsb/usr/cupsfilters/Generic-PDF_Printer-PDF.ppd
lpadmin -d Office
gcc -shared -fPIC -o stubs/libuser32.so stubs/user32.c
bash stubs/installers.sh
