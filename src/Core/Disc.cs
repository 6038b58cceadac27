using System.IO;
using System.Text;

namespace SolleBex.Core;

/// <summary>DiscTrack — one audio or subtitle track on a title
/// (<see cref="DiscTitle"/>): Key is the stream's PID, Channels 0 where
/// unknown.</summary>
public sealed record DiscTrack(int Key, string Codec, string Lang, int Channels);

/// <summary>DiscTitle — one title on a disc as read by
/// <see cref="DiscInfo.Read"/>: Input holds the ffprobe/ffmpeg input arguments
/// selecting exactly this title, Chapters the start of every chapter
/// (seconds, ascending), Main marks the disc's main movie, and
/// Audio/Subs list the tracks the disc carries for it.</summary>
public sealed class DiscTitle
{
    public string Id { get; init; } = "";
    /// <summary>Marks the disc's main movie — set on the first title of a
    /// read; settable so it can be changed afterwards.</summary>
    public bool Main { get; set; }
    /// <summary>
    /// All play items summed, repeats included; ordering and the one-minute cut use the unique
    /// length instead.
    /// </summary>
    public double Seconds { get; init; }
    /// <summary>
    /// Each distinct clip file counted once; clip files that cannot be read add nothing, so this
    /// may be 0.
    /// </summary>
    public long Bytes { get; init; }
    /// <summary>Chapter start times in seconds, ascending.</summary>
    public List<double> Chapters { get; init; } = new();
    public List<DiscTrack> Audio { get; init; } = new();
    public List<DiscTrack> Subs { get; init; } = new();
    public string VideoCodec { get; init; } = "";
    public List<string> Input { get; init; } = new();
}

/// <summary>DiscInfo — an optical disc as Read(root) returns it: Root is the
/// folder holding BDMV/VIDEO_TS, Name the label (NameOf), Kind "bluray"
/// or "dvd", Locked marks disc encryption, and Titles lists the readable
/// titles.</summary>
public sealed class DiscInfo
{
    public string Kind { get; init; } = "";
    public string Root { get; init; } = "";
    public string Name { get; init; } = "";
    /// <summary>Disc encryption: an AACS or BDSVM folder on a Blu-ray.</summary>
    public bool Locked { get; init; }
    public List<DiscTitle> Titles { get; init; } = new();
    /// <summary>Seamless branching, and the titles it hides; the readers cannot tell either yet, so
    /// these stay false and empty.</summary>
    public bool Seamless { get; init; }
    public HashSet<string> Hidden { get; init; } = new();

    /// <summary>The title marked Main, else the first one.</summary>
    public DiscTitle? MainTitle => Titles.FirstOrDefault(t => t.Main) ?? Titles.FirstOrDefault();

    /// <summary>The folder to read a disc at: the parent when a BDMV or
    /// VIDEO_TS folder was chosen, the folder itself when it holds the disc,
    /// null when neither can be found.</summary>
    public static string? RootOf(string dir)
    {
        // Trimming first keeps a trailing separator from yielding an empty leaf: "D:\Movie\BDMV\"
        // gives "D:\Movie".
        string leaf = Path.GetFileName(dir.TrimEnd('\\', '/'));
        if (leaf.Equals("BDMV", StringComparison.OrdinalIgnoreCase)
            || leaf.Equals("VIDEO_TS", StringComparison.OrdinalIgnoreCase))
            return Path.GetDirectoryName(dir.TrimEnd('\\', '/'));
        if (File.Exists(Path.Combine(dir, "BDMV", "index.bdmv"))
            || Directory.Exists(Path.Combine(dir, "BDMV", "PLAYLIST"))) return dir;
        if (File.Exists(Path.Combine(dir, "VIDEO_TS", "VIDEO_TS.IFO"))) return dir;
        return null;
    }

    /// <summary>The root folder's name, or for a drive root the name
    /// <see cref="Optical"/> gives it.</summary>
    public static string NameOf(string root)
    {
        string leaf = Path.GetFileName(root.TrimEnd('\\', '/'));
        return leaf.Length > 0 && !leaf.EndsWith(':') ? leaf : Optical.NameOf(root);
    }

    public static DiscInfo? Read(string root)
        => Directory.Exists(Path.Combine(root, "BDMV", "PLAYLIST")) ? Bluray.Read(root)
         : Directory.Exists(Path.Combine(root, "VIDEO_TS")) ? Dvd.Read(root)
         : null;
}

