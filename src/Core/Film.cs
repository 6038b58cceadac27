using System.IO;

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
        foreach (var root in roots)
        {
            if (File.Exists(root))
            {
                if (FilmExt.Contains(Path.GetExtension(root))) yield return (root, false);
                continue;
            }
            if (!Directory.Exists(root)) continue;
            var stack = new Stack<string>();
            stack.Push(root);
            while (stack.Count > 0)
            {
                var dir = stack.Pop();
                // a disc rip folder is yielded as one entry and never entered, so its stream files
                // are not listed again as loose films.
                var rip = DiscInfo.RootOf(dir);
                if (rip != null)
                {
                    yield return (rip, true);
                    continue;
                }
                var files = Array.Empty<string>();
                var dirs = Array.Empty<string>();
                // a folder that cannot be listed counts as empty and the walk goes on; if
                // GetDirectories fails, the files already read are still yielded.
                try { files = Directory.GetFiles(dir); dirs = Directory.GetDirectories(dir); }
                catch { }
                foreach (var file in files.OrderBy(x => x, StringComparer.CurrentCultureIgnoreCase))
                {
                    if (!FilmExt.Contains(Path.GetExtension(file))) continue;
                    // the converter's own temporary working copies
                    if (Path.GetFileName(file).Contains(".miterex-tmp.", StringComparison.OrdinalIgnoreCase)) continue;
                    yield return (file, false);
                }
                // pushed in descending order so the stack pops subfolders back in ascending name
                // order, each subtree walked fully before its next sibling.
                foreach (var sub in dirs.OrderByDescending(x => x, StringComparer.CurrentCultureIgnoreCase))
                    if (!SkipDirs.Contains(Path.GetFileName(sub))) stack.Push(sub);
            }
        }
    }

    // throws OperationCanceledException when ct fires; any other failure reads as null
    public static async Task<FileFacts> One(string path, bool disc, CancellationToken ct)
    {
        try
        {
            // a file gone since the walk reads as null rather than throwing.
            if (!disc) return File.Exists(path) ? await Probe.Read(path, ct) : null;
            var info = await Task.Run(() => DiscInfo.Read(path), ct);
            var title = info?.MainTitle;
            // unlike Run, a locked disc reads as null here.
            if (info == null || title == null || info.Locked) return null;
            return await Probe.ReadTitle(info, title, ct);
        }
        catch (OperationCanceledException) { throw; }
        catch { return null; }
    }

    // four read at once, each reported as soon as it is read
    public static async Task Run(List<(string Path, bool Disc)> films, bool all,
        Action<FileFacts, Need> onFound, Action<int> onStep, CancellationToken ct)
    {
        using var gate = new SemaphoreSlim(4);
        var done = 0;
        await Task.WhenAll(films.Select(async film =>
        {
            // taken outside the try so a cancel while waiting never releases a slot it did not
            // get, and that film never reports a step.
            await gate.WaitAsync(ct);
            try
            {
                FileFacts facts = null;
                if (film.Disc)
                {
                    var info = await Task.Run(() => DiscInfo.Read(film.Path), ct);
                    var title = info?.MainTitle;
                    if (info != null && title != null)
                    {
                        // a locked disc has no title to read — it is still listed from
                        // the disc-level fields
                        facts = info.Locked
                            ? new FileFacts { Path = info.Root, Disc = info, Title = title, Size = title.Bytes }
                            : await Probe.ReadTitle(info, title, ct);
                    }
                }
                else
                {
                    facts = await Probe.Read(film.Path, ct);
                }
                var need = facts?.Needs() ?? Need.None;
                // with all set, every readable film is reported, even one needing nothing.
                if (facts != null && (all || need != Need.None)) onFound(facts, need);
            }
            catch (OperationCanceledException) { throw; }
            catch { }
            finally
            {
                gate.Release();
                // every film that got a slot steps once, found or not; each count is distinct, but
                // calls from parallel reads may arrive out of order.
                onStep(Interlocked.Increment(ref done));
            }
        }));
    }
}
