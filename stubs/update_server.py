#!/usr/bin/env python3
# Stand-in for the update server (updates.example). The launcher reaches it as its HTTP proxy
# (http_proxy=http://127.0.0.1:PORT), so a request comes as GET http://updates.example/<path>;
# it answers with the file at <path> under the folder named on the command line.
# Usage: update_server.py PORT FOLDER
import functools, http.server, sys, urllib.parse


class Handler(http.server.SimpleHTTPRequestHandler):
    def do_GET(self):
        self.path = urllib.parse.urlsplit(self.path).path
        super().do_GET()


handler = functools.partial(Handler, directory=sys.argv[2])
http.server.ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), handler).serve_forever()
