#!/usr/bin/env python3
"""Stand-in server for the two outside servers that RapMan talks to, which can't be had here:
the file-hosting service that holds the account's files (under /api/), and IMDB's title search
(under /imdb/). It answers on 127.0.0.1 (port 8765, or the first argument); src/App.config points
the program at it. Its state is in memory, loaded at start from account.json and imdb.tsv beside it.

/api/ takes POSTed forms with login and password, and answers plain text; a refusal is a line
"ERROR: <message>":
  account     the account's details, one "Field=value" line each
  listfiles   the file list: x["<id>"] = new Object(); then x["<id>"]["<field>"] = '<value>';
  deletefile  deletes fileid, given its killcode
  upload      adds a file named filename of sizekb KB (a change made at the service, for tries)
/imdb/find?q=<words> answers the titles holding every word, best first: "<id>\t<title>\t<year>".
"""
import json, os, random, sys, time
from http.server import ThreadingHTTPServer, BaseHTTPRequestHandler
from urllib.parse import parse_qs, urlparse

HERE = os.path.dirname(os.path.abspath(__file__))
FIELDS = ["fileid", "filename", "previewcode", "filestatusid", "downloads", "sizekb", "folders", "lastdownload", "killcode"]
with open(os.path.join(HERE, "account.json")) as f:
    ACCOUNT = json.load(f)
FILES = [dict(zip(FIELDS, row)) for row in ACCOUNT.pop("files")]
with open(os.path.join(HERE, "imdb.tsv")) as f:
    CATALOGUE = [line.rstrip("\n").split("\t") for line in f if line.strip()]


def account(form):
    details = {k: v for k, v in ACCOUNT.items() if k != "password"}
    details["ServerTime"] = time.strftime("%Y-%m-%d %H:%M:%S")
    details["UsedStorage"] = "%d KB" % sum(int(f["sizekb"]) for f in FILES)
    details["Files"] = str(len(FILES))
    return "".join("%s=%s\n" % item for item in details.items())


def listfiles(form):
    out = []
    for f in FILES:
        out.append('x["%s"] = new Object();' % f["fileid"])
        out += ["x[\"%s\"][\"%s\"] = '%s';" % (f["fileid"], k, f[k].replace(" ", "&nbsp;")) for k in FIELDS]
    return "\n".join(out) + "\n"


def deletefile(form):
    for f in FILES:
        if f["fileid"] == form.get("fileid"):
            if f["killcode"] != form.get("killcode"):
                return "ERROR: Wrong kill code.\n"
            FILES.remove(f)
            return "OK\n"
    return "ERROR: No such file.\n"


def upload(form):
    fileid = str(max([int(f["fileid"]) for f in FILES] + [1000]) + 1)
    values = [fileid, form.get("filename", ""), "", "1", "0", form.get("sizekb", "0"), "0", "", "k%06d" % random.randrange(10 ** 6)]
    FILES.append(dict(zip(FIELDS, values)))
    return "%s\t%s\n" % (fileid, values[-1])


def find(query):
    words = query.lower().split()
    hits = [t for t in CATALOGUE if words and all(w in t[0].lower().split() for w in words)]
    # Fewest words beside the query's first; the catalogue's order after that.
    hits.sort(key=lambda t: len(t[0].split()) - len(words))
    return "".join("%s\t%s\t%s\n" % (t[2], t[0], t[1]) for t in hits)


class Handler(BaseHTTPRequestHandler):
    def answer(self, status, text):
        body = text.encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", "text/plain; charset=utf-8")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_GET(self):
        url = urlparse(self.path)
        if url.path != "/imdb/find":
            return self.answer(404, "Not found\n")
        self.answer(200, find(parse_qs(url.query).get("q", [""])[0]))

    def do_POST(self):
        length = int(self.headers.get("Content-Length") or 0)
        form = {k: v[0] for k, v in parse_qs(self.rfile.read(length).decode("utf-8")).items()}
        action = {"/api/account": account, "/api/listfiles": listfiles, "/api/deletefile": deletefile, "/api/upload": upload}.get(urlparse(self.path).path)
        if action is None:
            return self.answer(404, "Not found\n")
        if not form.get("login") or not form.get("password"):
            return self.answer(200, "ERROR: Login and password are needed.\n")
        if form["login"] != ACCOUNT["Login"] or form["password"] != ACCOUNT["password"]:
            return self.answer(200, "ERROR: Login failed. Wrong login or password.\n")
        self.answer(200, action(form))


if __name__ == "__main__":
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8765
    ThreadingHTTPServer(("127.0.0.1", port), Handler).serve_forever()
