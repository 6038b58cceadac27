using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using SolleBex.Core;

namespace SolleBex.Ui;

/// <summary>
/// The first lines of a text subtitle, shown in the editor before anything is made: each as its
/// start time ("00:01:12") and its text, lines split by "\n" and tags taken out. Null for a picture
/// subtitle or a failure, an empty list for a track without lines. Holds no WPF, so the tests build it with Core.
/// </summary>
public static class Cues
{
    /// <summary>How many cues are read: the first few are enough to see the language and the letters.</summary>
    const int Many = 6;

    /// <summary>
    /// A track inside the film is turned to srt by ffmpeg and read only as far as the first cues; an
    /// added file is read by FromFile.
    /// </summary>
    public static async Task<List<(string Start, string Lines)>?> Read(FileFacts f, SubEdit x, CancellationToken ct = default)
    {
        if (x.Source < 0) return FromFile(x.AddPath, x.Lang);
        if (!x.IsText) return null;
        var si = new ProcessStartInfo(Probe.FfmpegExe)
        {
            UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true,
            CreateNoWindow = true, StandardOutputEncoding = Encoding.UTF8,
        };
        // A disc title brings its own input arguments, a file is read with -i.
        var input = f.Input.Count > 0 ? f.Input : new List<string> { "-i", f.Path };
        foreach (var a in new[] { "-v", "error", "-nostdin" }.Concat(input)
            .Concat(["-map", "0:" + x.Source, "-c:s", "srt", "-f", "srt", "pipe:1"])) si.ArgumentList.Add(a);
        try
        {
            using var p = Process.Start(si);
            if (p == null) return null;
            _ = p.StandardError.ReadToEndAsync(ct); // both pipes drained, as in Probe
            var text = new StringBuilder();
            int blanks = 0;
            try
            {
                // The cues end at blank lines; once there are enough, ffmpeg is stopped rather than
                // left to read the rest of the film.
                while (blanks < Many && await p.StandardOutput.ReadLineAsync(ct) is string line)
                {
                    if (line.Trim().Length == 0) blanks++;
                    text.Append(line).Append('\n');
                }
                if (blanks < Many) await p.WaitForExitAsync(ct);
            }
            catch (OperationCanceledException) { try { p.Kill(true); } catch { } throw; }
            if (!p.HasExited) { try { p.Kill(true); } catch { } return Parse(text.ToString(), false); }
            return p.ExitCode == 0 ? Parse(text.ToString(), false) : null;
        }
        catch (OperationCanceledException) when (ct.IsCancellationRequested) { throw; }
        catch { return null; }
    }

    /// <summary>
    /// An added .srt, .ass, .ssa or .vtt file. Text that is not UTF-8 is read in the legacy code page
    /// of its language. Never throws: a missing, unreadable or picture file (.sup) gives null.
    /// </summary>
    public static List<(string Start, string Lines)>? FromFile(string path, string lang)
    {
        try
        {
            var ext = Path.GetExtension(path).ToLowerInvariant();
            if (ext is not (".srt" or ".ass" or ".ssa" or ".vtt") || !File.Exists(path)) return null;
            return Parse(Decode(File.ReadAllBytes(path), lang), ext is ".ass" or ".ssa");
        }
        catch { return null; }
    }

    /// <summary>A byte order mark decides first, then strict UTF-8, then the language's code page.</summary>
    static string Decode(byte[] b, string lang)
    {
        int cp = CodePage(b, lang);
        if (cp > 0) return Encoding.GetEncoding(cp).GetString(b);
        using var r = new StreamReader(new MemoryStream(b), Encoding.UTF8, true);
        return r.ReadToEnd();
    }

    /// <summary>
    /// The code page an added text file is read in: 0 where its byte order mark or strict UTF-8
    /// reads it, else the legacy one of its language. The converter hands ffmpeg the same one.
    /// </summary>
    public static int CodePage(byte[] b, string lang)
    {
        using (var r = new StreamReader(new MemoryStream(b), new UTF8Encoding(false, true), true))
        {
            try { r.ReadToEnd(); return 0; }
            catch (DecoderFallbackException) { }
        }
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        // ffprobe's codes are three letters (both spellings where there are two), an added file's may be two.
        return lang.Trim().ToLowerInvariant() switch
        {
            "heb" or "he" or "iw" => 1255,
            "ara" or "ar" or "per" or "fas" or "fa" or "urd" or "ur" => 1256,
            "rus" or "ru" or "ukr" or "uk" or "bul" or "bg" or "srp" or "sr" or "mac" or "mkd" or "mk" or "bel" or "be" => 1251,
            "gre" or "ell" or "el" => 1253,
            "tur" or "tr" => 1254,
            "pol" or "pl" or "cze" or "ces" or "cs" or "slo" or "slk" or "sk" or "hun" or "hu" or "hrv" or "hr"
                or "slv" or "sl" or "rum" or "ron" or "ro" => 1250,
            "lit" or "lt" or "lav" or "lv" or "est" or "et" => 1257,
            "vie" or "vi" => 1258,
            "tha" or "th" => 874,
            "jpn" or "ja" => 932,
            "chi" or "zho" or "zh" => 936,
            "kor" or "ko" => 949,
            _ => 1252,
        };
    }

    static readonly Regex Time = new(@"(?:(\d+):)?(\d{1,2}):(\d{2})[.,]\d+");

    /// <summary>
    /// srt and vtt: a line with "-->" starts a cue and the lines after it up to a blank one are its
    /// text. ass and ssa: the Dialogue lines, their start in the field the Format line names and the
    /// text in the last one.
    /// </summary>
    static List<(string Start, string Lines)> Parse(string s, bool ass)
    {
        var list = new List<(string, string)>();
        var rows = s.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
        int start = 1, fields = 10;
        for (int i = 0; i < rows.Length && list.Count < Many; i++)
        {
            var row = rows[i];
            if (ass)
            {
                if (row.StartsWith("Format:", StringComparison.OrdinalIgnoreCase))
                {
                    var names = row[7..].Split(',').Select(n => n.Trim()).ToList();
                    start = Math.Max(0, names.FindIndex(n => n.Equals("Start", StringComparison.OrdinalIgnoreCase)));
                    fields = names.Count;
                }
                if (!row.StartsWith("Dialogue:", StringComparison.OrdinalIgnoreCase)) continue;
                // Only the last field may hold commas, so the split stops there.
                var parts = row[9..].Split(',', fields);
                if (parts.Length < fields) continue;
                var said = Regex.Replace(parts[^1], @"\{[^}]*\}", "").Replace("\\N", "\n").Replace("\\n", "\n").Replace("\\h", " ");
                Add(list, parts[start], said);
            }
            else if (row.Contains("-->"))
            {
                var said = new List<string>();
                while (++i < rows.Length && rows[i].Trim().Length > 0) said.Add(rows[i]);
                Add(list, row, Regex.Replace(string.Join("\n", said), "<[^>]*>", ""));
            }
        }
        return list;
    }

    /// <summary>The start as hh:mm:ss, and the text trimmed; a cue without words is left out.</summary>
    static void Add(List<(string, string)> list, string time, string said)
    {
        var m = Time.Match(time);
        said = string.Join("\n", said.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0));
        if (!m.Success || said.Length == 0) return;
        int h = m.Groups[1].Success ? int.Parse(m.Groups[1].Value) : 0;
        list.Add(($"{h:00}:{int.Parse(m.Groups[2].Value):00}:{m.Groups[3].Value}", said));
    }
}
