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
    """Translates the options of older ffmpeg and ffmbc builds that ffmpeg 5.1 lacks."""
    out, maps = [], []
    args = [unix_path(a) for a in args]
    i = 0
    while i < len(args):
        a = args[i]
        i += 1
        if a == "-intra":            # intra-only MPEG-2: every frame a key frame
            out += ["-g", "1"]
        elif a in ("-tff", "-bff"):    # field order of interlaced output
            out += ["-top", "1" if a == "-tff" else "0"]
        elif a == "-map_audio_channel":   # in_file:stream:channel:out_file:out_stream:out_channel
            maps.append(args[i].split(":"))
            i += 1
        else:
            if "fontfile=arial.ttf" in a:  # the Windows font, by name, from fontconfig
                font = subprocess.run(["fc-match", "-f", "%{file}", "arial"], capture_output=True, text=True).stdout
                a = a.replace("fontfile=arial.ttf", "fontfile=" + font)
            out.append(a.replace("mp=eq2,", ""))
    if maps:
        # the listed mono streams are joined, in order, into the output's audio stream
        inputs = "".join("[%s:%s]" % (m[0], m[1]) for m in maps)
        out[-1:-1] = ["-filter_complex", "%samerge=inputs=%d[aout]" % (inputs, len(maps)), "-map", "0:v:0", "-map", "[aout]"]
    return out


def probe(path):
    """ffprobe's reading of a file's format and streams."""
    res = subprocess.run(["ffprobe", "-v", "error", "-print_format", "json", "-show_format",
                          "-show_streams", path], capture_output=True, text=True)
    return json.loads(res.stdout or "{}")


def rate(text):
    """'30000/1001' as '29.97', '25/1' as '25.00'."""
    num, _, den = (text or "0/1").partition("/")
    value = float(num) / float(den or 1) if float(den or 1) else 0
    return "%.2f" % value


def clock(seconds):
    """Seconds as hh:mm:ss.ff."""
    seconds = float(seconds)
    h, rest = divmod(seconds, 3600)
    m, s = divmod(rest, 60)
    return "%02d:%02d:%05.2f" % (h, m, s)


def describe(path):
    """A file's facts in the layout of ffmbc and its ffprobe, as ffprobe reads them: 'WxHp' or 'WxHi',
    'tff' for top field first, 'N.NN fps', 'Duration: hh:mm:ss.ff,', 'DAR a:b],', 'N channels',
    'OpAtom' for an OP-Atom MXF and the timecode as 'timecode: T' and 'timecode : T'."""
    info = probe(path)
    fmt = info.get("format", {})
    if not fmt:
        return "%s: Invalid data found when processing input\n" % path
    tags = dict(fmt.get("tags", {}))
    lines = ["Input #0, %s, from '%s':" % (fmt.get("format_name", ""), path),
             "  Duration: %s, start: 0.000000, bitrate: %d kb/s" % (clock(fmt.get("duration", 0)), int(fmt.get("bit_rate", 0) or 0) // 1000)]
    for s in info.get("streams", []):
        tags.update(s.get("tags", {}))
    if tags.get("operational_pattern_ul", "").startswith("060e2b34.04010102.0d010201.10"):
        lines.append("    operational pattern: OpAtom")
    if "timecode" in tags:
        lines += ["    timecode: %s" % tags["timecode"], "    timecode : %s" % tags["timecode"]]
    for i, s in enumerate(info.get("streams", [])):
        if s.get("codec_type") == "video":
            order = s.get("field_order", "progressive")
            scan = "p" if order in ("progressive", "unknown") else "i"
            field = " tff," if order in ("tt", "tb") else (" bff," if order in ("bb", "bt") else "")
            dar = s.get("display_aspect_ratio") or "%d:%d" % (s["width"], s["height"])
            lines.append("    Stream #0.%d: Video: %s, %s, %dx%d%s,%s [PAR %s DAR %s], %s fps" % (
                i, s.get("codec_name"), s.get("pix_fmt"), s["width"], s["height"], scan, field,
                s.get("sample_aspect_ratio", "1:1"), dar, rate(s.get("avg_frame_rate") or s.get("r_frame_rate"))))
        elif s.get("codec_type") == "audio":
            lines.append("    Stream #0.%d: Audio: %s, %s Hz, %s channels, %s" % (
                i, s.get("codec_name"), s.get("sample_rate"), s.get("channels"), s.get("sample_fmt")))
    return "\n".join(lines) + "\n"


RATES = {"23976": "24000/1001", "24": "24", "25": "25", "2997": "30000/1001", "50": "50", "5994": "60000/1001"}


def opatom(source, output, rate, timecode, extra):
    """Writes one OP-Atom MXF file from one stream of the source with ffmpeg."""
    return subprocess.run(["ffmpeg", "-v", "error"] + source + extra + ["-f", "mxf_opatom", "-mxf_audio_edit_rate", rate,
                          "-timecode", timecode, "-y", output]).returncode


def opatom_audio(path, prefix, rate, timecode, first):
    """One <prefix>_aN.mxf for each channel of each audio stream of a file, numbered from first."""
    n = first
    for s in [s for s in probe(path).get("streams", []) if s.get("codec_type") == "audio"]:
        for c in range(int(s.get("channels", 1))):
            opatom(["-i", path], "%s_a%d.mxf" % (prefix, n), rate, timecode,
                   ["-map", "0:%d" % s["index"], "-af", "pan=mono|c0=c%d" % c, "-c:a", "pcm_s16le"])
            n += 1
    return n


def options(args, names, usage):
    """Reads '--name value' pairs; a name not in names prints the usage and exits non-zero."""
    values, rest, i = {}, [], 0
    while i < len(args):
        if args[i] in names and i + 1 < len(args):
            values.setdefault(args[i], []).append(unix_path(args[i + 1]))
            i += 2
        elif args[i].startswith("-"):
            sys.stderr.write("Unknown option '%s'\n%s" % (args[i], usage))
            sys.exit(1)
        else:
            rest.append(unix_path(args[i]))
            i += 1
    return values, rest
