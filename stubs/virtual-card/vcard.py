#!/usr/bin/env python3
"""Stand-in for a smartcard: a virtual card for Debian's vpcd virtual reader driver.

    python3 vcard.py CARDFILE [--port N]

Connecting to vpcd (127.0.0.1, port 35963 for "Virtual PCD 00 00", 35964 for "00 01")
inserts the card; when the program exits the card is removed. vpcd sends a 2-byte big-endian
length and a payload: a 1-byte payload is a control (0 power off, 1 power on, 2 reset, 4 ATR,
answered with the ATR), any other is a command APDU, answered with the response APDU.

The card file (JSON) describes the card's contents; every answer is worked out from them:
  "atr":         the ATR, hex.
  "offsetUnit":  bytes per READ BINARY offset step (1; the Kuwait card counts 4-byte words).
  "applets":     [{"aid": hex, "fcp": hex, "files": [...]}]  selected by AID (or a prefix of it).
  "files":       the tree under the MF (3F00): [{"id": "0101", "fcp": hex, "answer": "9000",
                 "size": n, "content": [[offset, value], ...], "files": [...]}].
                 A value is text (UTF-8), {"hex": ...}, {"file": path beside the card file},
                 or {"utf16": text}; "size" pads the file with zero bytes.
                 "data": hex is short for "content": [[0, {"hex": data}]].
  "dataObjects": {"tag hex": value} answered by GET DATA (00 CA, tag in P1-P2).
  "commands":    [{"prefix": hex, "data": value, "getResponse": bool}] the card's own commands
                 (a serial number, a challenge): the data and 9000, or 61xx and the data held
                 for GET RESPONSE.
  "biometric":   {"header": value, "reference": value} an enrolled finger for match-on-card:
                 the public header that B0 34 reads, and the verification data that the B0 32
                 segments must add up to.
A select whose P2 asks for control data (not 0C) answers 61xx with the file's "fcp" held for
GET RESPONSE, or 9000 where the file has none or says "answer": "9000".
"""
import json
import os
import socket
import struct
import sys

OK = b"\x90\x00"


def value_bytes(value, base):
    if isinstance(value, str):
        return value.encode("utf-8")
    if "hex" in value:
        return bytes.fromhex(value["hex"])
    if "file" in value:
        with open(os.path.join(base, value["file"]), "rb") as f:
            return f.read()
    if "utf16" in value:
        return value["utf16"].encode("utf-16-le")
    raise ValueError("unknown value %r" % (value,))


class Node:
    """A DF, EF or applet of the card."""

    def __init__(self, spec, parent, base):
        self.id = spec.get("id", "").upper()
        self.aid = spec.get("aid", "").upper()
        self.parent = parent
        self.fcp = bytes.fromhex(spec.get("fcp", ""))
        self.answer = spec.get("answer")
        content = spec.get("content", [])
        if "data" in spec:
            content = [[0, {"hex": spec["data"]}]]
        data = bytearray(spec.get("size", 0))
        for offset, value in content:
            raw = value_bytes(value, base)
            if len(data) < offset + len(raw):
                data.extend(bytes(offset + len(raw) - len(data)))
            data[offset:offset + len(raw)] = raw
        self.data = bytes(data)
        self.children = [Node(child, self, base) for child in spec.get("files", [])]

    def walk(self):
        yield self
        for child in self.children:
            yield from child.walk()

    def child(self, fid):
        return next((c for c in self.children if c.id == fid), None)


