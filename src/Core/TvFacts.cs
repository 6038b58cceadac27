namespace SolleBex.Core;

// What the TV itself can play, as far as we could tell. Each
// one is three answers: yes, no, or we do not know. None, the
// default, knows nothing.
public sealed record TvFacts(bool? Dts, bool? TrueHd, bool? Vc1, bool? Ac3, bool? Eac3, bool? Atmos)
{
    /// <summary>
    /// All unknown, so Apply leaves every mark as it is.
    /// </summary>
    public static readonly TvFacts None = new(null, null, null, null, null, null);
}
