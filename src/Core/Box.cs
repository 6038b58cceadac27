using System.IO;

namespace SolleBex.Core;

public static class Box
{
    /// <summary>
    /// Bare lower-case names. A choice is matched as spelled, so "m4v" or "MKV" is not taken as a
    /// known box here.
    /// </summary>
    public static readonly string[] Kinds = { "mkv", "mp4", "mov", "avi", "webm", "gif" };

    /// <summary>The extension a row lands in: its own
    /// <paramref name="choice"/> when that is a known box, else ".mkv" when
    /// the row is <see cref="Forced"/>, else its source's.</summary>
    public static string ExtOf(FileFacts f, Need need, VideoEdit v, string choice)
        => choice is not null && Kinds.Contains(choice) ? "." + choice
            : Forced(f, need, v) ? ".mkv" : Path.GetExtension(f.Path);

    /// <summary>The row's output must be made anew: a VC-1 encode or fix, an
    /// edit that encodes, a disc or drive source, or a chosen codec on a
    /// source whose box is not one of <see cref="Kinds"/>.</summary>
    public static bool Forced(FileFacts f, Need need, VideoEdit v)
        => need.HasFlag(Need.Vc1Encode) || f.Vc1Fix || v?.Encodes == true
            || f.Disc is not null || need.HasFlag(Need.FromDrive)
            || (v?.Codec is { Length: > 0 } && !Kinds.Contains(KindOf(Path.GetExtension(f.Path))));

    /// <summary>Same box, no matter how it is spelled (m4v == mp4).</summary>
    public static bool Same(string a, string b) => KindOf(a) == KindOf(b);

    public static bool IsMp4(string ext) => KindOf(ext) == "mp4";

    public static string KindOf(string ext)
    {
        // Strips any leading dots and lower-cases, then folds m4v into mp4: ".M4V" gives "mp4". An
        // empty ext gives "".
        string k = ext.TrimStart('.').ToLowerInvariant();
        return k == "m4v" ? "mp4" : k;
    }

    /// <summary>
    /// Only WebM gets mixed case; others show as spelled, so ".m4v" shows as "M4V", not "MP4".
    /// </summary>
    public static string Name(string ext)
        => KindOf(ext) == "webm" ? "WebM" : ext.TrimStart('.').ToUpperInvariant();

    /// <summary>The file changes box, leaving the source behind. Never so
    /// for a disc source.</summary>
    public static bool Changes(FileFacts f, string ext)
        => f.Disc is null && !Same(ext, Path.GetExtension(f.Path));

    /// <summary>Whether <paramref name="ext"/>'s output carries chapters.</summary>
    public static bool HoldsChapters(string ext)
        => KindOf(ext) is "mkv" or "mp4" or "mov" or "webm";

    /// <summary>Whether an mp4 output carries subtitle track <paramref name="x"/>:
    /// text always, an image track only as dvd_subtitle.</summary>
    public static bool Mp4Holds(SubEdit x) => x.IsText || x.Codec == "dvd_subtitle";

    /// <summary>Whether <paramref name="ext"/>'s output carries subtitle
    /// track <paramref name="x"/> at all: mkv everything, mp4 per
    /// <see cref="Mp4Holds"/>, mov and webm text only, avi and gif none.</summary>
    public static bool HoldsSub(string ext, SubEdit x) => KindOf(ext) switch
    {
        "mkv" => true,
        "mp4" => Mp4Holds(x),
        "mov" or "webm" => x.IsText,
        "avi" or "gif" => false,
        _ => true,
    };

    /// <summary>Whether <paramref name="ext"/>'s output carries subtitle
    /// tracks at all.</summary>
    public static bool HoldsSubs(string ext) => KindOf(ext) is not ("avi" or "gif");

    /// <summary>Whether kept sound track <paramref name="a"/> is made again:
    /// converted, or a DTS/TrueHD-like track the TV cannot play that gets
    /// a new track beside it.</summary>
    public static bool MadeAgain(AudioEdit a) => !a.Remove && (a.To.Length > 0 || a.AddDolby && !a.NoAdd);

    /// <summary>The video codings <paramref name="ext"/>'s output can be
    /// encoded to, the preferred one first; none for gif.</summary>
    public static string[] Codings(string ext) => KindOf(ext) switch
    {
        "avi" => new[] { "h264" },
        "webm" => new[] { "av1" },
        "mov" => new[] { "hevc", "h264" },
        "gif" => Array.Empty<string>(),
        "mkv" or "mp4" => new[] { "hevc", "h264", "av1" },
        _ => new[] { "hevc", "h264" },
    };

    /// <summary>Whether <paramref name="ext"/>'s output carries a video
    /// stream coded <paramref name="codec"/> as it is.</summary>
    private static bool HoldsVideo(string ext, string codec) => KindOf(ext) switch
    {
        "mkv" => true,
        "mp4" => codec is "h264" or "hevc" or "av1" or "mpeg4" or "mpeg2video" or "vp9",
        "mov" => codec is "h264" or "hevc" or "mpeg4" or "mpeg2video" or "prores" or "mjpeg",
        "avi" => codec is "h264" or "mpeg4" or "msmpeg4v3" or "mpeg2video" or "mjpeg",
        "webm" => codec is "vp8" or "vp9" or "av1",
        _ => true,
    };

    /// <summary>How a row's video is output as <paramref name="ext"/>: the
    /// target coding, or null for stream copy. A chosen codec the box lists
    /// is used when it differs from the source or an encode is needed;
    /// otherwise an encode, or a stream the box cannot carry, takes the
    /// box's first coding.</summary>
    public static string? VideoTo(FileFacts f, Need need, VideoEdit? v, string ext)
    {
        // Must precede the Codings lookup: gif lists no codings, so the empty check below would
        // turn a gif into a stream copy.
        if (KindOf(ext) == "gif") return "gif";
        // With no video stream src is "", so any listed choice differs from it and is returned.
        string src = f.Video?.Codec ?? "";
        string[] forms = Codings(ext);
        // Only gif has no codings and it returned above, so this just keeps forms[0] in range.
        if (forms.Length == 0) return null;
        string pick = v?.Codec ?? "";
        bool picked = pick.Length > 0 && forms.Contains(pick);
        bool encodes = need.HasFlag(Need.Vc1Encode) || f.Vc1Fix || v?.Encodes == true;
        // A choice equal to the source coding with no encode needed falls through, so a stream the
        // box carries is copied rather than re-encoded.
        if (picked && (pick != src || encodes)) return pick;
        if (encodes) return picked ? pick : forms[0];
        // Example: a vc1 source going to webm is not carried, so with no choice it becomes "av1".
        if (f.Video is not null && !HoldsVideo(ext, src)) return picked ? pick : forms[0];
        return null;
    }

    /// <summary>How a <paramref name="codec"/> audio stream must be written
    /// for <paramref name="ext"/>'s output: "" keeps it, else the encoder to
    /// use — ac3 for avi and mov, libopus for WebM; any other box keeps it.</summary>
    public static string AudioTo(string ext, string codec)
        => KindOf(ext) switch
        {
            "mov" => codec switch
            {
                "aac" or "ac3" or "mp3" or "eac3" or "alac"
                    or "pcm_s16le" or "pcm_s16be" or "pcm_s24le" or "pcm_s24be"
                    or "pcm_bluray" or "pcm_dvd" => "",
                _ => "ac3",
            },
            "avi" => codec is "mp3" or "ac3" or "mp2" or "pcm_s16le" ? "" : "ac3",
            "webm" => codec is "opus" or "vorbis" ? "" : "libopus",
            _ => "",
        };
}
