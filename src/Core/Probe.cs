/*
 * Runs ffprobe as a child process and turns its JSON report into a FileFacts with per-stream
 * StreamFacts, chapter marks and container tags. ReadTitle builds on the same reader for a disc
 * title. It replaces length, size and chapters with the title's own values and fills in missing
 * stream languages. When a vc1 video stream reports no field order, the reader starts a second,
 * short ffprobe run (FieldsOf) that samples frames to decide it. Both runs drain stdout and stderr
 * concurrently and kill the process tree on cancellation.
 */
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.Json;
namespace SolleBex.Core;

/// <summary>Reads sources with ffprobe; ffmpeg.exe and ffprobe.exe are looked for in the app's ffmpeg folder.</summary>
public static class Probe
{
    /// <summary>
    /// The title tag wins when present; otherwise the handler name is used unless it looks generic.
    /// With title "" and handler "Commentary" the result is "Commentary", while "SoundHandler" or
    /// "Core Media Audio" give "".
    /// </summary>
    static string TitleOf(string title, string handler) =>
        title.Length > 0 ? title : handler is { Length: > 0 } h && !h.EndsWith("Handler", StringComparison.Ordinal) && !h.StartsWith("Core Media", StringComparison.Ordinal) ? h : "";
    public static string Dir => Path.Combine(AppContext.BaseDirectory, "ffmpeg");
    public static string FfmpegExe => Path.Combine(Dir, "ffmpeg.exe");
    public static string FfprobeExe => Path.Combine(Dir, "ffprobe.exe");
    /// <summary>
    /// True only when both executables exist in the ffmpeg folder beside the app.
    /// </summary>
    public static bool Ready => File.Exists(FfmpegExe) && File.Exists(FfprobeExe);

    /// <summary>Reads a file or stream with ffprobe -i.</summary>
    public static Task<FileFacts?> Read(string path, CancellationToken ct = default)
        => Read(new() { "-i", path }, path, ct);

    /// <summary>Reads a disc title as a source. Length, size and chapters are the title's own,
    /// and a stream with no language takes that of the same track on the title.</summary>
    public static async Task<FileFacts?> ReadTitle(DiscInfo d, DiscTitle t, CancellationToken ct = default)
    {
        // The title is probed through its own input arguments while the disc root is kept as the
        // path; a failed probe yields null here too.
        var src = await Read(t.Input, d.Root, ct);
        if (src == null) return null;
        // GroupBy keeps the first language per key, so duplicate keys across audio and subtitle
        // tracks cannot make ToDictionary throw.
        var langs = t.Audio.Concat(t.Subs).GroupBy(x => x.Key).ToDictionary(g => g.Key, g => g.First().Lang);
        // A stream gets the track's language only when ffprobe gave none and its Id matches a
        // track key; `with` makes a new record, leaving the probed list untouched.
        var streams = src.Streams.Select(s => s.Lang.Length == 0 && langs.TryGetValue(s.Id, out var l) ? s with { Lang = l } : s).ToList();
        // The title's length is used only when positive; size is always the title's byte count.
        // Marks are made only for two or more chapters, so a single-chapter title has none.
        return new FileFacts
        {
            Path = d.Root, Format = src.Format,
            Duration = t.Seconds > 0 ? t.Seconds : src.Duration, Size = t.Bytes, Streams = streams,
            Input = t.Input, Chapters = t.Chapters, Disc = d, Title = t,
            Marks = t.Chapters.Count > 1 ? [.. t.Chapters.Select(s => new ChapterMark { Start = s })] : [],
        };
    }

    /// <summary>Reads interlaced_frame / top_field_first of the first 48 frames.
    /// When interlaced frames outnumber progressive ones: "tt" if at least half of them are top field first,
    /// else "bb". Otherwise, on the 30 s time-out or on failure, "".</summary>
    static async Task<string> FieldsOf(List<string> input, int index, CancellationToken ct)
    {
        // Any failure other than the caller's own cancellation ends in "".
        try
        {
            var si = new ProcessStartInfo(FfprobeExe) {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, CreateNoWindow = true };
            // "%+#48" limits reading to the first 48 frames, and csv=p=0 prints bare
            // "interlaced,top_field_first" lines; the input arguments come last so the options
            // precede -i.
            foreach (var a in new[] { "-v", "error", "-select_streams", index.ToString(System.Globalization.CultureInfo.InvariantCulture),
                "-read_intervals", "%+#48", "-show_entries", "frame=interlaced_frame,top_field_first", "-of", "csv=p=0" }.Concat(input)) si.ArgumentList.Add(a);
            using var p = Process.Start(si);
            if (p == null) return "";
            var outTask = p.StandardOutput.ReadToEndAsync();   // stderr is read too (and thrown away) to prevent a deadlock
            _ = p.StandardError.ReadToEndAsync();
            // The linked source fires on either the caller's token or the 30-second limit.
            using var limit = CancellationTokenSource.CreateLinkedTokenSource(ct);
            limit.CancelAfter(TimeSpan.FromSeconds(30));
            // After killing the process tree, a caller cancellation is rethrown, while a plain
            // time-out returns "".
            try { await p.WaitForExitAsync(limit.Token); }
            catch (OperationCanceledException) { try { p.Kill(true); } catch { } ct.ThrowIfCancellationRequested(); return ""; }
            int inter = 0, whole = 0, top = 0;
            foreach (var l in (await outTask).Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                var f = l.Split(',');
                // Example: 30 lines "1,1", 10 lines "1,0" and 8 lines "0,0" give inter 40, top 30,
                // whole 8; 60 ≥ 40 yields "tt". With top 20 it is still "tt", since ties go to top
                // field first.
                if (f[0] == "1") { ++inter; if (f.Length > 1 && f[1] == "1") ++top; }
                else if (f[0] == "0") ++whole;   // unknown (empty) casts no vote
            }
            // No frames at all, or a tie between interlaced and progressive, gives "".
            return inter <= whole ? "" : (top * 2 >= inter ? "tt" : "bb");
        }
        catch (OperationCanceledException) when (ct.IsCancellationRequested) { throw; }
        catch { return ""; }
    }

