#!/usr/bin/env python3
"""Write the silent placeholder XACT files AudioManager opens.

    python3 003_ZomGame/Content/audio/make_xact.py

Reads cues.txt (beside this script) and writes, beside it:
  zomAudio.xgs  engine settings: categories Global, Default, Music and the standard
                variables (Distance and OrientationAngle are needed by Cue.Apply3D)
  wb.xwb        in-memory wave bank "wb" with one entry: 0.1 s of 16-bit mono 22050 Hz silence
  sb.xsb        sound bank with one simple cue per name in cues.txt, all playing that wave;
                names starting with "music_" use category Music and loop forever,
                the others use category Default and play once

mgcb cannot build XACT projects, so the binaries are written directly in the layout
MonoGame's AudioEngine, WaveBank and SoundBank read (XACT 3 of XNA 4.0: xgs format 42,
xsb format 43, xwb version 46). Fields MonoGame skips (CRCs, timestamps, name hash
tables) are written as zero. Output is deterministic.
"""
import os
import struct

HERE = os.path.dirname(os.path.abspath(__file__))
WAVE_BANK_NAME = "wb"
SOUND_BANK_NAME = "sb"
TOOL_VERSION = 0  # XACT tool build; not checked by MonoGame

# Categories: index 0 Global (no parent), 1 Default, 2 Music, both children of Global.
CAT_DEFAULT = 1
CAT_MUSIC = 2

VOLUME_0DB = 0xB4        # XACT volume byte for 0 dB
LOOP_INFINITE = 255      # PlayWave loop count meaning "forever"

SAMPLE_RATE = 22050
NUM_SAMPLES = SAMPLE_RATE // 10  # 0.1 s


def read_cues(path):
    names, seen = [], set()
    with open(path, encoding="utf-8") as f:
        for line in f:
            name = line.strip()
            if not name or name.startswith("#") or name in seen:
                continue
            if len(name.encode("utf-8")) != len(name) or "\0" in name:
                raise SystemExit("cue name must be ASCII: %r" % name)
            seen.add(name)
            names.append(name)
    return names


def is_music(name):
    return name.startswith("music_")


def fixed(s, size):
    b = s.encode("ascii")
    assert len(b) < size
    return b + b"\0" * (size - len(b))


# --------------------------------------------------------------------------- .xgs
def make_xgs():
    # (name, maxInstances, fadeInMs, fadeOutMs, instanceFlags, parent, volume, visibility)
    # Music allows one instance: a new song replaces the one playing (MonoGame stops the
    # oldest sound of a full category). visibility: 1 = background music, 2 = public.
    cats = [
        ("Global", 0xFF, 0, 0, 0, 0xFFFF, VOLUME_0DB, 0x02),
        ("Default", 0xFF, 0, 0, 0, 0, VOLUME_0DB, 0x02),
        ("Music", 1, 0, 0, 0, 0, VOLUME_0DB, 0x03),
    ]
    flt_max = 3.4028234663852886e38
    # (name, flags, init, min, max); flags: 1 public, 2 read-only, 4 cue instance, 8 reserved
    variables = [
        ("SpeedOfSound", 0x01, 343.5, 0.0, 1000000.0),
        ("ReleaseTime", 0x0F, 0.0, 0.0, 15000.0),
        ("AttackTime", 0x0F, 0.0, 0.0, 15000.0),
        ("NumCueInstances", 0x0F, 0.0, 0.0, 1024.0),
        ("Distance", 0x0D, 0.0, 0.0, flt_max),
        ("DopplerPitchScalar", 0x0D, 1.0, 0.0, 4.0),
        ("OrientationAngle", 0x0D, 0.0, 0.0, 180.0),
    ]
    header_fmt = "<4sHHHIIBHHHHHHH11I"
    header_size = struct.calcsize(header_fmt)

    cat_data = b"".join(struct.pack("<BHHBHBB", *c[1:]) for c in cats)
    var_data = b"".join(struct.pack("<Bfff", *v[1:]) for v in variables)
    cat_names = b"".join(c[0].encode("ascii") + b"\0" for c in cats)
    var_names = b"".join(v[0].encode("ascii") + b"\0" for v in variables)

    cats_off = header_size
    vars_off = cats_off + len(cat_data)
    cat_names_off = vars_off + len(var_data)
    var_names_off = cat_names_off + len(cat_names)

    header = struct.pack(
        header_fmt,
        b"XGSF", TOOL_VERSION, 42, 0, 0, 0, 3,
        len(cats), len(variables), 0x16, 0x16,
        0, 0, 0,                          # RPC curves, DSP presets, DSP parameters
        cats_off, vars_off,
        0, 0, 0, 0,                       # name index tables (not read by MonoGame)
        cat_names_off, var_names_off,
        0, 0, 0)                          # RPC, DSP preset, DSP parameter offsets
    return header + cat_data + var_data + cat_names + var_names


