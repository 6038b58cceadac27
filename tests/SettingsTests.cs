/*
 * Checks that settings and the saved work queue survive a round trip to disk, and that loading
 * repairs bad or out-of-range values. Also checks how the TV's playable formats decide which sound
 * codec and bitrate get made. The settings tests point XDG_DATA_HOME at a fresh folder while they
 * run and put the old value back afterwards.
 */
using SolleBex.Core;

namespace SolleBex.Tests;

public class SettingsTests
{
    // Settings live under the local application data folder, which .NET reads from XDG_DATA_HOME here.
    static T InTempHome<T>(Func<string, T> run)
    {
        // The old value is kept so the finally block can restore it even when the body throws,
        // which leaves later tests with the real environment.
        var was = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        var home = Films.Folder();
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
        // The body receives the path where the settings file should appear inside the temporary
        // home.
        try { return run(Path.Combine(home, "SolleBex", "settings.json")); }
        finally { Environment.SetEnvironmentVariable("XDG_DATA_HOME", was); }
    }

    [Fact]
    public void SettingsSaveAndLoadBack() => InTempHome(file =>
    {
        var s = new Settings { Codec = "eac3", Kbps = 1536, KeepOriginal = false, Quality = 70, TvDts = true,
            TvAtmos = false, TvName = "Den", TvModel = "OLED55C4ZSC" };
        Assert.True(s.Save());
        Assert.True(File.Exists(file));
        var back = Settings.Load();
        Assert.True(back.Same(s));
        // The tuple confirms that the TV name, model and bitrate came back exactly as saved.
        Assert.Equal(("Den", "OLED55C4ZSC", 1536), (back.TvName, back.TvModel, back.Kbps));
        return 0;
    });

    [Fact]
    public void LoadBringsValuesIntoRangeAndFallsBackToDefaults() => InTempHome(file =>
    {
        var def = new Settings();
        // With no file on disk, Load returns the defaults instead of failing.
        Assert.True(Settings.Load().Same(def));   // no file yet
        Directory.CreateDirectory(Path.GetDirectoryName(file)!);
        (string Json, string Codec, int Kbps, int Quality)[] cases =
        [
            ("""{"Codec":"dts","Kbps":1024,"Quality":55}""", "ac3", 640, 100),
            ("""{"Codec":"eac3","Kbps":448,"Quality":60}""", "eac3", 1024, 60),
            ("""{"Codec":"ac3","Kbps":448,"Quality":80}""", "ac3", 448, 80),
            ("{not json", "ac3", 640, 100),
        ];
        // Each case writes raw JSON and expects the loaded values to be corrected. dts becomes
        // ac3, its 1024 kbps is cut to 640, and quality 55 goes to 100. eac3 at 448 is raised to
        // 1024 while quality 60 stays. A valid ac3 row is kept as is. Unparsable text gives the
        // defaults.
        foreach (var c in cases)
        {
            File.WriteAllText(file, c.Json);
            var s = Settings.Load();
            Assert.Equal((c.Codec, c.Kbps, c.Quality), (s.Codec, s.Kbps, s.Quality));
        }
        return 0;
    });