    /// <summary>Runs ffprobe -show_format -show_streams -show_chapters on the given input arguments.</summary>
    static async Task<FileFacts?> Read(List<string> input, string path, CancellationToken ct)
    {
        // UTF-8 decoding keeps non-ASCII titles and tags intact.
        var si = new ProcessStartInfo(FfprobeExe)
        {
            UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true,
            CreateNoWindow = true, StandardOutputEncoding = Encoding.UTF8,
        };
        foreach (var a in new[] { "-v", "error", "-print_format", "json", "-show_format", "-show_streams", "-show_chapters" }.Concat(input)) si.ArgumentList.Add(a);
        using var p = Process.Start(si);
        if (p == null) return null;
        // Both reads start before waiting, so a full output pipe cannot stall the process before
        // it exits.
        var outTask = p.StandardOutput.ReadToEndAsync(ct);
        _ = p.StandardError.ReadToEndAsync(ct); // prevents a deadlock
        // Unlike FieldsOf there is no time limit here; only the caller's token stops the run.
        try { await p.WaitForExitAsync(ct); }
        catch (OperationCanceledException) { try { p.Kill(true); } catch { } throw; }
        var json = await outTask;
        // A nonzero exit code or blank output gives null even when some JSON was written.
        if (p.ExitCode != 0) return null;
        if (string.IsNullOrWhiteSpace(json)) return null;

        using var doc = JsonDocument.Parse(json);
        var root = doc.RootElement;
        var fmt = root.TryGetProperty("format", out var f) ? f : (JsonElement?)null;
        var streams = new List<StreamFacts>();
        // These helpers return "", false or 0 for a missing key; str and num also ignore values of
        // the wrong JSON kind, and flag is true only for a disposition value of 1.
        string str(string k, in JsonElement s) => s.TryGetProperty(k, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() ?? "" : "";
        string tag(string k, in JsonElement s) => s.TryGetProperty("tags", out var t) && t.TryGetProperty(k, out var v) ? v.GetString() ?? "" : "";
        bool flag(string k, in JsonElement s) => s.TryGetProperty("disposition", out var t) && t.TryGetProperty(k, out var v) && v.GetInt32() == 1;
        int num(string k, in JsonElement s) => s.TryGetProperty(k, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : 0;
        // Keys match case-insensitively, including language-suffixed ones such as "BPS-eng"; the
        // first match in tag order wins.
        string tagAny(string k, in JsonElement s)
        {
            if (!s.TryGetProperty("tags", out var t)) return "";
            foreach (var v in t.EnumerateObject())
                if (v.Name.Equals(k, StringComparison.OrdinalIgnoreCase) || v.Name.StartsWith(k + "-", StringComparison.OrdinalIgnoreCase)) return v.Value.GetString() ?? "";
            return "";
        }
        if (root.TryGetProperty("streams", out var arr)) foreach (var s in arr.EnumerateArray())
        {
            var id = str("id", s);
            // A hex id such as "0x1100" becomes 4352; any other id gives -1.
            int mpegid = id is { Length: > 2 } x && x.StartsWith("0x") && int.TryParse(x.AsSpan(2), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out var n) ? n : -1;
            // "index" is read with GetProperty, so a stream without it throws instead of being
            // skipped.
            var st = new StreamFacts(s.GetProperty("index").GetInt32(), str("codec_type", s), str("codec_name", s), str("profile", s),
                s.TryGetProperty("channels", out var ch) ? ch.GetInt32() : 0, str("channel_layout", s),
                tag("language", s), TitleOf(tag("title", s), tag("handler_name", s)), flag("attached_pic", s), flag("default", s), flag("forced", s), mpegid, str("field_order", s),
                int.TryParse(str("bits_per_raw_sample", s), out var b) ? b : 0)
            {
                Width = num("width", s), Height = num("height", s),
                Sar = str("sample_aspect_ratio", s), Dar = str("display_aspect_ratio", s),
            };
            // "24000/1001" gives about 23.976; "0/0" gives 0, which falls back to r_frame_rate.
            var af = Ratio(str("avg_frame_rate", s));   // r_frame_rate when there is no average frame rate
            st.Fps = af > 0 ? af : Ratio(str("r_frame_rate", s));
            st.PixFmt = str("pix_fmt", s);
            st.Transfer = str("color_transfer", s);
            // Dolby Vision when side_data_list has a DOVI entry
            st.Dovi = s.TryGetProperty("side_data_list", out var sdl) && sdl.ValueKind == JsonValueKind.Array
                && sdl.EnumerateArray().Any(x => (x.TryGetProperty("side_data_type", out var t) ? t.GetString() ?? "" : "").Contains("DOVI", StringComparison.OrdinalIgnoreCase));
            // ffprobe writes bit_rate as a string, so it goes through ToLong and is 0 when absent.
            long br = ToLong(str("bit_rate", s));
            // MKV keeps no bit_rate on video tracks; it is in TAG:BPS
            st.BitRate = br > 0 ? br : ToLong(tagAny("BPS", s));
            st.SampleRate = (int)ToLong(str("sample_rate", s));
            // Frame and byte counts come only from tags and stay 0 when those tags are missing.
            st.Frames = ToLong(tagAny("NUMBER_OF_FRAMES", s));
            st.Bytes = ToLong(tagAny("NUMBER_OF_BYTES", s));
            streams.Add(st);
        }
        double dur = 0;
        // A missing or unparsable duration leaves dur at 0.
        if (fmt is { ValueKind: JsonValueKind.Object } fv && fv.TryGetProperty("duration", out var d0)) double.TryParse(d0.GetString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out dur);
        // The container's tags
        var tags = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        // Only string-valued tags are kept; names compare case-insensitively, so a later name
        // differing only in case overwrites an earlier one.
        if (fmt is { ValueKind: JsonValueKind.Object }
            && fmt.Value.TryGetProperty("tags", out var tg) && tg.ValueKind == JsonValueKind.Object)
            foreach (var e in tg.EnumerateObject()) if (e.Value.ValueKind == JsonValueKind.String) tags[e.Name] = e.Value.GetString() ?? "";
        long sz = 0;
        // Size stays 0 when the format section lacks it.
        if (fmt is { ValueKind: JsonValueKind.Object } && fmt.Value.TryGetProperty("size", out var sv)) long.TryParse(sv.GetString(), out sz);

        // Chapter times and titles
        var marks = new List<ChapterMark>();
        // A chapter without a parsable start_time is skipped rather than failing the whole read.
        if (root.TryGetProperty("chapters", out var ca) && ca.ValueKind == JsonValueKind.Array)
            foreach (var c in ca.EnumerateArray())
            {
                if (!c.TryGetProperty("start_time", out var v) || !double.TryParse(v.GetString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var s)) continue;
                marks.Add(new ChapterMark
                {
                    Start = Math.Max(0, s),   // a negative start is moved up to 0
                    Title = (c.TryGetProperty("tags", out var t) && t.TryGetProperty("title", out var ti) ? ti.GetString() ?? "" : "").Trim(),
                });
            }
        // The loop runs over a copy because assigning through the list's indexer while enumerating
        // it would throw; each qualifying stream costs one more sequential ffprobe run.
        foreach (var st in streams.ToList())
        {
            // vc1 video with an unknown field order is judged by reading its frames
            if (st.Type == "video" && !st.AttachedPic && st.Codec is "vc1" && st.FieldOrder is "" or "unknown") { var fo = await FieldsOf(input, st.Index, ct); if (fo.Length > 0) streams[streams.IndexOf(st)] = st with { FieldOrder = fo }; }
        }
        // Marks are sorted by start time here; ReadTitle replaces them with the title's chapters.
        return new FileFacts { Path = path, Format = fmt is { ValueKind: JsonValueKind.Object } fo2 && fo2.TryGetProperty("format_name", out var fn) ? fn.GetString() ?? "" : "", Duration = dur, Size = sz, Streams = streams, Marks = marks.OrderBy(m => m.Start).ToList(), Tags = tags };
    }

    /// <summary>
    /// Returns 0 for empty or non-integer text, so "1.5" gives 0.
    /// </summary>
    internal static long ToLong(string x) => long.TryParse(x, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out var n) ? n : 0;
    /// <summary>
    /// Only "n/d" with d &gt; 0 gives a value: "30000/1001" is about 29.97, while "25" or "1/0"
    /// give 0.
    /// </summary>
    internal static double Ratio(string x) { var p = x.Split('/'); return p.Length == 2 && double.TryParse(p[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var n) && double.TryParse(p[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var d) && d > 0 ? n / d : 0; }
}
