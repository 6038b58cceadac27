using System.Runtime.CompilerServices;
using SolleBex.Core;
using SolleBex.Stubs;

namespace SolleBex.Tests;

// The MusicBrainz stand-in (stubs/musicbrainz) on a free loopback port. The address is set when the test
// assembly loads, before anything can touch MusicBrainz, which reads it once.
static class StandIn
{
    public static MusicBrainzStub Mb = null!;

    [ModuleInitializer]
    internal static void Start()
    {
        Mb = new MusicBrainzStub(MusicBrainzStub.FreePort());
        Environment.SetEnvironmentVariable("SOLLEBEX_MUSICBRAINZ", Mb.Api);
    }
}

// Search and Tracks against the stand-in. MusicBrainz keeps a 1.1 s gap between requests: one request a test.
public class MusicBrainzTests
{
    const string Harbour = "c0ffee00-0001-4000-8000-000000000001";

    [Fact]
    public async Task SearchFindsTheReleasesOfTheWords()
    {
        var got = await MusicBrainz.Search("Lantern Choir: harbour!");

        Assert.Null(got.Why);
        Assert.Equal([Harbour, "c0ffee00-0002-4000-8000-000000000002"], got.Value.Select(r => r.Id).Order());
        var live = got.Value.Single(r => r.Id == Harbour);
        Assert.Equal("The Lantern Choir & Friends", live.Artist);
        Assert.True(live.Live);
        Assert.Equal([("DVD-Video", 4), ("CD", 3)], live.Media);
        Assert.Equal(7, live.Tracks);
    }

    [Fact]
    public async Task TracksGivesTheMediaAndTracksOfARelease()
    {
        var got = await MusicBrainz.Tracks(Harbour);

        Assert.Null(got.Why);
        Assert.Equal(["DVD-Video", "CD"], got.Value.Select(m => m.Format));
        Assert.Equal(["Harbour Lights", "Paper Boats", "The Long Road North", "Salt and Silver"], got.Value[0].Tracks.Select(t => t.Title));
        // The third track has its name and length only on its recording.
        Assert.Equal(243, got.Value[0].Tracks[2].Seconds, 3);
        Assert.Equal(3, got.Value[1].Tracks.Count);
    }

    [Fact]
    public async Task TracksOfAReleaseNotThereIsGone()
    {
        var got = await MusicBrainz.Tracks("c0ffee00-0099-4000-8000-000000000099");

        Assert.Null(got.Value);
        Assert.Equal("mb.e.gone", got.Why);
    }
}
