#!/usr/bin/env python3
# Stand-in for the device a TEXTTCP_SERVER line polls (src/TextSocket.cs, ASCII: each request and
# answer ends with a zero byte). It keeps named values: NAME=value or NAME="text" sets one and answers
# OK, UPDATE answers OK, and a request of names A|B answers A:value|B:"text" (ERR for a name it does not
# hold), the grammar TextSocket parses. Listens on 127.0.0.1, prints its port, then each request.
import socketserver

values = {}


def answer(req):
    if "=" in req:
        name, value = req.split("=", 1)
        values[name.strip()] = value.strip()
        return "OK"
    if req == "UPDATE":
        return "OK"
    return "|".join(n + ":" + values[n] if n in values else "ERR" for n in req.split("|"))


class Peer(socketserver.BaseRequestHandler):
    def handle(self):
        buf = b""
        while True:
            data = self.request.recv(4096)
            if not data:
                return
            buf += data
            while b"\0" in buf:
                req, buf = buf.split(b"\0", 1)
                print(req.decode("ascii"), flush=True)
                self.request.sendall(answer(req.decode("ascii")).encode("ascii") + b"\0")


server = socketserver.ThreadingTCPServer(("127.0.0.1", 0), Peer)
server.daemon_threads = True
print(server.server_address[1], flush=True)
server.serve_forever()