class Card:
    def __init__(self, path):
        with open(path, encoding="utf-8") as f:
            spec = json.load(f)
        base = os.path.dirname(os.path.abspath(path))
        self.spec = spec
        self.atr = bytes.fromhex(spec["atr"])
        self.unit = spec.get("offsetUnit", 1)
        self.mf = Node({"id": "3F00", "fcp": spec.get("mfFcp", ""), "files": spec.get("files", [])}, None, base)
        self.applets = [Node(a, None, base) for a in spec.get("applets", [])]
        self.objects = {k.upper(): value_bytes(v, base) if not isinstance(v, str) else bytes.fromhex(v)
                        for k, v in spec.get("dataObjects", {}).items()}
        self.biometric = {k: value_bytes(v, base) for k, v in spec.get("biometric", {}).items()}
        self.commands = [(bytes.fromhex(c["prefix"]), value_bytes(c["data"], base), c.get("getResponse", False))
                         for c in spec.get("commands", [])]
        self.reset()

    def reset(self):
        self.df = self.mf
        self.ef = None
        self.pending = b""
        self.verification = b""

    # ISO 7816-4 ------------------------------------------------------------------------------
    def answer(self, apdu):
        if len(apdu) < 4:
            return b"\x67\x00"
        cla, ins, p1, p2 = apdu[:4]
        data, le = parse_body(apdu[4:])
        for prefix, reply, held in self.commands:
            if apdu.startswith(prefix):
                return self.hold(reply) if held else reply + OK
        handler = getattr(self, "ins_%02X_%02X" % (cla, ins), None) or getattr(self, "ins_%02X" % ins, None)
        if handler is None:
            return b"\x6D\x00"
        return handler(p1, p2, data, le)

    def hold(self, data):
        """Keeps data for GET RESPONSE and answers 61xx."""
        self.pending = data
        return bytes([0x61, min(len(data), 256) & 0xFF])

    def selected(self, node, p2):
        if node.aid or not node.id or node.id == "3F00" or node.children:
            self.df = node
            self.ef = None
        else:
            self.ef = node
        if p2 == 0x0C or not node.fcp or node.answer == "9000":
            self.pending = b""
            return OK
        return self.hold(node.fcp)

    def find(self, fid):
        """A file id under the current DF, then its parents, then anywhere on the card."""
        df = self.df
        while df is not None:
            if df.id == fid:
                return df
            found = df.child(fid)
            if found:
                return found
            df = df.parent
        roots = [self.mf] + self.applets
        return next((n for r in roots for n in r.walk() if n.id == fid), None)

    def ins_A4(self, p1, p2, data, le):
        node = None
        if p1 == 0x04:
            aid = data.hex().upper()
            if not aid:
                node = self.mf
            else:
                node = next((a for a in self.applets if a.aid.startswith(aid) or aid.startswith(a.aid)), None)
        elif p1 == 0x03:
            node = self.df.parent or self.mf
        elif p1 in (0x08, 0x09):
            node = self.mf if p1 == 0x08 else self.df
            for i in range(0, len(data), 2):
                fid = data[i:i + 2].hex().upper()
                node = node.child(fid) if node and fid != "3F00" else node
        elif len(data) == 0:
            node = self.mf
        else:
            fid = data[:2].hex().upper()
            node = self.mf if fid == "3F00" else (self.df.child(fid) if p1 in (0x01, 0x02) else None) or self.find(fid)
        if node is None:
            return b"\x6A\x82"
        return self.selected(node, p2)

    def ins_B0(self, p1, p2, data, le):
        if self.ef is None:
            return b"\x69\x86"
        offset = ((p1 << 8) | p2) * self.unit
        return self.read(self.ef.data, offset, le or 256)

    def read(self, content, offset, length):
        if offset > len(content):
            return b"\x6B\x00"
        chunk = content[offset:offset + length]
        return chunk + (OK if len(chunk) == length else b"\x62\x82")

    def ins_80_B4(self, p1, p2, data, le):
        """The TALVANOR V1 read: offset in P1-P2, length in the data byte, the bytes then
        fetched with GET RESPONSE; a read past the end of the file is refused (6700)."""
        if self.ef is None or not data:
            return b"\x69\x86"
        offset = (p1 << 8) | p2
        if offset + data[0] > len(self.ef.data):
            return b"\x67\x00"
        return self.hold(self.ef.data[offset:offset + data[0]])

    def ins_80_52(self, p1, p2, data, le):
        """The Qatar buffer read of the selected object: data byte 1 picks the buffer (its child
        file 01, tag/length, or 02, value), data byte 2 the length, P1-P2 the offset; the bytes
        then fetched with GET RESPONSE."""
        buffer = self.df.child("%02X" % data[0]) if len(data) == 2 else None
        if buffer is None:
            return b"\x6A\x82"
        offset = (p1 << 8) | p2
        return self.hold(buffer.data[offset:offset + data[1]])

    def ins_B0_34(self, p1, p2, data, le):
        """Match-on-card: the public biometric header, padded to Le."""
        header = self.biometric.get("header")
        if header is None:
            return b"\x6A\x82"
        size = le or 256
        return header[:size].ljust(size, b"\x00") + OK

    def ins_B0_32(self, p1, p2, data, le):
        """Match-on-card verification data in segments: P2 00 starts, 01 goes on, 02 finishes
        and answers 9000 when the data is the enrolled reference, 6300 when it is not."""
        if "reference" not in self.biometric:
            return b"\x6A\x82"
        if p2 == 0x02:
            matched, self.verification = self.verification == self.biometric["reference"], b""
            return OK if matched else b"\x63\x00"
        self.verification = data if p2 == 0x00 else self.verification + data
        return OK

    def ins_C0(self, p1, p2, data, le):
        if not self.pending:
            return b"\x69\x85"
        size = le or 256
        chunk, self.pending = self.pending[:size], self.pending[size:]
        if self.pending:
            return chunk + bytes([0x61, min(len(self.pending), 256) & 0xFF])
        return chunk + OK

    def ins_CA(self, p1, p2, data, le):
        value = self.objects.get("%02X%02X" % (p1, p2))
        if value is None:
            return b"\x6A\x88"
        return value[:le] + OK if le else value + OK


def parse_body(body):
    """Splits the part after the header into (data, Le) for short APDUs."""
    if not body:
        return b"", 0
    if len(body) == 1:
        return b"", body[0]
    lc = body[0]
    data = body[1:1 + lc]
    le = body[1 + lc] if len(body) > 1 + lc else 0
    return data, le


def serve(card, port):
    sock = socket.create_connection(("127.0.0.1", port))
    sock.setsockopt(socket.IPPROTO_TCP, socket.TCP_NODELAY, 1)
    print("card inserted on port %d" % port, flush=True)

    def receive(n):
        buf = b""
        while len(buf) < n:
            part = sock.recv(n - len(buf))
            if not part:
                raise EOFError
            buf += part
        return buf

    def send(payload):
        sock.sendall(struct.pack(">H", len(payload)) + payload)

    try:
        while True:
            (length,) = struct.unpack(">H", receive(2))
            payload = receive(length)
            if length == 1:
                if payload[0] == 4:
                    send(card.atr)
                elif payload[0] in (0, 1, 2):
                    card.reset()
            else:
                send(card.answer(payload))
    except (EOFError, ConnectionError, KeyboardInterrupt):
        pass
    finally:
        sock.close()


def main(argv):
    args = list(argv)
    port = 35963
    if "--port" in args:
        i = args.index("--port")
        port = int(args[i + 1])
        del args[i:i + 2]
    if len(args) != 1:
        print(__doc__.strip().splitlines()[2].strip(), file=sys.stderr)
        return 2
    serve(Card(args[0]), port)
    return 0


if __name__ == "__main__":
    sys.exit(main(sys.argv[1:]))
