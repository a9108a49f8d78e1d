#!/usr/bin/env python3
# Stand-in for the web servers the links call: the device an HTTP_SERVER line sends its GET commands
# to (src/HTTP.cs) and the weather pages the WWW.WETTER.AT types of FILE_SERVER read by POST
# (src/FileServer.cs). Serves the files of the folder given as its argument for GET and POST on
# 127.0.0.1, prints its port, then logs each request line with its status.
import functools
import http.server
import sys


class Handler(http.server.SimpleHTTPRequestHandler):
    do_POST = http.server.SimpleHTTPRequestHandler.do_GET

    def log_message(self, fmt, *args):
        print(fmt % args, flush=True)


server = http.server.ThreadingHTTPServer(("127.0.0.1", 0), functools.partial(Handler, directory=sys.argv[1]))
print(server.server_address[1], flush=True)
server.serve_forever()
