/*
 * Builds PNG screenshots of WPF elements and the fixed sample data shown in them while they are
 * captured. Save renders one element at its own size; SaveOver renders a dialog over a dimmed
 * window. Both fill the app's "Bg" brush first and mirror elements that flow right to left
 * together with their parent. The data methods build discs, films and concert releases in memory.
 * Disc puts the main title first, which FilmOfDisc reads back as Titles[0].
 */
using System.IO;
using SolleBex.Core;
using Win = System.Windows;
using SW = System.Windows.Controls;
using M = System.Windows.Media;
using MI = System.Windows.Media.Imaging;

namespace SolleBex.Ui;

/// <summary>Off unless <c>Out</c> names where a screenshot goes. Renders
/// windows to PNG files and supplies sample data to show in them.</summary>
public static class DevShots
{
    /// <summary>
    /// Capturing is on only while Out is non-empty; both fields start empty, so it starts off.
    /// </summary>
    public static bool On => Out.Length > 0;
    public static string Mode = "";
    public static string Out = "";

    /// <summary>Render the element at its actual size and write a PNG.</summary>
    public static void Save(Win.FrameworkElement el, string path)
    {
        // Layout is brought up to date first so that ActualWidth and ActualHeight are current
        // before they are read.
        el.UpdateLayout();
        // Sizes are rounded up and kept at least 1, so a width of 640.4 gives 641 pixels and a
        // collapsed element of width 0 still gives a 1-pixel bitmap.
        int w = Math.Max(1, (int)Math.Ceiling(el.ActualWidth));
        int h = Math.Max(1, (int)Math.Ceiling(el.ActualHeight));
        // At 96 DPI one device-independent unit is one pixel, so the bitmap matches the element's
        // layout size.
        var rtb = new MI.RenderTargetBitmap(w, h, 96, 96, M.PixelFormats.Pbgra32);
        var dv = new M.DrawingVisual();
        bool rtl = el.FlowDirection == Win.FlowDirection.RightToLeft
                   && Win.Media.VisualTreeHelper.GetParent(el) is Win.FrameworkElement { FlowDirection: Win.FlowDirection.RightToLeft };
        // Filled with the app background first; an element that is right to
        // left along with its parent is drawn flipped.
        using (var dc = dv.RenderOpen())
        {
            dc.DrawRectangle(Win.Application.Current.Resources["Bg"] as M.Brush, null, new Win.Rect(0, 0, w, h));
            // The matrix maps each x to w − x; with w = 800, a point at 10 lands at 790. Pop after
            // the draw keeps the flip off anything drawn later.
            if (rtl) dc.PushTransform(new M.MatrixTransform(-1, 0, 0, 1, w, 0));
            dc.DrawRectangle(new M.VisualBrush(el), null, new Win.Rect(0, 0, w, h));
            if (rtl) dc.Pop();
        }
        rtb.Render(dv);

        var enc = new MI.PngBitmapEncoder();
        enc.Frames.Add(MI.BitmapFrame.Create(rtb));
        // File.Create replaces any file already at the path; the stream is disposed when the
        // method returns, after the encoder has written.
        using var fs = File.Create(path);
        enc.Save(fs);
    }

