/*
 * Two init-only data holders: a release with score, track count and per-medium breakdown, and one
 * medium with its ordered tracks.
 */
namespace SolleBex.Core;

public sealed class MbRelease
{
    public string Id { get; init; } = "";
    public string Title { get; init; } = "";
    public string Artist { get; init; } = "";
    public string Date { get; init; } = "";
    /// <summary>
    /// Year is the first four characters of Date, so "1999-05-01" gives "1999"; a Date shorter than
    /// four characters gives "".
    /// </summary>
    public string Year => Date.Length >= 4 ? Date[..4] : "";
    public string Country { get; init; } = "";
    public int Tracks { get; init; }
    public int Score { get; init; }
    public bool Live { get; init; }
    /// <summary>The breakdown by medium (format, track count).</summary>
    public List<(string Format, int Tracks)> Media { get; init; } = [];
}
public sealed class MbMedium
{
    public int Pos { get; init; }
    public string Format { get; init; } = "";
    public string Title { get; init; } = "";
    public List<MbTrack> Tracks { get; init; } = [];
}
