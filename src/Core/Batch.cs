namespace SolleBex.Core;

/// Two lanes: io (remux, disc read) and gpu (re-encode, VC-1 fix). Per lane
/// jobs run serial. Rates learn from real completions via EMA.
public static class Batch
{
    public static double IoRate = 70_000_000;
    public static double GpuRate = 2.8;

    public static Lane LaneOf(FileFacts f, Need n) =>
        !n.HasFlag(Need.Vc1Encode) && !f.Vc1Fix ? Lane.Io : Lane.Gpu;

    public static double Estimate(FileFacts f, Need n, IEnumerable<DiscTitle>? titles = null)
    {
        var t = titles?.ToList();
        var bytes = t is { Count: > 0 } ? t.Sum(x => x.Bytes) : f.Size;
        var film = t is { Count: > 0 } ? t.Sum(x => x.Seconds) : f.Duration;
        // Rate floors keep the divisor above zero; estimates never drop below 30 s on gpu or 10 s
        // on io.
        return LaneOf(f, n) == Lane.Gpu
            ? Math.Max(30, film / Math.Max(0.2, GpuRate))
            : Math.Max(10, bytes / Math.Max(1e6, IoRate));
    }

    /// Fed back from real completions.
    public static void Seen(Lane lane, double bytes, double filmSeconds, double tookSeconds)
    {
        // Runs under 20 s are skipped so short jobs cannot swing the rate.
        if (tookSeconds < 20) return;
        // New samples weigh 0.4: rate 2.8, then 600 film seconds done in 200 gives 2.8*.6 + 3*.4 =
        // 2.88.
        if (lane == Lane.Gpu && filmSeconds > 0) GpuRate = GpuRate * .6 + filmSeconds / tookSeconds * .4;
        else if (lane == Lane.Io && bytes > 0) IoRate = IoRate * .6 + bytes / tookSeconds * .4;
    }

    /// <summary>
    /// Mode 1 allows one job, mode 2 any two, otherwise two on different lanes.
    /// </summary>
    public static bool CanStart(Lane lane, IReadOnlyCollection<Lane> running, int mode) => mode switch
    {
        1 => running.Count == 0,
        2 => running.Count < 2,
        _ => running.Count < 2 && !running.Contains(lane),
    };
}
