using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SolleBex.Core;

// One saved per-film work-in-progress: the last-edited subtitle and audio edits,
// the chapter marks, and where a converting run stood when it stopped
public sealed class SavedFilm
{
    public string Path { get; set; } = "";
    public string RelDir { get; set; } = "";
    public List<Part> Parts { get; set; } = [];
    public bool Disc { get; set; }
    // whether the job kept chapter marks
    public bool Chapters { get; set; } = true;
    public List<ChapterMark> Marks { get; set; }
    public string Format { get; set; }
    public List<SubEdit> Subs { get; set; }
    public List<AudioEdit> Audio { get; set; }
    public VideoEdit Video { get; set; }
    public List<string> Titles { get; set; }
    // titles already written by the last stopped run
    public List<string> DoneTitles { get; set; } = [];
    // the title still to finish, and how far into it the last run reached
    public string TitleAt { get; set; } = "";
    public double Pct { get; set; }
}

public static class Scanner
{
    static readonly HashSet<string> FilmExt = new(StringComparer.OrdinalIgnoreCase)
        { ".mkv", ".mp4", ".m4v", ".m2ts", ".mts", ".ts", ".mov", ".avi", ".mpg", ".mpeg" };
    static readonly HashSet<string> SkipDirs = new(StringComparer.OrdinalIgnoreCase)
        { "_originals", "@Recycle", "#recycle", "@eaDir", ".@__thumb", "@__thumb",
          "@Recently-Snapshot", "#snapshot", "$RECYCLE.BIN", "System Volume Information",
          ".Trashes", "@Transcode" };

    public static IReadOnlyCollection<string> Exts => FilmExt;

    // walks the roots into file and disc work — files and folders in name order, a disc
    // rip yielded once as a whole, skip folders never entered
    public static IEnumerable<(string Path, bool Disc)> Films(IEnumerable<string> roots)
    {
        foreach (var Root in roots)
        {
            if (File.Exists(Root))
            {
                if (FilmExt.Contains(Path.GetExtension(Root))) yield return (Root, false);
                continue;
            }
            if (!Directory.Exists(Root)) continue;
            var Stack = new Stack<string>();
            Stack.Push(Root);
            while (Stack.Count > 0)
            {
                var D = Stack.Pop();
                // a disc rip folder is yielded as one entry and never entered, so its stream files
                // are not listed again as loose films.
                var Rip = DiscInfo.RootOf(D);
                if (Rip != null)
                {
                    yield return (Rip, true);
                    continue;
                }
                var Files = Array.Empty<string>();
                var Dirs = Array.Empty<string>();
                // a folder that cannot be listed counts as empty and the walk goes on; if
                // GetDirectories fails, the files already read are still yielded.
                try { Files = Directory.GetFiles(D); Dirs = Directory.GetDirectories(D); }
                catch { }
                foreach (var F in Files.OrderBy(X => X, StringComparer.CurrentCultureIgnoreCase))
                {
                    if (!FilmExt.Contains(Path.GetExtension(F))) continue;
                    // the converter's own temporary working copies
                    if (Path.GetFileName(F).Contains(".miterex-tmp.", StringComparison.OrdinalIgnoreCase)) continue;
                    yield return (F, false);
                }
                // pushed in descending order so the stack pops subfolders back in ascending name
                // order, each subtree walked fully before its next sibling.
                foreach (var Sub in Dirs.OrderByDescending(X => X, StringComparer.CurrentCultureIgnoreCase))
                    if (!SkipDirs.Contains(Path.GetFileName(Sub))) Stack.Push(Sub);
            }
        }
    }

    // throws OperationCanceledException when ct fires; any other failure reads as null
    public static async Task<FileFacts> One(string Path, bool Disc, CancellationToken ct)
    {
        try
        {
            // a file gone since the walk reads as null rather than throwing.
            if (!Disc) return File.Exists(Path) ? await Probe.Read(Path, ct) : null;
            var Info = await Task.Run(() => DiscInfo.Read(Path), ct);
            var T = Info?.MainTitle;
            // unlike Run, a locked disc reads as null here.
            if (Info == null || T == null || Info.Locked) return null;
            return await Probe.ReadTitle(Info, T, ct);
        }
        catch (OperationCanceledException) { throw; }
        catch { return null; }
    }

    // four read at once, each reported as soon as it is read
    public static async Task Run(List<(string Path, bool Disc)> Films, bool All,
        Action<FileFacts, Need> OnFound, Action<int> OnStep, CancellationToken ct)
    {
        using var Gate = new SemaphoreSlim(4);
        var Done = 0;
        await Task.WhenAll(Films.Select(async F =>
        {
            // taken outside the try so a cancel while waiting never releases a slot it did not
            // get, and that film never reports a step.
            await Gate.WaitAsync(ct);
            try
            {
                FileFacts Facts = null;
                if (F.Disc)
                {
                    var Info = await Task.Run(() => DiscInfo.Read(F.Path), ct);
                    var T = Info?.MainTitle;
                    if (Info != null && T != null)
                    {
                        // a locked disc has no title to read — it is still listed from
                        // the disc-level fields
                        Facts = Info.Locked
                            ? new FileFacts { Path = Info.Root, Disc = Info, Title = T, Size = T.Bytes }
                            : await Probe.ReadTitle(Info, T, ct);
                    }
                }
                else
                {
                    Facts = await Probe.Read(F.Path, ct);
                }
                var N = Facts?.Needs() ?? Need.None;
                // with All, every readable film is reported, even one needing nothing.
                if (Facts != null && (All || N != Need.None)) OnFound(Facts, N);
            }
            catch (OperationCanceledException) { throw; }
            catch { }
            finally
            {
                Gate.Release();
                // every film that got a slot steps once, found or not; each count is distinct, but
                // calls from parallel reads may arrive out of order.
                OnStep(Interlocked.Increment(ref Done));
            }
        }));
    }
}
