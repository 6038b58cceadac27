/*
 * Holds what is known about one media source (container format, duration, size, streams, chapters,
 * tags and optional disc details) and derives from it the work that source needs. Stream helpers
 * filter Streams by their Type string, and Needs combines disc or drive origin with the audio and
 * VC-1 checks into one set of Need flags. ChapterMark copies and compares chapter lists.
 */
namespace SolleBex.Core;

/// <summary>
/// Everything that is known about one source when it is put into the list.
/// </summary>
public sealed class FileFacts
{
    public string Path { get; init; } = "";
    public string Format { get; init; } = "";

    /// <summary>Seconds and bytes.</summary>
    public double Duration { get; init; }
    public long Size { get; init; }

    public List<string> Input { get; init; } = new();
    public List<double> Chapters { get; init; } = new();

    public DiscInfo? Disc { get; init; }
    public DiscTitle? Title { get; init; }

    public List<StreamFacts> Streams { get; init; } = new();
    public List<ChapterMark> Marks { get; init; } = new();

    /// <summary>
    /// Keys compare case-insensitively, so TagOf finds a tag whatever case it was stored under.
    /// </summary>
    public Dictionary<string, string> Tags { get; init; } = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Returns copies, so edits to the returned list leave Marks unchanged.
    /// </summary>
    public List<ChapterMark> MarksNow() => Marks.Select(m => m.Copy()).ToList();
    /// <summary>
    /// Tries the keys in the order given and returns the first value that is non-empty after
    /// trimming. With keys ("title", "name"), a title of "  " and a name of "X", it returns "X".
    /// With no match it returns "".
    /// </summary>
    public string TagOf(params string[] keys) =>
        keys.Select(k => Tags.TryGetValue(k, out var v) ? v.Trim() : "").FirstOrDefault(v => v.Length > 0) ?? "";

    /// <summary>Chapters only travel to a disc, a re-encode or a file that keeps them.</summary>
    public bool HoldsChapters(bool encode) => encode || Disc != null || IsMatroska || IsMp4;

    public IEnumerable<StreamFacts> Audio => Streams.Where(s => s.Type == "audio");
    /// <summary>
    /// Each edit keeps the stream's Index as Source, so edits can be traced back to their stream.
    /// </summary>
    public List<SubEdit> SubsNow() => Streams.Where(s => s.Type == "subtitle")
        .Select(s => new SubEdit { Source = s.Index, Codec = s.Codec, Lang = s.Lang, Title = s.Title,
            Default = s.Default, Forced = s.Forced, Frames = s.Frames, Bytes = s.Bytes }).ToList();
    public List<AudioEdit> AudioNow() => Audio
        .Select(s => new AudioEdit { Source = s.Index, Codec = s.Codec, Channels = s.Channels,
            Bits = s.Bits, Lang = s.Lang, Title = s.Title, Default = s.Default, Forced = s.Forced,
            Profile = s.Profile, Layout = s.Layout, SampleRate = s.SampleRate, BitRate = s.BitRate }).ToList();
    /// <summary>
    /// Attached pictures are skipped, so this is the first video stream that is not an attached
    /// picture.
    /// </summary>
    public StreamFacts? Video => Streams.FirstOrDefault(s => s.Type == "video" && !s.AttachedPic);

    public bool IsMatroska => Format.Contains("matroska", StringComparison.OrdinalIgnoreCase);
    public bool IsTs => Format.Contains("mpegts", StringComparison.OrdinalIgnoreCase);
    public bool IsMp4 => Format.Contains("mp4", StringComparison.OrdinalIgnoreCase)
        || Format.Contains("mov", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Channel floor is min(6, max(2, heavy channels, or 2 if there is none)). An 8-channel heavy
    /// track needs 6 channels, and a stereo one needs 2.
    /// </summary>
    public bool HasDolby => Audio.Any(a => Settings.Now.Fills(a.Codec)
        && a.Channels >= Math.Min(6, Math.Max(2, HeavySound?.Channels ?? 2)));
    public StreamFacts? HeavySound => Audio.FirstOrDefault(a => Settings.Now.Unplayable(a.Codec));
    public bool HeavyAtmos => HeavySound?.Profile.Contains("Atmos", StringComparison.OrdinalIgnoreCase) == true;
    public bool Vc1 => Streams.Any(s => s.Type == "video" && !s.AttachedPic && s.Codec == "vc1");
    public bool Vc1Fix => Vc1 && !Settings.Now.TvVc1;
    public bool Interlaced => Streams.Any(s => s.Type == "video" && !s.AttachedPic
        && s.FieldOrder is "tt" or "bb" or "tb" or "bt");

    /// <summary>
    /// The work this file needs, read off its own streams.
    /// </summary>
    public Need Needs()
    {
        // Disc takes precedence over the drive check.
        var n = Disc != null ? Need.DiscToFile : Optical.IsOn(Path) ? Need.FromDrive : Need.None;
        var heavy = HeavySound;
        // Audio work is added only when there is a heavy track and no matching track passes
        // HasDolby. Any heavy codec other than dts, ac3 or eac3 gets TrueHdToDolby.
        if (heavy != null && !HasDolby)
            n |= heavy.Codec == "dts" ? Need.DtsToDolby : heavy.Codec is "ac3" or "eac3" ? Need.DolbyToOther : Need.TrueHdToDolby;
        if (Vc1Fix)
            n |= Need.Vc1Encode;
        return n;
    }
}

/// <summary>One chapter, in seconds from the start.</summary>
public sealed class ChapterMark
{
    public double Start { get; set; }
    public string Title { get; set; } = "";
    public ChapterMark Copy() => new() { Start = Start, Title = Title };
    /// <summary>
    /// Lists match only with equal counts, starts within 0.001 seconds and identical titles.
    /// </summary>
    public static bool Same(List<ChapterMark> a, List<ChapterMark> b) => a.Count == b.Count
        && a.Zip(b).All(p => Math.Abs(p.First.Start - p.Second.Start) < .001 && p.First.Title == p.Second.Title);
}
