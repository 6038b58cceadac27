namespace SolleBex.Tests;
public class FilmsCheck
{
    [Fact]
    public async Task Made()
    {
        var p = Films.Make(Path.Combine(Films.Folder(), "a.mkv"), ["dts", "truehd"], 3, subs: true, chapterEvery: 1);
        var f = await SolleBex.Core.Probe.Read(p);
        Assert.NotNull(f);
        Assert.Equal(3, f!.Marks.Count);
        Assert.Contains(f.Streams, s => s.Codec == "truehd");
        Assert.Contains(f.Streams, s => s.Codec == "dts" && s.Channels == 6);
        Assert.Contains(f.Streams, s => s.Type == "subtitle");
    }
}
