"""Shared code of the tool stand-ins in this folder.

The program starts its tools by their Windows names (ffmpeg.exe, ffmbc.exe, ...) and joins paths
with backslashes. Each stand-in turns those paths into '/' paths, translates the options of the
tool's older versions that the Debian tools lack, and hands on to the Debian tool.
"""
import json
import os
import re
import subprocess
import sys


def unix_path(arg):
    """Turns the backslashes of a path into slashes, keeping drawtext's escaped colons."""
    return re.sub(r"\\(?!:)", "/", arg)


def run(tool, args):
    """Runs the Debian tool with the given arguments and exits with its code."""
    sys.stdout.flush()
    os.execvp(tool, [tool] + args)


def ffmpeg_args(args):
    """Translates the options of older ffmpeg builds that ffmpeg 5.1 lacks."""
    out = []
    for a in (unix_path(a) for a in args):
        if a == "-intra":            # intra-only MPEG-2: every frame a key frame
            out += ["-g", "1"]
            continue
        out.append(a.replace("mp=eq2,", ""))
    return out


def probe(path):
    """ffprobe's reading of a file's format and streams."""
    res = subprocess.run(["ffprobe", "-v", "error", "-print_format", "json", "-show_format",
                          "-show_streams", path], capture_output=True, text=True)
    return json.loads(res.stdout or "{}")


def rate(text):
    """'30000/1001' as ffmpeg prints it: '29.97', '25'."""
    num, _, den = (text or "0/1").partition("/")
    value = float(num) / float(den or 1) if float(den or 1) else 0
    return ("%.2f" % value).rstrip("0").rstrip(".")


def clock(seconds):
    """Seconds as hh:mm:ss.ff."""
    seconds = float(seconds)
    h, rest = divmod(seconds, 3600)
    m, s = divmod(rest, 60)
    return "%02d:%02d:%05.2f" % (h, m, s)
