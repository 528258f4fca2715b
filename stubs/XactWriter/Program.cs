// Stands in for the XACT authoring tool (XACT3, from XNA Game Studio 4.0): writes the game's
// global settings (HoboSound.xgs), sound bank (HoboSounds.xsb) and in-memory wave bank
// (HoboWaves.xwb) in XACT's binary formats, with short synthesized 16-bit mono PCM waves in place
// of the authored recordings. Each cue plays one sound of one wave; the music sounds loop forever.
// Usage: XactWriter <outDir>
using System;
using System.IO;
using System.Text;

static class Program
{
    const int Rate = 22050;
    const ushort ToolVersion = 45;
    static readonly Random Rng = new Random(7);

    static readonly (string Name, bool Loop, short[] Wave)[] Cues =
    {
        ("OpeningMusic", true, Melody(0.25, 220, 0, 4, 7, 12, 11, 7, 4, 2)),
        ("LevelMusic", true, Melody(0.125, 196, 0, 0, 12, 0, 10, 0, 7, -1, 0, 0, 12, 0, 15, 12, 10, 7)),
        ("LoadingMusic", true, Melody(0.5, 147, 0, 3, 7, 5)),
        ("MenuMusic", true, Melody(0.2, 262, 7, 4, 0, 4, 7, 9, 7, 4, 2, -1)),
        ("GameOver", false, Melody(0.4, 220, 7, 4, 0, -13)),
        ("Pause", false, Sfx(0.15, 880, 880, 0, 1, 0.002, 20)),
        ("Pickup", false, Sfx(0.2, 600, 1500, 0, 1, 0.002, 8)),
        ("HoboSound", false, Sfx(0.5, 130, 90, 0.3, 0.2, 0.02, 4)),
        ("HoboBreath", false, Sfx(0.8, 200, 200, 1, 0.3, 0.3, 3)),
        ("HoboGas", false, Sfx(0.7, 70, 50, 0.6, 0.05, 0.01, 3)),
        ("HoboStank", false, Sfx(0.6, 220, 150, 0.4, 0.1, 0.05, 2)),
        ("Flamethrower", false, Sfx(1.0, 100, 100, 0.9, 0.5, 0.05, 1)),
        ("PistolShot", false, Sfx(0.25, 150, 60, 0.8, 0.8, 0.001, 18)),
        ("Shotgun", false, Sfx(0.45, 90, 40, 0.7, 0.4, 0.001, 9)),
        ("EnemyNoise", false, Sfx(0.4, 320, 260, 0.2, 0.3, 0.02, 3)),
        ("EnemyHurt", false, Sfx(0.3, 500, 200, 0.1, 0.5, 0.005, 6)),
    };