/// <summary>Blu-ray disc reader: movie playlists (*.mpls) and their stream
/// tables. Chapters are the playlists' entry marks, mapped through the play
/// items to title times; titles are ordered by length, then mark count, and
/// playlists sharing the same clips are kept once.</summary>
internal static class Bluray
{
    static readonly Dictionary<int, string> VideoCodec = new()
    {
        [0x01] = "mpeg1", [0x02] = "mpeg2", [0x1B] = "h264", [0x20] = "h264",
        [0xEA] = "vc1", [0x24] = "hevc",
    };
    static readonly Dictionary<int, string> AudioCodec = new()
    {
        [0x80] = "lpcm", [0x81] = "ac3", [0x82] = "dts", [0x83] = "truehd",
        [0x84] = "eac3", [0x85] = "dts", [0x86] = "dts",
        [0xA1] = "eac3", [0xA2] = "dts", // secondary eac3/dts
        [0x03] = "mp2", [0x04] = "mp2",
    };
    /// <summary>
    /// Big-endian reads; an offset past the array throws, which the callers catch.
    /// </summary>
    static ushort U16(byte[] b, int at) => (ushort)((b[at] << 8) | b[at + 1]);
    static uint U32(byte[] b, int at) => (uint)((b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3]);
    static string Lang(byte[] b, int at) => new string(Encoding.ASCII.GetString(b, at, 3).Where(char.IsLetter).ToArray()).ToLowerInvariant();

    sealed class Item { public uint In, Out; public string Clip = ""; }
    sealed class Pl
    {
        public string Name = "";
        public List<Item> Items = new();
        public List<(int Item, uint Time)> Marks = new();
        public List<DiscTrack> Audio = new(), Subs = new();
        public string Video = "";
        public double Uniq, All;
    }

    /// <summary>One playlist file: its play items, entry marks and the first
    /// item's stream table. Durations are 45 kHz ticks, summed in
    /// seconds.</summary>
    static Pl? Parse(byte[] b, string name)
    {
        // Too short or without the MPLS magic gives null, and Read skips the file.
        if (b.Length < 40 || Encoding.ASCII.GetString(b, 0, 4) != "MPLS") return null;
        var p = new Pl { Name = name };
        int playAt = (int)U32(b, 8), markAt = (int)U32(b, 12);
        int nPlay = U16(b, playAt + 6);
        int at = playAt + 10;
        bool streams = false;
        for (int i = 0; i < nPlay && at + 2 <= b.Length; i++)
        {
            int len = U16(b, at);
            int it = at + 2;
            p.Items.Add(new Item { Clip = Encoding.ASCII.GetString(b, it, 5), In = U32(b, it + 12), Out = U32(b, it + 16) });
            if (!streams) // first play item carries the playlist's stream table
            {
                try
                {
                    bool conn = (b[it + 10] & 0x10) != 0;
                    int s = it + 32;
                    // With the 0x10 flag set, a count byte at it+32 precedes extra 10-byte
                    // entries: 2 bytes plus 10 per entry beyond the first, so a count of 3 skips
                    // 22.
                    if (conn) s += 2 + ((b[it + 32] - 1) * 10);
                    Stn(b, s, p);
                    streams = true;
                }
                catch { }
            }
            at += 2 + len;
        }
        if (markAt > 0 && markAt + 6 <= b.Length)
        {
            int nMark = U16(b, markAt + 4);
            for (int i = 0; i < nMark && markAt + 6 + (i * 14) + 14 <= b.Length; i++)
            {
                int m = markAt + 6 + (i * 14);
                if (b[m + 1] != 1) continue; // 1 = entry mark
                p.Marks.Add((U16(b, m + 2), U32(b, m + 4)));
            }
        }
        var seen = new HashSet<string>();
        foreach (var it in p.Items)
        {
            // Out before In counts as zero. Example: In 0, Out 2,700,000 ticks gives 60 s.
            double t = Math.Max(0, (double)it.Out - it.In) / 45000.0;
            p.All += t;
            // A clip range repeated in the playlist counts once here, so a looping playlist has
            // All above Uniq.
            if (seen.Add(it.Clip + ":" + it.In + ":" + it.Out)) p.Uniq += t;
        }
        return p;
    }

