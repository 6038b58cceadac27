namespace SolleBex.Core;

/// <summary>A MusicBrainz track (title, seconds).</summary>
public sealed record MbTrack(string Title, double Seconds);
