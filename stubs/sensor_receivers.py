#!/usr/bin/env python3
"""Stand-in for the sensor receivers (a device; no real hardware is here).

Seven receivers, each on a pseudo-terminal in raw mode, reached through the symlinks
DIR/port1 .. DIR/port7 (DIR is the first argument, default /tmp/accelviewer). Each speaks the
receivers' wire protocol: commands end in CR LF; replies are "ok", "ng", "volt:x.xxx",
"sett: HH:MM:SS.fff"; records are big-endian, "<name> | u32 time ms | n x s16 | C1".
The data is computed: sine waves whose phase follows the device clock, different per channel
and port, and a battery voltage per port. Bytes sent while the program has the port closed are
lost, as on a serial line. Stop with Ctrl-C or SIGTERM.
Commands: senb|agb|ageb|gyb|agmctb|mctb [+]HHMMSSmmm S C T (records every S ms until "stop all";
a "+" start counts from an armed txtrg time, else from now), txtrg BD [+]HHMMSSmmm ..., sett
[[+]HHMMSSmmm|HH:MM:SS.fff], batt, mem 0|1|2 (1 keeps records only, 2 keeps and sends them), memlr,
memr N, memers; gsensor, mfsensor and the other known commands get "ok", unknown ones "ng".
"""
import math
import os
import select
import signal
import struct
import sys
import time
import tty

DIR = sys.argv[1] if len(sys.argv) > 1 else "/tmp/accelviewer"
CHANNELS = {"senb": 3, "agb": 6, "ageb": 8, "gyb": 3, "agmctb": 9, "mctb": 3}
OK_ONLY = {"gsensor", "mfsensor", "sniff", "msetc", "mic", "mrb", "mcalb", "mb", "mtb", "p"}
DAY = 86400000
MAX_OUT = 65536     # bytes queued for a slow reader; further records are dropped whole


def local_ms():
    t = time.time()
    return int((t + time.localtime(t).tm_gmtoff) * 1000)


def hms(text):
    """"[+]HHMMSSmmm" or "HH:MM:SS.fff" -> ms."""
    t = text.lstrip("+").replace(":", "").replace(".", "")
    if len(t) != 9 or not t.isdigit():
        raise ValueError(text)
    return ((int(t[0:2]) * 60 + int(t[2:4])) * 60 + int(t[4:6])) * 1000 + int(t[6:9])


