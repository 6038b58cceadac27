using System.IO;

namespace SolleBex.Core;

/// <summary>
/// Runs one Job through ffmpeg: the new file is written under a ".miterex-tmp." name, checked
/// with Probe, and only then put in its place; the original is never changed.
/// </summary>
public static partial class Converter
{
    /// <summary>
    /// Error is "" on success, never null; Notes too is never null.
    /// </summary>
    public sealed record Result(bool Ok, string NewPath, string Error, List<string> Notes);

    public static async Task<Result> Fix(Job job, IProgress<double> progress, CancellationToken ct, Action<string> log)
    {
        var f = job.F;
        var notes = new List<string>();
        string ext = Box.ExtOf(f, job.Need, job.Video!, job.Format!);
        bool gif = Box.KindOf(ext) == "gif";
        // A disc title's Path is the disc's root.
        string home = f.Disc is null ? Path.GetDirectoryName(Path.GetFullPath(f.Path))! : f.Path;
        string dir = Path.GetFullPath(job.OutDir ?? home);
        string name = job.BaseName ?? f.Disc?.Name ?? Path.GetFileNameWithoutExtension(f.Path);
        string final = Path.Combine(dir, name + ext), tmp = Path.Combine(dir, name + ".miterex-tmp" + ext);
        // Written into the source's own folder, the original goes into _originals; a GIF is only
        // put beside the film.
        bool inPlace = !gif && f.Disc is null && string.Equals(dir.TrimEnd('\\', '/'), home.TrimEnd('\\', '/'), StringComparison.OrdinalIgnoreCase);
        try { Directory.CreateDirectory(dir); using (File.Create(tmp)) { } }
        catch (Exception x) when (x is UnauthorizedAccessException or IOException) { return new(false, "", "NO_WRITE " + x.Message, notes); }

        if (gif)
        {
            var v = job.Video ?? new();
            // The same clip the editor shows: never past the film's end, never under a second.
            double len = Math.Min(v.GifLen, f.Duration > 0 ? Math.Max(1, f.Duration - v.GifFrom) : v.GifLen);
            var (ok, stopped, tail) = await Ffmpeg(["-ss", Inv(v.GifFrom), .. Input(f), "-t", Inv(len), "-map", "0:v:0",
                "-vf", $"fps=12,scale={v.GifWidth}:-2:flags=lanczos,split[a][b];[a]palettegen[p];[b][p]paletteuse", "-an", "-sn", "-dn", tmp],
                0, len, progress, ct, null, log);
            if (!ok) return Gone(stopped ? job.Leave?.Keep == true ? "LEFT" : "CANCELLED" : "FFMPEG " + tail, notes, tmp);
            notes.Add("GIF:" + Math.Round(len));
            return await Place(tmp, final, false, f, len, -1, progress, notes, log);
        }

        var plan = Plan(job, ext, notes, log);
        var done = job.Parts ?? [];
        if (done.Count > 0)
        {
            // Only a picture made again goes on from where it stopped: a copy starts again.
            string why = plan.Encodes ? done.FirstOrDefault(p => p.Upto <= 0 || !File.Exists(p.Path) || !Box.Same(Path.GetExtension(p.Path), ext)) is { } bad ? "unusable " + bad.Path : "" : "the picture is copied";
            if (why.Length > 0) { File.Delete(tmp); return new(false, "", "RESUME_FAILED " + why, notes); }
        }
        bool parted = job.Limit > 0 || done.Count > 0;
        // Joining holds the parts and the new file at once.
        if (SysLoad.Space(dir) is { } room && room.free < f.Size * (parted ? 2 : 1)) { File.Delete(tmp); return new(false, "", "NO_SPACE", notes); }

        string partsDir = Path.Combine(dir, ".miterex-parts");
        double from = done.Sum(p => p.Upto);
        var made = new List<Part>();
        var meta = Meta(job, f, ext);
        try
        {
            if (!parted || from < f.Duration - .1)
            {
                if (parted) Directory.CreateDirectory(partsDir);
                // Each run's parts take a name of their own, so they never meet a run before; as
                // working copies, the scan passes them by.
                string stem = Path.Combine(partsDir, name + ".miterex-tmp." + Guid.NewGuid().ToString("N")[..6] + ".");
                List<string> to = job.Limit > 0
                    ? ["-map_chapters", "-1", "-f", "segment", "-segment_time", Inv(SegmentOf(job, f)), "-reset_timestamps", "1", stem + "%03d" + ext]
                    : parted ? ["-map_chapters", "-1", stem + "000" + ext]
                    : ["-map_chapters", meta is null ? "-1" : plan.MetaInput.ToString(), tmp];
                if (from > 0) log($"going on from {Inv(from)} s, after {done.Count} part(s)");
                var run = await Ffmpeg([.. plan.Args(from, meta), .. to], from, f.Duration, progress, ct, job.Leave, log);
                // A stop with Keep on leaves a whole file behind, which becomes a part.
                if (run.stopped && job.Leave?.Keep == true && plan.Encodes && !parted && File.Exists(tmp))
                {
                    Directory.CreateDirectory(partsDir);
                    File.Move(tmp, stem + "000" + ext);
                }
                if (parted || run.stopped) made = await Parts(stem, ext);
                if (!run.ok)
                {
                    if (!run.stopped) return Gone("FFMPEG " + run.tail, notes, tmp, made);
                    if (job.Leave?.Keep == true && plan.Encodes && made.Count > 0) await Even(made[^1], log);
                    return Left(job, done, made, plan.Encodes, notes, tmp, log);
                }
            }
            if (!parted) return await Place(tmp, final, inPlace, f, f.Duration, plan.Audio, progress, notes, log);

            var all = done.Concat(made).ToList();
            job.Joining?.Invoke();
            log($"joining {all.Count} part(s)");
            string list = Path.Combine(partsDir, name + ".join.txt");
            File.WriteAllLines(list, all.Select(p => "file '" + p.Path.Replace("'", "'\\''") + "'"));
            var joined = await Ffmpeg(["-f", "concat", "-safe", "0", "-i", list, .. meta is null ? Array.Empty<string>() : new[] { "-i", meta },
                "-map", "0", "-c", "copy", "-map_chapters", meta is null ? "-1" : "1", .. plan.Tags, "-strict", "-2", tmp],
                0, f.Duration, progress, ct, null, log);
            File.Delete(list);
            if (!joined.ok)
            {
                if (!joined.stopped) return Gone("FFMPEG " + joined.tail, notes, tmp, all);
                return Left(job, done, made, plan.Encodes, notes, tmp, log);
            }
            var r = await Place(tmp, final, inPlace, f, f.Duration, plan.Audio, progress, notes, log);
            // Joined, whether or not the new file passed its check: the parts are let go.
            foreach (var p in all) File.Delete(p.Path);
            if (!Directory.EnumerateFileSystemEntries(partsDir).Any()) Directory.Delete(partsDir);
            return r;
        }
        finally { if (meta is not null) File.Delete(meta); }
    }

