#!/usr/bin/env python3
# Stand-in for a MediaWiki server (its api.php in the default "xmlfm" format, and index.php/<page>)
# as the WIKI* methods of Global.Wiki.cs speak to it: two-step login with token and session cookie,
# query for an edit token, edit (replace the page, or add a section), parse, query revisions, and
# reading the rendered page. Pages are kept in memory while it runs.
# Usage: python3 mediawiki.py USER PASSWORD  -- listens on a free port of 127.0.0.1, prints the port.
import html, secrets, sys, urllib.parse
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from xml.sax.saxutils import escape, quoteattr

USER, PASSWORD = sys.argv[1], sys.argv[2]
pages, sessions = {}, {}  # title -> wikitext; session id -> {"login": token, "user": name, "edit": token}


def title(t):
    t = t.replace("_", " ").strip()
    return t[:1].upper() + t[1:]


def render(text):
    out = []
    for block in text.split("\n\n"):
        b = block.strip()
        if b.startswith("==") and b.endswith("=="):
            out.append("<h2>" + html.escape(b.strip("= ")) + "</h2>")
        elif b:
            out.append("<p>" + html.escape(b) + "</p>")
    return "\n".join(out)


def tag(name, attrs, body=None):
    a = "".join(" %s=%s" % (k, quoteattr(str(v))) for k, v in attrs.items())
    return "<%s%s />" % (name, a) if body is None else "<%s%s>%s</%s>" % (name, a, body, name)


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"


    def session(self):
        for c in self.headers.get_all("Cookie") or []:
            for part in c.split(";"):
                k, _, v = part.strip().partition("=")
                if k == "wikisession" and v in sessions:
                    return v, sessions[v]
        sid = secrets.token_hex(16)
        sessions[sid] = {}
        return sid, sessions[sid]

    def reply(self, code, body, sid=None):
        data = body.encode("utf-8")
        self.send_response(code)
        self.send_header("Content-Type", "text/html; charset=utf-8")
        if sid:
            self.send_header("Set-Cookie", "wikisession=%s; path=/" % sid)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_GET(self):
        path = urllib.parse.unquote(urllib.parse.urlparse(self.path).path)
        name = title(path.split("/index.php/", 1)[1]) if "/index.php/" in path else None
        if name not in pages:
            return self.reply(404, "<html><body>There is currently no text in this page.</body></html>")
        self.reply(200, "<html><head><title>%s</title></head><body><h1>%s</h1>\n%s\n</body></html>"
                   % (html.escape(name), html.escape(name), render(pages[name])))

    def do_POST(self):
        n = int(self.headers.get("Content-Length") or 0)
        q = {k: v[0] for k, v in urllib.parse.parse_qs(self.rfile.read(n).decode("utf-8"), keep_blank_values=True).items()}
        if not self.path.lower().rstrip("5").endswith("/api.php"):
            return self.reply(404, "Not found")
        sid, s = self.session()
        action = q.get("action")
        if action == "login":
            if "lgtoken" not in q:
                s["login"] = secrets.token_hex(16)
                x = tag("login", {"result": "NeedToken", "token": s["login"], "cookieprefix": "wiki", "sessionid": sid})
            elif q["lgtoken"] != s.get("login"):
                x = tag("login", {"result": "WrongToken"})
            elif (q.get("lgname"), q.get("lgpassword")) != (USER, PASSWORD):
                x = tag("login", {"result": "WrongPass"})
            else:
                s["user"], s["edit"] = q["lgname"], secrets.token_hex(16) + "+\\"
                x = tag("login", {"result": "Success", "lgusername": s["user"], "lgtoken": secrets.token_hex(16),
                                  "cookieprefix": "wiki", "sessionid": sid})
        elif action == "query":
            x = ""
            for t in q.get("titles", "").split("|"):
                t = title(t)
                a = {"ns": 0, "title": t}
                if t not in pages:
                    a["missing"] = ""
                if q.get("intoken") == "edit":
                    a["edittoken"] = s.get("edit", "+\\")
                if "content" in q.get("rvprop", "") and t in pages:
                    x += tag("page", a, "<revisions>" + tag("rev", {"xml:space": "preserve"}, escape(pages[t])) + "</revisions>")
                else:
                    x += tag("page", a)
            x = "<query><pages>" + x + "</pages></query>"
        elif action == "edit":
            t = title(q.get("title", ""))
            if not s.get("user") or q.get("token") != s.get("edit"):
                x = tag("error", {"code": "badtoken", "info": "Invalid token"})
            else:
                text = q.get("text", "")
                pages[t] = pages[t].rstrip("\n") + "\n\n" + text if q.get("section") == "new" and t in pages else text
                x = tag("edit", {"result": "Success", "title": t})
        elif action == "parse":
            t = title(q.get("page", ""))
            x = (tag("parse", {"title": t}, tag("text", {"xml:space": "preserve"}, escape(render(pages[t]))))
                 if t in pages else tag("error", {"code": "missingtitle", "info": "The page you specified doesn't exist"}))
        else:
            x = tag("error", {"code": "unknown_action", "info": "Unrecognized value for parameter 'action'"})
        xml = '<?xml version="1.0"?><api>' + x + "</api>"
        self.reply(200, "<html><body><pre>" + html.escape(xml) + "</pre></body></html>", sid)

    def log_message(self, *a):
        pass


server = ThreadingHTTPServer(("127.0.0.1", 0), Handler)
print(server.server_address[1], flush=True)
server.serve_forever()
