#!/bin/bash
# Starts the plug-in the way the host would: the mailing service stand-in (account demo, password
# geheim) on this machine's ports 8780-8783, then the host program stand-in on the sample database.
# Build first: dotnet build LanviRia.slnx
set -e
cd "$(dirname "$0")/.."
WORK=${WORK:-/tmp/lanviria-demo}
mkdir -p "$WORK"
# a certificate name of its own for each work folder: Mono trusts one certificate per name
[ -f "$WORK/certname" ] || echo "mailservice-$(date +%s).test" > "$WORK/certname"
python3 stubs/mailservice/mailservice.py --http 8780 --https 8783 --tcp 8781 --tls 8782 --work "$WORK" \
    --account demo:geheim:1:1000 --pace 2 --cert-name "$(cat "$WORK/certname")" > "$WORK/service.log" 2>&1 &
SERVICE=$!
trap 'kill $SERVICE' EXIT
until grep -q "mailservice ready" "$WORK/service.log"; do sleep 0.2; done
cert-sync --quiet --user "$WORK/cert.pem"
export PATH="$PWD/stubs/browser:$PATH" MONO_IOMAP=all XDG_OPEN_DIR="$WORK/pages"
RUN=""
if [ -z "$DISPLAY" ]; then RUN="xvfb-run -a"; fi
$RUN mono stubs/Host/bin/Debug/net48/Host.exe "$WORK/host.db"