    static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.Error.WriteLine("usage: XactWriter <outDir>");
            return 1;
        }
        Directory.CreateDirectory(args[0]);
        File.WriteAllBytes(Path.Combine(args[0], "HoboSound.xgs"), GlobalSettings());
        File.WriteAllBytes(Path.Combine(args[0], "HoboSounds.xsb"), SoundBank());
        File.WriteAllBytes(Path.Combine(args[0], "HoboWaves.xwb"), WaveBank());
        return 0;
    }

    /// <summary>Notes of equal length, in semitones above baseHz (-1 rests); each note fades to silence, so the melody loops without clicks.</summary>
    static short[] Melody(double noteSec, double baseHz, params int[] semitones)
    {
        var n = (int)(noteSec * Rate);
        var wave = new short[n * semitones.Length];
        for (var k = 0; k < semitones.Length; k++)
        {
            if (semitones[k] == -1)
                continue;
            var f = baseHz * Math.Pow(2, semitones[k] / 12.0);
            for (var i = 0; i < n; i++)
            {
                var t = (double)i / Rate;
                var p = 2 * Math.PI * f * t;
                var v = 0.6 * Math.Sin(p) + 0.25 * Math.Sin(2 * p) + 0.15 * Math.Sign(Math.Sin(p));
                var env = Math.Min(1, t / 0.01) * Math.Exp(-2 * t / noteSec) * (1 - (double)i / n);
                wave[k * n + i] = (short)(v * env * 16000);
            }
        }
        return wave;
    }

    /// <summary>A tone sweeping from f0 to f1 mixed with one-pole low-passed noise (smooth 1 = white), with an attack ramp and exponential decay.</summary>
    static short[] Sfx(double sec, double f0, double f1, double noise, double smooth, double attack, double decay)
    {
        var wave = new short[(int)(sec * Rate)];
        double phase = 0, lp = 0;
        for (var i = 0; i < wave.Length; i++)
        {
            var t = (double)i / Rate;
            phase += 2 * Math.PI * (f0 + (f1 - f0) * t / sec) / Rate;
            lp += (Rng.NextDouble() * 2 - 1 - lp) * smooth;
            var v = (1 - noise) * Math.Sin(phase) + noise * Math.Clamp(lp / Math.Sqrt(smooth), -1, 1);
            var env = Math.Min(1, t / attack) * Math.Exp(-decay * t) * Math.Min(1, (sec - t) / 0.01);
            wave[i] = (short)(v * env * 24000);
        }
        return wave;
    }

    static byte[] Name64(string name)
    {
        var bytes = new byte[64];
        Encoding.ASCII.GetBytes(name, 0, name.Length, bytes, 0);
        return bytes;
    }

    static void WriteNames(BinaryWriter w, params string[] names)
    {
        foreach (var name in names)
        {
            w.Write(Encoding.ASCII.GetBytes(name));
            w.Write((byte)0);
        }
    }

    /// <summary>XGS: XACT's default categories and variables (those Cue.Apply3D sets included); no RPC curves or DSP presets.</summary>
    static byte[] GlobalSettings()
    {
        string[] categories = { "Global", "Default", "Music" };
        // Variable flags: 1 public, 2 read-only, 4 per cue instance (else global), 8 reserved.
        var variables = new (string Name, byte Flags, float Init, float Min, float Max)[]
        {
            ("SpeedOfSound", 0x9, 343.5f, 0, 1000000),
            ("ReleaseTime", 0xF, 0, 0, 15000),
            ("AttackTime", 0xF, 0, 0, 15000),
            ("NumCueInstances", 0xF, 0, 0, 1024),
            ("Distance", 0xD, 0, 0, 1000000),
            ("DopplerPitchScalar", 0xD, 1, 0, 4),
            ("OrientationAngle", 0xD, 0, -180, 180),
        };
        var ms = new MemoryStream();
        var w = new BinaryWriter(ms);
        w.Write(new byte[77]);
        var categoriesOffset = (uint)ms.Position;
        foreach (var category in categories)
        {
            w.Write((byte)0xFF); // no instance limit
            w.Write(0); // fade in, fade out (ms)
            w.Write((byte)0); // crossfade type, max instance behaviour
            w.Write((ushort)(category == "Global" ? 0xFFFF : 0)); // parent category
            w.Write((byte)0xB4); // 0 dB
            w.Write((byte)(category == "Music" ? 3 : 2)); // public, background music
        }
        var variablesOffset = (uint)ms.Position;
        foreach (var v in variables)
        {
            w.Write(v.Flags);
            w.Write(v.Init);
            w.Write(v.Min);
            w.Write(v.Max);
        }
        var categoryNamesOffset = (uint)ms.Position;
        WriteNames(w, categories);
        var variableNamesOffset = (uint)ms.Position;
        WriteNames(w, Array.ConvertAll(variables, v => v.Name));

        w.Seek(0, SeekOrigin.Begin);
        w.Write(Encoding.ASCII.GetBytes("XGSF"));
        w.Write(ToolVersion);
        w.Write((ushort)42); // format version
        w.Write((ushort)0); // crc (unchecked)
        w.Write(0L); // last modified
        w.Write((byte)1); // platform: Windows
        w.Write((ushort)categories.Length);
        w.Write((ushort)variables.Length);
        w.Write(0); // unknown
        w.Write(0); // RPC curves, DSP presets
        w.Write((ushort)0); // DSP parameters
        w.Write(categoriesOffset);
        w.Write(variablesOffset);
        w.Write(new byte[16]); // name index tables (unused)
        w.Write(categoryNamesOffset);
        w.Write(variableNamesOffset);
        w.Write(new byte[12]); // RPC, DSP preset, DSP parameter offsets
        return ms.ToArray();
    }

    /// <summary>XSB "HoboSounds": one simple cue per sound; one-shots are simple sounds, music a complex sound whose play wave event loops forever.</summary>
    static byte[] SoundBank()
    {
        var ms = new MemoryStream();
        var w = new BinaryWriter(ms);
        w.Write(new byte[74]);
        w.Write(Name64("HoboSounds"));
        var soundsOffset = (uint)ms.Position;
        var soundOffsets = new uint[Cues.Length];
        for (var i = 0; i < Cues.Length; i++)
        {
            var loop = Cues[i].Loop;
            soundOffsets[i] = (uint)ms.Position;
            w.Write((byte)(loop ? 1 : 0)); // complex
            w.Write((ushort)(loop ? 2 : 1)); // category Music or Default
            w.Write((byte)0xB4); // 0 dB
            w.Write((short)0); // pitch
            w.Write((byte)0); // priority
            w.Write((ushort)(loop ? 19 : 12)); // entry length
            if (!loop)
            {
                w.Write((ushort)i); // track
                w.Write((byte)0); // wave bank
                continue;
            }
            w.Write((byte)1); // one track, at 0 dB, unfiltered, whose events follow
            w.Write((byte)0xB4);
            w.Write((uint)ms.Position + 8);
            w.Write(0);
            w.Write((byte)1); // one event: play wave (id 1) at 0 ms
            w.Write(1u);
            w.Write((ushort)0); // random offset
            w.Write((ushort)0); // flags
            w.Write((ushort)i); // track
            w.Write((byte)0); // wave bank
            w.Write((byte)255); // loop forever
            w.Write(0); // pan angle, arc
        }
        var cuesOffset = (uint)ms.Position;
        foreach (var offset in soundOffsets)
        {
            w.Write((byte)4); // plays a sound
            w.Write(offset);
        }
        var cueNamesOffset = (uint)ms.Position;
        WriteNames(w, Array.ConvertAll(Cues, c => c.Name));
        var cueNamesLength = (ushort)(ms.Position - cueNamesOffset);
        var waveBanksOffset = (uint)ms.Position;
        w.Write(Name64("HoboWaves"));

        w.Seek(0, SeekOrigin.Begin);
        w.Write(Encoding.ASCII.GetBytes("SDBK"));
        w.Write(ToolVersion);
        w.Write((ushort)43); // format version
        w.Write((ushort)0); // crc (unchecked)
        w.Write(0L); // last modified
        w.Write((byte)1); // platform: Windows
        w.Write((ushort)Cues.Length); // simple cues
        w.Write(0); // complex cues, unknown
        w.Write((ushort)Cues.Length); // all cues
        w.Write((byte)1); // wave banks
        w.Write((ushort)Cues.Length); // sounds
        w.Write(cueNamesLength);
        w.Write((ushort)0);
        w.Write(cuesOffset);
        w.Write(uint.MaxValue); // complex cues
        w.Write(cueNamesOffset);
        w.Write(uint.MaxValue);
        w.Write(uint.MaxValue); // variation tables
        w.Write(uint.MaxValue);
        w.Write(waveBanksOffset);
        w.Write(uint.MaxValue); // cue name hash table, values
        w.Write(uint.MaxValue);
        w.Write(soundsOffset);
        return ms.ToArray();
    }

    /// <summary>XWB "HoboWaves" (version 46): in-memory bank of 22050 Hz 16-bit mono PCM entries, 4-byte aligned.</summary>
    static byte[] WaveBank()
    {
        const int headerSize = 52, dataSize = 96, entrySize = 24;
        var ms = new MemoryStream();
        var w = new BinaryWriter(ms);
        w.Write(Encoding.ASCII.GetBytes("WBND"));
        w.Write(46); // version
        w.Write(44); // header version
        var metaOffset = headerSize + dataSize;
        var playOffset = metaOffset + Cues.Length * entrySize;
        var playLength = 0;
        foreach (var cue in Cues)
            playLength += (cue.Wave.Length * 2 + 3) & ~3;
        int[] segments = { headerSize, dataSize, metaOffset, Cues.Length * entrySize, 0, 0, 0, 0, playOffset, playLength };
        foreach (var value in segments)
            w.Write(value);

        w.Write(0); // flags: in-memory, no entry names
        w.Write(Cues.Length);
        w.Write(Name64("HoboWaves"));
        w.Write(entrySize);
        w.Write(64); // entry name size
        w.Write(4); // alignment
        w.Write(0); // compact format
        w.Write(0L); // build time

        var format = 1u << 2 | Rate << 5 | 2u << 23 | 1u << 31; // PCM, mono, rate, block align 2, 16-bit
        var offset = 0;
        foreach (var cue in Cues)
        {
            w.Write(cue.Wave.Length << 4); // duration in samples, flags
            w.Write(format);
            w.Write(offset);
            w.Write(cue.Wave.Length * 2);
            w.Write(0); // loop region start, length (samples)
            w.Write(cue.Loop ? cue.Wave.Length : 0);
            offset += (cue.Wave.Length * 2 + 3) & ~3;
        }
        foreach (var cue in Cues)
        {
            foreach (var sample in cue.Wave)
                w.Write(sample);
            w.Write(new byte[((cue.Wave.Length * 2 + 3) & ~3) - cue.Wave.Length * 2]);
        }
        return ms.ToArray();
    }
}
