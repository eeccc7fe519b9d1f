#!/usr/bin/env bash
# Starts the Device Dashboard with its devices: the device simulator on pseudo-terminals (an
# Inverse3, a wireless-handle dongle, an unsupported device) and one port whose open fails, the
# device-name server, then the dashboard. What it started is stopped when the dashboard ends.
set -euo pipefail
cd "$(dirname "$0")/../.."

command -v socat >/dev/null || { echo "The simulated devices need socat: apt-get install socat" >&2; exit 1; }
for project in stubs/DeviceSimulator stubs/DeviceNameServer examples/DeviceDashboard; do
    dotnet build "$project" -nologo -v quiet >/dev/null
done

simulator="dotnet $PWD/stubs/DeviceSimulator/bin/Debug/net10.0/DeviceSimulator.dll"
pids=()
links=(/dev/ttyACM0 /dev/ttyACM1 /dev/ttyACM2 /dev/ttyUSB0)
stop() {
    kill "${pids[@]}" 2>/dev/null || true
    wait 2>/dev/null || true
    rm -f "${links[@]}"
}
trap stop EXIT

socat PTY,link=/dev/ttyACM0,raw,echo=0 EXEC:"$simulator inverse3 1024" 2>/dev/null & pids+=($!)
socat PTY,link=/dev/ttyACM1,raw,echo=0 EXEC:"$simulator handle 77" 2>/dev/null & pids+=($!)
socat PTY,link=/dev/ttyACM2,raw,echo=0 EXEC:"$simulator unsupported 500" 2>/dev/null & pids+=($!)
# A port that is listed but cannot be opened.
ln -sf /nonexistent/valvalix-port /dev/ttyUSB0
# The simulators are up once their ports are linked and a moment has passed for them to start.
for link in /dev/ttyACM0 /dev/ttyACM1 /dev/ttyACM2; do
    for _ in $(seq 100); do [ -e "$link" ] && break; sleep 0.1; done
done
sleep 2

dotnet stubs/DeviceNameServer/bin/Debug/net10.0/DeviceNameServer.dll http://localhost:1337/ 2>/dev/null & pids+=($!)
export VALVALIX_DEVICE_NAME_HOST=http://localhost:1337/api
# The system information cache asks PowerShell for the boot time; its stand-in answers here.
export PATH="$PWD/stubs/PowerShell:$PATH"

dotnet examples/DeviceDashboard/bin/Debug/net10.0/DeviceDashboard.dll "$@"