# --------------------------------------------------------------------------- .xwb
def make_xwb():
    version, header_version = 46, 44
    alignment = 4
    data = b"\0\0" * NUM_SAMPLES   # 16-bit signed silence
    channels, block_align = 1, 2
    # MiniWaveFormat: tag(2 bits, 0 = PCM) | channels(3) | rate(18) | blockAlign(8) | 16-bit(1)
    fmt = 0 | (channels << 2) | (SAMPLE_RATE << 5) | (block_align << 23) | (1 << 31)

    header_size = 12 + 5 * 8
    bank_data = struct.pack("<II64sIIII8s",
                            0,                    # flags: in-memory, no names, not compact
                            1,                    # entry count
                            fixed(WAVE_BANK_NAME, 64),
                            24,                   # entry metadata element size
                            64,                   # entry name element size
                            alignment,
                            0,                    # compact format
                            b"\0" * 8)            # build time
    entry = struct.pack("<IIIIII",
                        (NUM_SAMPLES << 4),       # flags (0) and duration in samples
                        fmt,
                        0, len(data),             # play region offset, length
                        0, 0)                     # loop region start, length
    bank_off = header_size
    meta_off = bank_off + len(bank_data)
    seek_off = meta_off + len(entry)
    names_off = seek_off
    data_off = (names_off + alignment - 1) // alignment * alignment
    segments = [(bank_off, len(bank_data)), (meta_off, len(entry)),
                (seek_off, 0), (names_off, 0), (data_off, len(data))]
    out = struct.pack("<4sII", b"WBND", version, header_version)
    out += b"".join(struct.pack("<II", o, l) for o, l in segments)
    out += bank_data + entry
    out += b"\0" * (data_off - len(out))
    return out + data


# --------------------------------------------------------------------------- .xsb
def make_xsb(cues):
    header_fmt = "<4sHHHIIBHHHHBHHH10I64s"
    header_size = struct.calcsize(header_fmt)

    # Two shared sounds; every cue points at one (MonoGame builds one XactSound per cue).
    #  simple sound: flags, category, volume, pitch, priority, filter, track, wave bank
    sfx_sound = struct.pack("<BHBhBHHB", 0x00, CAT_DEFAULT, VOLUME_0DB, 0, 0, 0, 0, 0)
    #  complex sound: flags=1, category, volume, pitch, priority, filter, clip count,
    #  then per clip: volume, clip data offset, filter Q/flags, filter frequency
    music_sound_len = struct.calcsize("<BHBhBHB") + struct.calcsize("<BIHH")

    wb_names = fixed(WAVE_BANK_NAME, 64)
    cue_names = b"".join(n.encode("ascii") + b"\0" for n in cues)
    cue_table_len = 5 * len(cues)

    wb_names_off = header_size
    cue_names_off = wb_names_off + len(wb_names)
    cues_off = cue_names_off + len(cue_names)
    sounds_off = cues_off + cue_table_len
    sfx_off = sounds_off
    music_off = sfx_off + len(sfx_sound)
    clip_off = music_off + music_sound_len

    music_sound = struct.pack("<BHBhBHB", 0x01, CAT_MUSIC, VOLUME_0DB, 0, 0, 0, 1)
    music_sound += struct.pack("<BIHH", VOLUME_0DB, clip_off, 0, 0)
    assert len(music_sound) == music_sound_len
    # clip: event count, then one PlayWave event (id 1, time 0): info, random offset,
    # unknown, flags, track, wave bank, loop count, pan angle, pan arc
    clip = struct.pack("<B", 1) + struct.pack("<IHBBHBBHH", 1, 0, 0, 0, 0, 0,
                                               LOOP_INFINITE, 0, 0)

    cue_table = b"".join(
        struct.pack("<BI", 0x04, music_off if is_music(n) else sfx_off) for n in cues)

    header = struct.pack(
        header_fmt,
        b"SDBK", TOOL_VERSION, 43, 0, 0, 0, 1,
        len(cues), 0,                     # simple cues, complex cues
        0xFFFF, len(cues),                # unknown, total cues
        1,                                # wave banks
        2,                                # sounds
        len(cue_names), 0,
        cues_off, 0xFFFFFFFF,             # simple cues, complex cues (none)
        cue_names_off, 0xFFFFFFFF,
        0xFFFFFFFF, 0xFFFFFFFF,           # variation tables, unknown
        wb_names_off,
        0, 0,                             # cue name hash table and values (not read)
        sounds_off,
        fixed(SOUND_BANK_NAME, 64))
    out = header + wb_names + cue_names + cue_table + sfx_sound + music_sound + clip
    assert len(out) == clip_off + len(clip)
    return out


def main():
    cues = read_cues(os.path.join(HERE, "cues.txt"))
    files = {"zomAudio.xgs": make_xgs(), "wb.xwb": make_xwb(), "sb.xsb": make_xsb(cues)}
    for name, data in files.items():
        with open(os.path.join(HERE, name), "wb") as f:
            f.write(data)
    music = sum(1 for n in cues if is_music(n))
    print("wrote %s: %d cues (%d music, %d default)"
          % (", ".join(files), len(cues), music, len(cues) - music))


if __name__ == "__main__":
    main()
