/*
 * Runs Converter.Fix end to end. Every test makes a small film with Films.Make or ffmpeg, probes
 * it into FileFacts, hands a Job to Fix, and probes NewPath again to check streams, flags, paths
 * and notes. Settings.Now is one global shared by everything, so tests first open a Use, which
 * installs fresh settings and puts the old ones back on dispose. Progress goes through Sync, so a
 * callback sees each value on the converting thread and can cancel, or ask to keep parts, at a
 * known fraction. Packets counts demuxed packets to show that a joined film lost nothing.
 */
using SolleBex.Core;

namespace SolleBex.Tests;

// Converter.Fix as SelfTest and the main window call it, on short films; the file that comes out is read back with Probe.
public class ConverterTests
{
    /// <summary>
    /// Unlike Progress&lt;T&gt;, which posts each report to a captured synchronization context,
    /// this calls the callback at once on the reporting thread. Values therefore arrive in order,
    /// and a Cancel issued inside the callback has already happened when Report returns.
    /// </summary>
    sealed class Sync(Action<double> on) : IProgress<double> { public void Report(double v) => on(v); }

    /// <summary>
    /// Disposable scope for Settings.Now. The constructor publishes a fresh Settings and Dispose
    /// restores whatever was in force before, so one test's choices do not carry into the next.
    /// </summary>
    sealed class Use : IDisposable
    {
        /// <summary>
        /// A field initializer runs before the constructor body, so this reads the settings before
        /// the constructor replaces them.
        /// </summary>
        readonly Settings was = Settings.Now;
        /// <summary>
        /// The optional set adjusts the new Settings before it becomes Settings.Now, for example
        /// KeepOriginal off with codec eac3 at 768 kbps.
        /// </summary>
        public Use(Action<Settings>? set = null) { var s = new Settings(); set?.Invoke(s); Settings.Now = s; }
        public void Dispose() => Settings.Now = was;
    }

    /// <summary>
    /// Writes film.mkv into a folder from Films.Folder, with one audio track per codec in sound,
    /// then probes it. The ! only silences the nullable warning, so a failed probe surfaces later
    /// as a null reference.
    /// </summary>
    static async Task<FileFacts> Film(string[] sound, double seconds = 4, bool subs = false, double chapterEvery = 0)
        => (await Probe.Read(Films.Make(Path.Combine(Films.Folder(), "film.mkv"), sound, seconds, subs, chapterEvery)))!;

    /// <summary>
    /// This helper always passes a log sink that drops every line;
    /// ALimitWritesTheFilmInPartsAndJoinsThemWhole calls Converter.Fix itself to keep them.
    /// </summary>
    static Task<Converter.Result> Fix(Job job, CancellationToken ct = default, Action<double>? on = null)
        => Converter.Fix(job, new Sync(on ?? (_ => { })), ct, _ => { });

    /// <summary>
    /// The Error text becomes the assertion message, so a failed conversion shows its reason
    /// instead of a bare false.
    /// </summary>
    static async Task<FileFacts> Made(Converter.Result r)
    {
        Assert.True(r.Ok, r.Error);
        return (await Probe.Read(r.NewPath))!;
    }