    // What gets made for a TV, and at what rate.
    [Fact]
    public void SoundMadeFollowsTheTv()
    {
        var ac3 = new Settings();
        // The defaults make ac3 at 640 kbps for 8 channels and 448 for stereo. The track name for
        // 8 channels is still "Dolby Digital 5.1".
        Assert.Equal(("ac3", 640, 448, "Dolby Digital 5.1"), (ac3.Made, ac3.RateFor(8), ac3.RateFor(2), ac3.TrackName(8)));
        var plus = new Settings { Codec = "eac3", Kbps = 1536 };
        // eac3 uses the configured 1536 for multichannel but 640 for stereo.
        Assert.Equal(("eac3", 1536, 640), (plus.Made, plus.RateFor(6), plus.RateFor(2)));
        // the chosen codec unplayable: the other one, at its own rates
        var swap = new Settings { Codec = "eac3", TvEac3 = false };
        Assert.Equal(("ac3", 640, 256, "Dolby Digital 2.0"), (swap.Made, swap.RateFor(6), swap.RateFor(2), swap.TrackName(2)));
        // With neither Dolby codec playable, the fallback is aac at 384 kbps.
        var none = new Settings { TvAc3 = false, TvEac3 = false };
        Assert.Equal(("aac", 384, "AAC 5.1"), (none.Made, none.RateFor(6), none.TrackName(6)));
        // Fills("aac") is true when aac is what gets made, and false for the default ac3 TV.
        Assert.True(none.Unplayable("ac3") && none.Fills("aac") && !ac3.Fills("aac"));
        // The default TV cannot play dts or mlp but can play flac.
        Assert.True(ac3.Unplayable("dts") && ac3.Unplayable("mlp") && !ac3.Unplayable("flac"));
    }

    [Fact]
    public void QueueSavedAndRestored()
    {
        var home = Path.Combine(Films.Folder(), "home");
        var logged = new List<string>();
        // Reading before anything was written gives null and logs nothing.
        Assert.Null(SavedQueue.Read(home, logged.Add));
        var q = new SavedQueue
        {
            Out = "/films/out", There = true, Saved = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc),
            Films =
            [
                new SavedFilm { Path = "/films/a.mkv", RelDir = "a", Chapters = false, Format = "mp4",
                    Marks = [new ChapterMark { Start = 1.5, Title = "One" }],
                    Audio = [new AudioEdit { Source = 1, Codec = "dts", To = "ac3", AddAfter = true }],
                    Subs = [new SubEdit { Source = 2, Codec = "subrip", Lang = "eng", Forced = true }],
                    Video = new VideoEdit { Height = 720 }, Parts = [new Part { Path = "/films/a.1.mkv", Upto = 60 }],
                    DoneTitles = ["00001"], TitleAt = "00002", Pct = 42.5 },
                new SavedFilm { Path = "/films/disc", Disc = true, Titles = ["00001", "00002"] },
            ],
        };
        q.Write(home);
        // After Write only the queue file remains, so nothing used while writing is left beside
        // it.
        Assert.Equal([SavedQueue.FileIn(home)], Directory.GetFiles(home));   // no half-written sibling left

        var back = SavedQueue.Read(home, logged.Add)!;
        Assert.Equal((q.Out, q.There, q.Saved), (back.Out, back.There, back.Saved));
        var a = back.Films[0];
        Assert.Equal(("/films/a.mkv", "a", false, "mp4", 42.5, "00002"), (a.Path, a.RelDir, a.Chapters, a.Format, a.Pct, a.TitleAt));
        Assert.True(ChapterMark.Same(q.Films[0].Marks, a.Marks));
        Assert.Equal((1, "dts", "ac3", true), (a.Audio[0].Source, a.Audio[0].Codec, a.Audio[0].To, a.Audio[0].AddAfter));
        Assert.Equal((2, "subrip", "eng", true), (a.Subs[0].Source, a.Subs[0].Codec, a.Subs[0].Lang, a.Subs[0].Forced));
        Assert.Equal((720, "/films/a.1.mkv", 60.0), (a.Video.Height, a.Parts[0].Path, a.Parts[0].Upto));
        Assert.Equal(["00001"], a.DoneTitles);
        Assert.True(back.Films[1].Disc);
        Assert.Equal(["00001", "00002"], back.Films[1].Titles);
        // A clean read of a good file must not log anything.
        Assert.Empty(logged);

        File.WriteAllText(SavedQueue.FileIn(home), "{broken");
        // A corrupt queue file reads as null and logs exactly one message instead of throwing.
        Assert.Null(SavedQueue.Read(home, logged.Add));
        Assert.Single(logged);
        SavedQueue.Forget(home);
        Assert.False(File.Exists(SavedQueue.FileIn(home)));
        SavedQueue.Forget(home);   // nothing left to forget: no throw
    }
}
