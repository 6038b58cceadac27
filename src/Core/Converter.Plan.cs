using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;

namespace SolleBex.Core;

public static partial class Converter
{
    /// <summary>
    /// What a job writes, stream by stream, in output order: Body maps and codes them, Tags
    /// names them and sets their flags (again on a join, which copies the parts).
    /// </summary>
    sealed class Layout
    {
        public readonly List<string> Body = [], Tags = [];
        /// <summary>The added subtitle files, each with the code page ffmpeg reads it in (0: as it is).</summary>
        public readonly List<(string Path, int CodePage)> Added = [];
        public List<string> Src = [];
        public bool Encodes;
        public int Audio;
        public int MetaInput => 1 + Added.Count;

        public List<string> Args(double from, string? meta)
        {
            // Going on from a part: each input is sought a few seconds before the cut, as a seek
            // may land past the point asked, and with the times kept from the source's start, what
            // comes before the cut is dropped on the way out, from copied streams too.
            List<string> seek = from > 0 ? ["-ss", Inv(Math.Max(0, from - 5))] : [];
            var a = new List<string>(from > 0 ? ["-copyts", "-start_at_zero", .. seek] : []);
            a.AddRange(Src);
            foreach (var (x, cp) in Added)
                a.AddRange([.. seek, .. cp > 0 ? new[] { "-sub_charenc", "CP" + cp } : Array.Empty<string>(), "-i", x]);
            if (meta is not null) a.AddRange(["-i", meta]);
            a.AddRange(Body);
            a.AddRange(Tags);
            a.AddRange([.. from > 0 ? ["-ss", Inv(from)] : Array.Empty<string>(), "-map_metadata", "0", "-max_muxing_queue_size", "4096", "-strict", "-2"]);
            return a;
        }
    }

