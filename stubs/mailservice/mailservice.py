#!/usr/bin/env python3
"""Stand-in for the newsletter mailing service ("News & Mail Service") that the plug-in's
AlnedexClient, AlnedexHelper and AlnedexBrowser talk to. It is a plain local replacement, written
from the client's code: RDXML commands over plain TCP and over TLS, the locator files rds.htm and
rds_ssl.htm (also over HTTPS), the tracking, removal, complaint and sign-up pages, and the web pages the plug-in
opens with a login token. It answers from its own state (kept in WORK/state.json) and delivers
mailings at a set pace; nothing is really mailed: each recipient's merged copy is kept and can be
read at /debug/message?job=ID&email=E.

python3 mailservice.py --http 8080 --https 8083 --tcp 8081 --tls 8082 --work DIR \
    --account user:password:level:credits [--pace 0.5] [--cert-name mailservice.test]
The TLS certificate is WORK/cert.pem (made by openssl at the first start, for the name and for
localhost, the HTTPS server's name); trust it with
`cert-sync --user WORK/cert.pem`.
"""
import argparse, base64, html, json, os, re, secrets, socketserver, ssl, subprocess, threading, time
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, unquote, urlsplit

LOCK = threading.RLock()
S = {}  # state: accounts, jobs, events, dne, forms, subs, contacts, cats, tokens, next
A = None  # command-line arguments
DESCR = {0: "Successfully sent", 1: "Mailbox full", 2: "Host unknown", 3: "User unknown", 4: "Relay Denied",
         5: "Other Error", 6: "User has requested not to receive any email from you", 7: "Invalid Email Address",
         10: "Timeout"}
SMTP = {0: "250", 2: "550", 6: "554", 7: "553"}
EMAIL_RE = re.compile(r"^[A-Za-z0-9._%+'-]+@[A-Za-z0-9-]+(\.[A-Za-z0-9-]+)*\.[A-Za-z]{2,}$")
GIF = base64.b64decode("R0lGODlhAQABAIAAAAAAAP///yH5BAEAAAAALAAAAAABAAEAAAIBRAA7")


def now():
    return time.strftime("%Y-%m-%d %H:%M:%S")


def nid(kind):
    S["next"][kind] = S["next"].get(kind, 0) + 1
    return S["next"][kind]


def save():
    with LOCK:
        tmp = os.path.join(A.work, "state.json.tmp")
        with open(tmp, "w", encoding="utf-8") as f:
            json.dump(S, f)
        os.replace(tmp, os.path.join(A.work, "state.json"))


def clean(s):
    """Text for a `;`-separated row inside MessageToUser: no separators."""
    return str(s).replace(";", ",").replace("|", "/").replace("\r", " ").replace("\n", " ")


def b64word(s):
    return "=?UTF-8?B?" + base64.b64encode(s.encode("utf-8")).decode() + "=?=" if s else ""


def header(mime, name):
    m = re.search(r"^" + name + r":[ \t]*(.*)$", mime.split("\n\n")[0].replace("\r", ""), re.M | re.I)
    return m.group(1).strip() if m else ""


# ---------------------------------------------------------------- delivery
def result_for(job, email):
    if not EMAIL_RE.match(email):
        return 7
    if email.lower().rsplit("@", 1)[1].endswith(".invalid"):
        return 2
    if any(d["email"].lower() == email.lower() and d["user"] == job["user"] for d in S["dne"]):
        return 6
    return 0


def merge(job, row):
    text = job["mime"].replace("[=RDJOBID]", str(job["id"]))
    for k, v in row.items():
        text = re.sub(r"\[" + re.escape(k) + r"\]", lambda m: v, text, flags=re.I)
    q = "?ID=%s&LEA=%s" % (job["id"], row.get("Email", ""))
    return re.sub(r"(/removal\.aspx)(?=[\"'\s>])", lambda m: m.group(1) + q, text)


