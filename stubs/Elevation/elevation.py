#!/usr/bin/env python3
"""Stand-in for the Google Elevation web service, which can't be had here: answers
GET ...?locations=lat,lng|lat,lng&key=K on 127.0.0.1 with the service's JSON shape, elevations
from a terrain formula, and REQUEST_DENIED when the key is empty. Usage: elevation.py [port]"""
import json
import math
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs, urlparse


def terrain(lat, lng):
    return 250.0 + 120.0 * math.sin(math.radians(lat) * 900.0) * math.cos(math.radians(lng) * 700.0)


class Handler(BaseHTTPRequestHandler):
    def log_message(self, *args):
        pass

    def do_GET(self):
        query = parse_qs(urlparse(self.path).query)
        if not query.get("key", [""])[0]:
            answer = {"results": [], "status": "REQUEST_DENIED",
                      "error_message": "The provided API key is invalid."}
        else:
            results = []
            for location in query.get("locations", [""])[0].split("|"):
                lat, lng = (float(v) for v in location.split(","))
                results.append({"elevation": terrain(lat, lng), "location": {"lat": lat, "lng": lng},
                                "resolution": 4.77})
            answer = {"results": results, "status": "OK"}
        body = json.dumps(answer).encode()
        self.send_response(200)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


HTTPServer(("127.0.0.1", int(sys.argv[1]) if len(sys.argv) > 1 else 8765), Handler).serve_forever()