    static Layout Plan(Job job, string ext, List<string> notes, Action<string> log)
    {
        var f = job.F;
        var s = Settings.Now;
        var l = new Layout { Src = Input(f) };
        var v = f.Video;
        string? vto = Box.VideoTo(f, job.Need, job.Video, ext);
        if (v is not null)
        {
            l.Body.AddRange(["-map", "0:" + v.Index]);
            if (vto is null) l.Body.AddRange(["-c:v", "copy"]);
            else
            {
                l.Encodes = true;
                var enc = Encoder.Best(vto);
                int level = job.Video?.Quality > 0 ? job.Video.Quality : s.Quality;
                log($"picture made again with {enc.Encoder} at {level}%");
                var vf = new List<string>();
                // Each field becomes a whole picture, in the order the source shows them (tb: bottom first).
                if (f.Interlaced) vf.Add("yadif=1:" + (v.FieldOrder is "bb" or "tb" ? "1" : "0"));
                // Into the box the height asks for, the shape kept, never enlarged.
                if (job.Video?.Height > 0)
                    vf.Add($"scale=w='min(iw,{job.Video.BoxWidth})':h='min(ih,{job.Video.Height})':force_original_aspect_ratio=decrease:force_divisible_by=2");
                if (vf.Count > 0) l.Body.AddRange(["-filter:v", string.Join(",", vf)]);
                l.Body.AddRange(Encoder.ArgsFor(enc, level));
                // Parts are cut on key frames: one at each cut keeps them near the size asked.
                if (job.Limit > 0) l.Body.AddRange(["-force_key_frames", "expr:gte(t,n_forced*" + Inv(SegmentOf(job, f)) + ")"]);
                notes.Add("ENCODED:" + enc.Encoder);
            }
            if (job.Video is { Aspect.Length: > 0 } && VideoEdit.Ratio(job.Video.Aspect) is (> 0, > 0) r)
                l.Body.AddRange(["-aspect", r.Item1 + ":" + r.Item2]);
        }

        // The sound: a made track for each one the TV can't play, first in the file unless asked
        // to follow its source, or in the source's place when the original is not kept.
        bool sound = (job.Need & (Need.DtsToDolby | Need.TrueHdToDolby | Need.DolbyToOther)) != 0;
        var tracks = new List<(AudioEdit E, bool Made)>();
        int front = 0;
        foreach (var e in (job.Audio ?? f.AudioNow()).Where(e => !e.Remove))
        {
            if (!(sound && e.Heavy && !e.NoAdd && e.To.Length == 0)) tracks.Add((e, false));
            else if (!s.KeepOriginal) { tracks.Add((e, true)); if (!notes.Contains("ORIG_DROPPED")) notes.Add("ORIG_DROPPED"); }
            else if (e.AddAfter) tracks.AddRange([(e, false), (e, true)]);
            else { tracks.Insert(front++, (e, true)); tracks.Add((e, false)); }
        }
        bool anyMade = tracks.Any(t => t.Made);
        int k = 0;
        foreach (var (e, made) in tracks)
        {
            string to = made ? s.Made : e.To;
            int ch = made ? Math.Min(6, e.Channels) : e.OutCh;
            string box = Box.AudioTo(ext, to.Length > 0 ? to : e.Codec);
            l.Body.AddRange(["-map", "0:" + e.Source]);
            if (box.Length > 0)
            {
                notes.Add("AUDIO_MADE:" + box);
                l.Body.AddRange(["-c:a:" + k, box, "-ac:a:" + k, Math.Min(6, ch).ToString(CultureInfo.InvariantCulture)]);
            }
            else if (to.Length > 0)
                l.Body.AddRange(["-c:a:" + k, to, "-ac:a:" + k, ch.ToString(CultureInfo.InvariantCulture),
                    "-b:a:" + k, (made ? s.RateFor(e.Channels) : AudioEdit.RateOf(to, ch)) + "k"]);
            // Disc PCM has no place in a file: it becomes plain PCM of its depth.
            else l.Body.AddRange(["-c:a:" + k, e.DiscPcm ? e.Bits > 16 ? "pcm_s24le" : "pcm_s16le" : "copy"]);
            // The made track becomes the default, and the first made one the only default.
            bool def = anyMade ? made && tracks.First(t => t.Made).E == e : e.Default;
            // A made track the box codes otherwise is not named for the codec it was meant for.
            Tag(l.Tags, "a:" + k++, made && box.Length == 0 ? s.TrackName(e.Channels) : e.Title, e.Lang, def, !made && e.Forced);
        }
        l.Audio = k;

        k = 0;
        foreach (var x in (job.Subs ?? f.SubsNow()).Where(x => !x.Remove))
        {
            if (!Box.HoldsSubs(ext)) { notes.Add("SUBS_SKIPPED:" + Box.Name(ext)); break; }
            if (!Box.HoldsSub(ext, x))
            {
                if (!notes.Any(n => n.StartsWith("PGS_SKIPPED", StringComparison.Ordinal))) notes.Add("PGS_SKIPPED:" + Box.Name(ext));
                continue;
            }
            // An added text file that is not UTF-8 is read in the code page the editor showed it in,
            // so it is written again rather than copied.
            int cp = x.Source < 0 && x.IsText && File.Exists(x.AddPath) ? SolleBex.Ui.Cues.CodePage(File.ReadAllBytes(x.AddPath), x.Lang) : 0;
            if (x.Source < 0) l.Added.Add((x.AddPath, cp));
            l.Body.AddRange(["-map", x.Source < 0 ? l.Added.Count + ":0" : "0:" + x.Source, "-c:s:" + k,
                !x.IsText ? "copy" : Box.KindOf(ext) switch { "mp4" or "mov" => "mov_text", "webm" => "webvtt", _ => x.Codec == "mov_text" ? "srt" : cp > 0 ? x.Codec : "copy" }]);
            Tag(l.Tags, "s:" + k++, x.Title, x.Lang, x.Default, x.Forced);
        }
        // Attached fonts travel only in mkv.
        if (Box.KindOf(ext) == "mkv") l.Body.AddRange(["-map", "0:t?", "-c:t", "copy"]);
        return l;
    }

    static void Tag(List<string> tags, string at, string title, string lang, bool def, bool forced)
        => tags.AddRange(["-metadata:s:" + at, "title=" + title, "-metadata:s:" + at, "language=" + lang,
            "-disposition:" + at, def && forced ? "default+forced" : def ? "default" : forced ? "forced" : "0"]);

    /// <summary>The source as ffmpeg reads it: a disc title by its own input arguments.</summary>
    static List<string> Input(FileFacts f) => f.Input.Count > 0 ? [.. f.Input] : ["-i", f.Path];

    /// <summary>Seconds of film per part: the limit at the source's own rate of bytes.</summary>
    static double SegmentOf(Job job, FileFacts f)
        => Math.Max(1, f.Size > 0 && f.Duration > 0 ? job.Limit / (f.Size / f.Duration) : f.Duration);

