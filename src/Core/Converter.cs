namespace SolleBex.Core;

// Shell: issue "The conversion engine" writes the class.
public static class Converter
{
    public sealed record Result(bool Ok, string NewPath, string Error, List<string> Notes);

    public static bool PauseHolds => false;

    public static Task<Result> Fix(Job job, IProgress<double> progress, CancellationToken ct, Action<string> log)
        => throw new NotImplementedException();

    public static void PutDiscAside(DiscInfo d, Action<string> log) => throw new NotImplementedException();
}