class Receiver:
    def __init__(self, no):
        self.no = no
        self.master, slave = os.openpty()
        tty.setraw(slave)
        self.tty = os.ttyname(slave)
        self.path = os.path.join(DIR, "port%d" % no)
        os.symlink(self.tty, self.path + ".new")
        os.replace(self.path + ".new", self.path)
        os.close(slave)
        os.set_blocking(self.master, False)
        self.open = False
        self.rx = b""
        self.out = b""
        self.offset = 0                 # device clock minus local clock, ms
        self.volt = 3.35 - 0.05 * no
        self.kind = None                # record name while streaming
        self.next = 0                   # device time of the next record
        self.step = 20
        self.trg = None                 # armed txtrg time
        self.mem = 0
        self.entries = []               # [date, command, [records]]
        self.rec = None                 # entry being recorded

    def now(self):
        return local_ms() + self.offset

    def start_time(self, text):
        now = self.now()
        if text.startswith("+"):
            return (self.trg if self.trg is not None else now) + hms(text)
        t = now - now % DAY + hms(text)
        return t + DAY if t < now - DAY // 2 else t

    def begin(self, t):
        """Records from t on, every step ms; a start already past begins at the next boundary."""
        now = self.now()
        self.next = t + -(-(now - t) // self.step) * self.step if t < now else t

    def record(self, t):
        n = CHANNELS[self.kind]
        vals = [int((400 + 100 * c) * math.sin(2 * math.pi * t / (900 + 150 * c + 70 * self.no)
                                                + 0.9 * self.no + 1.3 * c)) for c in range(n)]
        return self.kind.encode() + struct.pack(">I%dhB" % n, t % DAY, *vals, 0xC1)

    def send(self, data, whole=True):
        if not self.open or (not whole and len(self.out) > MAX_OUT):
            return
        self.out += data
        self.flush()

    def flush(self):
        try:
            self.out = self.out[os.write(self.master, self.out):]
        except (BlockingIOError, OSError):
            pass

    def reply(self, line):
        self.send(line.encode() + b"\r\n")

    def tick(self):
        now = self.now()
        while self.kind and self.next <= now:
            rec = self.record(self.next)
            if self.rec is not None:
                self.rec[2].append(rec)
            if self.mem != 1:
                self.send(rec, False)
            self.next += self.step

    def command(self, line):
        w = line.split()
        name = w[0].lower()
        if name == "stop":
            if w[1:2] == ["all"]:
                self.kind = self.trg = self.rec = None
            self.reply("ok")
        elif name in CHANNELS and len(w) == 5:
            begin, step = self.start_time(w[1]), int(w[2])
            if step <= 0:
                raise ValueError(line)
            self.reply("ok")
            self.kind, self.step, self.trg, self.rec = name, step, None, None
            self.begin(begin)
            if self.mem and len(self.entries) < 8:
                date = time.strftime("%Y/%m/%d %H:%M:%S", time.gmtime(self.next // 1000))
                self.rec = [date, line, []]
                self.entries.append(self.rec)
        elif name == "txtrg" and len(w) >= 3:
            self.trg = self.start_time(w[2])
            if self.kind:
                self.begin(self.trg)
            self.reply("ok")
        elif name == "sett":
            if len(w) == 1:
                t = self.now() % DAY
                self.reply("sett: %02d:%02d:%02d.%03d" % (t // 3600000, t // 60000 % 60, t // 1000 % 60, t % 1000))
            else:
                now = local_ms()
                self.offset = now - now % DAY + hms(w[1]) - now
                self.reply("ok")
        elif name == "batt":
            self.reply("volt:%.3f" % self.volt)
        elif name == "mem" and w[1:] in (["0"], ["1"], ["2"]):
            self.mem = int(w[1])
            self.reply("ok")
        elif name == "memlr":
            for i, e in enumerate(self.entries, 1):
                self.reply("mem entry %d" % i)
                self.reply("%d\t%s\t[%s]" % (i, e[0], e[1]))
            self.reply("ok")
        elif name == "memr" and len(w) == 2 and 1 <= int(w[1]) <= len(self.entries):
            sent = 0
            for rec in self.entries[int(w[1]) - 1][2]:
                # The first 82 bytes are parsed as text, where a CR LF pair would cut them off.
                if sent < 82 and b"\r\n" in rec:
                    continue
                self.send(rec, False)
                sent += len(rec)
        elif name == "memers":
            self.entries, self.rec = [], None
            self.reply("ok")
        elif name in OK_ONLY:
            self.reply("ok")
        else:
            self.reply("ng")

    def receive(self):
        try:
            self.rx += os.read(self.master, 4096)
        except OSError:
            return
        while b"\n" in self.rx:
            line, self.rx = self.rx.split(b"\n", 1)
            line = line.decode("ascii", "replace").strip()
            if line:
                try:
                    self.command(line)
                except (ValueError, IndexError):
                    self.reply("ng")


def main():
    os.makedirs(DIR, exist_ok=True)
    ports = [Receiver(i) for i in range(1, 8)]
    signal.signal(signal.SIGTERM, lambda *a: sys.exit(0))
    for r in ports:
        print("%s -> %s" % (r.path, r.tty), flush=True)
    try:
        while True:
            # A master reports POLLHUP while no program has its terminal open.
            status = select.poll()
            for r in ports:
                status.register(r.master, select.POLLIN)
            hup = {fd for fd, ev in status.poll(0) if ev & select.POLLHUP}
            wait = select.poll()
            for r in ports:
                r.open = r.master not in hup
                if r.open:
                    wait.register(r.master, select.POLLIN | (select.POLLOUT if r.out else 0))
                else:
                    r.out = r.rx = b""
            due = [r.next - r.now() for r in ports if r.kind]
            events = dict(wait.poll(max(0, min(due + [20]))))
            for r in ports:
                ev = events.get(r.master, 0)
                if ev & select.POLLIN:
                    r.receive()
                if ev & select.POLLOUT:
                    r.flush()
                r.tick()
    finally:
        for r in ports:
            if os.path.islink(r.path) and os.readlink(r.path) == r.tty:
                os.remove(r.path)


if __name__ == "__main__":
    main()
