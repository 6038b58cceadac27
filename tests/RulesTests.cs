/*
 * Checks the decision code that needs no files. Batch picks a lane per film, estimates its time
 * from learned rates and decides whether it may start. Box picks the output extension and what
 * each container carries. Encoder picks encoders and rescales their args by quality level. TvFind
 * reads a model string into a year and a series flag, then into marks in Settings. Tests that
 * depend on Settings.Now run inside WithTv, which swaps the global and restores it.
 */
using SolleBex.Core;

namespace SolleBex.Tests;

public class RulesTests
{
    /// <summary>
    /// Only the type and codec matter here; the other fields are left empty or zero.
    /// </summary>
    static StreamFacts V(string codec) => new(0, "video", codec, "", 0, "", "", "", false);
    /// <summary>
    /// A file with one video stream; seconds and size feed Batch.Estimate, and disc makes it a
    /// disc.
    /// </summary>
    static FileFacts F(string path, string video = "h264", double seconds = 0, long size = 0, DiscInfo? disc = null) =>
        new() { Path = path, Streams = [V(video)], Duration = seconds, Size = size, Disc = disc };

    /// <summary>
    /// Generic so that an expression-bodied fact can return through it, which is why those lambdas
    /// end with return 0. The finally restores the settings even when an assertion throws.
    /// </summary>
    static T WithTv<T>(Settings s, Func<T> run)
    {
        var was = Settings.Now;
        Settings.Now = s;
        try { return run(); }
        finally { Settings.Now = was; }
    }

    [Fact]
    public void BatchLanesAndEstimates() => WithTv(new Settings(), () =>
    {
        var vc1 = F("/f/a.mkv", "vc1", 5600, 30_000_000_000);
        var h264 = F("/f/b.mkv", "h264", 5600, 1_400_000_000);
        Assert.Equal(Lane.Gpu, Batch.LaneOf(vc1, Need.None));            // the file's own VC-1
        Assert.Equal(Lane.Gpu, Batch.LaneOf(h264, Need.Vc1Encode));
        Assert.Equal(Lane.Io, Batch.LaneOf(h264, Need.DtsToDolby));
        // With TvVc1 on, the same VC-1 film needs only the I/O lane.
        Assert.Equal(Lane.Io, WithTv(new Settings { TvVc1 = true }, () => Batch.LaneOf(vc1, Need.None)));

        // The rates are static and Seen changes them, so they are saved here and put back in
        // finally.
        var (io, gpu) = (Batch.IoRate, Batch.GpuRate);
        try
        {
            (Batch.IoRate, Batch.GpuRate) = (70_000_000, 2.8);
            Assert.Equal(2000, Batch.Estimate(vc1, Need.None), 6);                 // film seconds / gpu rate
            Assert.Equal(20, Batch.Estimate(h264, Need.None), 6);                   // bytes / io rate
            // A 1000-byte file would take almost no time, so the estimate is floored at 10.
            Assert.Equal(10, Batch.Estimate(F("/f/c.mkv", size: 1000), Need.None)); // floors
            // 10 film seconds at 2.8 would be about 3.6, but the GPU lane floors at 30.
            Assert.Equal(30, Batch.Estimate(F("/f/c.mkv", "vc1", 10), Need.None));
            DiscTitle[] titles = [new() { Bytes = 700_000_000, Seconds = 280 }, new() { Bytes = 1_400_000_000, Seconds = 560 }];
            // 2.1 GB across the two titles at 70 MB/s gives 30.
            Assert.Equal(30, Batch.Estimate(h264, Need.DiscToFile, titles), 6);     // the chosen titles, not the file
            // 840 seconds of the two titles at 2.8 gives 300.
            Assert.Equal(300, Batch.Estimate(h264, Need.Vc1Encode, titles), 6);

            Batch.Seen(Lane.Gpu, 0, 600, 19);                                       // too short to learn from
            Assert.Equal(2.8, Batch.GpuRate);
            // Seen keeps 60% of the old rate and takes 40% of the new one. On the GPU lane, 600
            // film seconds in 200 is 3.0, and 2.8 × 0.6 + 3.0 × 0.4 = 2.88. On the I/O lane, 1 GB
            // in 20 s is 50 MB/s, and 70 × 0.6 + 50 × 0.4 = 62 MB/s.
            Batch.Seen(Lane.Gpu, 0, 600, 200);
            Batch.Seen(Lane.Io, 1_000_000_000, 0, 20);
            Assert.Equal((2.88, 62_000_000.0), (Math.Round(Batch.GpuRate, 6), Math.Round(Batch.IoRate)));
        }
        finally { (Batch.IoRate, Batch.GpuRate) = (io, gpu); }
        return 0;
    });

