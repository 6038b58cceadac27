using System.Diagnostics;
using SolleBex.Core;

// Settings.Now and the other engine statics are shared: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SolleBex.Tests;

// Short films made with ffmpeg for the tests, each in a folder of its own under the temporary folder.
static class Films
{
    public static string Folder()
    {
        var d = Path.Combine(Path.GetTempPath(), "sollebex-tests", Guid.NewGuid().ToString("N")[..8]);
        Directory.CreateDirectory(d);
        return d;
    }

    /// Runs ffmpeg with these arguments; a failure throws with what ffmpeg said.
    public static void Ffmpeg(params string[] args)
    {
        var psi = new ProcessStartInfo(Probe.FfmpegExe) { RedirectStandardError = true, UseShellExecute = false };
        foreach (var a in new[] { "-y", "-hide_banner", "-loglevel", "error" }.Concat(args)) psi.ArgumentList.Add(a);
        using var p = Process.Start(psi)!;
        var err = p.StandardError.ReadToEnd();
        p.WaitForExit();
        if (p.ExitCode != 0) throw new InvalidOperationException("ffmpeg " + string.Join(' ', args) + "\n" + err);
    }

    /// A film of `seconds` with a small picture (`video` encoder), one sound track per codec in `sound`
    /// (dts and truehd take 6 channels, the rest 2; each track tagged eng), an English subtitle when `subs`,
    /// and a chapter every `chapterEvery` seconds when above 0.
    public static string Make(string path, string[] sound, double seconds = 4, bool subs = false,
        double chapterEvery = 0, string video = "mpeg4")
    {
        var dir = Path.GetDirectoryName(path)!;
        Directory.CreateDirectory(dir);
        var a = new List<string> { "-f", "lavfi", "-i", $"testsrc=size=160x90:rate=25:duration={Inv(seconds)}" };
        foreach (var _ in sound)
            a.AddRange(["-f", "lavfi", "-i", $"sine=frequency=440:sample_rate=48000:duration={Inv(seconds)}"]);
        int n = 1 + sound.Length;
        if (subs)
        {
            var srt = Path.Combine(dir, Guid.NewGuid().ToString("N")[..6] + ".srt");
            File.WriteAllText(srt, "1\n00:00:00,500 --> 00:00:01,500\nHello there\n\n2\n00:00:02,000 --> 00:00:03,000\nSecond line\n");
            a.AddRange(["-i", srt]);
        }
        if (chapterEvery > 0)
        {
            var meta = Path.Combine(dir, Guid.NewGuid().ToString("N")[..6] + ".txt");
            var sb = new System.Text.StringBuilder(";FFMETADATA1\n");
            int k = 0;
            for (double t = 0; t < seconds; t += chapterEvery, k++)
                sb.Append($"[CHAPTER]\nTIMEBASE=1/1000\nSTART={(long)(t * 1000)}\nEND={(long)(Math.Min(seconds, t + chapterEvery) * 1000)}\ntitle=Chapter {k + 1}\n");
            File.WriteAllText(meta, sb.ToString());
            a.AddRange(["-i", meta, "-map_chapters", (n + (subs ? 1 : 0)).ToString()]);
        }
        a.AddRange(["-map", "0:v", "-c:v", video]);
        for (int i = 0; i < sound.Length; i++)
        {
            bool big = sound[i] is "dts" or "dca" or "truehd";
            a.AddRange(["-map", $"{i + 1}:a", $"-c:a:{i}", sound[i] == "dts" ? "dca" : sound[i],
                $"-ac:a:{i}", big ? "6" : "2", $"-metadata:s:a:{i}", "language=eng"]);
        }
        if (subs) a.AddRange(["-map", $"{n}:s", "-c:s", "srt", "-metadata:s:s:0", "language=eng"]);
        a.AddRange(["-strict", "-2", path]);
        Ffmpeg([.. a]);
        return path;
    }

    static string Inv(double v) => v.ToString(System.Globalization.CultureInfo.InvariantCulture);
}
