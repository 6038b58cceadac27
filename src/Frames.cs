using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows.Media.Imaging;
using SolleBex.Core;

namespace SolleBex;

/// <summary>Single pictures out of a film, taken with ffmpeg.</summary>
public static class Frames
{
    /// <summary>
    /// The picture at <paramref name="seconds"/>, scaled to <paramref name="width"/>; null when ffmpeg gives none.
    /// Quick takes the key frame before that point instead of decoding up to it. A cancel kills ffmpeg and throws.
    /// </summary>
    public static async Task<BitmapSource?> At(FileFacts src, double seconds, CancellationToken ct, int width, bool quick)
    {
        if (src.Video is not { } v) return null;
        var si = new ProcessStartInfo(Probe.FfmpegExe)
        {
            UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, CreateNoWindow = true
        };
        var args = new List<string> { "-v", "error", "-ss", Math.Max(0, seconds).ToString("0.###", CultureInfo.InvariantCulture) };
        if (quick) args.Add("-noaccurate_seek");
        // A disc title is read through its own input arguments.
        args.AddRange(src.Input.Count > 0 ? src.Input : ["-i", src.Path]);
        args.AddRange(["-map", "0:" + v.Index.ToString(CultureInfo.InvariantCulture), "-frames:v", "1",
            "-vf", "scale=" + width.ToString(CultureInfo.InvariantCulture) + ":-2", "-f", "image2pipe", "-c:v", "png", "-"]);
        foreach (var a in args) si.ArgumentList.Add(a);
        using var p = Process.Start(si);
        if (p is null) return null;
        _ = p.StandardError.ReadToEndAsync();
        var png = new MemoryStream();
        try
        {
            await p.StandardOutput.BaseStream.CopyToAsync(png, ct);
            await p.WaitForExitAsync(ct);
        }
        catch (OperationCanceledException) { try { p.Kill(true); } catch { } throw; }
        if (png.Length == 0) return null;
        png.Position = 0;
        var bmp = new BitmapImage();
        bmp.BeginInit();
        bmp.CacheOption = BitmapCacheOption.OnLoad;
        bmp.StreamSource = png;
        bmp.EndInit();
        // Frozen, so it can be shown on the page thread whatever thread made it.
        bmp.Freeze();
        return bmp;
    }
}
