#!/usr/bin/env python3
"""Stand-in for the game's settings server: answers every GET with one key=value settings file as text/plain.

Usage: python3 stubs/settings_server.py [settings_file] [port]
Defaults: ../src/Resources/server_settings.txt relative to this script, port 8765, on 127.0.0.1 only.
"""
import os
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer

HERE = os.path.dirname(os.path.abspath(__file__))
SETTINGS = sys.argv[1] if len(sys.argv) > 1 else os.path.join(HERE, "..", "src", "Resources", "server_settings.txt")
PORT = int(sys.argv[2]) if len(sys.argv) > 2 else 8765


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        with open(SETTINGS, "rb") as f:  # read on every request, so edits show at once
            body = f.read()
        self.send_response(200)
        self.send_header("Content-Type", "text/plain; charset=utf-8")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


if __name__ == "__main__":
    print("serving %s on http://127.0.0.1:%d/" % (SETTINGS, PORT), file=sys.stderr)
    HTTPServer(("127.0.0.1", PORT), Handler).serve_forever()