def deliver_one(job):
    i = job["pos"]
    row = job["rows"][i]
    email = row.get("Email", "")
    acc = S["accounts"][job["user"]]
    code = result_for(job, email)
    if code == 0:
        acc["used"] += 1
        job["copies"][email] = merge(job, row)
    job["results"][str(i)] = [code, SMTP.get(code, "550") + " " + DESCR[code], now()]
    job["pos"] = i + 1
    while job["pos"] < len(job["rows"]) and str(job["pos"]) in job["results"] and job["results"][str(job["pos"])][0] in (0, 6):
        job["pos"] += 1  # on a retry, skip the recipients that are done
    if job["pos"] >= len(job["rows"]):
        job["status"] = "Finished"


def deliverer():
    while True:
        time.sleep(min(0.05, A.pace or 0.05))
        with LOCK:
            changed = False
            for job in S["jobs"].values():
                if job["status"] == "Ready to go":
                    job["status"], job["due"], changed = "Delivering", time.time() + A.pace, True
                elif job["status"] == "Delivering" and time.time() >= job["due"]:
                    deliver_one(job)
                    job["due"], changed = time.time() + A.pace, True
            if changed:
                save()


# ---------------------------------------------------------------- RDXML commands
def rows_of(fields, rlist):
    names = [f.strip() for f in fields.split(";") if f.strip()]
    rows = []
    for line in re.split(r"\r?\n", rlist):
        if not line.strip():
            continue
        vals = line.split(";")
        rows.append({n: (vals[i].strip() if i < len(vals) else "") for i, n in enumerate(names)})
    return names, rows


def job_row(j, sep):
    parts = [len(j["rows"]), j["status"], clean(j["from"]), j["submit"], j["ip"]]
    if sep == ";":
        subject = j["subject"] if j["subject"].startswith("=?UTF-8?B?") else b64word(j["subject"])  # kept as sent when encoded
        return ";".join(str(p) for p in parts + [subject, j["id"], subject])
    return "|".join(str(p) for p in parts + [clean(j["subject"]), clean(j["subject"])])


def stats(j):
    c = [r[0] for r in j["results"].values()]
    n = lambda *k: str(sum(1 for x in c if x in k))
    return "|".join([str(len(j["rows"])), n(0), n(3), n(2), n(4), n(1, 5, 7), n(6), n(10), str(j["id"])])


def spam_check(mime):
    body = mime.split("\n\n", 1)[-1]
    subj = header(mime, "Subject")
    rules = [
        ("SUBJECT_ALL_CAPS", 1.5, "Subject is written in capitals only", len(re.sub(r"[^A-Za-z]", "", subj)) > 3 and subj.upper() == subj),
        ("EXCLAMATION", 1.0, "Several exclamation marks", "!!" in mime),
        ("MONEY_WORDS", 1.5, "Words like free, gratis, win or cash", re.search(r"\b(free|gratis|kostenlos|win|gewinn\w*|cash|viagra)\b", mime, re.I) is not None),
        ("NO_REMOVAL_LINK", 2.0, "No removal link", "/removal.aspx" not in mime and "unsubscribe" not in mime.lower()),
        ("NO_PLAIN_TEXT", 1.0, "No plain text part", "text/plain" not in mime.lower() or not re.search(r"text/plain[^\n]*\n(?:[^\n]+\n)*\r?\n\s*(?!--)\S", body.replace("\r", ""))),
        ("NO_SUBJECT", 1.5, "Empty subject", not subj),
    ]
    hits = [r for r in rules if r[3]]
    score = sum(r[1] for r in hits)
    lines = ["Score: %.1f (%s)" % (score, "spam" if score >= 5 else "ok")]
    return "\n".join(lines + ["%s %.1f %s" % (r[0], r[1], r[2]) for r in hits])


def domain_key(domain):
    d = re.sub(r"[^A-Za-z0-9.-]", "_", domain)
    key = os.path.join(A.work, "dkim_%s.key" % d)
    if not os.path.exists(key):
        subprocess.run(["openssl", "genrsa", "-out", key, "1024"], check=True, capture_output=True)
    pub = subprocess.run(["openssl", "rsa", "-in", key, "-pubout"], check=True, capture_output=True, text=True).stdout
    p = "".join(l for l in pub.splitlines() if "-----" not in l)
    return "alnedex._domainkey.%s TXT v=DKIM1; k=rsa; p=%s" % (domain, p)


