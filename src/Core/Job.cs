namespace SolleBex.Core;

/// What one convert pass produces, frozen at queue time: the recipe cannot
/// drift with later edits.
public sealed class Job
{
    /// The file's facts when the job was queued.
    public required FileFacts F { get; init; }

    /// <summary>
    /// Together with F.Vc1Fix this picks the lane in Batch.LaneOf.
    /// </summary>
    public Need Need { get; init; }

    public List<SubEdit>? Subs { get; init; }
    public List<AudioEdit>? Audio { get; init; }
    public VideoEdit? Video { get; init; }

    public List<ChapterMark>? Marks { get; init; }

    /// <summary>
    /// Chapters are written unless this is set false.
    /// </summary>
    public bool Chapters { get; init; } = true;
    public string? OutDir { get; init; }
    public string? BaseName { get; init; }
    public string? Format { get; init; }  // one of Box.Kinds

    /// Bytes. >0 splits the output into parts.
    public double Limit { get; init; }

    public List<Part>? Parts { get; init; }

    public Leaving? Leave { get; init; }

    public Action? Joining { get; init; }
}

public sealed class Part
{
    public string Path { get; set; } = "";

    /// Seconds of film the part holds: the parts' spans add up to where the next one starts.
    /// 0 = still being written.
    public double Upto { get; set; }
}

public sealed class Leaving
{
    /// <summary>
    /// Volatile so a change made on another thread is seen without a lock.
    /// </summary>
    public volatile bool Keep;
    public List<Part> Parts { get; set; } = [];
}
