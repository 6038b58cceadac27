/*
 * Runs the command-line self-test jobs with argument arrays shaped like a real command line, then
 * reads back the text report each job writes and checks its lines.
 */
using SolleBex.Core;

namespace SolleBex.Tests;

// The command-line jobs: each writes what it found to a report.
public class SelfTestTests
{
    [Fact]
    public async Task MbTestPassesAllItsChecks()
    {
        var report = Path.Combine(Films.Folder(), "mb.txt");

        // The report path comes right after the flag, and the report's last line must say every
        // check passed.
        await SelfTest.MbTest(["--mbtest", report]);

        Assert.EndsWith("ALL PASSED", File.ReadAllText(report).TrimEnd());
    }

    [Fact]
    public async Task RunConvertsAFilmWithItsFlags()
    {
        var dir = Films.Folder();
        var film = Films.Make(Path.Combine(dir, "in", "Concert.mkv"), ["dts"], seconds: 6, subs: true, chapterEvery: 2);
        var srt = Path.Combine(dir, "ara.srt");
        File.WriteAllText(srt, "1\n00:00:01,000 --> 00:00:02,000\nمرحبا\n");
        var outDir = Path.Combine(dir, "out");
        Directory.CreateDirectory(outDir);
        var report = Path.Combine(dir, "run.txt");

        // Chapters are semicolon-separated start:title pairs. The report keeps "Song: One" whole,
        // so only the first colon splits a pair.
        await SelfTest.Run(["--run", report, film, "--out", outDir, "--subs", srt, "--conv", "0:ac3:2",
            "--chapters", "0:Intro;3.5:Song: One", "--leave-at", "0.5"]);

        var said = File.ReadAllText(report);
        Assert.Contains("result: ok=True", said);
        Assert.Contains("chapters after: 0 Intro | 3.5 Song: One", said);
        Assert.Contains("chapters in the new file: 2", said);
        // Matching only after "new: " makes the check apply to the converted file's streams rather
        // than the source's.
        Assert.Matches(@"#\d+ audio ac3 2ch lang=eng", said[said.IndexOf("new: ", StringComparison.Ordinal)..]);
        Assert.Matches(@"#\d+ subtitle \w+ lang=ara title=العربية DEFAULT", said);
        // The text after the first "path=" must begin with the output folder, so the film was
        // written there.
        Assert.StartsWith(outDir, said.Split("path=")[1]);
    }
}