    // The packets of each stream, counted by reading them.
    static string Packets(string path)
    {
        // With -count_packets, ffprobe demuxes the whole file and reports nb_read_packets, the
        // packets actually read, not a count from the header. The nk=1:nw=1 writer prints bare
        // values, one line per stream in stream order.
        var psi = new System.Diagnostics.ProcessStartInfo(Probe.FfprobeExe) { RedirectStandardOutput = true };
        foreach (var a in new[] { "-v", "error", "-count_packets", "-show_entries", "stream=nb_read_packets", "-of", "default=nk=1:nw=1", path }) psi.ArgumentList.Add(a);
        using var p = System.Diagnostics.Process.Start(psi)!;
        // Standard output is read to its end before WaitForExit, so the child cannot stall on a
        // full pipe while the test waits for it to exit.
        var o = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        return string.Join(",", o.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
    }

    /// <summary>
    /// A default track is marked with a star, so ["ac3*", "dts"] reads as a default ac3 track
    /// followed by a dts one.
    /// </summary>
    static List<string> Audio(FileFacts f) => f.Audio.Select(a => a.Codec + (a.Default ? "*" : "")).ToList();

    [Fact]
    public async Task DtsGainsADefaultDolbyTrackFirstAndTheOriginalGoesAside()
    {
        using var _ = new Use();
        var f = await Film(["dts"]);
        // Need comes from the film itself and no OutDir is given, so the made file must replace
        // the source at its own path.
        var r = await Fix(new Job { F = f, Need = f.Needs() });
        var n = await Made(r);
        Assert.Equal(["ac3*", "dts"], Audio(n));
        var ac3 = n.Audio.First();
        Assert.Equal(("Dolby Digital 5.1", "eng", 6), (ac3.Title, ac3.Lang, ac3.Channels));
        Assert.InRange(ac3.BitRate, 600_000, 680_000);
        Assert.Equal(f.Path, r.NewPath);
        // The source is expected in an _originals folder beside it, under its own name.
        Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(f.Path)!, "_originals", "film.mkv")));
        // Work files carrying .miterex-tmp. in their name must all be gone once the run succeeds.
        Assert.Empty(Directory.GetFiles(Path.GetDirectoryName(f.Path)!, "*.miterex-tmp.*"));
        // done again in place: the original from before stays, this one is put aside beside it
        Assert.True((await Fix(new Job { F = n })).Ok);
        // Because _originals already holds film.mkv, the second original must take the name with
        // the (2) suffix rather than overwrite the first.
        Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(f.Path)!, "_originals", "film (2).mkv")));
    }

    [Fact]
    public async Task TheMadeTrackFollowsAddAfterNoAddAndKeepOriginal()
    {
        // No Use wraps the whole test. Each Run opens its own, so every pass starts from the same
        // source f under its own settings.
        var f = await Film(["aac", "dts"]);
        var outDir = Films.Folder();
        async Task<(List<string>, List<string>)> Run(Action<AudioEdit> edit, bool keep = true)
        {
            // Each pass asks for eac3 at 768 kbps; keep decides whether the source track stays
            // beside the made one.
            using var _ = new Use(s => { s.KeepOriginal = keep; s.Codec = "eac3"; s.Kbps = 768; });
            var audio = f.AudioNow();
            // Index 1 is the dts track of the ["aac", "dts"] film, so every edit acts on the track
            // that gets made.
            edit(audio[1]);
            var r = await Fix(new Job { F = f, Need = f.Needs(), Audio = audio, OutDir = outDir });
            return (Audio(await Made(r)), r.Notes);
        }
        // AddAfter puts the made track after both source tracks, and it is still the default.
        var (after, _) = await Run(a => a.AddAfter = true);
        Assert.Equal(["aac", "dts", "eac3*"], after);
        // NoAdd makes nothing, so the output holds only the two source tracks, with aac as
        // default.
        var (none, _) = await Run(a => a.NoAdd = true);
        Assert.Equal(["aac*", "dts"], none);
        // With KeepOriginal off, the made track takes the dts track's place and the notes must say
        // ORIG_DROPPED.
        var (instead, notes) = await Run(_ => { }, keep: false);
        Assert.Equal(["aac", "eac3*"], instead);
        Assert.Contains("ORIG_DROPPED", notes);
    }

    [Fact]
    public async Task SoundAndSubtitleEditsComeOutInTheirOrderWithTheirFlags()
    {
        using var _ = new Use();
        var f = await Film(["aac", "ac3"], subs: true);
        var srt = Path.Combine(Films.Folder(), "ara.srt");
        File.WriteAllText(srt, "1\n00:00:01,000 --> 00:00:02,000\nمرحبا\n");
        var audio = f.AudioNow();
        // The list order is the output order: after the reverse, the ac3 track comes first.
        audio.Reverse();
        // The first entry is made again as single-channel eac3 with a new title, language and
        // forced flag. It is expected not to be default, because the default goes to the aac
        // entry.
        audio[0].To = "eac3"; audio[0].ToCh = 1; audio[0].Title = "Mono"; audio[0].Lang = "heb"; audio[0].Forced = true;
        audio[1].Default = true;
        var subs = f.SubsNow();
        subs[0].Default = false; subs[0].Title = "Renamed";
        // An outside SRT is added, with its codec taken from the file itself.
        subs.Add(new SubEdit { AddPath = srt, Codec = SubEdit.CodecOfFile(srt), Lang = "ara", Title = "Arabic", Default = true });
        // Source is read from subs[0] before the Insert shifts that entry to index 1, so the
        // removal names the renamed subtitle's own source. The expected output still holds
        // Renamed, so a Remove entry that shares a Source with a kept entry does not drop it.
        var removed = new SubEdit { Source = subs[0].Source, Remove = true };
        subs.Insert(0, removed);
        var n = await Made(await Fix(new Job { F = f, Audio = audio, Subs = subs, OutDir = Films.Folder() }));
        var a = n.Audio.ToList();
        Assert.Equal(("eac3", 1, "Mono", "heb", false, true), (a[0].Codec, a[0].Channels, a[0].Title, a[0].Lang, a[0].Default, a[0].Forced));
        Assert.Equal(("aac", true, false), (a[1].Codec, a[1].Default, a[1].Forced));
        var s = n.Streams.Where(x => x.Type == "subtitle").ToList();
        // Each subtitle is compared as Title/Lang/default, with an empty last part when it is not
        // the default.
        Assert.Equal(["Renamed/eng/", "Arabic/ara/default"], s.Select(x => x.Title + "/" + x.Lang + "/" + (x.Default ? "default" : "")));
    }

    [Fact]
    public async Task AnAddedSubtitleInItsLanguagesCodePageComesOutAsTheEditorShowsIt()
    {
        using var _ = new Use();
        var f = await Film(["aac"]);
        var srt = Path.Combine(Films.Folder(), "ara.srt");
        // .NET Core builds in only a few encodings, so CodePagesEncodingProvider must be
        // registered before GetEncoding can return a Windows code page.
        System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
        // The SRT is written as code-page bytes, not UTF-8, so the reader must choose the encoding
        // itself.
        File.WriteAllBytes(srt, System.Text.Encoding.GetEncoding(1256).GetBytes("1\n00:00:01,000 --> 00:00:02,000\nمرحبا بالعالم\n"));
        var add = new SubEdit { AddPath = srt, Codec = SubEdit.CodecOfFile(srt), Lang = "ara", Title = "Arabic" };
        // FromFile, given the language code, must decode the bytes back to the original text
        // before any conversion runs.
        Assert.Equal("مرحبا بالعالم", Ui.Cues.FromFile(srt, add.Lang)!.Single().Lines);
        // The same added subtitle goes into an mp4 and an mkv, whose subtitle codecs differ, and
        // must read back the same from each.
        foreach (var box in new[] { "mp4", "mkv" })
        {
            var n = await Made(await Fix(new Job { F = f, Format = box, Subs = [add], OutDir = Films.Folder() }));
            Assert.Equal("مرحبا بالعالم", (await Ui.Cues.Read(n, n.SubsNow().Single()))?.Single().Lines);
        }
    }

    [Fact]
    public async Task ChaptersAreWrittenAsGivenNoneOrKept()
    {
        using var _ = new Use();
        // A four-second film with a mark every second carries the four chapters that the last case
        // expects back.
        var f = await Film(["aac"], chapterEvery: 1);
        var outDir = Films.Folder();
        async Task<List<string>> Run(List<ChapterMark>? marks, bool chapters = true)
            => (await Made(await Fix(new Job { F = f, Marks = marks, Chapters = chapters, OutDir = outDir })))
                .Marks.Select(m => Math.Round(m.Start, 1) + " " + m.Title).ToList();
        // Marks given out of order come out sorted by their start.
        Assert.Equal(["0 Intro", "2.5 Song: One"], await Run([new() { Start = 2.5, Title = "Song: One" }, new() { Start = 0, Title = "Intro" }]));
        // An empty list differs from null: it writes no chapters at all, while null with Chapters
        // on keeps the film's own marks.
        Assert.Empty(await Run([]));
        Assert.Empty(await Run(null, chapters: false));
        Assert.Equal(["0 Chapter 1", "1 Chapter 2", "2 Chapter 3", "3 Chapter 4"], await Run(null));
    }

    [Fact]
    public async Task ABoxConvertsOrSkipsWhatItCannotHold()
    {
        using var _ = new Use();
        var f = await Film(["aac"], subs: true);
        var outDir = Films.Folder();
        var mp4 = await Fix(new Job { F = f, Format = "mp4", OutDir = outDir });
        Assert.EndsWith(".mp4", mp4.NewPath);
        // The film's subrip subtitle cannot go into mp4 as it is, so it is expected as mov_text.
        Assert.Equal("mov_text", (await Made(mp4)).Streams.Single(x => x.Type == "subtitle").Codec);
        // and back: mkv holds no mov_text, so it becomes srt
        var mkv = await Fix(new Job { F = await Made(mp4), Format = "mkv", OutDir = Films.Folder() });
        Assert.Equal("subrip", (await Made(mkv)).Streams.Single(x => x.Type == "subtitle").Codec);
        var avi = await Fix(new Job { F = f, Format = "avi", OutDir = outDir });
        var n = await Made(avi);
        // The notes must list exactly these two entries in this order: the aac track made again as
        // ac3, then the skipped subtitles.
        Assert.Equal(["AUDIO_MADE:ac3", "SUBS_SKIPPED:AVI"], avi.Notes);
        Assert.Equal(["ac3"], Audio(n));
        Assert.DoesNotContain(n.Streams, x => x.Type == "subtitle");
    }

    [Fact]
    public async Task ThePictureIsMadeAgainSmallerInItsShapeWithTheCodecAsked()
    {
        using var _ = new Use();
        var f = await Film(["aac"], seconds: 2);
        var r = await Fix(new Job { F = f, Video = new VideoEdit { Height = 72, Aspect = "2:1", Codec = "av1", Quality = 80 }, OutDir = Films.Folder() });
        var v = (await Made(r)).Video!;
        // A frame 128 wide by 72 tall is 16:9, so the asked 2:1 is expected as the display-aspect
        // flag, not as stretched pixels.
        Assert.Equal(("av1", 128, 72, "2:1"), (v.Codec, v.Width, v.Height, v.Dar));
        // The note names the encoder actually used for av1.
        Assert.Equal(["ENCODED:libsvtav1"], r.Notes);
        Assert.EndsWith(".mkv", r.NewPath);
    }

    [Fact]
    public async Task AVc1FixIsEncodedAndAnInterlacedPictureMadeProgressive()
    {
        using var _ = new Use();
        var dir = Films.Folder();
        var src = Path.Combine(dir, "inter.mkv");
        // av1 asked of an av1 picture: only the need makes it again
        Films.Ffmpeg("-f", "lavfi", "-i", "testsrc=size=160x90:rate=25:duration=2", "-c:v", "libsvtav1", "-field_order", "tt", src);
        var f = (await Probe.Read(src))!;
        Assert.True(f.Interlaced);
        // The path dir + "/out" is never created by the test, so a successful run must create it.
        var v = (await Made(await Fix(new Job { F = f, Need = Need.Vc1Encode, Video = new VideoEdit { Codec = "av1" }, OutDir = dir + "/out" }))).Video!;
        // 25 frames a second go in and 50 come out, so each field becomes its own frame.
        Assert.Equal(("av1", 50.0), (v.Codec, Math.Round(v.Fps)));
    }

    [Fact]
    public async Task AGifIsSavedBesideTheFilmWhichStays()
    {
        using var _ = new Use();
        var f = await Film(["aac"]);
        // The size is taken before the run, so it can be shown afterwards that the film's length
        // on disk did not change.
        var size = new FileInfo(f.Path).Length;
        // GifFrom 3 with GifLen 6 runs past the end of the four-second film, and the run must
        // still succeed.
        var r = await Fix(new Job { F = f, Format = "gif", Video = new VideoEdit { GifFrom = 3, GifLen = 6, GifWidth = 80 } });
        var g = await Made(r);
        Assert.Equal(Path.ChangeExtension(f.Path, ".gif"), r.NewPath);
        Assert.Equal(["GIF:1"], r.Notes);
        Assert.Equal(("gif", 80), (g.Video!.Codec, g.Video.Width));
        Assert.Equal(size, new FileInfo(f.Path).Length);
        // No _originals folder appears, because the film itself is not replaced.
        Assert.False(Directory.Exists(Path.Combine(Path.GetDirectoryName(f.Path)!, "_originals")));
    }

    [Fact]
    public async Task AFailedCheckOrAFolderItCannotWriteLeavesTheOriginalUntouched()
    {
        using var _ = new Use();
        var f = await Film(["aac"]);
        var dir = Path.GetDirectoryName(f.Path)!;
        // These facts claim 60 seconds for a four-second film, so the check after writing must
        // fail.
        var longer = new FileFacts { Path = f.Path, Format = f.Format, Duration = 60, Size = f.Size, Streams = f.Streams };
        var r = await Fix(new Job { F = longer });
        Assert.Equal("CHECK_FAILED", r.Error);
        // Only film.mkv may remain: no work file, no output and no _originals.
        Assert.Equal(["film.mkv"], Directory.GetFileSystemEntries(dir).Select(Path.GetFileName));
        // OutDir lies under a path that is a file, so no folder can be made there and the error
        // must start with NO_WRITE.
        var no = await Fix(new Job { F = f, OutDir = Path.Combine(f.Path, "out") });
        Assert.StartsWith("NO_WRITE", no.Error);
    }

    [Fact]
    public async Task ACancelLetsTheNewFileGoAndKeepsTheOriginal()
    {
        using var _ = new Use();
        var f = await Film(["aac"], seconds: 6);
        var dir = Path.GetDirectoryName(f.Path)!;
        using var cts = new CancellationTokenSource();
        var live = 0;
        // The callback records the most Pause.Live entries seen while running and cancels once
        // progress passes 0.2. Exactly one entry must be live during the run and none after it, so
        // the job drops its entry even when cancelled.
        var r = await Fix(new Job { F = f, Video = new VideoEdit { Codec = "av1", Encode = true } }, cts.Token,
            v => { live = Math.Max(live, Pause.Live().Count); if (v > 0.2) cts.Cancel(); });
        Assert.Equal("CANCELLED", r.Error);
        Assert.Equal(1, live);
        Assert.Empty(Pause.Live());
        Assert.Equal(["film.mkv"], Directory.GetFileSystemEntries(dir).Select(Path.GetFileName));
    }

    [Fact]
    public async Task PartsLeftOnAStopAreTakenUpAgainAndJoined()
    {
        using var _ = new Use();
        var outDir = Films.Folder();
        // a transport stream, as a disc or a TV recording brings: its times do not start at 0
        var src = Path.Combine(Films.Folder(), "big.ts");
        Films.Ffmpeg("-f", "lavfi", "-i", "testsrc=size=640x360:rate=25:duration=20", "-f", "lavfi", "-i", "sine=duration=20", "-c:v", "mpeg2video", "-c:a", "ac3", src);
        var f = (await Probe.Read(src))!;
        var video = new VideoEdit { Codec = "av1", Encode = true };
        var leave = new Leaving();
        using var cts = new CancellationTokenSource();
        var seen = new List<double>();
        // At the first report of 0.2 or more, the callback sets Keep before cancelling, which
        // turns the cancel into LEFT with the finished parts kept. The IsCancellationRequested
        // check stops this from running twice.
        var left = await Fix(new Job { F = f, Video = video, OutDir = outDir, Leave = leave }, cts.Token,
            v => { seen.Add(v); if (v >= 0.2 && !cts.IsCancellationRequested) { leave.Keep = true; cts.Cancel(); } });
        Assert.Equal("LEFT", left.Error);
        // Progress must never go backwards.
        Assert.Equal(seen.Order(), seen);
        Assert.NotEmpty(leave.Parts);
        Assert.All(leave.Parts, p => Assert.True(File.Exists(p.Path) && p.Path.Contains(".miterex-parts") && p.Upto > 0));
        // Upto is read as seconds of the 20-second film already written, and the sum must lie
        // between 1 and 19.
        var upto = leave.Parts.Sum(p => p.Upto);
        Assert.InRange(upto, 1, 19);

        bool joining = false;
        double first = -1;
        // The resume hands the same parts back and adds a Limit of a third of the source size, so
        // the rest is written in parts and everything is joined.
        var r = await Fix(new Job { F = f, Video = video, OutDir = outDir, Limit = f.Size / 3, Parts = leave.Parts, Joining = () => joining = true },
            default, v => { if (first < 0) first = v; });
        var n = await Made(r);
        Assert.True(joining);
        // The first report must start near the work already done. For example, parts covering 5
        // seconds make 5/20 - 0.05 = 0.2 the lowest allowed value.
        Assert.InRange(first, upto / 20 - .05, 1);
        Assert.InRange(n.Duration, 19.5, 20.5);
        // Every picture goes on; the sound, copied, within a packet or two at the cut.
        var (was, now) = (Packets(f.Path).Split(','), Packets(r.NewPath).Split(','));
        // Index 0 is the picture's packet count and index 1 the sound's, in the stream order
        // Packets prints.
        Assert.Equal(was[0], now[0]);
        Assert.InRange(int.Parse(now[1]) - int.Parse(was[1]), -2, 2);
        // The parts folder must be removed once the join succeeds.
        Assert.False(Directory.Exists(Path.Combine(outDir, ".miterex-parts")));
    }

    [Fact]
    public async Task ALimitWritesTheFilmInPartsAndJoinsThemWhole()
    {
        using var _ = new Use();
        // Ten seconds with a mark every three seconds gives marks at 0, 3, 6 and 9, the four
        // chapters expected after the join.
        var f = await Film(["aac", "ac3"], seconds: 10, chapterEvery: 3);
        var outDir = Films.Folder();
        var log = new List<string>();
        bool joining = false;
        // A Limit of a third of the size forces more than one part, and log.Add keeps the log
        // lines that the Fix helper would discard.
        var r = await Converter.Fix(new Job { F = f, OutDir = outDir, Limit = f.Size / 3, Joining = () => joining = true }, new Sync(_ => { }), default, log.Add);
        var n = await Made(r);
        Assert.True(joining);
        // A log line that starts with "joining " but not "joining 1 " shows that more than one
        // part was joined.
        Assert.Contains(log, l => l.StartsWith("joining ") && !l.StartsWith("joining 1 "));
        // Copying in parts and joining must keep every packet of every stream.
        Assert.Equal(Packets(f.Path), Packets(r.NewPath));
        Assert.Equal(4, n.Marks.Count);
        Assert.False(Directory.Exists(Path.Combine(outDir, ".miterex-parts")));
    }

    [Fact]
    public async Task PartsThatCannotBeUsedFailTheResume()
    {
        using var _ = new Use();
        var f = await Film(["aac"]);
        // A part whose file does not exist.
        var gone = new List<Part> { new() { Path = Path.Combine(Films.Folder(), "missing.mkv"), Upto = 2 } };
        var encode = await Fix(new Job { F = f, Video = new VideoEdit { Codec = "av1", Encode = true }, OutDir = Films.Folder(), Parts = gone });
        Assert.StartsWith("RESUME_FAILED", encode.Error);
        // A part that points at the source film itself, not at a written part, must also fail the
        // resume.
        var copy = await Fix(new Job { F = f, OutDir = Films.Folder(), Parts = [new() { Path = f.Path, Upto = 2 }] });
        Assert.StartsWith("RESUME_FAILED", copy.Error);
    }

    [Fact]
    public async Task ADiscTitleIsReadThroughItsInputAndTheDiscPutAside()
    {
        using var _ = new Use();
        // a DVD folder whose title set has no readable IFO: its VOB is the one title
        var root = Path.Combine(Films.Folder(), "My Disc");
        var vts = Path.Combine(root, "VIDEO_TS");
        Directory.CreateDirectory(vts);
        File.WriteAllText(Path.Combine(vts, "VIDEO_TS.IFO"), "junk");
        File.WriteAllText(Path.Combine(vts, "VTS_01_0.IFO"), "junk");
        Films.Ffmpeg("-f", "lavfi", "-i", "testsrc=size=160x90:rate=25:duration=3", "-f", "lavfi", "-i", "sine=duration=3",
            "-c:v", "mpeg2video", "-c:a", "ac3", "-f", "vob", Path.Combine(vts, "VTS_01_1.VOB"));
        // DiscInfo.Read takes the folder above VIDEO_TS; ReadTitle probes the chosen main title
        // into FileFacts.
        var d = DiscInfo.Read(root)!;
        var f = (await Probe.ReadTitle(d, d.MainTitle!))!;
        var r = await Fix(new Job { F = f, Need = f.Needs(), OutDir = root });
        var n = await Made(r);
        // The output is named after the disc folder and written inside it.
        Assert.Equal(Path.Combine(root, "My Disc.mkv"), r.NewPath);
        // Both streams are expected unchanged: mpeg2video picture and ac3 sound.
        Assert.Equal(("mpeg2video", "ac3"), (n.Video!.Codec, n.Audio.Single().Codec));
        // PutDiscAside runs after the film is made. It moves VIDEO_TS into _originals and leaves
        // the made file where it is.
        Converter.PutDiscAside(d, _ => { });
        Assert.True(File.Exists(Path.Combine(root, "_originals", "VIDEO_TS", "VTS_01_1.VOB")));
        Assert.False(Directory.Exists(vts));
        Assert.True(File.Exists(r.NewPath));
    }
}