def add_contact(user, fields, cat):
    cid = nid("contact")
    S["contacts"][str(cid)] = {"user": user, "fields": fields, "cat": cat, "created": now()}
    return cid


def category(user, name):
    for k, c in S["cats"].items():
        if c["user"] == user and c["name"] == name:
            return int(k)
    k = nid("cat")
    S["cats"][str(k)] = {"user": user, "name": name}
    return k


def since(ts, s):
    return not s.strip() or ts >= s.strip()


def handle(c, ip):
    """c: dict of the 14 request fields. Returns the response fields."""
    r = {"ResponseString": "Failed"}
    cmd, user = c["Command"], c["UserName"]
    with LOCK:
        if cmd == "CreateTrial":
            name = c["UserEmailAddress"] or c["Name"]
            if not name or not c["Password"] or name in S["accounts"]:
                return {"ResponseString": "Trial Account Creation Failed", "MessageToUser": "Account exists or data missing"}
            S["accounts"][name] = {"pwd": c["Password"], "level": "0", "credits": 100, "used": 0,
                                   "email": c["UserEmailAddress"], "name": c["Name"], "trial": True}
            save()
            return {"ResponseString": "Trial Account Created.", "UserName": name, "IsTrialAccount": "True"}
        acc = S["accounts"].get(user)
        if not acc or acc["pwd"] != c["Password"]:
            return {"ResponseString": "Login failed", "MessageToUser": "Login failed"}
        jobs = {k: j for k, j in S["jobs"].items() if j["user"] == user}
        job = jobs.get(c["JobID"])
        if cmd == "RetrieveInfo":
            return {"ResponseString": "Here are the Account Stats", "MaxMails": acc["credits"], "MaxSize": 5000000,
                    "EmailsSent": acc["used"], "RemainingMails": acc["credits"] - acc["used"],
                    "MessageToUser": acc["level"], "UserName": user, "UserEmail": acc["email"],
                    "IsTrialAccount": str(acc["trial"])}
        if cmd == "Send":
            mime = c["Message"]
            names, rows = rows_of(c["Fields"], c["RecipientList"])
            if not names or names[0].lower() != "email" or not rows:
                return {"ResponseString": "Email delivery failed", "MessageToUser": "No recipients"}
            for row in rows:
                row["Email"] = row.pop(names[0])
            if acc["credits"] - acc["used"] < len(rows):
                return {"ResponseString": "Email delivery failed", "MessageToUser": "Not enough email credits"}
            jid = nid("job")
            S["jobs"][str(jid)] = {"id": jid, "user": user, "status": "Ready to go", "mime": mime, "rows": rows,
                                   "from": header(mime, "From") or c["UserEmailAddress"], "subject": header(mime, "Subject"),
                                   "submit": now(), "ip": ip, "results": {}, "copies": {}, "pos": 0, "due": 0}
            save()
            return {"ResponseString": "Email delivery successful", "JobID": jid, "RemainingMails": acc["credits"] - acc["used"]}
        if cmd == "RDGetListOfJobs":
            lst = sorted(jobs.values(), key=lambda j: -j["id"])[:50]
            return {"ResponseString": "RDListOfJobs", "MessageToUser": "\n".join(job_row(j, ";") for j in lst)}
        if cmd == "CheckSpamTriggers":
            if not c["Message"]:
                return {"ResponseString": "SpamTriggerFailed", "MessageToUser": "No message"}
            return {"ResponseString": "SpamTriggerReport", "MessageToUser": spam_check(c["Message"])}
        if cmd == "RDCreateToken":
            t = secrets.token_hex(16)
            S["tokens"][t] = user
            save()
            return {"ResponseString": "RDTokenCreated", "MessageToUser": t}
        if cmd == "RDCreateDomainKey":
            if not re.match(r"^[A-Za-z0-9-]+(\.[A-Za-z0-9-]+)+$", c["Message"]):
                return {"ResponseString": "Failed", "MessageToUser": "Invalid domain"}
            return {"ResponseString": "RDCreateDomainKeyOk", "MessageToUser": domain_key(c["Message"])}
        if cmd == "RDImportContacts":
            names, rows = rows_of(c["Fields"], c["RecipientList"])
            if not names or not rows:
                return {"ResponseString": "Failed", "MessageToUser": "No contacts"}
            cat = category(user, c["Message"] or "Import")
            for row in rows:
                add_contact(user, row, cat)
            save()
            return {"ResponseString": "RDImportContactsOk", "MaxMails": len(rows), "MessageToUser": cat}
        if cmd == "RDRetrieveForms":
            out = []
            for k, f in sorted(S["forms"].items(), key=lambda x: int(x[0])):
                if f["user"] == user:
                    subs = [s for s in S["subs"] if s["form"] == int(k)]
                    new = [s for s in subs if since(s["time"], c["Message"])]
                    ff = ",".join("%s|%s" % (clean(v), clean(t)) for v, t in f["fields"])
                    out.append(";".join(str(x) for x in (k, clean(f["name"]), clean(f["heading"]), len(subs), len(new), f["cat"], ff)))
            return {"ResponseString": "RDListOfForms", "MessageToUser": "\n".join(out)}
        if cmd == "RDFormSubmissions":
            start, _, fid = c["Message"].rpartition("_")
            out = []
            for s in S["subs"]:
                if S["forms"][str(s["form"])]["user"] == user and fid in ("all", "", str(s["form"])) and since(s["time"], start):
                    ref = s["ref"].replace("?", "%3F").replace(";", "%3B")
                    out.append("%s;%s;%s;%s;%s;%s;%s;" % (s["id"], s["form"], s["time"], s["ip"], ref, clean(s["email"]), s["contact"]))
            return {"ResponseString": "RDListOfFormSubmissions", "MessageToUser": "\n".join(out)}
        if cmd == "RDRetrieveContact":
            ct = S["contacts"].get(c["JobID"])
            if not ct or ct["user"] != user:
                return {"ResponseString": "Failed", "MessageToUser": "Unknown contact"}
            want = [f for f in re.split(r"[;|,]", c["Fields"]) if f.strip()] or list(ct["fields"])
            low = {k.lower(): v for k, v in ct["fields"].items()}
            return {"ResponseString": "RDContactData", "MessageToUser": "|".join(clean(f) for f in want),
                    "Report": "|".join(low.get(f.lower(), "").replace("|", "/") for f in want)}
        if cmd == "RetDoNotEmail":
            out = ["%s;%s;%s;%s;%s;" % (d["email"], d["job"], d["ip"], d["time"], d["type"])
                   for d in S["dne"] if d["user"] == user and c["JobID"] in ("", str(d["job"]))]
            return {"ResponseString": "RetDoNotEmailOk", "Report": "\n".join(out)}
        if cmd == "RDGetSpecialQuery" and c["Name"] == "CompleteDoNotEmail":
            out = ["%s;%s;%s" % (d["email"], d["type"], d["job"]) for d in S["dne"] if d["user"] == user]
            return {"ResponseString": "RDGetSpecialQueryOk", "Report": "\n".join(out)}
        if job is None:
            return {"ResponseString": "Failed", "MessageToUser": "Unknown job"}
        st = job["status"]
        if cmd == "RDJobSummary":
            return {"ResponseString": "RDJobSummaryOk", "MessageToUser": job_row(job, "|")}
        if cmd == "RDJobStatistics":
            return {"ResponseString": "RDJobStatisticsOk", "MessageToUser": stats(job)}
        if cmd == "RetrieveReport":
            out = ["%s;%s;%s;%s;" % (job["rows"][int(i)]["Email"], x[0], x[1], x[2])
                   for i, x in sorted(job["results"].items(), key=lambda y: int(y[0]))]
            return {"ResponseString": "Report retrieved successfully", "Report": "\n".join(out)}
        if cmd == "TestMessageStatus":
            x = job["results"].get("0")
            return {"ResponseString": "TestMessageStatusResult", "MaxMails": x[0] if x else -1,
                    "MessageToUser": x[1] if x else "Pending"}
        if cmd == "RDGetClicksViews":
            out = ["%s;%s;%s;%s" % (e["email"], e["type"], e["time"], e["url"]) for e in S["events"] if e["job"] == job["id"]]
            return {"ResponseString": "RDGetClicksViewsOk", "Report": "\n".join(out)}
        if cmd == "RDGetSpecialQuery":
            return special(job, c["Name"], c["Message"])
        moves = {"RDPauseMailing": (("Ready to go", "Delivering"), "Paused"),
                 "RDResumeMailing": (("Paused",), "Delivering"),
                 "RDCancelMailing": (("Ready to go", "Delivering", "Paused", "Scheduled", "Waiting"), "Canceled"),
                 "RDRetryMailing": (("Paused", "Finished"), "Delivering")}
        if cmd in moves:
            if st not in moves[cmd][0]:
                return {"ResponseString": "Failed", "MessageToUser": "Job is " + st}
            if cmd == "RDRetryMailing":
                todo = [i for i in range(len(job["rows"])) if job["results"].get(str(i), [9])[0] not in (0, 6)]
                if not todo:
                    return {"ResponseString": "Failed", "MessageToUser": "Nothing to retry"}
                job["pos"] = todo[0]
            job["status"], job["due"] = moves[cmd][1], time.time() + A.pace
            save()
            return {"ResponseString": cmd + "Ok", "JobID": job["id"]}
    return {"ResponseString": "Failed", "MessageToUser": "Unknown command " + clean(cmd)}


