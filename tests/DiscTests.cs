using SolleBex.Core;

namespace SolleBex.Tests;

public class DiscTests
{
    /// Big-endian bytes, in order: byte, ushort (2), uint (4), string (ASCII), int[] (one byte each).
    static byte[] Cat(params object[] parts) => parts.SelectMany(p => p switch
    {
        byte b => [b],
        ushort u => [(byte)(u >> 8), (byte)u],
        uint u => [(byte)(u >> 24), (byte)(u >> 16), (byte)(u >> 8), (byte)u],
        string s => System.Text.Encoding.ASCII.GetBytes(s),
        int[] a => a.Select(x => (byte)x),
        _ => (IEnumerable<byte>)(byte[])p,
    }).ToArray();

    // A playlist: play items (clip, in, out at 45 kHz), marks (type, item, time), and a stream
    // table on the first item: h264 video, truehd eng 5.1, ac3 fra stereo, pgs eng.
    static byte[] Mpls((string Clip, uint In, uint Out)[] items, (int Type, int Item, uint At)[] marks)
    {
        byte[] Entry(int pid, params int[] attr) => Cat(new[] { 9, 1, pid >> 8, pid & 255, 0, 0, 0, 0, 0, 0 }, new[] { attr.Length }, attr);
        var stn = Cat(new byte[2], (byte)1, (byte)2, (byte)1, new byte[9],
            Entry(0x1011, 0x1B, 0x61, 0, 0, 0), Entry(0x1100, 0x83, 0x61, 'e', 'n', 'g'),
            Entry(0x1101, 0x81, 0x31, 'f', 'r', 'a'), Entry(0x1200, 0x90, 'e', 'n', 'g', 0));
        stn = Cat((ushort)stn.Length, stn);
        var play = Cat((uint)0, (ushort)0, (ushort)items.Length, (ushort)0, items.Select((x, i) =>
        {
            var body = Cat(x.Clip, "M2TS", new byte[3], x.In, x.Out, new byte[12], i == 0 ? stn : Cat((ushort)0));
            return Cat((ushort)body.Length, body);
        }).SelectMany(b => b).ToArray());
        var mark = Cat((uint)0, (ushort)marks.Length, marks.SelectMany(m => Cat((byte)0, (byte)m.Type, (ushort)m.Item, m.At, (ushort)0xFFFF, (uint)0)).ToArray());
        return Cat("MPLS0200", (uint)40, (uint)(40 + play.Length), new byte[24], play, mark);
    }

    const uint S = 45000; // ticks a second

