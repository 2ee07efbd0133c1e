#!/usr/bin/env python3
"""Stand-in for the vendor's servers, on 127.0.0.1. The program keeps its host names: http_proxy
points Mono at this server, which answers by path whatever the host, and for an https address
tunnels (CONNECT) into TLS with the certificate VENDOR_CERT (key and certificate, PEM):
  GET  .../version.json               the version data file (default stubs/version.json)
  GET  .../update.zip                 the update package named by dlurl (a zip with the version)
  POST .../api/secretkey/o_add        stat 1, data.id and data.keystr, kept per bid section (bdid);
                                      over TLS only
  GET  .../api/tools/v_ip?tk=         stat 1, data = the caller's address
Usage: vendor_server.py PORT [version.json]"""
import io, json, os, secrets, ssl, sys, uuid, zipfile
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit

DATA = sys.argv[2] if len(sys.argv) > 2 else os.path.join(os.path.dirname(os.path.abspath(__file__)), "version.json")
KEYS = {}


class Handler(BaseHTTPRequestHandler):
    def reply(self, body, kind="application/json; charset=utf-8"):
        if isinstance(body, (dict, list)):
            body = json.dumps(body, ensure_ascii=False)
        if isinstance(body, str):
            body = body.encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", kind)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_GET(self):
        path = urlsplit(self.path).path
        if path.endswith("/version.json"):
            with open(DATA, encoding="utf-8") as f:
                self.reply(f.read())
        elif path.endswith("/update.zip"):
            with open(DATA, encoding="utf-8") as f:
                version = json.load(f)["version"]
            buf = io.BytesIO()
            with zipfile.ZipFile(buf, "w") as z:
                z.writestr("version.txt", version)
            self.reply(buf.getvalue(), "application/zip")
        elif path.endswith("/api/tools/v_ip"):
            self.reply({"stat": 1, "data": self.client_address[0]})
        else:
            self.send_error(404)

    def do_CONNECT(self):
        self.send_response(200)
        self.end_headers()
        tls = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
        tls.load_cert_chain(os.environ["VENDOR_CERT"])
        Handler(tls.wrap_socket(self.connection, server_side=True), self.client_address, self.server)
        self.close_connection = True

    def do_POST(self):
        length = int(self.headers.get("Content-Length") or 0)
        form = {k: v[0] for k, v in parse_qs(self.rfile.read(length).decode("utf-8")).items()}
        secure = isinstance(self.connection, ssl.SSLSocket)
        if urlsplit(self.path).path.endswith("/api/secretkey/o_add") and form.get("bdid") and secure:
            key = KEYS.setdefault(form["bdid"], {"id": uuid.uuid4().hex, "keystr": secrets.token_hex(16)})
            self.reply({"stat": 1, "data": key})
        else:
            self.reply({"stat": 0, "msg": "参数错误"})


ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