    /// <summary>The dialog centred over the window, with the window dimmed
    /// behind it.</summary>
    public static void SaveOver(Win.FrameworkElement under, Win.FrameworkElement over, string path)
    {
        // Mirrors within r alone: x maps to 2·r.X + r.Width − x. With r.X = 100 and width 400, 100
        // goes to 500 and 500 to 100, so the element stays inside its rectangle.
        static void Draw(M.DrawingContext dc, Win.FrameworkElement el, Win.Rect r)
        {
            bool rtl = el.FlowDirection == Win.FlowDirection.RightToLeft
                       && Win.Media.VisualTreeHelper.GetParent(el) is Win.FrameworkElement { FlowDirection: Win.FlowDirection.RightToLeft };
            if (rtl) dc.PushTransform(new M.MatrixTransform(-1, 0, 0, 1, 2 * r.X + r.Width, 0));
            dc.DrawRectangle(new M.VisualBrush(el), null, r);
            if (rtl) dc.Pop();
        }

        // Both elements need current layout, because the bitmap takes the window's size and the
        // dialog is placed by its own size.
        under.UpdateLayout();
        over.UpdateLayout();
        int w = Math.Max(1, (int)Math.Ceiling(under.ActualWidth));
        int h = Math.Max(1, (int)Math.Ceiling(under.ActualHeight));
        double ow = over.ActualWidth, oh = over.ActualHeight;
        var rtb = new MI.RenderTargetBitmap(w, h, 96, 96, M.PixelFormats.Pbgra32);
        var dv = new M.DrawingVisual();
        using (var dc = dv.RenderOpen())
        {
            // Order matters: background, then window, then the dim layer, then the dialog last, so
            // only the window is darkened.
            dc.DrawRectangle(Win.Application.Current.Resources["Bg"] as M.Brush, null, new Win.Rect(0, 0, w, h));
            Draw(dc, under, new Win.Rect(0, 0, w, h));
            // Alpha 0x55 is 85 of 255, about a third black over the window.
            dc.DrawRectangle(new M.SolidColorBrush(M.Color.FromArgb(0x55, 0, 0, 0)), null, new Win.Rect(0, 0, w, h));
            // With w = 1200 and ow = 500 the dialog starts at x = 350. The top is held at 0 for a
            // dialog taller than the window, but the left is not clamped, so a wider dialog starts
            // at a negative x.
            Draw(dc, over, new Win.Rect((w - ow) / 2, Math.Max(0, (h - oh) / 2), ow, oh));
        }
        rtb.Render(dv);

        var enc = new MI.PngBitmapEncoder();
        enc.Frames.Add(MI.BitmapFrame.Create(rtb));
        using var fs = File.Create(path);
        enc.Save(fs);
    }

    /// <summary>A sample Blu-ray: a long main title with chapters, three
    /// audio tracks and two subtitle tracks, and three short extras.</summary>
    public static DiscInfo Disc()
    {
        // Fourteen chapter starts 540 s apart: 0, 540, … 7020, all within the 7593 s title.
        var main = new DiscTitle
        {
            Id = "00001", Main = true, Seconds = 7593, Bytes = 27985133568, VideoCodec = "h264",
            Chapters = Enumerable.Range(0, 14).Select(i => i * 540.0).ToList(),
            Audio =
            {
                new DiscTrack(4352, "dts", "eng", 6),
                new DiscTrack(4353, "ac3", "eng", 6),
                new DiscTrack(4354, "dts", "rus", 6),
            },
            Subs =
            {
                new DiscTrack(4608, "hdmv_pgs_subtitle", "eng", 0),
                new DiscTrack(4609, "hdmv_pgs_subtitle", "rus", 0),
            },
        };
        // The main title goes into Titles first, ahead of the extras added below.
        var d = new DiscInfo
        {
            Kind = "bluray", Root = @"\\NAS\Multimedia\Video\Movies\Paper Kites Over Harbor Street", Name = "Paper Kites Over Harbor Street",
            Titles = { main },
        };
        (string, double, long)[] more =
        [
            ("00015", 1256, 906436608), ("00018", 599, 427603968), ("00002", 380, 273616896),
        ];
        // Each extra gets one chapter at 0, MPEG-2 video and two stereo AC-3 tracks.
        foreach (var (id, s, b) in more)
            d.Titles.Add(new DiscTitle
            {
                Id = id, Seconds = s, Bytes = b, VideoCodec = "mpeg2", Chapters = { 0 },
                Audio = { new DiscTrack(4352, "ac3", "rus", 2), new DiscTrack(4353, "ac3", "eng", 2) },
            });
        return d;
    }

