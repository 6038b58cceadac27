using System.IO;

namespace SolleBex.Core;

// A way to run the engine without opening the window, for checking by hand. Each test is started from the command line and writes what it found to a report file.
public static class SelfTest
{
    // What the detection finds on the network and what it guesses for each model, written to the report. The first word from the detection is what counts ("(open model)" stops there); the rest has to not say the wrong thing out loud.
    public static async Task FindTv(string report)
    {
        var sb = new System.Text.StringBuilder();
        var t0 = DateTime.Now;
        var rows = await TvFind.Search();
        // A null from the search is written as FAILED and then listed as no rows.
        sb.AppendLine("search: " + (rows == null ? "FAILED" : rows.Count + " found")
            + " in " + (DateTime.Now - t0).TotalSeconds.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + " s");
        foreach (var r in rows ?? new List<TvFound>())
            sb.AppendLine("  " + r.Shown + " | " + r.Model + " | " + r.Year + " " + r.Series
                + (r.Oled ? " (oled)" : "") + " -> " + TvFind.Says(TvFind.FactsOf(r)));
        foreach (var m in new[] { "OLED65C66LA", "OLED77G66LW", "OLED65C6PUA", "OLED65C6V", "OLED55B7A", "OLED65C8PLA", "OLED65C9PUA",
            "OLED65CX6LA", "OLED65C15LA", "OLED65C24LA", "OLED65C34LA", "OLED65C44LA", "OLED65C54LA",
            "27ART10AKPL", "42LX3Q6LA", "55QNED70B6T", "55UQ80006LB", "55UN73006LA", "65UK6300PLB", "49SM8600PLA", "55NANO756PA",
            "65QNED816QA", "65QNED86T6A", "55UA73006LA", "55UB8500", "55LB6500", "55LA6200" })
        {
            var (year, oled) = TvFind.YearOf(m);
            sb.AppendLine("  year " + m + " = " + year + (oled ? " OLED" : "") + " " + TvFind.SeriesOf(m)
                + " -> " + TvFind.Says(TvFind.FactsOf(new TvFound("", "", m, year, oled))));
        }
        // The shown name comes from the name given, with "x" as the other field and the year fixed
        // at 2026.
        foreach (var (named, m) in new[] { ("[LG] webOS TV QNED70B6T", "55QNED70B6T"), ("[LG] webOS TV OLED77G66LW", "OLED77G66LW"), ("PC Monitor", "42LX3Q6LA") })
            sb.AppendLine("  name " + named + " -> " + new TvFound("x", named, m, 2026, false).Shown);
        // Each hand choice applied in turn, to show which marks it sets and which it leaves as they were.
        foreach (var key in new[] { TvFind.HandKey(true, 2023), TvFind.HandKey(false, 2019), TvFind.Other })
        {
            // Each hand key is applied over settings that have DTS already on, to show what the
            // key does to a mark set before it.
            var s = TvFind.Apply(new Settings { TvDts = true }, TvFind.Of(new Settings { TvModel = key }));
            sb.AppendLine("  hand " + key + " -> dts " + s.TvDts + ", truehd " + s.TvTrueHd + ", model " + s.TvModel
                + ", as made " + TvFind.AsMade(s));
        }
        // The detection's answer for a 2026, and a hand's choice made on screen.
        var f = TvFind.Apply(new Settings(), new TvFound("", "", "OLED65C66LA", 2026, true));
        // A copy, so f keeps what the detection applied while DTS is turned on in the other.
        var on = f.Copy(); on.TvDts = true;
        var g = TvFind.Apply(new Settings(), new TvFound("", "", "OLED65C34LA", 2023, true)).Copy(); g.TvTrueHd = true;
        sb.AppendLine("  as made " + TvFind.AsMade(f) + ", dts turned on -> " + TvFind.AsMade(on) + "; 2023 truehd (not known) turned on -> " + TvFind.AsMade(g));
        File.WriteAllText(report, sb.ToString());
    }

