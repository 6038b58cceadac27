using System.Globalization;
using System.Windows.Media.Imaging;
using SolleBex.Core;
using SolleBex.Ui;

namespace SolleBex;

/// <summary>Single pictures out of a film, taken with ffmpeg.</summary>
public static class Frames
{
    /// <summary>
    /// The picture at <paramref name="seconds"/>, scaled to <paramref name="width"/>; null for a film with no picture.
    /// Quick takes the key frame before that point instead of decoding up to it. A failure throws; a cancel kills
    /// ffmpeg and throws.
    /// </summary>
    public static async Task<BitmapSource?> At(FileFacts src, double seconds, CancellationToken ct, int width, bool quick)
        => src.Video is { } v
            // A disc title is read through its own input arguments.
            ? await Preview.Grab(src.Input.Count > 0 ? src.Input : ["-i", src.Path], "0:" + v.Index.ToString(CultureInfo.InvariantCulture),
                seconds, "scale=" + width.ToString(CultureInfo.InvariantCulture) + ":-2", ct, quick)
            : null;
}