def special(job, name, param):
    def addr_lines(emails):
        out, seen = [], set()
        for e in emails:
            for row in job["rows"]:
                if row["Email"].lower() == e[0].lower() and row.get("ID") and row["ID"] not in seen:
                    seen.add(row["ID"])
                    out.append("%s;%s;%s" % (row["ID"], job["id"], e[1]))
        return "\n".join(out)
    ev = [e for e in S["events"] if e["job"] == job["id"]]
    if name == "GetClickedLinks":
        links = []
        for e in ev:
            if e["type"] == "Click" and e["url"] not in links:
                links.append(e["url"])
        rep = "\n".join(links)
    elif name == "CobraViewsResult":
        rep = addr_lines((e["email"], e["time"]) for e in ev if e["type"] == "View")
    elif name == "CobraClicksOnAnyLink":
        rep = addr_lines((e["email"], e["time"]) for e in ev if e["type"] == "Click")
    elif name == "CobraClicksOnLink":
        rep = addr_lines((e["email"], e["time"]) for e in ev if e["type"] == "Click" and e["url"] == param)
    elif name == "CobraRemovals":
        rep = addr_lines((d["email"], d["time"]) for d in S["dne"] if d["job"] == job["id"] and d["type"] == "Removal")
    else:
        return {"ResponseString": "Failed", "MessageToUser": "Unknown query"}
    return {"ResponseString": "RDGetSpecialQueryOk", "Report": rep}


