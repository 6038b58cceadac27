/*
 * Scanner.Films walks folders and yields (path, isDisc) pairs. Scanner.Run probes each entry,
 * reports a step for it, and passes the facts with their Need to a callback. FileFacts.Needs reads
 * the global Settings.Now, so each test swaps that in around the calls and restores it in finally;
 * the expected needs follow from which codecs the settings mark as playable.
 */
using SolleBex.Core;

namespace SolleBex.Tests;

public class ScanTests
{
    /// <summary>
    /// An English audio stream with the given index, codec and channel count.
    /// </summary>
    static StreamFacts A(int i, string codec, int ch) => new(i, "audio", codec, "", ch, "", "eng", "", false);

    /// <summary>
    /// A throwaway file of the given streams, judged under s.
    /// </summary>
    static Need NeedsWith(Settings s, params StreamFacts[] streams)
    {
        var was = Settings.Now;
        Settings.Now = s;
        try { return new FileFacts { Path = "/tmp/x.mkv", Streams = [.. streams] }.Needs(); }
        finally { Settings.Now = was; }
    }

    // The scan job: walk a folder, read each film, say what it needs.
    [Fact]
    public async Task ScanFindsFilmsAndTheirNeeds()
    {
        var root = Films.Folder();
        var dts = Films.Make(Path.Combine(root, "a.mkv"), ["dts"], 3, subs: true, chapterEvery: 1);
        var thd = Films.Make(Path.Combine(root, "sub", "b.mkv"), ["truehd"], 2);
        Directory.CreateDirectory(Path.Combine(root, "_originals"));
        File.Copy(dts, Path.Combine(root, "_originals", "a.mkv"));
        File.Copy(dts, Path.Combine(root, "a.miterex-tmp.mkv"));
        File.WriteAllText(Path.Combine(root, "notes.txt"), "x");
        var disc = Path.Combine(root, "rip");
        Directory.CreateDirectory(Path.Combine(disc, "BDMV", "PLAYLIST"));
        Directory.CreateDirectory(Path.Combine(disc, "BDMV", "STREAM"));
        File.Copy(dts, Path.Combine(disc, "BDMV", "STREAM", "00001.m2ts"));

        // The _originals copy, the .miterex-tmp. work file and the text file are left out. The
        // BDMV folder counts as one disc entry, flagged true, instead of its .m2ts.
        var list = Scanner.Films([root]).ToList();
        Assert.Equal([(dts, false), (disc, true), (thd, false)], list);

        var was = Settings.Now;
        Settings.Now = new Settings { TvDts = false, TvTrueHd = false };
        var found = new List<(FileFacts F, Need N)>();
        var steps = 0;
        // found is locked and steps is counted with Interlocked, so both stay right even if Run
        // calls back from several threads.
        try { await Scanner.Run(list, false, (f, n) => { lock (found) found.Add((f, n)); }, _ => Interlocked.Increment(ref steps), CancellationToken.None); }
        finally { Settings.Now = was; }

        // Every entry takes a step, the disc included.
        Assert.Equal(3, steps);
        Assert.Equal(2, found.Count);   // the disc has no title to read
        var (fa, na) = found.Single(x => x.F.Path == dts);
        Assert.Equal(Need.DtsToDolby, na);
        Assert.Contains(fa.Streams, s => s.Type == "audio" && s.Codec == "dts" && s.Channels == 6 && s.Lang == "eng");
        Assert.Contains(fa.Streams, s => s.Type == "subtitle" && s.Lang == "eng");
        // Marks one second apart over three seconds: 0, 1 and 2.
        Assert.Equal([0.0, 1, 2], fa.Marks.Select(m => Math.Round(m.Start, 2)));
        Assert.Equal("Chapter 2", fa.Marks[1].Title);
        Assert.True(fa.IsMatroska && fa.Duration > 2.5);
        var (fb, nb) = found.Single(x => x.F.Path == thd);
        Assert.Equal(Need.TrueHdToDolby, nb);
        // HeavySound is the six-channel truehd track.
        Assert.Equal(6, fb.HeavySound!.Channels);
    }

    // A TV that plays the sound needs nothing; with All the film is still reported.
    [Fact]
    public async Task ScanReportsPlayableFilmsOnlyWithAll()
    {
        var f = Films.Make(Path.Combine(Films.Folder(), "a.mkv"), ["dts"], 1);
        var was = Settings.Now;
        Settings.Now = new Settings { TvDts = true };
        var some = new List<Need>();
        var all = new List<Need>();
        try
        {
            // A TV that plays DTS leaves this film needing nothing, so with all off nothing is
            // reported.
            await Scanner.Run([(f, false)], false, (_, n) => some.Add(n), _ => { }, CancellationToken.None);
            // With all on, the playable film reports Need.None and the missing path reports
            // nothing, so one entry arrives from two.
            await Scanner.Run([(f, false), (f + ".gone.mkv", false)], true, (_, n) => all.Add(n), _ => { }, CancellationToken.None);
        }
        finally { Settings.Now = was; }
        Assert.Empty(some);
        Assert.Equal([Need.None], all);
    }

    [Fact]
    public void NeedsFollowTheTvAndTheDolbyTracksThere()
    {
        var none = new Settings { TvDts = false, TvTrueHd = false };
        // a Dolby track of enough channels already there: nothing to make
        Assert.Equal(Need.None, NeedsWith(none, A(0, "dts", 6), A(1, "ac3", 6)));
        // a stereo Dolby track is not enough beside a 5.1 heavy one
        Assert.Equal(Need.DtsToDolby, NeedsWith(none, A(0, "dts", 6), A(1, "ac3", 2)));
        // the first heavy track decides
        Assert.Equal(Need.TrueHdToDolby, NeedsWith(none, A(0, "truehd", 8), A(1, "dts", 6)));
        // a TV without Dolby: the Dolby track itself must become something else
        Assert.Equal(Need.DolbyToOther, NeedsWith(new Settings { TvAc3 = false, TvEac3 = false }, A(0, "ac3", 6)));
        var vc1 = new StreamFacts(0, "video", "vc1", "", 0, "", "", "", false);
        // VC-1 needs encoding unless the TV plays it.
        Assert.Equal(Need.Vc1Encode, NeedsWith(new Settings(), vc1));
        Assert.Equal(Need.None, NeedsWith(new Settings { TvVc1 = true }, vc1));
        var disc = new FileFacts { Path = "/tmp/d", Disc = new DiscInfo() };
        // A FileFacts carrying a Disc needs DiscToFile even with no streams listed.
        Assert.Equal(Need.DiscToFile, disc.Needs());
    }
}