    [Fact]
    public void ReadsABlurayFolder()
    {
        var root = Path.Combine(Films.Folder(), "Big Film");
        string bdmv = Path.Combine(root, "BDMV"), pl = Path.Combine(bdmv, "PLAYLIST"), st = Path.Combine(bdmv, "STREAM");
        Directory.CreateDirectory(pl);
        Directory.CreateDirectory(st);
        File.WriteAllBytes(Path.Combine(bdmv, "index.bdmv"), Cat("INDX0200", new byte[32]));
        foreach (var (clip, size) in new[] { ("00001", 1000), ("00002", 500), ("00003", 3000) })
            File.WriteAllBytes(Path.Combine(st, clip + ".m2ts"), new byte[size]);
        (string, uint, uint)[] film = [("00001", 10 * S, 610 * S), ("00003", 0, 3000 * S)];
        File.WriteAllBytes(Path.Combine(pl, "00001.mpls"), Mpls([("00002", 0, 120 * S)], [(1, 0, 0)]));
        // the film: 600 s then 3000 s; marks at 0, 2 s and 60 s into the second item; a link
        // point and a mark past the last item are not chapters
        File.WriteAllBytes(Path.Combine(pl, "00002.mpls"), Mpls(film, [(1, 0, 10 * S), (1, 0, 10 * S + 2 * S), (2, 0, 300 * S), (1, 1, 60 * S), (1, 5, 0)]));
        File.WriteAllBytes(Path.Combine(pl, "00003.mpls"), Mpls(film, [(1, 0, 10 * S)]));        // same clips: kept once
        File.WriteAllBytes(Path.Combine(pl, "00004.mpls"), Mpls([("00002", 0, 30 * S)], []));   // under a minute
        File.WriteAllBytes(Path.Combine(pl, "00005.mpls"), Cat("XXXX", new byte[60]));           // not a playlist

        Assert.Equal(root, DiscInfo.RootOf(bdmv));
        var d = DiscInfo.Read(root)!;
        Assert.Equal(("bluray", "Big Film", false), (d.Kind, d.Name, d.Locked));
        Assert.Equal(["00002", "00001"], d.Titles.Select(t => t.Id));
        var t = d.MainTitle!;
        Assert.Equal("00002", t.Id);
        Assert.True(t.Main && !d.Titles[1].Main);
        Assert.Equal(3600, t.Seconds);
        Assert.Equal([0.0, 2, 660], t.Chapters);
        Assert.Equal(4000, t.Bytes);
        Assert.Equal("h264", t.VideoCodec);
        Assert.Equal([new(0x1100, "truehd", "eng", 6), new DiscTrack(0x1101, "ac3", "fra", 2)], t.Audio);
        Assert.Equal([new DiscTrack(0x1200, "hdmv_pgs_subtitle", "eng", 0)], t.Subs);
        Assert.Equal(["-playlist", "2", "-i", "bluray:" + root], t.Input);
        Assert.Equal((120.0, 500L), (d.Titles[1].Seconds, d.Titles[1].Bytes));

        Directory.CreateDirectory(Path.Combine(root, "AACS"));
        Assert.True(DiscInfo.Read(root)!.Locked);
    }

    // A PGC at `at` in the IFO: its time, its programs' first cells, then per cell a time and a sector range.
    static void Pgc(byte[] ifo, int at, int[] time, int[] programs, params (int[] Time, uint First, uint Last)[] cells)
    {
        Cat((byte)programs.Length, (byte)cells.Length, time).CopyTo(ifo, at + 2);
        Cat((ushort)256, (ushort)272).CopyTo(ifo, at + 230);
        Cat(programs).CopyTo(ifo, at + 256);
        for (int c = 0; c < cells.Length; c++)
            Cat(new byte[4], cells[c].Time, cells[c].First, new byte[8], cells[c].Last).CopyTo(ifo, at + 272 + c * 24);
    }