    [Fact]
    public void BatchCanStart()
    {
        Lane[] none = [], io = [Lane.Io], both = [Lane.Io, Lane.Gpu];
        // mode 1: one at a time; mode 2: any two; else one per lane
        Assert.Equal([true, false], new[] { Batch.CanStart(Lane.Gpu, none, 1), Batch.CanStart(Lane.Gpu, io, 1) });
        Assert.Equal([true, false], new[] { Batch.CanStart(Lane.Io, io, 2), Batch.CanStart(Lane.Io, both, 2) });
        Assert.Equal([true, false, true, false], new[] { Batch.CanStart(Lane.Io, none, 0), Batch.CanStart(Lane.Io, io, 0),
            Batch.CanStart(Lane.Gpu, io, 0), Batch.CanStart(Lane.Gpu, both, 0) });
    }

    [Fact]
    public void BoxPicksTheOutputAndWhatItCarries() => WithTv(new Settings(), () =>
    {
        var mp4 = F("/f/a.mp4");
        // A named format wins over the file's own box. With none named, VC-1, a disc, an encode
        // need, a .ts source or a size change move the film to mkv, while an h264 edit keeps mp4.
        Assert.Equal(".webm", Box.ExtOf(mp4, Need.None, null!, "webm"));
        Assert.Equal(".mp4", Box.ExtOf(mp4, Need.DtsToDolby, null!, "MKV"));         // not a known choice as spelled
        Assert.Equal(".mkv", Box.ExtOf(mp4, Need.Vc1Encode, null!, null!));
        Assert.Equal(".mkv", Box.ExtOf(F("/f/a.mp4", "vc1"), Need.None, null!, null!));
        Assert.Equal(".mkv", Box.ExtOf(F("/d/Disc", disc: new DiscInfo()), Need.DiscToFile, null!, null!));
        Assert.Equal(".mkv", Box.ExtOf(F("/f/a.ts"), Need.None, new VideoEdit { Codec = "h264" }, null!));
        Assert.Equal(".mp4", Box.ExtOf(mp4, Need.None, new VideoEdit { Codec = "h264" }, null!));
        Assert.Equal(".mkv", Box.ExtOf(mp4, Need.None, new VideoEdit { Height = 720 }, null!));

        // video: copy what the box carries, encode when asked or when it cannot
        Assert.Equal("gif", Box.VideoTo(mp4, Need.None, null, ".gif"));
        Assert.Null(Box.VideoTo(mp4, Need.None, null, ".mkv"));
        Assert.Null(Box.VideoTo(mp4, Need.None, new VideoEdit { Codec = "h264" }, ".mp4"));   // already h264
        Assert.Equal("h264", Box.VideoTo(mp4, Need.None, new VideoEdit { Codec = "h264", Encode = true }, ".mp4"));
        Assert.Equal("av1", Box.VideoTo(mp4, Need.None, new VideoEdit { Codec = "av1" }, ".mkv"));
        Assert.Equal("hevc", Box.VideoTo(mp4, Need.Vc1Encode, new VideoEdit { Codec = "av1" }, ".mov"));  // not a mov coding
        Assert.Equal("av1", Box.VideoTo(F("/f/a.mkv", "vc1"), Need.None, null, ".webm"));
        Assert.Equal("h264", Box.VideoTo(F("/f/a.mkv", "hevc"), Need.None, null, ".avi"));

        // sound: "" keeps it
        Assert.Equal(["ac3", "", "", "ac3", "", "libopus", ""], new[] { Box.AudioTo(".mov", "dts"), Box.AudioTo(".mov", "pcm_bluray"),
            Box.AudioTo(".avi", "mp2"), Box.AudioTo(".avi", "aac"), Box.AudioTo(".webm", "opus"), Box.AudioTo(".webm", "ac3"), Box.AudioTo(".mkv", "truehd") });

        // subtitles and chapters
        SubEdit pgs = new() { Codec = "hdmv_pgs_subtitle" }, vob = new() { Codec = "dvd_subtitle" }, srt = new() { Codec = "subrip" };
        // mp4 refuses hdmv_pgs_subtitle, mov refuses dvd_subtitle and avi refuses subrip; every
        // other pair here fits.
        Assert.Equal([true, false, true, true, false, true, false],
            new[] { Box.HoldsSub(".mkv", pgs), Box.HoldsSub(".mp4", pgs), Box.HoldsSub(".m4v", vob), Box.HoldsSub(".mp4", srt),
                Box.HoldsSub(".mov", vob), Box.HoldsSub(".webm", srt), Box.HoldsSub(".avi", srt) });
        Assert.Equal([false, true], new[] { Box.HoldsSubs(".gif"), Box.HoldsSubs(".mov") });
        // Case and the leading dot do not matter, so ".M4V" and "webm" are both read.
        Assert.Equal([true, true, false], new[] { Box.HoldsChapters(".M4V"), Box.HoldsChapters("webm"), Box.HoldsChapters(".avi") });
        Assert.Equal(["WebM", "M4V", "MKV"], new[] { Box.Name(".webm"), Box.Name(".m4v"), Box.Name("mkv") });
        // Changes is false for mp4 to m4v and for a disc to mkv, and true for mp4 to mkv.
        Assert.Equal([false, true, false], new[] { Box.Changes(mp4, ".m4v"), Box.Changes(mp4, ".mkv"),
            Box.Changes(F("/d/Disc", disc: new DiscInfo()), ".mkv") });
        return 0;
    });