    /// <summary>
    /// Uses the first title for size, title and chapters, so it expects Disc's ordering. Duration
    /// 7593 equals the main title's Seconds. The last StreamFacts values repeat the 4352–4609
    /// numbers of the disc's tracks, and the video carries 4113.
    /// </summary>
    public static FileFacts FilmOfDisc(DiscInfo d) => new()
    {
        Path = d.Root, Format = "mpegts", Duration = 7593, Size = d.Titles[0].Bytes,
        Disc = d, Title = d.Titles[0],
        Chapters = d.Titles[0].Chapters,
        Input = new(),
        Streams =
        [
            new StreamFacts(0, "video", "h264", "", 0, "", "", "", false, false, false, 4113),
            new StreamFacts(1, "audio", "dts", "DTS-HD MA", 6, "", "eng", "", false, false, false, 4352),
            new StreamFacts(2, "audio", "ac3", "", 6, "", "eng", "", false, false, false, 4353),
            new StreamFacts(3, "audio", "dts", "", 6, "", "rus", "", false, false, false, 4354),
            new StreamFacts(4, "subtitle", "hdmv_pgs_subtitle", "", 0, "", "eng", "", false, false, false, 4608),
            new StreamFacts(5, "subtitle", "hdmv_pgs_subtitle", "", 0, "", "rus", "", false, false, false, 4609),
        ],
    };

    /// <summary>A film with most of what a film can have: SDR or Dolby Vision
    /// HDR video, Atmos, lossless and commentary audio, and a full sub set.</summary>
    public static FileFacts RichFilm(bool sdr, List<ChapterMark>? marks = null)
    {
        // True picks 1080p H.264 at 25 fps. False picks 2160p 10-bit HEVC with SMPTE ST 2084
        // transfer, Dolby Vision and a 24000/1001 frame rate.
        var video = sdr
            ? new StreamFacts(0, "video", "h264", "High", 0, "", "", "", false, false, false, -1, "tt") { Width = 1920, Height = 1080, Sar = "1:1", Dar = "16:9", Fps = 25, PixFmt = "yuv420p", BitRate = 18_400_000 }
            : new StreamFacts(0, "video", "hevc", "Main 10", 0, "", "", "", false, false, false, -1, "", 10) { Width = 3840, Height = 2160, Sar = "1:1", Dar = "16:9", Fps = 23.976023976023978, PixFmt = "yuv420p10le", Transfer = "smpte2084", Dovi = true, BitRate = 58_300_000 };
        // A null marks argument becomes an empty collection, so Marks is never null here.
        return new()
        {
            Path = @"\\NAS\Multimedia\Movies\Seven Lanterns West (1987).mkv",
            Format = "matroska,webm", Duration = 6960, Size = 55_834_574_848,
            Streams =
            [
                video,
                new StreamFacts(1, "audio", "truehd", "Dolby TrueHD + Dolby Atmos", 8, "7.1", "eng", "", false, true, false, -1, "", 24) { SampleRate = 48000, BitRate = 4_420_000 },
                new StreamFacts(2, "audio", "dts", "DTS-HD MA", 6, "5.1(side)", "fre", "", false, false, false, -1, "", 24) { SampleRate = 48000, BitRate = 2_016_000 },
                new StreamFacts(3, "audio", "ac3", "", 2, "stereo", "eng", "Commentary", false) { SampleRate = 48000, BitRate = 192_000 },
                new StreamFacts(4, "subtitle", "subrip", "", 0, "", "heb", "עברית", false, true) { Frames = 1245, Bytes = 61840 },
                new StreamFacts(5, "subtitle", "hdmv_pgs_subtitle", "", 0, "", "eng", "English", false) { Frames = 1630, Bytes = 28_311_552 },
                new StreamFacts(6, "subtitle", "ass", "", 0, "", "", "", false) { Frames = 980, Bytes = 112400 },
            ],
            Marks = marks ?? [],
        };
    }

