#!/usr/bin/python3
"""Stand-in for the Series 4 unit that the tool upgrades; it is not the unit's own software.

Serves FTP and telnet on 127.0.0.1 (ports 21 and 23, so it runs as root) with just what the
upgrade uses: uploads into ROOT, a login, `registry -i FILE`, `reg KEY = VALUE` and `reboot -f`,
after which telnet is down for a few seconds, as while the unit restarts.

Usage: series4_unit.py ROOT [USER PASSWORD]    (user and password default to jnior)
"""
import os
import socketserver
import sys
import threading
import time

from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import FTPHandler
from pyftpdlib.servers import FTPServer

ROOT = os.path.abspath(sys.argv[1])
USER, PASSWORD = sys.argv[2:4] if len(sys.argv) > 3 else ("jnior", "jnior")
PROMPT = "jnior /> "
REBOOT_SECONDS = 3
REGISTRY = {}


def log(text):
    print(text, flush=True)


def set_key(key, value):
    REGISTRY[key] = value
    log("registry: %s = %s" % (key, value))


def ingest(path):
    """Stores each key of an INI file as Section/Key; returns how many keys it took."""
    section, count = "", 0
    with open(path, encoding="latin-1") as ini:
        for line in ini:
            line = line.strip()
            if line.startswith("[") and line.endswith("]"):
                section = line[1:-1]
            elif "=" in line:
                key, value = line.split("=", 1)
                set_key(section + "/" + key.strip(), value.strip())
                count += 1
    return count


def answer(command):
    words = command.split()
    if words[:2] == ["registry", "-i"] and len(words) == 3:
        path = os.path.join(ROOT, words[2])
        if not os.path.isfile(path):
            return "registry: %s not found" % words[2]
        return "%d keys ingested from %s" % (ingest(path), words[2])
    if words[:1] == ["reg"] and "=" in command:
        key, value = (part.strip() for part in command[3:].split("=", 1))
        set_key(key, value)
        return "%s = %s" % (key, value)
    return "%s: unknown command" % (words[0] if words else command)


class TelnetSession(socketserver.StreamRequestHandler):
    def write(self, text):
        self.wfile.write(text.encode("latin-1"))

    def read_line(self):
        line = self.rfile.readline()
        return None if not line else line.decode("latin-1").strip()

    def handle(self):
        self.write("login: ")
        user = self.read_line()
        self.write("password: ")
        if (user, self.read_line()) != (USER, PASSWORD):
            log("login refused: %s" % user)
            return
        log("login: %s" % user)
        self.write(PROMPT)
        while True:
            command = self.read_line()
            if command is None:
                return
            log("command: %s" % command)
            self.write(command + "\r\n")
            if command == "reboot -f":
                self.write("Rebooting...\r\n")
                log("reboot: session closed")
                threading.Thread(target=reboot, args=(self.server,)).start()
                return
            self.write(answer(command) + "\r\n" + PROMPT)


def serve_telnet():
    socketserver.ThreadingTCPServer.allow_reuse_address = True
    socketserver.ThreadingTCPServer.daemon_threads = True
    telnet = socketserver.ThreadingTCPServer(("127.0.0.1", 23), TelnetSession)
    threading.Thread(target=telnet.serve_forever, daemon=True).start()


def reboot(telnet):
    telnet.shutdown()
    telnet.server_close()
    time.sleep(REBOOT_SECONDS)
    serve_telnet()
    log("reboot: telnet is back")


class UploadHandler(FTPHandler):
    def on_file_received(self, file):
        log("upload: %s" % os.path.relpath(file, ROOT))


def main():
    os.makedirs(os.path.join(ROOT, "temp"), exist_ok=True)
    os.makedirs(os.path.join(ROOT, "flash"), exist_ok=True)
    serve_telnet()
    authorizer = DummyAuthorizer()
    authorizer.add_user(USER, PASSWORD, ROOT, perm="elradfmw")
    UploadHandler.authorizer = authorizer
    log("Series 4 stand-in serving %s on 127.0.0.1 (telnet 23, FTP 21)" % ROOT)
    FTPServer(("127.0.0.1", 21), UploadHandler).serve_forever()


if __name__ == "__main__":
    main()