    /// <summary>
    /// Moves the disc's own folders from its root into _originals, once its titles are written
    /// there: the new files stay in the root, which no longer reads as a disc.
    /// </summary>
    public static void PutDiscAside(DiscInfo d, Action<string> log)
    {
        if (Optical.IsOn(d.Root)) throw new IOException("a disc in a drive cannot be moved: " + d.Root);
        string aside = Path.Combine(d.Root, "_originals");
        foreach (var x in new[] { "BDMV", "CERTIFICATE", "AACS", "BDSVM", "VIDEO_TS", "AUDIO_TS" })
        {
            string from = Path.Combine(d.Root, x);
            if (!Directory.Exists(from)) continue;
            Directory.CreateDirectory(aside);
            Directory.Move(from, Path.Combine(aside, x));
            log("disc aside: " + from + " -> " + aside);
        }
    }

    /// <summary>
    /// Checks the new file with Probe (its length against the expected one, and its sound
    /// tracks when <paramref name="audio"/> is not negative), then puts it in its place.
    /// </summary>
    static async Task<Result> Place(string tmp, string final, bool inPlace, FileFacts f, double len, int audio,
        IProgress<double> progress, List<string> notes, Action<string> log)
    {
        var got = await Probe.Read(tmp);
        if (got is null || len > 0 && Math.Abs(got.Duration - len) > Math.Max(1.5, len * .02) || audio >= 0 && got.Audio.Count() != audio)
        {
            log("check failed: " + tmp + (got is null ? " unreadable" : $" {Inv(got.Duration)} s of {Inv(len)}, {got.Audio.Count()} sound track(s) of {audio}"));
            return Gone("CHECK_FAILED", notes, tmp);
        }
        if (inPlace)
        {
            string aside = Path.Combine(Path.GetDirectoryName(f.Path)!, "_originals");
            Directory.CreateDirectory(aside);
            // An original put aside before, by an earlier run, keeps its name: this one takes a free one.
            string to = Path.Combine(aside, Path.GetFileName(f.Path));
            for (int i = 2; File.Exists(to); i++) to = Path.Combine(aside, $"{Path.GetFileNameWithoutExtension(f.Path)} ({i}){Path.GetExtension(f.Path)}");
            File.Move(f.Path, to);
            log("original moved into " + aside);
        }
        File.Move(tmp, final, true);
        log("made " + final);
        progress.Report(1);
        return new(true, final, "", notes);
    }

