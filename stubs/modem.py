#!/usr/bin/env python3
"""Stand-in for the SMS modem: a ZTE-style CDMA modem on a pseudo-terminal, answering the AT
commands ComPortClass sends from what it is sent.

usage: modem.py LINK INBOX OUTBOX [COMMAND ...]

LINK is made a link to the terminal side; it is the port name to open. Each line
"<number> <text>" appended to INBOX while the modem runs is stored as an incoming message and
announced with +CMTI. Each message sent with AT+CMGS is appended to OUTBOX as "<number> <text>".
With a COMMAND, the modem starts it and stops when it ends."""
import os
import pty
import select
import signal
import subprocess
import sys
import time
import tty


class Modem:
    def __init__(self, fd, inbox, outbox):
        self.fd, self.inbox, self.outbox = fd, inbox, outbox
        self.inbox_pos = os.path.getsize(inbox) if os.path.exists(inbox) else 0
        self.line = b""
        self.centre = ""
        self.lang, self.encoding = "1", "2"
        self.store = {}  # index -> [status, number, time, lang, encoding, body]
        self.sending = None  # (number, length) while the text of AT+CMGS is taken
        self.text = b""
        self.reference = 0

    def reply(self, *lines):
        os.write(self.fd, b"".join(b"\r\n" + line + b"\r\n" for line in lines))

    def feed(self, data):
        for byte in data:
            if self.sending:
                number, length = self.sending
                if len(self.text) < length:
                    self.text += bytes([byte])
                elif byte == 0x1A:
                    self.sending = None
                    self.sent(number, self.text)
                elif byte == 0x1B:
                    self.sending = None
                    self.reply(b"OK")
            elif byte == 13:
                self.command(self.line.decode("latin-1").strip())
                self.line = b""
            elif byte != 10:
                self.line += bytes([byte])

    def command(self, line):
        if not line:
            return
        if line[:2].upper() != "AT":
            return self.reply(b"ERROR")
        out = []
        try:
            for part in line[2:].split(";"):
                name, equals, arg = part.partition("=")
                name, arg = name.strip().upper(), arg.strip()
                if name in ("", "&W") and not equals:
                    pass
                elif name == "+CSCA" and equals:
                    self.centre = arg.strip('"')
                elif name == "+CSCA?":
                    out.append(b'+CSCA: "%s"' % self.centre.encode())
                elif name == "+ZMSGL" and equals:
                    self.lang, self.encoding = [a.strip() for a in arg.split(",")]
                elif name == "+CMGS" and equals:
                    number, length = arg.split(",")
                    self.sending, self.text = (number.strip().strip('"'), int(length)), b""
                    return os.write(self.fd, b"\r\n> ")
                elif name == "+CMGR" and equals:
                    message = self.store.get(int(arg))
                    if not message:
                        return self.reply(b"+CMS ERROR: 321")
                    status, number, received, lang, encoding, body = message
                    out.append(b'+CMGR: "%s","%s","%s",%s,%s,%d\r\n' % (
                        status.encode(), number.encode(), received.encode(),
                        lang.encode(), encoding.encode(), len(body)) + body)
                    message[0] = "REC READ"
                elif name == "+CMGD" and equals:
                    self.store.pop(int(arg), None)
                else:
                    return self.reply(b"ERROR")
        except ValueError:
            return self.reply(b"ERROR")
        self.reply(*(out + [b"OK"]))

    def sent(self, number, body):
        text = body.decode("utf-16-be" if self.encoding == "4" else "ascii", "replace")
        with open(self.outbox, "a", encoding="utf-8") as f:
            f.write("%s %s\n" % (number, text))
        self.reference += 1
        time.sleep(0.3)  # a real modem answers the submit only once the network has taken it
        self.reply(b"+CMGS: %d" % self.reference, b"OK")

    def read_inbox(self):
        if not os.path.exists(self.inbox) or os.path.getsize(self.inbox) <= self.inbox_pos:
            return
        with open(self.inbox, "rb") as f:
            f.seek(self.inbox_pos)
            data = f.read()
        data = data[:data.rfind(b"\n") + 1]
        self.inbox_pos += len(data)
        for line in data.decode("utf-8").splitlines():
            number, _, text = line.strip().partition(" ")
            if not number:
                continue
            index = 1
            while index in self.store:
                index += 1
            if text.isascii():
                lang, encoding, body = "1", "2", text.encode("ascii")
            else:
                lang, encoding, body = "6", "4", text.encode("utf-16-be")
            self.store[index] = ["REC UNREAD", number, time.strftime("%Y-%m-%d %H:%M:%S"),
                                 lang, encoding, body]
            self.reply(b'+CMTI: "ME",%d' % index)


def main():
    if len(sys.argv) < 4:
        sys.exit(__doc__)
    link, inbox, outbox, command = sys.argv[1], sys.argv[2], sys.argv[3], sys.argv[4:]
    master, slave = pty.openpty()
    tty.setraw(slave)
    if os.path.lexists(link):
        os.remove(link)
    os.symlink(os.ttyname(slave), link)
    signal.signal(signal.SIGTERM, lambda *_: sys.exit(0))
    modem = Modem(master, inbox, outbox)
    program = subprocess.Popen(command) if command else None
    try:
        while program is None or program.poll() is None:
            if select.select([master], [], [], 0.2)[0]:
                modem.feed(os.read(master, 4096))
            modem.read_inbox()
    finally:
        os.remove(link)
    sys.exit(program.returncode)


if __name__ == "__main__":
    main()
