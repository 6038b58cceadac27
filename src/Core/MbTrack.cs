using System.Net.Http;
using System.Net.Http.Headers;
namespace SolleBex.Core;

/// <summary>MusicBrainz の曲目（曲名, 秒数）。</summary>
public sealed record MbTrack(string Title, double Seconds);