    // The program's way: the best working encoder for a codec, its args at a level.
    [Fact]
    public void EncoderPicksAWorkingEncoderAndScalesItsArgs()
    {
        var enc = Encoder.Best("av1");   // no NVENC here: SVT-AV1 runs on the CPU
        Assert.Equal("libsvtav1", enc.Encoder);
        // Level 80 raises the crf from 28 to 32.
        var a = Encoder.ArgsFor(enc, 80);
        Assert.Equal("32", a[Array.IndexOf(a, "-crf") + 1]);
        Assert.Equal("28", enc.Args[Array.IndexOf(enc.Args, "-crf") + 1]);   // the ladder itself untouched
        Assert.Equal(("av1", "enc.soft"), (Encoder.CodecOf(enc.Encoder), Encoder.WhoKey(enc.Encoder)));
    }

    [Fact]
    public void EncoderLevels()
    {
        // Step turns a quality into a step count: 100 and anything above give 0, 90 gives 1, 85
        // gives 2 and 40 gives 5.
        Assert.Equal([0, 1, 2, 5, 0], new[] { 100, 90, 85, 40, 110 }.Select(Encoder.Step));
        // Level keeps 100 and 60 but lifts 75 to 100.
        Assert.Equal([100, 60, 100], new[] { 100, 60, 75 }.Select(Encoder.Level));
        // SizeOf gives the expected share of full size: 1 at 100, 0.75 at 90, 0.23 at 50.
        Assert.Equal([1, .75, .23], new[] { 100, 90, 50 }.Select(Encoder.SizeOf));
        (string, string[]) enc = ("x", ["-cq", "21", "-b:v", "0", "-maxrate", "50M", "-qp_p", "22", "-bufsize", "100M", "-b:v", "3M", "-cq"]);
        // At 100 the args come back equal but in a new array, so a caller can change them without
        // touching the ladder.
        var same = Encoder.ArgsFor(enc, 100);
        Assert.Equal(enc.Item2, same);
        Assert.NotSame(enc.Item2, same);
        // At 80, -cq and -qp_p rise by 4, -maxrate falls from 50M to 28M and the second -b:v from
        // 3M to 2M. -b:v 0 and -bufsize stay, and the trailing -cq with no value after it is left
        // as it is.
        Assert.Equal(["-cq", "25", "-b:v", "0", "-maxrate", "28M", "-qp_p", "26", "-bufsize", "100M", "-b:v", "2M", "-cq"], Encoder.ArgsFor(enc, 80));
        Assert.Equal(["H.264", "AV1", "H.265"], new[] { "h264", "av1", "hevc" }.Select(Encoder.NameOf));
        // CodecOf strips the encoder's suffix; WhoKey maps that suffix to a key for whoever
        // provides the encoder.
        Assert.Equal(["h264", "hevc", "enc.nvidia", "enc.intel", "enc.amd", "enc.windows"], new[] { Encoder.CodecOf("h264_qsv"), Encoder.CodecOf("hevc_mf"),
            Encoder.WhoKey("h264_nvenc"), Encoder.WhoKey("hevc_qsv"), Encoder.WhoKey("hevc_amf"), Encoder.WhoKey("h264_mf") });
    }