    /// <summary>
    /// The chapters to write, as an ffmetadata file: the marks given, else the source's; none
    /// when Chapters is off, the list is empty or the box holds none (null then).
    /// </summary>
    static string? Meta(Job job, FileFacts f, string ext)
    {
        var marks = (!job.Chapters ? [] : job.Marks ?? f.Marks).OrderBy(m => m.Start).ToList();
        if (marks.Count == 0 || !Box.HoldsChapters(ext)) return null;
        static string Esc(string t) => new StringBuilder(t).Replace("\\", "\\\\").Replace("=", "\\=").Replace(";", "\\;")
            .Replace("#", "\\#").Replace("\n", "\\\n").ToString();
        var sb = new StringBuilder(";FFMETADATA1\n");
        for (int i = 0; i < marks.Count; i++)
        {
            double end = i + 1 < marks.Count ? marks[i + 1].Start : Math.Max(f.Duration, marks[i].Start + 1);
            sb.Append($"[CHAPTER]\nTIMEBASE=1/1000\nSTART={(long)(marks[i].Start * 1000)}\nEND={(long)(end * 1000)}\ntitle={Esc(marks[i].Title)}\n");
        }
        string path = Path.Combine(Path.GetTempPath(), "miterex-chapters-" + Guid.NewGuid().ToString("N")[..8] + ".txt");
        File.WriteAllText(path, sb.ToString(), new UTF8Encoding(false));
        return path;
    }

    /// <summary>
    /// Runs ffmpeg, registered with Pause while it lives, reporting (from + its time) / total.
    /// A cancel ends it at once, or, with Keep on, asks it to stop ("q") so that what it wrote
    /// is a whole file. Ok is a clean exit that was not stopped; Tail is the end of what it said.
    /// </summary>
    static async Task<(bool ok, bool stopped, string tail)> Ffmpeg(List<string> args, double from, double total,
        IProgress<double> progress, CancellationToken ct, Leaving? leave, Action<string> log)
    {
        var psi = new ProcessStartInfo(Probe.FfmpegExe)
        {
            UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true,
            RedirectStandardError = true, CreateNoWindow = true,
        };
        foreach (var a in new[] { "-hide_banner", "-y", "-nostats", "-loglevel", "error", "-progress", "pipe:1" }.Concat(args))
            psi.ArgumentList.Add(a);
        log("ffmpeg " + string.Join(" ", psi.ArgumentList.Select(a => a.Contains(' ') ? "\"" + a + "\"" : a)));
        using var p = Process.Start(psi)!;
        Pause.Add(p);
        try
        {
            var err = p.StandardError.ReadToEndAsync();
            void Kill() { try { p.Kill(true); } catch { } }
            using (ct.Register(() =>
            {
                if (leave?.Keep != true) { Kill(); return; }
                try { p.StandardInput.Write('q'); p.StandardInput.Flush(); } catch { }
                // An ffmpeg that does not answer is ended after all.
                _ = Task.Delay(15000).ContinueWith(_ => Kill());
            }))
            {
                string? line;
                while ((line = await p.StandardOutput.ReadLineAsync()) is not null)
                    if (line.StartsWith("out_time_us=", StringComparison.Ordinal) && long.TryParse(line[12..], out long us) && total > 0)
                        progress.Report(Math.Clamp((from + us / 1e6) / total, 0, 1));
                await p.WaitForExitAsync();
            }
            string tail = string.Join(" | ", (await err).Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).TakeLast(3));
            bool stopped = ct.IsCancellationRequested;
            if (p.ExitCode != 0 && !stopped) log("ffmpeg failed (" + p.ExitCode + "): " + tail);
            return (p.ExitCode == 0 && !stopped, stopped, tail);
        }
        finally { Pause.Remove(p); }
    }

    /// <summary>
    /// The seconds of film a part holds: its picture's, first frame to last end (an encoder may
    /// shift the picture's times, not its length), else the file's length; 0 when unreadable.
    /// With other <paramref name="streams"/>, the shortest of them.
    /// </summary>
    static async Task<double> Span(string path, string streams = "v:0")
    {
        var psi = new ProcessStartInfo(Probe.FfprobeExe) { UseShellExecute = false, RedirectStandardOutput = true, CreateNoWindow = true };
        foreach (var a in new[] { "-v", "error", "-select_streams", streams, "-show_entries", "stream=start_time,duration:stream_tags=DURATION", "-of", "csv=p=0", path })
            psi.ArgumentList.Add(a);
        using var p = Process.Start(psi)!;
        var rows = (await p.StandardOutput.ReadToEndAsync()).Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        await p.WaitForExitAsync();
        double span = double.MaxValue;
        foreach (var o in rows.Select(r => r.Split(',')))
        {
            double Num(int i) => i < o.Length && double.TryParse(o[i], NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : -1;
            // Matroska keeps a stream's end as a tag, with more digits than TimeSpan reads.
            if (Num(1) > 0) span = Math.Min(span, Num(1));
            else if (o.Length > 2 && TimeSpan.TryParse(o[2][..Math.Min(o[2].Length, 16)], CultureInfo.InvariantCulture, out var end)) span = Math.Min(span, end.TotalSeconds - Math.Max(0, Num(0)));
        }
        return span < double.MaxValue ? span : (await Probe.Read(path))?.Duration ?? 0;
    }

    static string Inv(double v) => v.ToString("0.###", CultureInfo.InvariantCulture);
}