    /// <summary>The run failed or was cancelled: the new file and this run's parts are let go.</summary>
    static Result Gone(string error, List<string> notes, string tmp, List<Part>? made = null)
    {
        File.Delete(tmp);
        foreach (var p in made ?? []) File.Delete(p.Path);
        return new(false, "", error, notes);
    }

    /// <summary>
    /// A stop: with Keep on, the parts are kept for the next run (all of them, the ones it came
    /// with first); a copy keeps none, as it starts again anyway.
    /// </summary>
    static Result Left(Job job, List<Part> done, List<Part> made, bool encodes, List<string> notes, string tmp, Action<string> log)
    {
        if (job.Leave?.Keep != true || !encodes) return Gone(job.Leave?.Keep == true ? "LEFT" : "CANCELLED", notes, tmp, made);
        File.Delete(tmp);
        job.Leave.Parts = [.. done, .. made];
        log($"left: {job.Leave.Parts.Count} part(s) up to {Inv(job.Leave.Parts.Sum(p => p.Upto))} s");
        return new(false, "", "LEFT", notes);
    }

    /// <summary>
    /// The last part of a stopped run: a source that stores its sound apart from its picture
    /// leaves the sound short of the picture there, so the part is cut where its sound ends,
    /// and the next run, going on from the picture's end, finds the sound there too.
    /// </summary>
    static async Task Even(Part p, Action<string> log)
    {
        double end = await Span(p.Path, "a");
        if (end >= p.Upto) return;
        string cut = Path.ChangeExtension(p.Path, ".cut" + Path.GetExtension(p.Path));
        var run = await Ffmpeg(["-i", p.Path, "-map", "0", "-c", "copy", "-t", Inv(end), "-strict", "-2", cut], 0, 0, new Progress<double>(), default, null, log);
        if (!run.ok) { File.Delete(cut); return; }
        File.Move(cut, p.Path, true);
        p.Upto = await Span(p.Path);
    }

    /// <summary>The parts a run wrote under <paramref name="stem"/>, in order, each with the
    /// seconds of film it holds (Upto: its own span, so the spans add up to where the next
    /// part starts); an empty one is let go.</summary>
    static async Task<List<Part>> Parts(string stem, string ext)
    {
        var dir = Path.GetDirectoryName(stem)!;
        var parts = new List<Part>();
        if (!Directory.Exists(dir)) return parts;
        foreach (var p in Directory.GetFiles(dir, Path.GetFileName(stem) + "*" + ext).Order(StringComparer.Ordinal))
        {
            double span = await Span(p);
            if (span > 0) parts.Add(new Part { Path = p, Upto = span });
            else File.Delete(p);
        }
        return parts;
    }
}