    /// <summary>Stream table: the primary video, audio and presentation
    /// graphics entries, in that order.</summary>
    static void Stn(byte[] b, int at, Pl p)
    {
        // The table's length excludes its own 2-byte field; entries start 16 bytes in.
        int end = at + 2 + U16(b, at), nv = b[at + 4], na = b[at + 5], nsub = b[at + 6];
        int pos = at + 16;
        void One(char kind) // same entry grammar per kind
        {
            if (pos + 2 > end) return;
            int alen = b[pos], stype = b[pos + 1];
            int pid = stype switch { 1 => U16(b, pos + 2), 2 => U16(b, pos + 4), _ => U16(b, pos + 3) };
            pos += 1 + alen;
            // The attribute block starts with its length; the byte after it is the stream coding
            // type, which the codec tables are keyed on.
            int attrLen = b[pos], coding = b[pos + 1];
            if (kind == 'v') p.Video = VideoCodec.GetValueOrDefault(coding, "");
            else if (kind == 'a')
            {
                // High nibble 3 maps to 2 channels, 1 to 1, anything else to 6.
                int ch = b[pos + 2] >> 4;
                p.Audio.Add(new DiscTrack(pid,
                    AudioCodec.GetValueOrDefault(coding, ""), Lang(b, pos + 3), ch == 3 ? 2 : ch == 1 ? 1 : 6));
            }
            else if (kind == 's') // hdmv pgs
                p.Subs.Add(new DiscTrack(pid, "hdmv_pgs_subtitle",
                    coding == 0x92 ? Lang(b, pos + 3) : Lang(b, pos + 2), 0));
            pos += 1 + attrLen;
        }
        // Kinds must be read in this order: each entry starts where the previous one ended.
        for (int i = 0; i < nv; i++) One('v');
        for (int i = 0; i < na; i++) One('a');
        for (int i = 0; i < nsub; i++) One('s');
    }

    public static DiscInfo Read(string root)
    {
        string plDir = Path.Combine(root, "BDMV", "PLAYLIST");
        var pls = new List<Pl>();
        foreach (var f in Directory.GetFiles(plDir, "*.mpls").OrderBy(x => x, StringComparer.OrdinalIgnoreCase))
        {
            try
            {
                var p = Parse(File.ReadAllBytes(f), Path.GetFileNameWithoutExtension(f));
                if (p != null) pls.Add(p);
            }
            catch { }
        }
        // Unique length in whole minutes, so near-equal playlists tie and more marks wins: 5398 s
        // and 5410 s both round to 90.
        var by = pls.OrderByDescending(x => Math.Round(x.Uniq / 60.0)).ThenByDescending(x => x.Marks.Count).ThenBy(x => x.Name).ToList();
        // Dedup: playlists over the same set of clip+in+out share one
        // signature — the first in the order above wins.
        static string Sig(Pl v) => string.Join(",", v.Items.Select(i => i.Clip + ":" + i.In + ":" + i.Out).Distinct().OrderBy(x => x));
        var seen = new HashSet<string>();
        var titles = new List<DiscTitle>();
        string stream = Path.Combine(root, "BDMV", "STREAM");
        foreach (var x in by)
        {
            // Under a minute of unique content is skipped; of playlists over the same clips only
            // the first in the order above is kept.
            if (x.Uniq < 60 || !seen.Add(Sig(x))) continue;
            // chapters: mark time (45 kHz) offset by its item's start (sum of
            // prior item lengths).
            var starts = new List<double>();
            double acc = 0;
            foreach (var it in x.Items) { starts.Add(acc); acc += Math.Max(0, (double)it.Out - it.In) / 45000.0; }
            // Marks naming an item past the last are dropped. Example: a mark 90,000 ticks after
            // In, in an item starting at 600 s, lands at 602 s.
            var ch = x.Marks.Where(m => m.Item < x.Items.Count)
                .Select(m => starts[m.Item] + (Math.Max(0, (double)m.Time - x.Items[m.Item].In) / 45000.0)).Distinct().OrderBy(t => t).ToList();
            long bytes = 0;
            foreach (string c in x.Items.Select(i => i.Clip).Distinct())
                try { bytes += new FileInfo(Path.Combine(stream, c + ".m2ts")).Length; } catch { }
            titles.Add(new DiscTitle
            {
                Id = x.Name, Main = titles.Count == 0, Seconds = x.All, Chapters = ch,
                Audio = x.Audio, Subs = x.Subs, VideoCodec = x.Video, Bytes = bytes,
                Input = new() { "-playlist", int.Parse(x.Name).ToString(), "-i", "bluray:" + root },
            });
        }
        return new DiscInfo
        {
            Kind = "bluray", Root = root, Name = DiscInfo.NameOf(root),
            Locked = Directory.Exists(Path.Combine(root, "AACS")) || Directory.Exists(Path.Combine(root, "BDSVM")), Titles = titles,
        };
    }
}
