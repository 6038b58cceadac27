using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SolleBex.Core;

namespace SolleBex.Ui;

/// <summary>
/// The picture tab's preview: one moment of the film as it will come out, taken with ffmpeg the
/// way Probe runs it. When the picture is made again, the moment is encoded with the encoder and
/// level the conversion will use and read back, beside the same moment of the source.
/// </summary>
public static class Preview
{
    /// <summary>Made is what the new file shows; Orig is the source at the same size, or null when
    /// nothing is encoded; At is the moment in seconds.</summary>
    public sealed record Shot(BitmapSource Made, BitmapSource? Orig, double At);

    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    // HDR is turned to ordinary colours for the screen; ffmpeg's own tone mapping, through zscale.
    internal const string ToneMap = "zscale=t=linear:npl=100,format=gbrpf32le,zscale=p=bt709,tonemap=tonemap=hable:desat=0,zscale=t=bt709:m=bt709:r=tv,format=yuv420p";

    /// <summary>
    /// The moment at <paramref name="at"/>. With encode, it is scaled into height*16/9 × height
    /// (never up, even sides), one second of it is encoded with Encoder.Best() at the level, and the
    /// frame half a second in is read back; Orig is the source frame at that moment and the same
    /// size. Throws when ffmpeg gives no picture; a cancel kills ffmpeg and throws.
    /// </summary>
    public static async Task<Shot> Make(FileFacts f, bool hdr, bool encode, int height, int level, double at, CancellationToken ct)
    {
        var v = f.Video ?? throw new InvalidOperationException("no video");
        var input = f.Input.Count > 0 ? f.Input : new List<string> { "-i", f.Path };
        string map = "0:" + v.Index.ToString(Inv);
        if (!encode)
            return new Shot(await Grab(input, map, at, hdr ? ToneMap : null, ct), null, at);

        // The same fit as the editor's "size" line: the tighter side decides, rounded down to even.
        string? scale = null;
        if (height > 0 && v.Width > 0 && v.Height > 0 && (v.Width > height * 16 / 9 || v.Height > height))
        {
            double z = Math.Min((double)(height * 16 / 9) / v.Width, (double)height / v.Height);
            scale = "scale=" + ((int)(v.Width * z) / 2 * 2).ToString(Inv) + ":" + ((int)(v.Height * z) / 2 * 2).ToString(Inv);
        }
        string? Join(params string?[] parts) => parts.Any(p => p != null) ? string.Join(",", parts.Where(p => p != null)) : null;

        const double Into = 0.5;
        var orig = await Grab(input, map, at + Into, Join(scale, hdr ? ToneMap : null), ct);
        var enc = Encoder.Best();
        string clip = Path.Combine(Path.GetTempPath(), "sollebex-pv-" + Guid.NewGuid().ToString("N") + ".mkv");
        try
        {
            var args = new List<string> { "-v", "error", "-nostdin", "-y", "-ss", at.ToString("0.###", Inv) };
            args.AddRange(input);
            args.AddRange(["-map", map, "-t", "1", "-an", "-sn", "-dn"]);
            if (scale != null) args.AddRange(["-vf", scale]);
            args.AddRange(Encoder.ArgsFor(enc, level));
            args.Add(clip);
            await Run(args, ct);
            var made = await Grab(["-i", clip], "0:v:0", Into, hdr ? ToneMap : null, ct);
            return new Shot(made, orig, at);
        }
        finally { try { File.Delete(clip); } catch { } }
    }

    // One picture as PNG through the pipe, read into a frozen bitmap. Quick takes the key frame
    // before that point instead of decoding up to it.
    internal static async Task<BitmapSource> Grab(List<string> input, string map, double at, string? vf, CancellationToken ct, bool quick = false)
    {
        var args = new List<string> { "-v", "error", "-nostdin", "-ss", Math.Max(0, at).ToString("0.###", Inv) };
        if (quick) args.Add("-noaccurate_seek");
        args.AddRange(input);
        args.AddRange(["-map", map, "-frames:v", "1"]);
        if (vf != null) args.AddRange(["-vf", vf]);
        args.AddRange(["-f", "image2pipe", "-c:v", "png", "pipe:1"]);
        var png = await Run(args, ct);
        if (png.Length == 0) throw new InvalidOperationException("ffmpeg gave no picture");
        var bmp = new BitmapImage();
        bmp.BeginInit();
        bmp.CacheOption = BitmapCacheOption.OnLoad;
        bmp.StreamSource = new MemoryStream(png);
        bmp.EndInit();
        bmp.Freeze();
        return bmp;
    }

    // Runs ffmpeg as Probe does: both pipes drained, killed on cancel. A failed exit throws.
    internal static async Task<byte[]> Run(List<string> args, CancellationToken ct)
    {
        var si = new ProcessStartInfo(Probe.FfmpegExe)
        {
            UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, CreateNoWindow = true,
        };
        foreach (var a in args) si.ArgumentList.Add(a);
        using var p = Process.Start(si) ?? throw new InvalidOperationException("ffmpeg did not start");
        var output = new MemoryStream();
        var outTask = p.StandardOutput.BaseStream.CopyToAsync(output, ct);
        _ = p.StandardError.ReadToEndAsync(ct);
        try
        {
            await outTask;
            await p.WaitForExitAsync(ct);
        }
        catch (OperationCanceledException) { try { p.Kill(true); } catch { } throw; }
        if (p.ExitCode != 0) throw new InvalidOperationException("ffmpeg exit " + p.ExitCode.ToString(Inv));
        return output.ToArray();
    }

    /// <summary>
    /// The w×h part of the picture with the most detail (the largest sum of brightness steps between
    /// neighbouring pixels), where compression shows first.
    /// </summary>
    public static Int32Rect Busiest(BitmapSource img, int w, int h)
    {
        int W = img.PixelWidth, H = img.PixelHeight;
        w = Math.Min(w, W);
        h = Math.Min(h, H);
        var px = new byte[W * H * 4];
        new FormatConvertedBitmap(img, PixelFormats.Bgra32, null, 0).CopyPixels(px, W * 4, 0);
        int Luma(int x, int y) { int i = (y * W + x) * 4; return (px[i] * 29 + px[i + 1] * 150 + px[i + 2] * 77) >> 8; }
        // A summed table of the detail, so each candidate costs four look-ups.
        var sum = new long[(W + 1) * (H + 1)];
        for (int y = 0; y < H; y++)
        {
            long row = 0;
            for (int x = 0; x < W; x++)
            {
                int l = Luma(x, y);
                row += (x + 1 < W ? Math.Abs(Luma(x + 1, y) - l) : 0) + (y + 1 < H ? Math.Abs(Luma(x, y + 1) - l) : 0);
                sum[(y + 1) * (W + 1) + x + 1] = sum[y * (W + 1) + x + 1] + row;
            }
        }
        long Area(int x, int y) => sum[(y + h) * (W + 1) + x + w] - sum[y * (W + 1) + x + w] - sum[(y + h) * (W + 1) + x] + sum[y * (W + 1) + x];
        // Candidates every eighth of the part's size, and the far edges too.
        int sx = Math.Max(1, w / 8), sy = Math.Max(1, h / 8);
        var best = new Int32Rect(0, 0, w, h);
        long most = -1;
        for (int y = 0; ; y = Math.Min(y + sy, H - h))
        {
            for (int x = 0; ; x = Math.Min(x + sx, W - w))
            {
                long a = Area(x, y);
                if (a > most) { most = a; best = new Int32Rect(x, y, w, h); }
                if (x == W - w) break;
            }
            if (y == H - h) break;
        }
        return best;
    }
}
