#!/usr/bin/env python3
"""Stand-in for the Activiscope measuring box (32 motion sensors, light, temperature).

Not the device itself: a small program that speaks its line protocol from its own state on a
pseudo-terminal, the serial stand-in (open the printed /dev/pts/N path as the serial port, with
stubs/libptyioctl.so preloaded). It prints the path on its first output line and runs until
killed.

Host to device (LF-terminated): letter, payload length digit, payload in hex:
  v0 version, c0 clock, f4 + 4 mask bytes, r0 sample, p1 + 01/00 pause/resume,
  l0 light, t0 temperature, d3 + kind (00 temperature, 01 light) + delay low byte first,
  x0 reset (no reply). Anything else is answered with an error (E6, code 1 wrong format).
Device to host: letter, length digit, payload in hex; bytes 0-3 are the big-endian milliseconds
since reset in every reply but V: V3 devtype,major,minor; E6 [4] state [5] error; C4;
F8 [4..7] mask; R8 [4..7] motion bits; P5 [4] state; L6/T6 [4..5] value; D7 [4] kind [5..6] delay.
While sampling, the motion bits change every 300 ms and each change is sent as an R8 line.
"""
import os
import pty
import threading
import time
import tty

master, slave = pty.openpty()
tty.setraw(slave)
print(os.ttyname(slave), flush=True)
lock = threading.Lock()


class State:
    def __init__(self):
        self.start = time.monotonic()
        self.mask = bytes(4)
        self.motion = 0
        self.paused = False
        self.light = 300
        self.temp = 215
        self.delays = {0: 1000, 1: 1000}
        self.step = 0


state = State()


def send(letter, payload, stamped=True):
    if stamped:
        ms = int((time.monotonic() - state.start) * 1000) & 0xFFFFFFFF
        payload = ms.to_bytes(4, "big") + payload
    line = "%s%d%s\n" % (letter, len(payload), payload.hex())
    with lock:
        os.write(master, line.encode("ascii"))


def answer(line):
    try:
        cmd, length, payload = line[0], int(line[1]), bytes.fromhex(line[2:])
        if len(payload) != length:
            raise ValueError("length")
    except (ValueError, IndexError):
        send("E", bytes([2 if not state.paused else 1, 1]))
        return
    if cmd == "v":
        send("V", bytes([1, 2, 3]), stamped=False)
    elif cmd == "c":
        send("C", b"")
    elif cmd == "f" and length == 4:
        state.mask = payload
        send("F", state.mask)
    elif cmd == "r":
        send("R", state.motion.to_bytes(4, "big"))
    elif cmd == "p" and length == 1:
        state.paused = payload[0] == 1
        send("P", bytes([payload[0]]))
    elif cmd == "l":
        send("L", state.light.to_bytes(2, "big"))
    elif cmd == "t":
        send("T", state.temp.to_bytes(2, "big"))
    elif cmd == "d" and length == 3 and payload[0] in state.delays:
        state.delays[payload[0]] = payload[1] + (payload[2] << 8)
        send("D", payload)
    elif cmd == "x":
        state.__init__()
    else:
        send("E", bytes([2 if not state.paused else 1, 1]))


def sampler():
    while True:
        time.sleep(0.3)
        if not state.paused:
            state.motion ^= 1 << (state.step % 32)
            state.step += 1
            send("R", state.motion.to_bytes(4, "big"))


threading.Thread(target=sampler, daemon=True).start()
buf = b""
while True:
    try:
        data = os.read(master, 256)
    except OSError:
        time.sleep(0.05)
        continue
    buf += data
    while b"\n" in buf:
        raw, buf = buf.split(b"\n", 1)
        text = raw.decode("ascii", "replace").strip()
        if text:
            answer(text)