NAMES = ["Command", "UserName", "Password", "UserEmailAddress", "Fields", "Logfile", "Message", "MacAddress",
         "Name", "NewPassword", "JobID", "RecipientCount", "RecipientList", "EUVersion"]
OUT = ["MaxMails", "MaxSize", "EmailsSent", "RemainingMails", "ResponseString", "Report", "MessageToUser",
       "UserName", "JobID", "IsTrialAccount", "Logfile", "UserEmail", "Pwd"]


def rdxml(data, ip):
    text = data.split("<RDCMD>", 1)[-1].split("<FinishedXMLStream>", 1)[0]
    vals = [v.strip().replace("_mychr176_", "°") for v in text.split("°")]
    c = {n: (vals[i] if i < len(vals) else "") for i, n in enumerate(NAMES)}
    try:
        r = handle(c, ip)
    except Exception as e:  # a stand-in answers a fault instead of dropping the connection
        r = {"ResponseString": "Failed", "MessageToUser": clean(repr(e))}
    r = {k: str(v) for k, v in r.items()}
    for k in ("ResponseString", "Report", "MessageToUser", "UserName", "Logfile", "UserEmail", "Pwd"):
        r[k] = r.get(k, "").replace("?", "_mychr176_")
    for k in ("MaxMails", "MaxSize", "EmailsSent", "RemainingMails"):
        r.setdefault(k, "0")
    return "<RDXML>" + "".join(" %s?" % r.get(k, "") for k in OUT) + "<FinishedXML>"


