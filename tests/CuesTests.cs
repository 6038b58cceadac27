/*
 * Checks how Cues turns subtitle text into start times and lines. The cases are the self-test
 * report for a subtitle inside a film, an SRT in a code page, an ASS events section, and inputs
 * that give null instead of throwing.
 */
using System.Text;
using SolleBex.Core;
using SolleBex.Ui;

namespace SolleBex.Tests;

// The first lines of a subtitle, as the editor and the self-test's --cues show them.
public class CuesTests
{
    [Fact]
    public async Task ReadsTheFirstLinesOfASubtitleInTheFilm()
    {
        var dir = Films.Folder();
        var film = Films.Make(Path.Combine(dir, "film.mkv"), ["ac3"], subs: true);
        var report = Path.Combine(dir, "report.txt");

        // SelfTest.Run writes its report to the file named after --run, and the assertions then
        // read that file.
        await SelfTest.Run(["--run", report, film, "--cues"]);

        Assert.Contains("cues #2 subrip: 2 in ", File.ReadAllText(report));
        // Each cue shows its start to the whole second and its text, and cues are joined by " | ".
        Assert.EndsWith(": 00:00:00 Hello there | 00:00:02 Second line", File.ReadAllText(report).TrimEnd());
    }

    [Fact]
    public void ReadsAnSrtFileInItsLanguagesCodePage()
    {
        var srt = Path.Combine(Films.Folder(), "heb.srt");
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        File.WriteAllBytes(srt, Encoding.GetEncoding(1255).GetBytes("1\r\n00:01:12,000 --> 00:01:14,000\r\n<i>שלום</i>\r\nלכולם\r\n\r\n"));

        // The italic tags are dropped, the two text lines are joined by a newline, and the start
        // is cut to whole seconds.
        Assert.Equal([("00:01:12", "שלום\nלכולם")], Cues.FromFile(srt, "heb"));
    }

    [Fact]
    public void ReadsAssDialogueByItsFormatLine()
    {
        var ass = Path.Combine(Films.Folder(), "a.ass");
        File.WriteAllText(ass, "[Events]\nFormat: Layer, Start, End, Style, Name, MarginL, MarginR, MarginV, Effect, Text\n"
            + "Comment: 0,0:00:01.00,0:00:02.00,Default,,0,0,0,,not shown\n"
            + "Dialogue: 0,1:02:03.45,1:02:05.00,Default,,0,0,0,,{\\i1}Wait,{\\i0} one,\\Nmore\n");

        // The Comment line is skipped. Text is the last Format field, so its commas stay, override
        // tags in braces go, \N becomes a newline, and 1:02:03.45 shows as 01:02:03.
        Assert.Equal([("01:02:03", "Wait, one,\nmore")], Cues.FromFile(ass, "eng"));
    }

    [Fact]
    public async Task APictureSubtitleOrAFileThatFailsGivesNone()
    {
        var dir = Films.Folder();
        // A missing file, a .sup picture file and a film that does not exist all give null,
        // whatever the codec asked.
        Assert.Null(Cues.FromFile(Path.Combine(dir, "missing.srt"), "heb"));
        File.WriteAllBytes(Path.Combine(dir, "p.sup"), [0x50, 0x47]);
        Assert.Null(Cues.FromFile(Path.Combine(dir, "p.sup"), "eng"));
        var gone = new FileFacts { Path = Path.Combine(dir, "gone.mkv") };
        Assert.Null(await Cues.Read(gone, new SubEdit { Source = 0, Codec = "hdmv_pgs_subtitle" }));
        Assert.Null(await Cues.Read(gone, new SubEdit { Source = 0, Codec = "subrip" }));
    }
}
