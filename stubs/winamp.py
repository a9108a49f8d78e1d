#!/usr/bin/env python3
# Stand-in for the music player a WINAMP_SERVER line controls (src/WinAMP.cs): its httpQ paths
# (/play?p=..., /getcurrenttitle, /getoutputtime?frmt=0|1, /setvolume?level=, ...) and the ALMERIA.HTML
# form (?play, ?forward, ?volume=50, ?file=x, ...). Arguments: the playlist, each "title" or
# "title=seconds". It keeps the play state (0 stopped, 1 playing, 3 paused), list position, play time,
# volume (0..255), shuffle, repeat and balance, and answers each request with its value after the
# Content-Type header, where WinAMP.cs reads it. Listens on 127.0.0.1, prints its port, then each path.
import http.server
import sys
import time
import urllib.parse

songs = [(t, int(s) if s else -1) for t, _, s in (a.partition("=") for a in sys.argv[1:])]
st = dict(pos=0, playing=0, at=0.0, since=0.0, volume=255, shuffle=0, repeat=0, balance=0)


def played():
    return st["at"] + (time.time() - st["since"] if st["playing"] == 1 else 0)


def play(playing=1, at=None):
    st["at"] = played() if at is None else at
    st["since"], st["playing"] = time.time(), playing


def move(n):
    if songs:
        st["pos"] = (st["pos"] + n) % len(songs)
    play(st["playing"], 0.0)


def volume(v):
    st["volume"] = max(0, min(255, int(v)))


def toggle(k, on=1):
    st[k] = 0 if st[k] else on


def add(name):
    songs.append((name, -1))
    st["pos"] = len(songs) - 1
    play(1, 0.0)


def output_time(q):
    if st["playing"] == 0 or not songs:
        return -1
    return int(played() * 1000) if q.get("frmt", "0") == "0" else songs[st["pos"]][1]


HTTPQ = {
    "play": lambda q: play(1, 0.0 if st["playing"] != 3 else None),
    "stop": lambda q: play(0, 0.0), "fadeoutandstop": lambda q: play(0, 0.0),
    "pause": lambda q: play({1: 3, 3: 1}.get(st["playing"], 0)),
    "next": lambda q: move(1), "prev": lambda q: move(-1),
    "volumeup": lambda q: volume(st["volume"] + 10), "volumedown": lambda q: volume(st["volume"] - 10),
    "setvolume": lambda q: volume(q["level"]),
    "setplaylistpos": lambda q: move(int(q["index"]) - st["pos"]),
    "getcurrenttitle": lambda q: songs[st["pos"]][0] if songs else "",
    "getoutputtime": output_time,
    "isplaying": lambda q: st["playing"], "getvolume": lambda q: st["volume"], "getlistpos": lambda q: st["pos"],
    "shuffle_status": lambda q: st["shuffle"], "repeat_status": lambda q: st["repeat"],
}
FORM = {
    "forward": lambda v: play(st["playing"], played() + 5), "reverse": lambda v: play(st["playing"], max(0, played() - 5)),
    "incvol": lambda v: volume(st["volume"] + int(v) * 255 // 100), "decvol": lambda v: volume(st["volume"] - int(v) * 255 // 100),
    "volume": lambda v: volume(int(v) * 255 // 100), "balance": lambda v: st.update(balance=int(v)),
    "repeat": lambda v: toggle("repeat"), "repeatall": lambda v: toggle("repeat", 2), "shuffle": lambda v: toggle("shuffle"),
    "file": add, "clear": lambda v: (songs.clear(), play(0, 0.0)),
}


class Player(http.server.BaseHTTPRequestHandler):
    def do_GET(self):
        print(self.path, flush=True)
        url = urllib.parse.urlsplit(self.path)
        q = dict(urllib.parse.parse_qsl(url.query))
        if url.path == "/ALMERIA.HTML":
            key, _, value = urllib.parse.unquote(url.query).partition("=")
            action = FORM.get(key) or (lambda v: HTTPQ[key](q))
            action(value)
            answer = "<html><body>%s %d %d</body></html>" % (songs[st["pos"]][0] if songs else "", st["playing"], st["volume"])
        else:
            result = HTTPQ[url.path[1:]](q)
            answer = "1" if result is None else str(result)
        body = answer.encode("latin-1")
        self.send_response(200)
        self.send_header("Content-Length", str(len(body)))
        self.send_header("Content-Type", "text/html")
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, fmt, *args):
        pass


server = http.server.ThreadingHTTPServer(("127.0.0.1", 0), Player)
print(server.server_address[1], flush=True)
server.serve_forever()