class RDHandler(socketserver.BaseRequestHandler):
    def handle(self):
        sock = self.request
        if self.server.tls:
            sock = self.server.ctx.wrap_socket(sock, server_side=True)
        sock.settimeout(30)
        buf = b""
        while b"<FinishedXMLStream>" not in buf:
            chunk = sock.recv(65536)
            if not chunk:
                return
            buf += chunk
        sock.sendall(rdxml(buf.decode("utf-8", "replace"), self.client_address[0]).encode("utf-8"))
        if self.server.tls:
            try:
                sock.settimeout(2)
                sock.unwrap()
            except (OSError, ValueError):
                pass


class RDServer(socketserver.ThreadingTCPServer):
    allow_reuse_address = daemon_threads = True


# ---------------------------------------------------------------- HTTP
def page(title, body):
    return ("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>%s</title></head><body><h1>%s</h1>%s</body></html>"
            % (html.escape(title), html.escape(title), body))


def table(head, rows):
    tr = lambda cells, t: "<tr>" + "".join("<%s>%s</%s>" % (t, html.escape(str(x)), t) for x in cells) + "</tr>"
    return "<table border=1>" + tr(head, "th") + "".join(tr(r, "td") for r in rows) + "</table>"


def form_html(fid, f, action, hidden=""):
    inputs = "".join('<p><label>%s <input name="%s"></label></p>' % (html.escape(t), html.escape(v)) for v, t in f["fields"])
    return ('<form method="post" action="%s"><input type="hidden" name="id" value="%s">%s<h2>%s</h2>%s'
            '<input type="submit" value="Absenden"></form>' % (action, fid, hidden, html.escape(f["heading"]), inputs))