    /// <summary>A concert rip's chapter lengths, with sample releases to
    /// compare them against.</summary>
    public static (List<MbRelease> Releases, Dictionary<string, List<MbMedium>> Media, List<double> RipLens, List<string> RipTags)
        Concert()
    {
        // The rip has 20 chapter lengths in seconds, more than the 15 names and 15 DVD lengths
        // below, so not every chapter has a matching track.
        var rip = new List<double> { 95, 262, 318, 241, 52, 287, 355, 199, 150, 124, 301, 226, 64, 412, 290, 245, 305, 330, 268, 180 };
        // Tags are numbered from 1, one per rip length, so there are 20 of them.
        var tags = rip.Select((_, i) => Words.T("ed.c.n", i + 1)).ToList();
        string[] names =
        [
            "Harbour Lights", "Paper Boats", "The Long Road North", "Salt and Silver", "Morning Ferry",
            "Lantern Song", "Seven Bridges", "Quiet Water", "Northern Gate", "Under the Crane",
            "Last Boat Home", "Tin Roof Rain", "Old Signal House", "Low Tide Waltz", "Goodnight, Harbour",
        ];
        double[] dvd = [260, 320, 243, 290, 351, 201, 276, 300, 229, 409, 293, 247, 303, 333, 265];
        // The first release's Id is kept in a constant because it is also the only key in the
        // media dictionary.
        const string main = "0b8f3c1e-5d2a-4e7b-9c61-2f4a8d7e1a01";
        var releases = new List<MbRelease>
        {
            new() { Id = main, Title = "Live at the Old Harbour", Artist = "The Lantern Choir", Date = "2011-05-02", Country = "GB",
                Media = { ("DVD-Video", 15), ("CD", 10) }, Tracks = 25, Score = 100, Live = true },
            new() { Id = "0b8f3c1e-5d2a-4e7b-9c61-2f4a8d7e1a02", Title = "Live at the Old Harbour", Artist = "The Lantern Choir",
                Date = "2012", Country = "DE", Media = { ("DVD-Video", 13) }, Tracks = 13, Score = 92, Live = true },
            new() { Id = "0b8f3c1e-5d2a-4e7b-9c61-2f4a8d7e1a03", Title = "Old Harbour (Deluxe Edition)", Artist = "The Lantern Choir", Date = "2010", Country = "XE",
                Media = { ("CD", 14) }, Tracks = 14, Score = 81 },
            new() { Id = "0b8f3c1e-5d2a-4e7b-9c61-2f4a8d7e1a04", Title = "הופעה בנמל הישן", Artist = "מקהלת הפנסים", Date = "2015", Country = "IL",
                Media = { ("CD", 9) }, Tracks = 9, Score = 74, Live = true },
        };
        // Only the first release has track lists; the other three have no entry. Its medium 1
        // pairs all 15 names with DVD lengths. Its medium 2 takes the first 10 names 6 s shorter,
        // so 260 becomes 254. This matches the release's 15 + 10 = 25 tracks.
        var media = new Dictionary<string, List<MbMedium>>
        {
            [main] =
            [
                new() { Pos = 1, Format = "DVD-Video", Tracks = names.Select((s, i) => new MbTrack(s, dvd[i])).ToList() },
                new() { Pos = 2, Format = "CD",        Tracks = names.Take(10).Select((s, i) => new MbTrack(s, dvd[i] - 6)).ToList() },
            ],
        };
        // Returned in the order of the named tuple elements: releases, media, rip lengths, tags.
        return (releases, media, rip, tags);
    }

    /// <summary>
    /// Video is VC-1 when vc1 is set and HEVC otherwise. A single 5.1 English audio track uses
    /// codecA.
    /// </summary>
    public static FileFacts Film(string name, string codecA = "dts", bool vc1 = false, params (string C, string Lang, string Title, bool Forced)[] subs)
    {
        var streams = new List<StreamFacts>
        {
            new(0, "video", vc1 ? "vc1" : "hevc", "", 0, "", "", "", false),
            new(1, "audio", codecA, "", 6, "5.1(side)", "eng", "", false, true),
        };
        // Subtitles are numbered after video 0 and audio 1, so two subs get indexes 2 and 3, and
        // none leaves only the first two streams.
        int k = 2;
        foreach (var s in subs) streams.Add(new StreamFacts(k++, "subtitle", s.C, "", 0, "", s.Lang, s.Title, false, s.Forced));
        // The name is added after the fixed folder, so it should include the file extension.
        return new() { Path = @"\\NAS\Multimedia\Movies\" + name, Format = "matroska,webm", Duration = 7200, Size = 30_064_771_072, Streams = streams };
    }
}