    [Fact]
    public void TvYearFromModel()
    {
        (string Model, int Year, bool Oled)[] cases =
        [
            ("OLED55C4ZSC", 2024, true), ("oled65cxpua", 2020, true), ("OLED65B6P", 2016, true), ("OLED65C6LA.AUS", 2026, true),
            ("OLED55B9", 2019, true), ("OLED55B0", 0, true), ("43UQ7500", 2022, false), ("43UA7300", 0, false),
            ("43UA73006LA", 2025, false), ("65QNED816QA", 2022, false), ("27ART30", 2022, false), ("42LX3QPUA", 2022, true),
            ("Bravia", 0, false), ("55XYZ", 0, false),
        ];
        // Model sits on both sides of the tuple so that a failing case names itself; year 0 marks
        // a model that cannot be dated.
        foreach (var c in cases) Assert.Equal((c.Model, c.Year, c.Oled), (c.Model, TvFind.YearOf(c.Model).Year, TvFind.YearOf(c.Model).Oled));
    }

    [Fact]
    public void TvFactsAndSettings()
    {
        // The other TV and a model with no year give no facts. A dated model gives six marks,
        // where null leaves a mark open.
        Assert.Equal(TvFacts.None, TvFind.FactsOf(new TvFound("", "", TvFind.Other, 2023, false)));
        Assert.Equal(TvFacts.None, TvFind.FactsOf(new TvFound("", "", "Bravia", 0, false)));
        Assert.Equal(new TvFacts(true, false, null, true, true, false), TvFind.FactsOf(new TvFound("", "", "m", 2016, true)));
        Assert.Equal(new TvFacts(true, null, null, true, true, true), TvFind.FactsOf(new TvFound("", "", "m", 2019, false)));
        Assert.Equal(new TvFacts(true, false, null, true, true, null), TvFind.FactsOf(new TvFound("", "", "m", 2018, false)));
        Assert.Equal(new TvFacts(false, null, null, true, true, true), TvFind.FactsOf(new TvFound("", "", "m", 2021, true)));
        Assert.Equal(new TvFacts(true, null, null, true, true, true), TvFind.FactsOf(new TvFound("", "", "m", 2024, false)));
        Assert.Equal(new TvFacts(false, false, false, true, true, true), TvFind.FactsOf(new TvFound("", "", "m", 2026, true)));

        // a TV found on the network: its marks and its name go into the settings
        var s = new Settings { TvDts = true, TvTrueHd = true, TvAtmos = false, TvName = "old", TvModel = "old" };
        // Apply returns new settings filled from the found TV, with this 2021 model's marks
        // replacing the old ones and the found name and model copied in.
        var found = TvFind.Apply(s, new TvFound("uuid", "Living room", "OLED55C1PUB", 2021, true));
        Assert.Equal((false, true, true, "Living room", "OLED55C1PUB"), (found.TvDts, found.TvTrueHd, found.TvAtmos, found.TvName, found.TvModel));
        Assert.Equal(("old", true), (s.TvName, s.TvDts));   // the settings given stay as they were
        // AsMade is true while the settings agree with the facts for their TV; a null fact accepts
        // either value.
        Assert.True(TvFind.AsMade(found));
        found.TvTrueHd = false;                             // unknown for 2021: either mark fits
        Assert.True(TvFind.AsMade(found));
        found.TvDts = true;
        Assert.False(TvFind.AsMade(found));
        // A name carrying a bracketed tag is replaced by one built from the tag and the model
        // number.
        Assert.Equal("LG 55UQ7500", TvFind.Apply(s, new TvFound("", "[LG] webOS TV UQ75", "55UQ7500", 2022, false)).TvName);

        // chosen by hand: series and year, no name
        var key = TvFind.HandKey(true, 2023);
        Assert.Equal(("*oled:2023", "*lg:2019"), (key, TvFind.HandKey(false, 2019)));
        // TvFind.Of turns settings holding a hand key back into a found TV; applying it clears the
        // name and keeps the key as the model.
        var hand = TvFind.Apply(s, TvFind.Of(new Settings { TvModel = key })!);
        Assert.Equal(("", key, true), (hand.TvName, hand.TvModel, hand.TvDts));
        Assert.True(TvFind.AsMade(hand));
        // the other TV: model kept, marks left as they were; an unknown one changes nothing
        var other = TvFind.Apply(s, TvFind.Of(new Settings { TvModel = TvFind.Other })!);
        Assert.Equal(("", TvFind.Other, true, true), (other.TvName, other.TvModel, other.TvDts, other.TvTrueHd));
        Assert.True(TvFind.AsMade(other));
        // A model with no year leaves the old name and model untouched.
        var unknown = TvFind.Apply(s, new TvFound("", "Bravia", "Bravia", 0, false));
        Assert.Equal(("old", "old"), (unknown.TvName, unknown.TvModel));
        Assert.False(TvFind.AsMade(new Settings()));        // no TV named
    }
}