class Web(BaseHTTPRequestHandler):
    def log_message(self, *a):
        pass

    def reply(self, code, body, ctype="text/html; charset=utf-8", headers=()):
        data = body if isinstance(body, bytes) else body.encode("utf-8")
        self.send_response(code)
        self.send_header("Content-Type", ctype)
        self.send_header("Content-Length", str(len(data)))
        for h in headers:
            self.send_header(*h)
        self.end_headers()
        self.wfile.write(data)

    def do_POST(self):
        n = int(self.headers.get("Content-Length") or 0)
        self.route(self.rfile.read(n).decode("utf-8", "replace"))

    def do_GET(self):
        self.route("")

    def route(self, posted):
        u = urlsplit(self.path)
        path, raw = u.path.lower(), u.query
        q = {k: v[0] for k, v in parse_qs(raw, keep_blank_values=True).items()}
        q.update({k: v[0] for k, v in parse_qs(posted, keep_blank_values=True).items()})
        with LOCK:
            if path == "/svinfo/alnedex4cobra/rds.htm":
                return self.reply(200, "127.0.0.1:%d" % A.tcp, "text/plain")
            if path == "/svinfo/alnedex4cobra/rds_ssl.htm":
                return self.reply(200, "127.0.0.1:%d:%s" % (A.tls, A.cert_name), "text/plain")
            if path.startswith("/tu/") or path in ("/removal.aspx", "/complaint.aspx"):
                return self.tracking(path, raw)
            if path == "/form.aspx":
                return self.signup(q)
            if path == "/debug/message":
                j = S["jobs"].get(q.get("job", ""))
                m = j and j["copies"].get(q.get("email", ""))
                return self.reply(200, m, "text/plain; charset=utf-8") if m else self.reply(404, "not found", "text/plain")
            if path.startswith("/app/"):
                user = S["tokens"].get(q.get("token", ""))
                if not user:
                    return self.reply(403, page("Zugriff verweigert", "<p>Ungültiges Token.</p>"))
                return self.app(path, q, user)
        self.reply(404, page("Nicht gefunden", ""))

    def tracking(self, path, raw):
        head, _, url = raw.partition("&T=") if path == "/tu/tr.aspx" else (raw, "", "")
        p = dict((unquote(a), unquote(b)) for a, _, b in (x.partition("=") for x in head.split("&")))
        if path == "/tu/t.aspx" and "T" in p:
            p.pop("T")
        job = S["jobs"].get(p.get("ID", ""))
        email = p.get("LEA", "")
        ok = job is not None and (email == "Anonymous" or any(r["Email"] == email for r in job["rows"]))
        if ok and path.startswith("/tu/"):
            S["events"].append({"job": job["id"], "email": email, "type": "Click" if url else "View", "time": now(), "url": url})
        elif ok and email != "Anonymous":
            typ = "Removal" if path == "/removal.aspx" else "Complaint"
            if not any(d["email"] == email and d["type"] == typ and d["job"] == job["id"] for d in S["dne"]):
                S["dne"].append({"user": job["user"], "email": email, "job": job["id"], "time": now(), "type": typ,
                                 "ip": self.client_address[0]})
        if ok:
            save()
        if path == "/tu/t.aspx":
            return self.reply(200, GIF, "image/gif")
        if path == "/tu/tr.aspx":
            return self.reply(302, "", headers=[("Location", url)]) if url else self.reply(400, page("Fehler", ""))
        if not ok:
            return self.reply(400, page("Fehler", "<p>Unbekannter Empfänger oder Auftrag.</p>"))
        text = "Sie wurden vom Newsletter abgemeldet." if path == "/removal.aspx" else "Ihre Beschwerde wurde erfasst."
        self.reply(200, page("News & Mail Service", "<p>%s</p><p>%s</p>" % (text, html.escape(email))))

    def signup(self, q):
        fid = q.pop("id", "")
        f = S["forms"].get(fid)
        if not f:
            return self.reply(404, page("Formular nicht gefunden", ""))
        vals = {v: q[v] for v, _ in f["fields"] if v in q}
        if not vals:
            return self.reply(200, page(f["heading"], form_html(fid, f, "/form.aspx")))
        email = next((x for k, x in vals.items() if k.lower() in ("email", "e-mail")), "") or \
            next((x for x in vals.values() if "@" in x), "")
        if not EMAIL_RE.match(email):
            return self.reply(400, page(f["heading"], "<p>Bitte geben Sie eine gültige E-Mail-Adresse an.</p>"))
        vals.setdefault("Email", email)
        cid = add_contact(f["user"], vals, f["cat"])
        S["subs"].append({"id": nid("sub"), "form": int(fid), "time": now(), "ip": self.client_address[0],
                          "ref": self.headers.get("Referer", ""), "email": email, "contact": cid})
        save()
        self.reply(200, page(f["heading"], "<p>Vielen Dank für Ihre Anmeldung.</p>"))

    def app(self, path, q, user):
        if path in ("/app/report.aspx", "/app/log.aspx"):
            j = S["jobs"].get(q.get("job", ""))
            if not j or j["user"] != user:
                return self.reply(404, page("Auftrag nicht gefunden", ""))
            if path == "/app/log.aspx":
                rows = [(j["rows"][int(i)]["Email"], x[0], x[1], x[2]) for i, x in sorted(j["results"].items(), key=lambda y: int(y[0]))]
                return self.reply(200, page("Versandprotokoll Auftrag %s" % j["id"],
                                            table(["E-Mail", "Status", "Ergebnis", "Zeit"], rows)))
            s = stats(j).split("|")
            info = [("Betreff", j["subject"]), ("Absender", j["from"]), ("Status", j["status"]), ("Eingereicht", j["submit"]),
                    ("Empfänger", s[0]), ("Erfolgreich", s[1]), ("Benutzer unbekannt", s[2]), ("Host unbekannt", s[3]),
                    ("Relay verweigert", s[4]), ("Andere Fehler", s[5]), ("Nicht anschreiben", s[6]), ("Zeitüberschreitung", s[7]),
                    ("Öffnungen", sum(1 for e in S["events"] if e["job"] == j["id"] and e["type"] == "View")),
                    ("Klicks", sum(1 for e in S["events"] if e["job"] == j["id"] and e["type"] == "Click"))]
            return self.reply(200, page("Versandbericht Auftrag %s" % j["id"], table(["", ""], info)))
        if path == "/app/formcreate.aspx":
            fields = [tuple((p.split("|", 1) + [p])[:2]) for p in q.get("fields", "").split(";") if p.strip()]
            if not q.get("heading", "").strip() or not fields:
                return self.reply(400, page("Fehler", "<p>Überschrift und Felder sind nötig.</p>"))
            fid = nid("form")
            f = {"user": user, "name": "Formular %d" % fid, "heading": q["heading"], "fields": fields, "created": now()}
            f["cat"] = category(user, f["name"])
            S["forms"][str(fid)] = f
            save()
            q = {"form": str(fid), "token": q["token"]}
            path = "/app/formedit.aspx"
        if path == "/app/formedit.aspx":
            fid = q.get("form", "")
            f = S["forms"].get(fid)
            if not f or f["user"] != user:
                return self.reply(404, page("Formular nicht gefunden", ""))
            if q.get("heading", "").strip():
                f["heading"] = q["heading"]
                save()
            edit = ('<form method="get" action="/app/formedit.aspx"><input type="hidden" name="token" value="%s">'
                    '<input type="hidden" name="form" value="%s"><label>Überschrift <input name="heading" value="%s"></label>'
                    '<input type="submit" value="Speichern"></form>' % (html.escape(q["token"]), fid, html.escape(f["heading"], True)))
            link = '<p>Öffentliche Seite: <a href="/form.aspx?id=%s">/form.aspx?id=%s</a></p>' % (fid, fid)
            return self.reply(200, page("Formular %s" % fid, edit + link + form_html(fid, f, "/form.aspx")))
        self.reply(404, page("Nicht gefunden", ""))


