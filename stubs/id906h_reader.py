#!/usr/bin/env python3
"""Stand-in for the ID906H RFID card reader (a device, so it is not rebuilt here).

Opens a pseudo-terminal and links its serial end at the path given (default /dev/ttyUSB0).
A line of hex digits on standard input presents that card: its tag frame, 0x28, the ID in
upper-case hex digits, 0x29, is sent, and it is the card in the field from then on. Each command
frame that ID906H.Posli sends is answered; the cards' blocks are kept in memory. Each frame
handled is printed on standard output.
"""
import os
import pty
import select
import sys
import time
import tty

STX, ETX = 0x02, 0x03
FRAME_LENGTH = {ord("W"): 18, ord("R"): 14}
BYTE_TIME = 10 / 9600  # a start bit, eight data bits and a stop bit at 9600 baud


def main():
    link = sys.argv[1] if len(sys.argv) > 1 else "/dev/ttyUSB0"
    master, slave = pty.openpty()
    tty.setraw(slave)
    if os.path.lexists(link):
        os.remove(link)
    os.symlink(os.ttyname(slave), link)
    print("port", link, flush=True)

    card = None
    blocks = {}
    received = lines = b""
    try:
        while True:
            readable, _, _ = select.select([0, master], [], [])
            if 0 in readable:
                typed = os.read(0, 256)
                if not typed:
                    break
                lines += typed
                while b"\n" in lines:
                    line, lines = lines.split(b"\n", 1)
                    card_hex = line.strip().upper()
                    if card_hex:
                        card = int(card_hex, 16)
                        send(master, b"(" + card_hex + b")")
                        print("tag", card_hex.decode(), flush=True)
            if master in readable:
                received += os.read(master, 256)
                while len(received) >= 2:
                    length = FRAME_LENGTH.get(received[1]) if received[0] == STX else None
                    if length is None:
                        received = received[1:]
                        continue
                    if len(received) < length:
                        break
                    frame, received = received[:length], received[length:]
                    answer(master, frame, card, blocks)
    finally:
        os.remove(link)


def answer(master, frame, card, blocks):
    command, address = frame[1], frame[10]
    target = int.from_bytes(frame[2:10], "big")
    present = target == card
    print(chr(command), frame.hex(" "), "" if present else "(card not in field)", flush=True)
    reply = bytearray(frame[:11])
    if command == ord("W"):
        if present:
            blocks[(target, address)] = bytes(frame[11:15])
        reply[10:] = b"OK" if present else b"NO"
    elif present:
        reply += blocks.get((target, address), bytes(4))
    else:
        return
    send(master, bytes(reply) + bytes([0, 0, ETX]))


def send(master, data):
    for byte in data:
        os.write(master, bytes([byte]))
        time.sleep(BYTE_TIME)


if __name__ == "__main__":
    main()