    // Reading the computer's own numbers, on its own, to time it and show what it returns. Not measured against the OS's own numbers (no way to ask it the right way): this shows the readings are spaced the way the page keeps them, and that asking for them does not hold the window's thread, by how long a few hundred readings take.
    public static async Task SysBench(string report)
    {
        var sb = new System.Text.StringBuilder();
        var ic = System.Globalization.CultureInfo.InvariantCulture;
        // Each timed set follows a first reading and a 1.5 s wait, so the readings are spaced
        // rather than back to back.
        SysLoad.Take();
        await Task.Delay(1500);
        var sw = System.Diagnostics.Stopwatch.StartNew();
        var cpu = SysLoad.Take();
        // One reading before the loop and 999 in it make 1000, so the total ms divided by 1000 is
        // the time of one.
        for (int i = 0; i < 999; i++) cpu = SysLoad.Take();
        sb.AppendLine("reading: " + (sw.Elapsed.TotalMilliseconds / 1000).ToString("0.000", ic)
            + " ms each; last cpu " + cpu.Cpu.ToString("0.0", ic) + "% mem " + cpu.Mem.ToString("0.0", ic) + "% commit " + cpu.Commit.ToString("0.0", ic) + "%");
        var none = new HashSet<int>();
        GpuLoad.Take(none);
        await Task.Delay(1500);
        sw.Restart();
        GpuLoad.Reading g = null;
        // These are 20 readings, hence the division by 20.
        for (int i = 0; i < 20; i++) g = GpuLoad.Take(none);
        sb.AppendLine("gpu reading: " + (sw.Elapsed.TotalMilliseconds / 20).ToString("0.00", ic) + " ms each");
        await Task.Delay(1500);
        // This one reading comes 1.5 s after the last, which is the span the line reports.
        g = GpuLoad.Take(none);
        sb.AppendLine("gpu over 1.5 s: " + (g == null ? "no counters" : g.Pct.ToString("0.0", ic) + "% on " + (GpuLoad.Name ?? "(name unknown)")));
        // The other three readings: disk space, the programs holding the memory, and what the processors are running, in the times they cost and what they say.
        sw.Restart();
        var room = SysLoad.Space(Path.GetPathRoot(Environment.SystemDirectory));
        sb.AppendLine("room (system drive): " + sw.Elapsed.TotalMilliseconds.ToString("0.00", ic) + " ms, "
            + (room is (var f, var ttl) ? (f >> 30) + " of " + (ttl >> 30) + " GB free" : "unknown"));
        sw.Restart();
        var mem = SysLoad.TopMemory(3);
        sb.AppendLine("top memory: " + sw.Elapsed.TotalMilliseconds.ToString("0", ic) + " ms: "
            + string.Join(", ", mem.Select(m => m.Name + " " + (m.Bytes >> 20) + " MB")));
        sw.Restart();
        var cpus = await SysLoad.TopCpu(3);
        // This takes about 1 s longer than the others because of the wait inside it.
        sb.AppendLine("top processor: " + sw.Elapsed.TotalMilliseconds.ToString("0", ic) + " ms (1 s of it waiting): "
            + string.Join(", ", cpus.Select(c => c.Name + " " + c.Pct + "%")));
        var now = System.Diagnostics.Process.GetCurrentProcess();
        sb.AppendLine("this run's processor time: " + now.TotalProcessorTime.TotalMilliseconds.ToString("0", ic) + " ms");
        File.WriteAllText(report, sb.ToString());
    }

