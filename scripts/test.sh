#!/usr/bin/env bash
# Installs what this machine lacks, builds every project, starts the programs on a fresh
# RUN_DIR with the stand-ins they need, runs all the tests, stops the programs, and ends with
# the line "N passed, N failed".
set -uo pipefail
ROOT=$(cd "$(dirname "$0")/.." && pwd)
# "yo" in the run folder's own name, as a user's folder may have, checks that the page derives
# the image folder from the site's folder alone.
export RUN_DIR=${RUN_DIR:-$(mktemp -d /tmp/yo-backend-test.XXXXXX)}
export MONO_IOMAP=all

need=()
command -v mono > /dev/null || need+=(mono-complete)
command -v fastcgi-mono-server4 > /dev/null || need+=(mono-fastcgi-server4)
command -v nginx > /dev/null || need+=(nginx)
command -v sqlite3 > /dev/null || need+=(sqlite3)
/usr/bin/python3 -c "import aiosmtpd" 2> /dev/null || need+=(python3-aiosmtpd)
if [ ${#need[@]} -gt 0 ]; then
    apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${need[@]}" > /dev/null || exit 1
fi

"$ROOT/scripts/backend.sh" build || exit 1
for port in 14330 8732 8733 8080 9000 2525; do
    if (echo > "/dev/tcp/127.0.0.1/$port") 2> /dev/null; then
        echo "port $port is taken: stop what runs there (scripts/backend.sh stop) first" >&2; exit 1
    fi
done
trap '"$ROOT/scripts/backend.sh" stop' EXIT
"$ROOT/scripts/backend.sh" start-chat && "$ROOT/scripts/backend.sh" start-site || exit 1

packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
runner="$packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
mono "$runner" "$ROOT/tests/Backend.Tests/bin/Debug/net48/Backend.Tests.dll" -noshadow -xml "$RUN_DIR/results.xml"
/usr/bin/python3 - "$RUN_DIR/results.xml" <<'PY'
import sys, xml.etree.ElementTree as ET
try:
    a = ET.parse(sys.argv[1]).getroot().find("assembly")
    total, failed = int(a.get("total")), int(a.get("failed")) + int(a.get("errors", 0))
except Exception:
    total, failed = 0, 1
print(f"{total - failed - int(a.get('skipped', 0)) if total else 0} passed, {failed} failed")
sys.exit(1 if failed or not total else 0)
PY