# ---------------------------------------------------------------- start
def main():
    global A, S
    ap = argparse.ArgumentParser(description="Stand-in for the newsletter mailing service")
    ap.add_argument("--http", type=int, required=True)
    ap.add_argument("--https", type=int, required=True)
    ap.add_argument("--tcp", type=int, required=True)
    ap.add_argument("--tls", type=int, required=True)
    ap.add_argument("--work", required=True)
    ap.add_argument("--account", action="append", default=[], help="user:password:level:credits")
    ap.add_argument("--pace", type=float, default=0.5, help="seconds per recipient")
    ap.add_argument("--cert-name", default="mailservice.test")
    A = ap.parse_args()
    os.makedirs(A.work, exist_ok=True)
    st = os.path.join(A.work, "state.json")
    S = json.load(open(st, encoding="utf-8")) if os.path.exists(st) else {}
    for k in ("accounts", "jobs", "forms", "contacts", "cats", "tokens", "next"):
        S.setdefault(k, {})
    for k in ("events", "dne", "subs"):
        S.setdefault(k, [])
    for a in A.account:
        u, p, lvl, cr = a.split(":")
        acc = S["accounts"].setdefault(u, {"used": 0, "email": u if "@" in u else "", "name": u, "trial": False})
        acc.update(pwd=p, level=lvl, credits=int(cr))
    cert, key = os.path.join(A.work, "cert.pem"), os.path.join(A.work, "key.pem")
    if not os.path.exists(cert):
        subprocess.run(["openssl", "req", "-x509", "-newkey", "rsa:2048", "-nodes", "-keyout", key, "-out", cert,
                        "-days", "3650", "-subj", "/CN=" + A.cert_name, "-addext", "subjectAltName=DNS:%s,DNS:localhost" % A.cert_name],
                       check=True, capture_output=True)
    ctx = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    ctx.load_cert_chain(cert, key)
    servers = []
    for port, tls in ((A.tcp, False), (A.tls, True)):
        s = RDServer(("127.0.0.1", port), RDHandler)
        s.tls, s.ctx = tls, ctx
        servers.append(s)
    for port, tls in ((A.http, False), (A.https, True)):
        web = ThreadingHTTPServer(("127.0.0.1", port), Web)
        web.daemon_threads = True
        if tls:
            web.socket = ctx.wrap_socket(web.socket, server_side=True)
        servers.append(web)
    for s in servers:
        threading.Thread(target=s.serve_forever, daemon=True).start()
    threading.Thread(target=deliverer, daemon=True).start()
    print("mailservice ready http=%d https=%d tcp=%d tls=%d cert=%s" % (A.http, A.https, A.tcp, A.tls, cert), flush=True)
    try:
        while True:
            time.sleep(3600)
    except KeyboardInterrupt:
        pass


if __name__ == "__main__":
    main()
