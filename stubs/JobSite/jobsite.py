#!/usr/bin/python3
# Stand-in for the job sites the upload scripts search (WashingtonPost, Monster, FlipDog, HotJobs,
# Zz, Zz2): one small local job board answering from a JSON jobs file.
# Usage: /usr/bin/python3 jobsite.py JOBSFILE [PORT]   (serves on 127.0.0.1, default port 8090)
#   /SITE/search?kw=&state=&city=&page=  results page: links class "job", a "next" link when more
#   /SITE/job?id=                        job page: one element per data field, id = field name
# SITE is the source's name (Monster, ...), so each source gets its own job URLs.
import html, json, sys, urllib.parse
from http.server import ThreadingHTTPServer, BaseHTTPRequestHandler

PAGE = 3
FIELDS = ["company", "location", "postid", "jobid", "status", "industry", "refcode", "salary",
          "qualifications", "education", "contactinfo", "contemail", "description"]
jobs = json.load(open(sys.argv[1], encoding="utf-8"))
for n, j in enumerate(jobs, 1):
    j.setdefault("id", str(n))
    j["location"] = j.get("city", "") + ", " + j.get("state", "")


def match(j, kw, state, city):
    text = (j.get("jtitle", "") + " " + j.get("description", "")).lower()
    return (all(w in text for w in kw.lower().split())
            and (not state or j.get("state", "").lower() == state.lower())
            and city.lower() in j.get("city", "").lower())


class Site(BaseHTTPRequestHandler):
    def do_GET(self):
        u = urllib.parse.urlparse(self.path)
        q = {k: v[0] for k, v in urllib.parse.parse_qs(u.query).items()}
        site, _, path = u.path.strip("/").rpartition("/")
        base = "http://" + self.headers.get("Host", "127.0.0.1") + "/" + (site and site + "/")
        e = html.escape
        if path == "search":
            found = [j for j in jobs if match(j, q.get("kw", ""), q.get("state", ""), q.get("city", ""))]
            page = max(int(q.get("page", "1") or 1), 1)
            body = "<h1>%s: %d jobs</h1>\n" % (e(site), len(found))
            for j in found[(page - 1) * PAGE:page * PAGE]:
                href = base + "job?id=" + j["id"]
                body += '<p><a class="job" href="%s">%s</a> %s, %s</p>\n' % (
                    e(href), e(j.get("jtitle", "")), e(j.get("company", "")), e(j["location"]))
            if page * PAGE < len(found):
                q["page"] = str(page + 1)
                body += '<a class="next" href="%s">Next page</a>\n' % e(base + "search?" + urllib.parse.urlencode(q))
            return self.send(200, site + " search", body)
        j = next((j for j in jobs if path == "job" and j["id"] == q.get("id")), None)
        if j is None:
            return self.send(404, "Not found", "<h1>Not found</h1>")
        body = '<h1 id="jtitle">%s</h1>\n<table>\n' % e(j.get("jtitle", ""))
        for f in FIELDS:
            body += '<tr><td>%s</td><td id="%s">%s</td></tr>\n' % (f, f, e(str(j.get(f, ""))))
        return self.send(200, j.get("jtitle", ""), body + "</table>")

    def send(self, code, title, body):
        data = ("<html><head><title>%s</title></head><body>\n%s</body></html>\n" % (html.escape(title), body)).encode()
        self.send_response(code)
        self.send_header("Content-Type", "text/html; charset=utf-8")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def log_message(self, *a):
        pass


if __name__ == "__main__":
    srv = ThreadingHTTPServer(("127.0.0.1", int(sys.argv[2]) if len(sys.argv) > 2 else 8090), Site)
    print("job site on http://127.0.0.1:%d/" % srv.server_port, flush=True)
    srv.serve_forever()
