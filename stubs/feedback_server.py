#!/usr/bin/env python3
"""Stand-in for the feedback server that LogOutPhoneHome posts its encrypted log lines to.

Usage: feedback_server.py PORT STOREFILE
Listens on 127.0.0.1:PORT, appends each posted form (Client, App, l1, l2, ...) to STOREFILE as
"name=value" lines, one post after another, and answers "aok" as the real server does.
"""
import sys
import urllib.parse
from http.server import BaseHTTPRequestHandler, HTTPServer


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0))).decode("ascii")
        with open(sys.argv[2], "a") as store:
            for name, value in urllib.parse.parse_qsl(body, keep_blank_values=True):
                store.write(name + "=" + value + "\n")
        answer = b"aok\n"
        self.send_response(200)
        self.send_header("Content-Length", str(len(answer)))
        self.end_headers()
        self.wfile.write(answer)

    def log_message(self, *args):
        pass


HTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