    // What the album search does, checked without the internet and without the film: reading the search reply and the media, laying the tracks on the chapters (direct, an opening that keeps its own, an extra song at the start), the picking between releases, the moves on the cards, the draft on disk, and the guess at the concert's name. With --live <query>, a real search too.
    public static async Task MbTest(string[] a)
    {
        var sb = new System.Text.StringBuilder();
        var ic = System.Globalization.CultureInfo.InvariantCulture;
        int bad = 0;
        // Each failed check is counted, and the count decides the last line of the report.
        void check(string what, bool ok) { sb.AppendLine((ok ? "ok   " : "FAIL ") + what); if (!ok) bad++; }
        // This gives null when the key is missing or is the last argument.
        string arg(string k) { int i = Array.IndexOf(a, k); return i >= 0 && i + 1 < a.Length ? a[i + 1] : null; }

        var rel = MusicBrainz.Releases(System.Text.Json.JsonDocument.Parse("""
            {"count":2,"releases":[
             {"id":"11111111-2222-3333-4444-555555555555","score":100,"title":"Live at the Old Harbour","date":"2011-05-02","country":"GB","track-count":21,
              "artist-credit":[{"name":"The Lantern Choir","joinphrase":" & "},{"name":"Friends","joinphrase":""}],
              "release-group":{"primary-type":"Album","secondary-types":["Live"]},"media":[{"format":"DVD-Video","track-count":11},{"format":"CD","track-count":10}]},
             {"id":"11111111-2222-3333-4444-555555555556","score":88,"title":"Old Harbour","date":"2010","track-count":14,
              "artist-credit":[{"name":"The Lantern Choir"}],"media":[{"format":"CD","track-count":14}]}]}
            """).RootElement);
        check("search read: 2 releases", rel.Count == 2);
        check("artist credit joined", rel[0].Artist == "The Lantern Choir & Friends");
        check("live and media read", rel[0].Live && !rel[1].Live && rel[0].Media.Count == 2 && rel[0].Media[0] is ("DVD-Video", 11) && rel[0].Year == "2011");

        string[] songs = ["Harbour Lights", "Paper Boats", "The Long Road North", "Salt and Silver", "Morning Ferry", "Lantern Song", "Seven Bridges",
            "Quiet Water", "Northern Gate", "Under the Crane", "Last Boat Home"];
        double[] dvd = [260, 320, 243, 290, 351, 201, 276, 300, 229, 409, 296];
        // The CD tracks are each 6 s shorter than the DVD ones and given in ms: 260 s becomes
        // 254000. Only the first ten songs are used.
        string cell(string s, int i) => "{\"title\":\"" + s + "\",\"length\":" + ((dvd[i] - 6) * 1000).ToString(ic) + "}";
        // Track 3 has an empty title and a null length, so its name and 290 s can only come from
        // its recording.
        string acd(string s, int i) => i == 3 ? "{\"title\":\"\",\"length\":null,\"recording\":{\"title\":\"" + s + "\",\"length\":" + (dvd[i] * 1000).ToString(ic) + "}}"
            : "{\"title\":\"" + s + "\",\"length\":" + (dvd[i] * 1000).ToString(ic) + "}";
        // The CD comes first in the reply with position 2, and the DVD has position 1. The check
        // expects the DVD first, so media are ordered by position and not by reply order.
        var media = MusicBrainz.Media(System.Text.Json.JsonDocument.Parse("{\"media\":[{\"position\":2,\"format\":\"CD\",\"tracks\":[" + string.Join(",", songs.Take(10).Select(cell))
            + "]},{\"position\":1,\"format\":\"DVD-Video\",\"tracks\":[" + string.Join(",", songs.Select(acd)) + "]}]}").RootElement);
        check("media in order, a track's name and length from its recording", media.Count == 2 && media[0].Format == "DVD-Video" && media[0].Tracks[3].Title == "Salt and Silver" && Math.Abs(media[0].Tracks[3].Seconds - 290) < 0.01);

        // Chapters to lay on: each song in its own, a silence between each two.
        var marks = new List<double>(); double at = 0;
        // There is a 95 s opening, then eleven chapters each within 4 s of their DVD song: 262
        // against 260, 318 against 320, and so on.
        foreach (var w in new double[] { 95, 262, 318, 241, 287, 355, 199, 274, 301, 226, 412 }) { marks.Add(at); at += w; }
        marks.Add(at);
        // The closing mark plus a duration 530 s past it makes a twelfth chapter of 530 s, for 12
        // lengths from 12 marks.
        var lens = MbMatch.Lengths(marks, at + 530);
        check("chapter lengths", lens.Count == 12 && Math.Abs(lens[0] - 95) < 0.01 && Math.Abs(lens[11] - 530) < 0.01);

        var best = MbMatch.Best(lens, media);
        sb.AppendLine("     best: medium " + best.Medium + ", shift " + best.Fit.Shift + ", " + best.Fit.Agree + " of " + best.Fit.Pairs + " agree");
        // With shift 1, song 0 sits on chapter 1. Ten pairs agree, and the eleventh, the 296 s
        // song on the 530 s chapter, does not.
        check("the DVD laid from chapter 2", best.Medium == 0 && best.Fit.Shift == 1 && best.Fit.Agree == 10);

        var names = MbMatch.Names(lens.Count, best.Tracks, best.Fit.Shift);
        check("names: the opening keeps its own, chapter 2 is the first song, chapter 12 the last",
            names[0] == null && names[1] == "Harbour Lights" && names[11] == "Last Boat Home");

        // A length of 0 stands for a track whose length is not known.
        var unknown = songs.Select(s => new MbTrack(s, 0)).ToList();
        var alone = MbMatch.Align(lens, unknown);
        check("no lengths: in order from chapter 1", alone.Shift == 0 && alone.Known == 0 && alone.Pairs == 11);

        // The 600 s track first, then tracks equal to all 12 chapters, so shift -1 leaves it
        // before chapter 0 and all 12 agree.
        var soundcheckFirst = new List<MbTrack> { new("Soundcheck", 600) };
        soundcheckFirst.AddRange(Enumerable.Range(0, lens.Count).Select(i => new MbTrack("Song " + (i + 1), lens[i])));
        var extra = MbMatch.Align(lens, soundcheckFirst);
        check("an extra song first: shift -1", extra.Shift == -1 && extra.Agree == 12);

        // The first release has a track count of 21. Asking for 14 puts the second first, despite
        // its lower score of 88.
        var taken = MbMatch.Order(rel, 21);
        check("order: the count like the chapters' first", taken[0].Id.EndsWith("555", StringComparison.Ordinal) && MbMatch.Order(rel, 14)[0].Id.EndsWith("556", StringComparison.Ordinal));

        // For 12 chapters and 11 tracks, shifts run from -10, where only the last track lands on
        // chapter 0, to 11, where the first track lands on the last chapter.
        check("shifts by hand", MbMatch.Shifts(12, 11) == (-10, 11));

        var synced = MbMatch.Sync(lens, media[0].Tracks);
        check("sync: the opening left, song i in chapter i + 1", synced.Select((p, i) => p == i + 1).All(x => x));
        check("sync: names as the shift's", MbMatch.Names(lens.Count, media[0].Tracks, synced).SequenceEqual(names));

        // Cases a plain shift cannot place: a chapter with no song (the host speaking), a song split over two chapters, two songs in one chapter, and a song with no known length.
        var vlens = new List<double> { 95, 262, 318, 52, 241, 150, 124, 301, 64, 412, 535, 180 };
        var vtracks = new List<MbTrack> {
            new("A", 260), new("B", 320), new("C", 243), new("D", 274), new("E", 300), new("F", 409), new("G", 290), new("H", 247), new("I", 0) };
        var pos = MbMatch.Sync(vlens, vtracks);
        sb.AppendLine("     sync: " + string.Join(" ", pos.Select(p => p?.ToString(ic) ?? "-")));
        check("sync: songs past the speech and the split in their chapters",
            pos[0] == 1 && pos[1] == 2 && pos[2] == 4 && pos[3] == 5 && pos[4] == 7 && pos[5] == 9);
        check("sync: two songs in one chapter", pos[6] == 10 && pos[7] == 10);
        var fitv = MbMatch.Of(vlens, vtracks, pos);
        check("sync: the fit counted by chapter", fitv.Pairs >= 7 && fitv.Agree >= 7);
        check("sync: a song with no length still in order", pos[8] is null or > 10);

        // The moves on the cards: a drag reorders the chapters, empty ones too, rather than replacing one, and a drag to the next chapter is a swap.
        var laid3 = MbMatch.Laid(3, -1);
        var moved = MbMatch.Moved([0, 1, 3, null, -1], 5, 0, 3);
        check("drag: a list reorder, empty cells too", moved[0] == 3 && moved[1] == 0 && moved[2] == 2 && moved[3] == null && moved[4] == -1);
        var swap = MbMatch.Moved([0, 1, 2], 3, 2, 1);
        check("drag one chapter: a swap", swap[0] == 0 && swap[1] == 2 && swap[2] == 1);

        // The draft on disk: saved and read back whole (names and lengths as saved, the chosen release and the track positions too); not used for another size or path; dropped on request; in the sweep, one left too long removed and a newer one kept.
        var dir = Path.Combine(Path.GetTempPath(), "miterex-mbdraft-" + Guid.NewGuid().ToString("N")[..8]);
        // The drafts go to a throwaway folder. The finally restores the former one even when a
        // check throws.
        var was = MbDraft.Folder; MbDraft.Folder = dir;
        try
        {
            var one = new MbRelease { Id = "r1", Title = "Live at the Old Harbour", Artist = "The Lantern Choir",
                Media = { ("CD", 3) }, Tracks = 3, Live = true };
            var media1 = new List<MbMedium> { new() { Pos = 1, Format = "CD",
                Tracks = { new MbTrack("Harbour Lights", 260), new MbTrack("Paper Boats", 320), new MbTrack("Seven Bridges", 276) } } };
            // The film is never opened. A draft is found only by its path and size.
            const string film = @"\\NAS\Concerts\Old Harbour.mkv";
            // A fixed save time, so the read-back can be compared exactly.
            var saved = new MbDraft { Film = film, Size = 1234567, Saved = new DateTime(2026, 12, 7, 21, 40, 0), Search = "lantern choir",
                Release = one, Media = media1, Medium = -1, Pos = [1, null, 2] };
            saved.Songs[0] = "Harbour Lights (Live)"; saved.Chapters[0] = "Opening";
            saved.Lens = [95, 262, 276];
            check("draft: saved", MbDraft.Save(saved));
            var back = MbDraft.Load(film, 1234567);
            check("draft: read back whole", back != null && back.Release?.Id == "r1" && back.Release.Live && back.Release.Media.Count == 1
                && back.Release.Media[0] is ("CD", 3) && back.Media[0].Tracks.Count == 3 && back.Media[0].Tracks[1] == new MbTrack("Paper Boats", 320)
                && back.Pos.SequenceEqual(saved.Pos) && back.Songs[0] == "Harbour Lights (Live)" && back.Chapters[0] == "Opening"
                && back.Saved == saved.Saved && back.Lens.SequenceEqual(saved.Lens) && back.Search == "lantern choir");
            check("draft: another size or film takes none", MbDraft.Load(film, 1234568) == null && MbDraft.Load(film.Replace("Old", "New"), 1234567) == null);
            check("draft: no file half written", Directory.GetFiles(dir, "*.tmp").Length == 0);
            MbDraft.Drop(film, 1234567);
            check("draft: let go", MbDraft.Load(film, 1234567) == null && Directory.GetFiles(dir).Length == 0);
            // A newer save (an older one in its place), left too long: the older swept away, the newer kept.
            MbDraft.Save(saved);
            // Another size makes another file. Its save time is the same as the first, so only the
            // file times set below separate the two for the sweep.
            MbDraft.Save(new MbDraft { Film = film, Size = 7654321, Saved = saved.Saved, Release = one, Media = media1,
                Pos = saved.Pos, Lens = saved.Lens });
            // Only the first file is aged, to 91 days, one past the 90 the sweep keeps.
            File.SetLastWriteTimeUtc(MbDraft.FileOf(film, 1234567), DateTime.UtcNow.AddDays(-91));
            MbDraft.Sweep(90);
            check("draft: swept after 90 days, a newer one kept", MbDraft.Load(film, 1234567) == null && MbDraft.Load(film, 7654321) != null);
        }
        catch (Exception e) { check("draft: " + e.Message, false); }
        finally
        {
            MbDraft.Folder = was;
            // Errors on removing the folder are ignored, so the report is still written.
            try { Directory.Delete(dir, true); } catch { }
        }

        // Laid(3, -1) puts track X before chapter 0, so two chapters are named Y and Z.
        check("laid from before chapter 1", laid3[0] == -1
            && MbMatch.Names(2, [new("X", 1), new("Y", 1), new("Z", 1)], laid3).SequenceEqual(["Y", "Z"]));

        // The concert's name guessed from the file name, the folder and the album.
        foreach (var (file, folder, album, want) in new[]
        {
            ("Eagles.Farewell.Live.From.Melbourne.2005.1080p.BluRay.DTS-HD.MA.5.1.x264.mkv", null, null, "Eagles Farewell Live From Melbourne"),
            ("The Lantern Choir - Live at the Old Harbour (2011) [DVD].mkv", null, null, "The Lantern Choir - Live at the Old Harbour"),
            ("concert.mkv", "Live at the Old Harbour", "The Lantern Choir", "The Lantern Choir - Live at the Old Harbour"),
            ("x.mkv", "The Lantern Choir Live", "The Lantern Choir", "The Lantern Choir Live"),
            ("Some Concert", null, null, "Some Concert"),
        })
        {
            var guessed = MbMatch.Guess(file, folder, album);
            check($"guess \"{file}\" = \"{guessed}\"", guessed == want);
        }

        // Lucene's marks and words taken out of the search.
        check("query: Lucene's marks and words taken out", MusicBrainz.Lucene("AC/DC: Live! (Donington) AND \"more\" OR x*") == "AC DC Live Donington more x");

        // With --live <query>, a real search too.
        int li = Array.IndexOf(a, "--live");
        if (li >= 0 && li + 1 < a.Length)
        {
            var sw = System.Diagnostics.Stopwatch.StartNew();
            var got = await MusicBrainz.Search(a[li + 1]);
            sb.AppendLine("live search \"" + a[li + 1] + "\": " + (got.Value == null ? "FAILED " + got.Why : got.Value.Count + " found") + " in " + sw.ElapsedMilliseconds + " ms");
            if (got.Value is { Count: > 0 } live)
            {
                // With no number after --chapters, 0 is passed as the chapter count.
                var top = MbMatch.Order(live, arg("--chapters") is string c && int.TryParse(c, out var n) ? n : 0);
                foreach (var r2 in top.Take(6))
                    sb.AppendLine("   " + r2.Score + " | " + r2.Title + " | " + r2.Artist + " | " + r2.Year + " " + r2.Country + " | " + string.Join(" + ", r2.Media.Select(m => m.Format + " " + m.Tracks)) + (r2.Live ? " | live" : ""));
                var t0 = sw.ElapsedMilliseconds;
                var got2 = await MusicBrainz.Tracks(top[0].Id);
                sb.AppendLine("live tracks of the first: " + (got2.Value == null ? "FAILED " + got2.Why : got2.Value.Count + " media, " + got2.Value.Sum(m => m.Tracks.Count) + " tracks") + " in " + (sw.ElapsedMilliseconds - t0) + " ms (the gap kept: at least " + MusicBrainz.Gap.TotalMilliseconds + " ms)");
                foreach (var m0 in got2.Value ?? new List<MbMedium>())
                    sb.AppendLine("   disc " + m0.Pos + " " + m0.Format + ": " + m0.Tracks.Count + " tracks, " + m0.Tracks.Count(x => x.Seconds > 0) + " with lengths");
            }
            sb.AppendLine("questions asked: " + MusicBrainz.Asked);
        }

        sb.AppendLine(bad == 0 ? "ALL PASSED" : bad + " FAILED");
        // The report path is a[1], as in Run.
        File.WriteAllText(a[1], sb.ToString());
    }

