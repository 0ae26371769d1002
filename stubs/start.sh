#!/bin/sh
# Starts AccelViewer on the sensor-receiver stand-in (no real receivers are here):
# builds the ioctl library for pseudo-terminals (stubs/ioctl_pty.c) into /tmp/accelviewer,
# starts the stand-in (stubs/sensor_receivers.py) with ports /tmp/accelviewer/port1 .. port7,
# and runs the built program under mono with the library preloaded (under Xvfb when no DISPLAY).
# Build the program first: dotnet build AccelViewer.csproj
set -e
cd "$(dirname "$0")/.."
DIR=/tmp/accelviewer
mkdir -p $DIR
gcc -shared -fPIC -o $DIR/ioctl_pty.so stubs/ioctl_pty.c -ldl
rm -f $DIR/port?
python3 stubs/sensor_receivers.py $DIR &
STUB=$!
trap 'kill $STUB' EXIT
while [ ! -e $DIR/port7 ]; do kill -0 $STUB; sleep 0.1; done
export MONO_IOMAP=all LANG=C.UTF-8
if [ -n "$DISPLAY" ]; then
    env LD_PRELOAD=$DIR/ioctl_pty.so mono bin/Debug/net48/AccelViewer.exe
else
    xvfb-run -a -s "-screen 0 1440x900x24" env LD_PRELOAD=$DIR/ioctl_pty.so mono bin/Debug/net48/AccelViewer.exe
fi