    [Fact]
    public async Task ReadsADvdFolder()
    {
        var root = Path.Combine(Films.Folder(), "Old Film");
        var vts = Path.Combine(root, "VIDEO_TS");
        Directory.CreateDirectory(vts);
        File.WriteAllBytes(Path.Combine(vts, "VIDEO_TS.IFO"), Cat("DVDVIDEO-VMG", new byte[2036]));
        File.WriteAllBytes(Path.Combine(vts, "VTS_01_0.VOB"), new byte[100]);   // menus
        var vob = Path.Combine(vts, "VTS_01_1.VOB");
        Films.Ffmpeg("-f", "lavfi", "-i", "testsrc=size=160x90:rate=25:duration=1", "-f", "lavfi", "-i", "sine=duration=1",
            "-c:v", "mpeg2video", "-c:a", "ac3", "-f", "vob", vob);
        long size = new FileInfo(vob).Length;
        uint last = (uint)(size / 2048 - 1);

        var ifo = new byte[4096];
        Cat("DVDVIDEO-VTS").CopyTo(ifo, 0);
        Cat((uint)1).CopyTo(ifo, 0xCC);                                           // title table in sector 1
        Cat((ushort)2, new[] { 0x04, 0x05, 'e', 'n' }, new byte[4], new[] { 0xC4, 0x01, 'f', 'r' }).CopyTo(ifo, 0x202);
        Cat((ushort)1, new[] { 0, 0, 'd', 'e' }).CopyTo(ifo, 0x254);
        Cat((ushort)3, new byte[6], new byte[4], (uint)0x100, new byte[4], (uint)0x300, new byte[4], (uint)0x500).CopyTo(ifo, 2048);
        int[] h = [0x01, 0x30, 0x00, 0x40], m10 = [0, 0x10, 0, 0x40], m50 = [0, 0x50, 0, 0x40], m20 = [0, 0x20, 0, 0x40], m2 = [0, 2, 0, 0x40];
        // the film, 1:30:00 over the whole VOB: chapters at cells 1, 2 and 4 of 10, 50, 20 and 10 minutes
        Pgc(ifo, 2048 + 0x100, h, [1, 2, 4], (m10, 0, 1), (m50, 2, 3), (m20, 4, 5), (m10, 6, last));
        Pgc(ifo, 2048 + 0x300, m2, [1], (m2, 1, 2));                                    // an extra of 2 minutes
        Pgc(ifo, 2048 + 0x500, [0, 0, 0x30, 0x40], [1], ([0, 0, 0x30, 0x40], 0, 1));   // 30 s: not a title
        File.WriteAllBytes(Path.Combine(vts, "VTS_01_0.IFO"), ifo);
        File.WriteAllBytes(Path.Combine(vts, "VTS_02_0.IFO"), Cat("junk"));        // unreadable: the VOBs whole
        File.WriteAllBytes(Path.Combine(vts, "VTS_02_1.VOB"), new byte[300]);

        Assert.Equal(root, DiscInfo.RootOf(root));
        var d = DiscInfo.Read(root)!;
        Assert.Equal(("dvd", "Old Film", false), (d.Kind, d.Name, d.Locked));
        Assert.Equal(["01-1", "01-2", "02"], d.Titles.Select(t => t.Id));
        var t = d.MainTitle!;
        Assert.True(t.Main && t.Id == "01-1" && !d.Titles[1].Main);
        Assert.Equal(5400, t.Seconds);
        Assert.Equal([0.0, 600, 4800], t.Chapters);
        Assert.Equal([new(0x80, "ac3", "eng", 6), new DiscTrack(0x89, "dts", "fre", 2)], t.Audio);
        Assert.Equal([new DiscTrack(0x20, "dvd_subtitle", "ger", 0)], t.Subs);
        Assert.Equal(size, t.Bytes);
        Assert.Equal("-i concat:" + vob, string.Join(' ', t.Input[^2..]));
        var extra = d.Titles[1];
        Assert.Equal((120.0, 4096L), (extra.Seconds, extra.Bytes));
        Assert.Equal($"subfile,,start,2048,end,6144,,:concat:{vob}", extra.Input[^1]);
        Assert.Equal((0.0, 300L, "concat:" + Path.Combine(vts, "VTS_02_1.VOB")), (d.Titles[2].Seconds, d.Titles[2].Bytes, d.Titles[2].Input[^1]));

        // read as the program reads a title: ffprobe through the title's input, languages from the disc
        var f = (await Probe.ReadTitle(d, t))!;
        Assert.Same(d, f.Disc);
        Assert.Equal((5400.0, 3), (f.Duration, f.Marks.Count));
        Assert.Contains(f.Streams, s => s.Codec == "ac3" && s.Lang == "eng");
        Assert.Contains(f.Streams, s => s.Codec == "mpeg2video");
        Assert.Equal(Need.DiscToFile, f.Needs());

        // a scrambled packet in the main title's VOB: the disc is locked
        using (var w = File.OpenWrite(vob)) { w.Position = 2 * 2048; w.Write(Cat(new[] { 0, 0, 1, 0xBA }, new byte[10], new[] { 0, 0, 1, 0xE0, 0, 8, 0x90 })); }
        Assert.True(DiscInfo.Read(root)!.Locked);
    }
}
