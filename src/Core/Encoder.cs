using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace SolleBex.Core;

// The video encoder, picked by running each candidate on a short test pattern and
// deciding by its exit code, whatever the hardware name says.
public static class Encoder
{
    // Tried in order; the first one that runs is kept.
    private static readonly (string Encoder, string[] Args)[] Choices =
    [
        ("hevc_nvenc", ["-c:v", "hevc_nvenc", "-preset", "p6", "-tune", "hq",
            "-rc", "vbr", "-cq", "21", "-b:v", "0", "-maxrate", "50M", "-bufsize", "100M",
            "-spatial_aq", "0", "-temporal_aq", "1", "-rc-lookahead", "32",
            "-bf", "4", "-b_ref_mode", "middle", "-multipass", "fullres",
            "-profile:v", "main10", "-pix_fmt", "p010le"]),
        // FFmpeg build too old for spatial/temporal AQ etc.
        ("hevc_nvenc", ["-c:v", "hevc_nvenc", "-preset", "p6", "-tune", "hq",
            "-rc", "vbr", "-cq", "21", "-b:v", "0", "-maxrate", "50M", "-bufsize", "100M",
            "-rc-lookahead", "32", "-profile:v", "main"]),
        ("hevc_qsv", ["-c:v", "hevc_qsv", "-preset", "slower", "-global_quality", "21",
            "-profile:v", "main10", "-pix_fmt", "p010le"]),
        ("hevc_qsv", ["-c:v", "hevc_qsv", "-preset", "slower", "-global_quality", "21"]),
        ("hevc_amf", ["-c:v", "hevc_amf", "-quality", "quality", "-rc", "cqp", "-qp_i", "20", "-qp_p", "22",
            "-profile:v", "main10", "-pix_fmt", "p010le"]),
        ("hevc_amf", ["-c:v", "hevc_amf", "-quality", "quality", "-rc", "cqp", "-qp_i", "20", "-qp_p", "22"]),
        ("hevc_mf", ["-c:v", "hevc_mf", "-b:v", "24M"]),
        ("h264_nvenc", ["-c:v", "h264_nvenc", "-preset", "p6", "-tune", "hq", "-rc", "vbr",
            "-cq", "20", "-b:v", "0", "-maxrate", "50M", "-bufsize", "100M", "-rc-lookahead", "32", "-profile:v", "high"]),
        ("h264_mf", ["-c:v", "h264_mf", "-b:v", "30M"]),
    ];

    /// <summary>
    /// The strength choices, 100 down to 50 in steps of 10.
    /// </summary>
    public static readonly int[] Levels = [100, 90, 80, 70, 60, 50];
    private static (string Encoder, string[] Args)? kept;

    // Strength steps: each level below 100 is one step, and scales the bitrates by this factor.
    public static double SizeOf(int level) => Step(level) switch { 1 => .75, 2 => .56, 3 => .41, 4 => .31, 5 => .23, _ => 1 };
    /// <summary>
    /// Rounds to the nearest step and clamps to 0–5. 90 gives 1, 85 gives 2, and 40 or 110 clamp to
    /// 5 and 0.
    /// </summary>
    public static int Step(int level) => Math.Clamp((100 - level + 5) / 10, 0, Levels.Length - 1);

    /// <summary>
    /// Any level not in Levels falls back to 100.
    /// </summary>
    public static int Level(int level) => Levels.Contains(level) ? level : 100;

    // Each step raises the encoder's quality values by two and scales its bitrate and
    // maxrate by SizeOf, so turning the level down makes a smaller file.
    public static string[] ArgsFor((string Encoder, string[] Args) enc, int level)
    {
        int step = Step(level);
        // A copy, so the shared ladder arrays are never modified.
        var a = (string[])enc.Args.Clone();
        if (step == 0) return a;
        var inv = CultureInfo.InvariantCulture;
        // Stops one short because each flag's value is the next item.
        for (int k = 0; k < a.Length - 1; k++)
        {
            if (a[k] is "-cq" or "-global_quality" or "-qp_i" or "-qp_p" or "-crf" &&
                int.TryParse(a[k + 1], NumberStyles.Integer, inv, out int cq))
                a[k + 1] = (cq + 2 * step).ToString(inv);
            else if ((a[k] is "-b:v" or "-maxrate") && a[k + 1].EndsWith('M') &&
                     double.TryParse(a[k + 1][..^1], NumberStyles.Float, inv, out double mbps) && mbps > 0)
                a[k + 1] = Math.Max(2, Math.Round(mbps * SizeOf(level))).ToString(inv) + "M";
        }
        return a;
    }

    /// <summary>
    /// The first candidate that runs is kept for the rest of the process. If none runs, the last
    /// one is returned untested.
    /// </summary>
    public static (string Encoder, string[] Args) Best()
    {
        if (kept.HasValue) return kept.Value;
        foreach (var c in Choices)
            if (Works(c.Args)) { kept = c; return c; }
        return (kept = Choices[^1]).Value;
    }

