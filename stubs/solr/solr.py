#!/usr/bin/env python3
# Stand-in for Apache Solr, which cannot run here: a small HTTP server, python3 standard library only, that answers
# the select calls of the QUAVABEX SolrFTSAdapter (GET <core>/select/?q=...&start=...&rows=..., XML response with
# /response/result/@numFound and /response/result/doc/str[@name="id"]) over the documents it was given.
# Documents are given as a JSON array of objects (each with an "id"), POSTed to <core>/update. A document with the
# id of an earlier one replaces it.
# Queries: space-separated terms, any of which may match (Solr's default OR); a term is "field:value" or "value"
# (any field), "*:*" matches every document; a value ending in "*" matches as a prefix; comparisons ignore case
# and match whole words of the field's text.
import argparse
import json
import re
import threading
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlparse
from xml.sax.saxutils import escape, quoteattr

documents = {}
lock = threading.Lock()


def add(docs):
    if isinstance(docs, dict):
        docs = [docs]
    with lock:
        for doc in docs:
            documents[str(doc["id"])] = doc


def words(value):
    values = value if isinstance(value, list) else [value]
    return [w.lower() for v in values for w in re.findall(r"\w+", str(v))]


def term_matches(doc, term):
    field, _, value = term.rpartition(":")
    if field == "*" and value == "*":
        return True
    value = value.lower()
    fields = [doc[field]] if field in doc else ([] if field else list(doc.values()))
    for w in (w for f in fields for w in words(f)):
        if w == value or (value.endswith("*") and w.startswith(value[:-1])):
            return True
    return False


def search(q):
    terms = [t for t in q.split() if t != "OR"]
    with lock:
        docs = list(documents.values())
    return [d for d in docs if any(term_matches(d, t) for t in terms)]


def field_xml(name, value):
    attr = "" if name is None else " name=%s" % quoteattr(name)
    if isinstance(value, list):
        return "<arr%s>%s</arr>" % (attr, "".join(field_xml(None, v) for v in value))
    if isinstance(value, bool):
        tag, text = "bool", str(value).lower()
    elif isinstance(value, int):
        tag, text = "long", str(value)
    elif isinstance(value, float):
        tag, text = "double", str(value)
    else:
        tag, text = "str", str(value)
    return "<%s%s>%s</%s>" % (tag, attr, escape(text), tag)


def select_xml(q, start, rows):
    found = search(q)
    page = found[start:start + rows]
    docs = "".join("<doc>%s</doc>" % "".join(field_xml(k, v) for k, v in d.items()) for d in page)
    return ('<?xml version="1.0" encoding="UTF-8"?>\n<response>'
            '<lst name="responseHeader"><int name="status">0</int><int name="QTime">0</int></lst>'
            '<result name="response" numFound="%d" start="%d">%s</result></response>\n') % (len(found), start, docs)


class Handler(BaseHTTPRequestHandler):
    def reply(self, status, body, content_type):
        data = body.encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_GET(self):
        url = urlparse(self.path)
        if not url.path.rstrip("/").endswith("/select"):
            return self.reply(404, "not found\n", "text/plain")
        args = parse_qs(url.query)
        try:
            start = int(args.get("start", ["0"])[0])
            rows = int(args.get("rows", ["10"])[0])
        except ValueError:
            return self.reply(400, "bad start or rows\n", "text/plain")
        self.reply(200, select_xml(args.get("q", ["*:*"])[0], start, rows), "application/xml; charset=UTF-8")

    def do_POST(self):
        path = urlparse(self.path).path.rstrip("/")
        if not path.endswith("/update"):
            return self.reply(404, "not found\n", "text/plain")
        length = int(self.headers.get("Content-Length", "0"))
        try:
            add(json.loads(self.rfile.read(length).decode("utf-8")))
        except (ValueError, KeyError, TypeError) as error:
            return self.reply(400, "bad documents: %s\n" % error, "text/plain")
        self.reply(200, '{"responseHeader":{"status":0}}\n', "application/json")

    def log_message(self, fmt, *args):
        pass


def main():
    parser = argparse.ArgumentParser(description="Solr stand-in answering SolrFTSAdapter's select calls")
    parser.add_argument("--host", default="127.0.0.1")
    parser.add_argument("--port", type=int, default=8983)
    options = parser.parse_args()
    ThreadingHTTPServer((options.host, options.port), Handler).serve_forever()


if __name__ == "__main__":
    main()