    public static async Task Run(string[] a)
    {
        bool has(string k) => a.Contains(k);
        string? arg(string k) { int i = Array.IndexOf(a, k); return i >= 0 && i + 1 < a.Length ? a[i + 1] : null; }
        // a[1] is always the report path. Without --disc, a[2] is the file read.
        string report = a[1], outDir = arg("--out");
        string add = arg("--subs");
        var sb = new System.Text.StringBuilder();
        // --eac3 starts from fresh settings. The flags after it change a copy of whatever the
        // flags before left, so all of them together apply.
        if (arg("--eac3") is string eac3 && int.TryParse(eac3, out int kb)) Settings.Now = new Settings { Codec = "eac3", Kbps = kb };
        if (has("--drop-orig")) { var changed = Settings.Now.Copy(); changed.KeepOriginal = false; Settings.Now = changed; }
        if (has("--tv-no-ac3")) { var changed = Settings.Now.Copy(); changed.TvAc3 = false; Settings.Now = changed; }
        if (has("--tv-no-eac3")) { var changed = Settings.Now.Copy(); changed.TvEac3 = false; Settings.Now = changed; }
        sb.AppendLine("settings: " + Settings.Now.TrackName(6) + " " + Settings.Now.RateFor(6) + " kb/s, keep original " + Settings.Now.KeepOriginal);
        try
        {
            string baseName = null;
            var discRoot = arg("--disc");
            FileFacts f;
            if (discRoot != null)
            {
                var d = DiscInfo.Read(discRoot);
                if (d == null) { sb.AppendLine("not a disc"); return; }
                sb.AppendLine($"disc: {d.Kind} {d.Name} locked={d.Locked} titles={d.Titles.Count}");
                foreach (var t in d.Titles)
                    sb.AppendLine($"  title {t.Id}{(t.Main ? " MAIN" : "")} {TimeSpan.FromSeconds(t.Seconds):h\\:mm\\:ss} chapters={t.Chapters.Count} video={t.VideoCodec} audio={string.Join(",", t.Audio.Select(x => x.Codec + "/" + x.Lang + "/" + x.Channels + "ch#" + x.Key.ToString("x")))} subs={string.Join(",", t.Subs.Select(x => x.Lang))} bytes={t.Bytes}");
                // A missing, unreadable or too large --title falls back to the main title.
                var pick = arg("--title") is string tk && int.TryParse(tk, out var tn) && tn < d.Titles.Count ? d.Titles[tn] : d.MainTitle;
                if (pick == null) { sb.AppendLine("no title"); return; }
                f = await Probe.ReadTitle(d, pick);
                // A title other than the main one gets its id added to the name, so outputs from
                // one disc do not share a name.
                baseName = d.Name + (pick.Main ? "" : " - " + pick.Id);
            }
            else f = await Probe.Read(a[2]);
            if (f == null) { sb.AppendLine("probe failed"); return; }
            sb.AppendLine("format: " + f.Format + "  duration: " + f.Duration.ToString("0.00") + "  need: " + f.Needs());
            Streams(sb, f);

            // A return inside the try still runs the finally, so every early stop still writes the
            // report.
            if (has("--info")) { sb.AppendLine("chapters: " + f.Marks.Count + (f.Marks.Count > 0 ? " last at " + f.Marks[^1].Start.ToString("0.0") + " of " + f.Duration.ToString("0.0") : "")); return; }

            if (has("--cues"))
            {
                foreach (var x in f.SubsNow())
                {
                    var t = DateTime.Now;
                    var cues = await SolleBex.Ui.Cues.Read(f, x);
                    sb.AppendLine($"cues #{x.Source} {x.Codec}: " + (cues == null ? "none" : cues.Count + " in " + (DateTime.Now - t).TotalSeconds.ToString("0.0") + "s: " + string.Join(" | ", cues.Select(c => c.Start + " " + c.Lines.Replace("\n", " / ")))));
                }
                return;
            }

            List<SubEdit> subEdits = null;
            if (add != null)
            {
                subEdits = f.SubsNow();
                // The first subtitle is renamed, the second removed, and every default is cleared.
                // That leaves the added Arabic track as the only default.
                if (subEdits.Count > 0) subEdits[0].Title = "Renamed by the test";
                if (subEdits.Count > 1) subEdits[1].Remove = true;
                foreach (var x in subEdits) x.Default = false;
                subEdits.Add(new SubEdit { AddPath = add, Codec = SubEdit.CodecOfFile(add), Lang = "ara", Title = "العربية", Default = true });
            }
            else if (discRoot != null)
            {
                // From a disc, only the Hebrew and English subtitles are kept.
                subEdits = f.SubsNow();
                foreach (var x in subEdits) x.Remove = x.Lang is not ("heb" or "eng");
            }
            List<AudioEdit> audioEdits = null;
            // Only the first two audio tracks are kept.
            if (has("--drop-audio")) { audioEdits = f.AudioNow(); for (int i = 2; i < audioEdits.Count; i++) audioEdits[i].Remove = true; }
            // The value is index:codec:channels, e.g. 1:eac3:6 sets audio edit 1 to eac3 with 6
            // channels. Anything without three fields or with non-numbers is ignored.
            if (arg("--conv") is string cv) { var p = cv.Split(':'); if (p != null && p.Length == 3 && int.TryParse(p[0], out int ix) && int.TryParse(p[2], out int ch)) { audioEdits ??= f.AudioNow(); if (ix < audioEdits.Count) { audioEdits[ix].To = p[1]; audioEdits[ix].ToCh = ch; } } }
            if (has("--no-add")) { audioEdits ??= f.AudioNow(); foreach (var x in audioEdits.Where(x => x.Heavy)) x.NoAdd = true; }
            if (has("--add-after")) { audioEdits ??= f.AudioNow(); foreach (var x in audioEdits.Where(x => x.Heavy)) x.AddAfter = true; }
            if (has("--reverse")) { audioEdits ??= f.AudioNow(); audioEdits.Reverse(); subEdits ??= f.SubsNow(); subEdits.Reverse(); }
            // An index here points into the edit lists as they stand now. After --reverse it
            // counts from the reversed end, and an index past the end is ignored.
            foreach (var (flag, isSub, val) in new[] { ("--force-audio", false, true), ("--unforce-audio", false, false), ("--force-sub", true, true), ("--unforce-sub", true, false) })
                if (arg(flag) is string s && int.TryParse(s, out int si))
                {
                    if (isSub) { subEdits ??= f.SubsNow(); if (si < subEdits.Count) subEdits[si].Forced = val; }
                    else { audioEdits ??= f.AudioNow(); if (si < audioEdits.Count) audioEdits[si].Forced = val; }
                }
            VideoEdit video = null;
            // The video edit stays null unless one of these flags is given.
            if (arg("--height") is string hh && int.TryParse(hh, out int ht)) (video ??= new()).Height = ht;
            if (arg("--aspect") is string asp) (video ??= new()).Aspect = asp;
            if (arg("--quality") is string qq && int.TryParse(qq, out int q)) (video ??= new()).Quality = q;
            if (arg("--codec") is string cd) (video ??= new()).Codec = cd;
            // The value is from:length:width in invariant numbers, e.g. 12.5:3:480. A bad number
            // throws and ends up in the report through the catch below.
            if (arg("--gif") is string gif) { var p = gif.Split(':'); if (p != null && p.Length == 3) { video ??= new(); video.GifFrom = double.Parse(p[0], System.Globalization.CultureInfo.InvariantCulture); video.GifLen = double.Parse(p[1], System.Globalization.CultureInfo.InvariantCulture); video.GifWidth = int.Parse(p[2], System.Globalization.CultureInfo.InvariantCulture); } }
            double last = 0;
            var t0 = DateTime.Now;
            var need = f.Needs(); if (has("--repack")) need |= Need.Repack;
            double limit = arg("--limit") is string sl && double.TryParse(sl, out double lv) ? lv : 0;
            // --no-chapters passes an empty list of chapters; --chapters gives the marks instead, as start:title pairs split by semicolons.
            var marks = has("--no-chapters") ? new List<ChapterMark>() : null;
            // --chapters wins over --no-chapters. Each entry splits only at its first colon, so
            // titles may hold colons: "0:Intro;95.5:Song: One" gives 0 "Intro" and 95.5 "Song:
            // One". Entries whose start is not a number are dropped.
            if (arg("--chapters") is string cs)
                marks = [.. cs.Split(';').Select(x => x.Split(':', 2)).Where(x => x.Length == 2 && double.TryParse(x[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out _)).Select(x => new ChapterMark { Start = double.Parse(x[0], System.Globalization.CultureInfo.InvariantCulture), Title = x[1] })];
            sb.AppendLine("chapters before: " + string.Join(" | ", f.Marks.Select(m => m.Start.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture) + " " + m.Title)));
            // The parts left by a stopped run, handed to the next one.
            List<Part> parts = null;
            // Each --leave-at point (and -1 for --leave-join) runs the job and stops it there, keeping the parts it left; the run after it picks them up.
            var stops = (arg("--leave-at") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(x => double.Parse(x, System.Globalization.CultureInfo.InvariantCulture)).ToList();
            // The -1 goes last, so the stop during joining runs after every numbered point.
            if (has("--leave-join")) stops.Add(-1);
            foreach (var stopAt in stops)
            {
                var leave = new Leaving();
                using var cts = new CancellationTokenSource();
                var joining = false;
                var stopped = await Converter.Fix(new Job { F = f, Need = need, Subs = subEdits, Audio = audioEdits, Video = video, OutDir = outDir, BaseName = baseName, Limit = limit, Marks = marks, Format = arg("--format"), Parts = parts, Leave = leave, Joining = () => { joining = true; } }, new SyncProgress(v =>
                {
                    last = v;
                    // This guard cancels only once, since reports keep coming after the cancel.
                    // Keep is set before Cancel, so it is already true whenever the cancel is
                    // acted on.
                    if (!cts.IsCancellationRequested)
                        // Stopped at the point asked for before joining; for -1, once joining has begun and the progress reaches 0.3.
                        if (stopAt < 0 ? joining && v >= 0.3 : !joining && v >= stopAt) { leave.Keep = true; cts.Cancel(); }
                }), cts.Token, s => sb.AppendLine("log: " + s));
                sb.AppendLine("left at " + last.ToString("0.000", System.Globalization.CultureInfo.InvariantCulture) + (joining ? " (joining)" : "") + ": " + stopped.Error + ", parts: " + string.Join(" | ", leave.Parts.Select(x => Path.GetFileName(x.Path) + " up to " + x.Upto.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + (File.Exists(x.Path) ? " (" + (new FileInfo(x.Path).Length >> 20) + " MB)" : " MISSING"))));
                // Each stopped run starts from the parts the one before it left. Later points
                // build on earlier ones, and the final run below picks up whatever the last stop
                // kept.
                parts = leave.Parts;
            }
            // This is the finishing run. It has no Leave and no cancel, and it takes the parts
            // left by the stops, or null when there were none.
            var r = await Converter.Fix(new Job { F = f, Need = need, Subs = subEdits, Audio = audioEdits, Video = video, OutDir = outDir, BaseName = baseName, Limit = limit, Marks = marks, Format = arg("--format"), Parts = parts },
                new SyncProgress(v => last = v), CancellationToken.None, s => sb.AppendLine("log: " + s));
            // Packet counts and the parts folder are only reported after a run built from left
            // parts.
            if (stops.Count > 0 && r.Ok)
            {
                // Continuity of the streams across the join: packets counted in the source and in the joined file.
                sb.AppendLine("packets: source v=" + await Packets(f.Path, "v:0") + " a=" + await Packets(f.Path, "a:0") +
                    "; new v=" + await Packets(r.NewPath, "v:0") + " a0=" + await Packets(r.NewPath, "a:0") + " a1=" + await Packets(r.NewPath, "a:1"));
                var partsDir = Path.Combine(Path.GetDirectoryName(r.NewPath), ".miterex-parts");
                sb.AppendLine("parts folder after: " + (Directory.Exists(partsDir) ? string.Join(",", Directory.GetFiles(partsDir).Select(Path.GetFileName)) + " (still there)" : "gone"));
            }
            sb.AppendLine($"result: ok={r.Ok} path={r.NewPath} error={r.Error} notes={string.Join(",", r.Notes)} progress={last.ToString("0.00")} took={(DateTime.Now - t0).TotalSeconds.ToString("0.0")}s");
            if (r.Ok)
            {
                var f2 = await Probe.Read(r.NewPath);
                if (f2 != null)
                {
                    sb.AppendLine("new: " + f2.Format + "  duration: " + f2.Duration.ToString("0.00") + "  need now: " + f2.Needs());
                    Streams(sb, f2);
                }
                if (f2 != null) sb.AppendLine("chapters after: " + string.Join(" | ", f2.Marks.Select(m => m.Start.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture) + " " + m.Title)));
                sb.AppendLine("chapters in the new file: " + await ChapterCount(r.NewPath));
                // Every file in the new file's folder.
                foreach (var x in Directory.GetFiles(Path.GetDirectoryName(r.NewPath)))
                    sb.AppendLine("beside: " + Path.GetFileName(x));
            }
        }
        catch (Exception ex) { sb.AppendLine("exception: " + ex); }
        finally { File.WriteAllText(report, sb.ToString()); }
    }

    /// <summary>The packets of a stream, counted by reading them instead of their length in the header, including the last one (how far a source's picture goes past its sound, when they are not the same length).</summary>
    static async Task<string> Packets(string path, string stream)
    {
        var si = new System.Diagnostics.ProcessStartInfo(Probe.FfprobeExe) { UseShellExecute = false, RedirectStandardOutput = true, CreateNoWindow = true };
        foreach (var x in new[] { "-v", "error", "-select_streams", stream, "-count_packets", "-show_entries", "stream=nb_read_packets,codec_name", "-of", "csv=p=0", path })
            si.ArgumentList.Add(x);
        using var p = System.Diagnostics.Process.Start(si);
        var o = await p.StandardOutput.ReadToEndAsync();
        await p.WaitForExitAsync();
        return o.Trim();
    }

    // How many chapters the file has now, counted by ffprobe's own reading of them (-show_chapters): the test that the chapter edits made are actually there, rather than taken for granted from the command line.
    static async Task<int> ChapterCount(string path)
    {
        var si = new System.Diagnostics.ProcessStartInfo(Probe.FfprobeExe) { UseShellExecute = false, RedirectStandardOutput = true, CreateNoWindow = true };
        // This prints one line per chapter. Empty lines are dropped, so a file without chapters
        // counts 0.
        foreach (var x in new[] { "-v", "error", "-show_chapters", "-of", "csv=p=0", path }) si.ArgumentList.Add(x);
        using var p = System.Diagnostics.Process.Start(si);
        var o = await p.StandardOutput.ReadToEndAsync(); await p.WaitForExitAsync();
        return o.Split('\n', StringSplitOptions.RemoveEmptyEntries).Length;
    }

    static void Streams(System.Text.StringBuilder sb, FileFacts f)
    {
        // The id is printed in hex, and only when it is 0 or more.
        foreach (var s in f.Streams)
            sb.AppendLine("  #" + s.Index + " " + s.Type + " " + s.Codec + (s.Channels > 0 ? " " + s.Channels + "ch" : "") + " lang=" + s.Lang + " title=" + s.Title + (s.Default ? " DEFAULT" : "") + (s.Forced ? " FORCED" : "") + (s.Id >= 0 ? " id=0x" + s.Id.ToString("x") : "")
                + (s.Width > 0 ? " " + s.Width + "x" + s.Height + " sar=" + s.Sar + " dar=" + s.Dar + " fps=" + s.Fps.ToString("0.###") + " pix=" + s.PixFmt : "") + (s.BitRate > 0 ? " rate=" + s.BitRate : "") + (s.SampleRate > 0 ? " sr=" + s.SampleRate : ""));
    }

    /// <summary>
    /// Progress&lt;double&gt; hands each report to the captured context or the thread pool, so it
    /// can arrive late. This one calls straight through, so the stop check runs at the very report
    /// that crosses the point, and last and joining already hold their final values once Fix
    /// returns.
    /// </summary>
    sealed class SyncProgress : IProgress<double>
    {
        readonly Action<double> on;
        public SyncProgress(Action<double> on) => this.on = on;
        public void Report(double v) => on(v);
    }
}