    private static readonly Dictionary<string, (string Encoder, string[] Args)> KeptOf = [];

    // H.264 output gets its own ladder, tried the same way; the winner is kept per codec.
    private static readonly (string Encoder, string[] Args)[] H264 =
    [
        ("h264_nvenc", ["-c:v", "h264_nvenc", "-preset", "p6", "-tune", "hq", "-rc", "vbr",
            "-cq", "20", "-b:v", "0", "-maxrate", "50M", "-bufsize", "100M", "-rc-lookahead", "32",
            "-profile:v", "high", "-pix_fmt", "yuv420p"]),
        ("h264_qsv", ["-c:v", "h264_qsv", "-preset", "slower", "-global_quality", "21", "-pix_fmt", "nv12"]),
        ("h264_amf", ["-c:v", "h264_amf", "-quality", "quality", "-rc", "cqp", "-qp_i", "20", "-qp_p", "22", "-pix_fmt", "nv12"]),
        ("h264_mf", ["-c:v", "h264_mf", "-b:v", "30M", "-pix_fmt", "nv12"]),
    ];

    // AV1: NVENC where the GPU has it, otherwise SVT-AV1 on the CPU.
    private static readonly (string Encoder, string[] Args)[] Av1 =
    [
        ("av1_nvenc", ["-c:v", "av1_nvenc", "-preset", "p6", "-tune", "hq", "-rc", "vbr",
            "-cq", "28", "-b:v", "0", "-rc-lookahead", "32", "-pix_fmt", "p010le"]),
        ("libsvtav1", ["-c:v", "libsvtav1", "-preset", "8", "-crf", "28", "-pix_fmt", "yuv420p10le"]),
    ];

    // The best working encoder for a codec; HEVC (or none given) uses the main ladder.
    public static (string Encoder, string[] Args) Best(string codec)
    {
        if (codec is "" or "hevc") return Best();
        // Probing happens outside the lock, so concurrent first calls may each probe, and the last
        // write wins.
        lock (KeptOf) if (KeptOf.TryGetValue(codec, out var hit)) return hit;
        var order = codec == "av1" ? Av1 : H264;
        var won = order.FirstOrDefault(c => Works(c.Args));
        // FirstOrDefault yields a default tuple with a null name when nothing works. The last
        // entry is then used untested.
        if (won.Encoder is null) won = order[^1];
        lock (KeptOf) KeptOf[codec] = won;
        return won;
    }

    // The codec an encoder name produces.
    public static string CodecOf(string name) =>
        name.StartsWith("h264", StringComparison.Ordinal) || name == "libopenh264" ? "h264"
        : name.StartsWith("av1", StringComparison.Ordinal) || name == "libsvtav1" ? "av1" : "hevc";

    // The display name of a codec.
    public static string NameOf(string codec) => codec switch { "h264" => "H.264", "av1" => "AV1", _ => "H.265" };

    /// <summary>
    /// nvenc is checked first. Names that match nothing, such as libsvtav1, fall to enc.soft.
    /// </summary>
    public static string WhoKey(string name) => name switch
    {
        _ when name.Contains("nvenc") => "enc.nvidia",
        _ when name.Contains("qsv") => "enc.intel",
        _ when name.Contains("amf") => "enc.amd",
        _ when name.EndsWith("_mf") => "enc.windows",
        _ => "enc.soft",
    };

    /// <summary>
    /// Encodes 0.4 s of a 1280×720 test pattern at 25 fps (10 frames) into the null muxer. Exit
    /// code 0 means the encoder works.
    /// </summary>
    private static bool Works(string[] args)
    {
        try
        {
            var psi = new System.Diagnostics.ProcessStartInfo(Probe.FfmpegExe)
            {
                UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true, CreateNoWindow = true,
            };
            foreach (var a in new[] { "-hide_banner", "-loglevel", "error",
                "-f", "lavfi", "-i", "testsrc2=size=1280x720:rate=25:duration=0.4", })
                psi.ArgumentList.Add(a);
            foreach (var a in args) psi.ArgumentList.Add(a);
            foreach (var a in new[] { "-f", "null", "-" }) psi.ArgumentList.Add(a);
            using var p = System.Diagnostics.Process.Start(psi)!;
            // Draining stderr while ffmpeg runs keeps a full pipe from stalling it.
            var err = p.StandardError.ReadToEndAsync();
            // After 20 seconds the whole process tree is killed and the candidate counts as
            // failed.
            if (!p.WaitForExit(20000)) { try { p.Kill(true); } catch { } return false; }
            err.Wait(2000);
            return p.ExitCode == 0;
        }
        catch { return false; }
    }
}
