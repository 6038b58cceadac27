/*
 * Stages the main window with sample content chosen by DevShots.Mode, then produces one screenshot
 * or opens one dialog before shutting the application down. Shots fills the folder and output
 * boxes, the item list, the queue and the system meters for every mode except "main". It then
 * posts a ContextIdle callback that opens the dialog matching the mode, or saves the window
 * content to DevShots.Out, and calls Shutdown afterwards. ShotTips saves a PNG of the window with
 * three tooltips drawn over it. ShotFrame draws a small synthetic landscape bitmap whose size and
 * colours depend on whether its argument is even or odd.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using SolleBex.Core;
using SolleBex.Ui;

namespace SolleBex;

public partial class MainWindow : Window
{
   /// <summary>
   /// Runs in two phases: synchronous staging of the window, then a deferred callback that captures
   /// or opens a dialog. The mode "main" skips staging and, matching no dialog branch, ends in
   /// DevShots.Save.
   /// </summary>
   void Shots()
   {
      var mode = DevShots.Mode;
      if (mode != "main")
      {
         FolderBox.Text = @"\\NAS\Multimedia\Movies";
         total = 214;
         if (mode == "there") { SaveThere.IsChecked = true; OutBox.Text = @"D:\Films fixed"; }
         var disc = DevShots.Disc();
         // Only this disc-based item goes through WithDefaults, and it carries two Need flags at
         // once.
         items.Add(WithDefaults(new Item(DevShots.FilmOfDisc(disc), Need.DtsToDolby | Need.DiscToFile) { Status = Words.T("st.wait"), StatusBrush = (Brush)FindResource("Text2") }));
         items.Add(new Item(DevShots.Film("Seven Lanterns West (1987).mkv", "dts", subs: [("subrip", "heb", "עברית", true), ("hdmv_pgs_subtitle", "eng", "English", false)]), Need.DtsToDolby)
            { Format = "mp4", Status = Words.T("st.wait"), StatusBrush = (Brush)FindResource("Text2") });
         // A running item at 42 percent with a visible bar and Editable false, so the list shows
         // one job in progress beside two waiting ones.
         items.Add(new Item(DevShots.Film("The Iron Orchard (2001).mkv", "truehd"), Need.TrueHdToDolby)
            { Status = Words.T("st.run", 42), StatusBrush = (Brush)FindResource("Accent"), Pct = 42, BarVis = Visibility.Visible, Editable = false });
         if (mode == "qlive") { Height = 1020; Width = 1500; }
         // The queue panel is staged for these modes only; its argument is true only for "qend".
         if (mode is "queue" or "qpick" or "qlive" or "qend" or "tips" or "busy" or "toasts" or "qpause") ShotQueue(mode == "qend");
         if (mode == "busy") { Height = 1020; Width = 1500; }
         // The busy variant raises every figure. Memory is given in bytes: 29.8 * 1024^3 against
         // 32L << 30, which is 32 GiB. The second argument is true for queue, tips, qlive and
         // busy.
         Sys.Show(new(mode == "busy" ? 71 : 46, mode == "busy" ? 19 : 31, mode == "busy" ? 93 : 63, (long)((mode == "busy" ? 29.8 : 20.2) * (1024 * 1024 * 1024)), 32L << 30, 58, 16),
            mode is "queue" or "tips" or "qlive" or "busy");
         Sys.ShowGpu(new(mode == "busy" ? 64 : 9, mode == "busy" ? 58 : 0), "NVIDIA GeForce RTX 4070", mode is "queue" or "tips" or "qlive" or "busy");
         // The "there" mode shows drive D:, matching the D: output folder set for that mode.
         Sys.ShowDisk(mode == "there" ? "D:" : "Multimedia", (1288490188800L, 3999688294400L));
         // The U+200E left-to-right marks keep each size figure in order when the text is shown
         // right to left.
         if (mode == "busy") Sys.Advise(Words.T("sys.busy.t"), Words.T("sys.busy.mem", 93, "Google Chrome \u200E6.4 GB\u200E, Microsoft Edge \u200E2.1 GB\u200E, Docker Desktop \u200E1.8 GB\u200E"));
         // Pause is set before QRefresh so the refreshed queue already draws its paused state.
         if (mode == "qpause") { Pause.Set(true); QRefresh(); }
         if (mode == "qback")
         {
            Height = 1020; Width = 1500;
            // Three films restored from an earlier session; only the first has progress (39
            // percent).
            foreach (var (name, need, pct) in new[] {
               ("The Lantern Choir - Live at the Old Harbour.mkv", Need.DtsToDolby | Need.Vc1Encode, 39d),
               ("Seven Lanterns West Part II.mkv", Need.DtsToDolby, 0d), ("Copper Moon Avenue.mkv", Need.TrueHdToDolby, 0d) })
            {
               // The audio codec follows the need: "truehd" when TrueHdToDolby is set, otherwise
               // "dts"; the Vc1Encode flag is passed as the third argument.
               var it = new Item(DevShots.Film(name, need.HasFlag(Need.TrueHdToDolby) ? "truehd" : "dts", need.HasFlag(Need.Vc1Encode)), need);
               // The time estimate is scaled by the remaining fraction, so 39 percent done leaves
               // 0.61 of Batch.Estimate. Resume is set only when pct > 0, so the two fresh films
               // get none.
               var q = new QItem(it, Batch.LaneOf(it.Facts, it.Need), Batch.Estimate(it.Facts, it.Need) * (1 - pct / 100)) { Resume = pct > 0 ? new() { Pct = pct } : null };
               Paint(q);
               queue.Add(q);
            }
            // restored is set before QRefresh so the refresh sees the queue as restored; the toast
            // then reports the three films.
            restored = true; QRefresh();
            Toast.Show(Tone.Ok, Words.T("t.q.back"), Words.T("t.q.backx", 3));
         }
         // Marks every waiting queue entry as picked before refreshing the pick state.
         if (mode == "qpick") { foreach (var q in queue.Where(q => q.State == QState.Waiting)) q.Picked = true; PickRefresh(); }
         if (mode == "toasts") ShotToasts();
         // One final Refresh after all staging, so the window reflects every change above.
         Refresh();
      }
      // ContextIdle runs below render priority, so the staged content is laid out and drawn before
      // the capture or dialog.
      Dispatcher.BeginInvoke(() =>
      {
         if (mode == "connect") Connect.Ask(this, @"\\NAS\Multimedia", false);
         else if (mode == "langs") LangPicker.Show(this, ["heb", "eng", "rus"]);
         else if (mode == "settings") { SettingsWindow.ShotTab = "a"; SettingsWindow.Show(this, Settings.Now); }
         else if (mode == "setlang") { SettingsWindow.ShotTab = "lang"; SettingsWindow.Show(this, Settings.Now); }
         else if (mode == "setpic") { SettingsWindow.ShotTab = "v"; var tmp = Settings.Now.Copy(); tmp.Quality = 70; SettingsWindow.Show(this, tmp); }
         else if (mode is "setauto" or "setfind" or "setnodd" or "setman" or "setother" or "setbad")
         {
            var tmp = Settings.Now.Copy();
            SettingsWindow.ShotTab = "tv";
            // Three found screens are offered, and settings are built from the first of them.
            if (mode == "setauto") { SettingsWindow.ShotFound = [new("a", "[LG] webOS TV OLED77G66LW", "OLED77G66LW", 2026, true), new("b", "[LG] webOS TV QNED70B6T", "55QNED70B6T", 2026, false), new("c", "PC Monitor", "42LX3Q6LA", 2022, true)]; tmp = TvFind.Apply(tmp, SettingsWindow.ShotFound[0]); }
            if (mode == "setfind") SettingsWindow.ShotSearching = true;
            if (mode == "setnodd") { tmp = TvFind.Apply(tmp, new("a", "Living Room", "OLED65C66LA", 2026, true)); tmp.TvAc3 = false; }
            if (mode == "setman") { tmp = TvFind.Apply(tmp, TvFind.Of(new() { TvModel = TvFind.HandKey(true, 2023) })); tmp.TvDts = false; SettingsWindow.ShotHand = "done"; }
            if (mode == "setother") { tmp = TvFind.Apply(tmp, TvFind.Of(new() { TvModel = TvFind.Other })); SettingsWindow.ShotHand = "done"; }
            if (mode == "setbad") SettingsWindow.ShotHand = "bad";
            SettingsWindow.Show(this, tmp);
         }
         else if (mode is "help" or "helpcaps") HelpWindow.Show(this, mode == "helpcaps");
         else if (mode is "about" or "aboutopen") { AboutWindow.ShotOpen = mode == "aboutopen"; AboutWindow.Show(this); }
         else if (mode == "disc")
         {
            var d = DevShots.Disc();
            // The disc picker opens with titles 0 and 2 already chosen; "discbad" below opens it
            // with nothing chosen.
            DiscPick.Show(this, d, new() { Titles = { d.Titles[0].Id, d.Titles[2].Id } });
         }
         else if (mode == "discbad") DiscPick.Show(this, DevShots.Disc(), new());
         else if ((mode.Replace("tall", "") is "subs" or "edon" or "edch" or "subsbad" or "subsord" or "eda" or "edv" or "edord" or "edoff" or "edv4k" or "edfmt" or "edch0" or "edhelp" or "edtext" or "edfmthelp" or "edchpics" or "edchhelp" or "edchplay" or "edchseek" or "edchundo" or "edclosed" or "subsclosed"))
         {
            // A trailing "tall" only sets ShotTall and is then stripped, so "edchtall" behaves as
            // "edch" in a tall editor.
            FilmEditor.ShotTall = mode.EndsWith("tall", StringComparison.Ordinal);
            mode = mode.Replace("tall", "");
            var sdr = mode == "edv";
            // Chapters passed to RichFilm exist only for exactly "edch"; every other mode passes
            // null.
            var ch = mode == "edch" ? new List<ChapterMark> { new() { Start = 0, Title = "פתיחה" }, new() { Start = 754.2, Title = "הנסיעה הראשונה" }, new() { Start = 1820, Title = "Chapter 3" }, new() { Start = 3311.5, Title = "Chapter 4" }, new() { Start = 5102, Title = "Chapter 5" } } : null;
            var f = DevShots.RichFilm(sdr, ch);
            var ed = f.SubsNow();
            // In every editor mode, the third subtitle is marked for removal and an external
            // Arabic file is added. This relies on the film having at least three subtitle tracks.
            ed[2].Remove = true;
            ed.Add(new() { AddPath = @"\\NAS\Multimedia\Movies\Seven Lanterns West.ar.srt", Codec = "subrip", Lang = "ara", Title = "العربية", Bytes = 48213 });
            var aedit = f.AudioNow();
            if (mode == "eda") { aedit[1].To = "eac3"; aedit[1].Title = AudioEdit.NameOf("eac3", 6); }
            if (mode == "edoff") foreach (var ax in aedit.Where(x => x.Heavy)) ax.NoAdd = true;
            // "subsbad" gives a malformed language code and removes every audio track, leaving the
            // editor with inputs it should flag.
            if (mode == "subsbad") { ed[1].Lang = "en-x"; foreach (var ax in aedit) ax.Remove = true; }
            if (mode == "edord") (aedit[0], aedit[1]) = (aedit[1], aedit[0]);
            if (mode == "subsord")
            {
               (ed[0], ed[3]) = (ed[3], ed[0]);
            }
            var vedit = mode == "edv" ? new VideoEdit { Height = 720, Aspect = "2.39:1", Quality = 70 } : null;
            FilmEditor.ShotClosed = mode is "edclosed" or "subsclosed";
            // Page choice is checked in order. An "edfmt" prefix goes to Format, edv and edv4k to
            // Picture, the subtitle modes to Subs, and an "edch" prefix to Chapters. The rest
            // (edon, eda, edord, edoff, edhelp, edclosed) open on Sound.
            FilmEditor.ShotPage = mode.StartsWith("edfmt", StringComparison.Ordinal) ? FilmEditor.Page.Format
               : mode is "edv" or "edv4k" ? FilmEditor.Page.Picture : mode is "subs" or "subsbad" or "subsord" or "edtext" or "subsclosed" ? FilmEditor.Page.Subs : mode.StartsWith("edch", StringComparison.Ordinal) ? FilmEditor.Page.Chapters : FilmEditor.Page.Sound;
            FilmEditor.ShotHelp = mode is "edhelp" or "edchhelp" or "edfmthelp";
            FilmEditor.ShotPics = mode == "edchpics";
            FilmEditor.ShotPlay = mode is "edchplay" or "edchseek";
            ChapterPlay.ShotSeek = mode == "edchseek";
            FilmEditor.ShotUndo = mode == "edchundo";
            // "edch0" gives an empty chapter list, other "edch" modes a five-mark list, and all
            // other modes null.
            var chapters = mode == "edch0" ? [] : mode.StartsWith("edch", StringComparison.Ordinal) ? new List<ChapterMark> { new() { Start = 0, Title = "פתיחה" }, new() { Start = 754.2, Title = "הנסיעה הראשונה" }, new() { Start = 1820, Title = "בחזרה לעיר" }, new() { Start = 3311.5, Title = "Chapter 4" }, new() { Start = 5102, Title = "Chapter 5" } } : null;
            FilmEditor.ShotCues =
            [
               ("00:01:12", "בוא נצא לפני שיתחיל הגשם"),
               ("00:01:15", "אני מחכה לך ליד התחנה הישנה"),
               ("00:01:19", "כבר מאוחר. הרכבת האחרונה יצאה"),
               ("00:01:24", "אז נלך ברגל, זה לא רחוק"),
            ];
            if (mode == "edtext") FilmEditor.ShotText = true;
            // The mp4 format is forced only for exactly "edfmt", not for "edfmthelp".
            FilmEditor.Show(this, f, vedit, aedit, ed, chapters, myLangs, mode == "edfmt" ? "mp4" : null);
         }
         else if (mode is "mbpick" or "mbsync" or "mbdrag" or "mbdrop" or "mbplay" or "mbedit" or "mbtyped" or "mbresume")
         {
            // Sync is shown for every MusicBrainz mode except "mbpick" and "mbresume".
            MbPick.ShotSync = mode is not "mbpick" and not "mbresume";
            // The look is the text after "mb", for example "mbdrag" gives "drag". "mbsync" and
            // "mbpick" get an empty look.
            MbPick.ShotLook = mode.Length <= 2 || mode is "mbsync" or "mbpick" ? "" : mode[2..];
            var (rs, media, lens, times) = DevShots.Concert();
            // The editing modes get a different fifth time entry from the shared concert data.
            if (mode is "mbedit" or "mbtyped" or "mbresume") times[4] = "\uFEFF01:15:11:100(05)";
            MbPick.ShotReleases = rs;
            MbPick.ShotMedia = media;
            var starts = new List<double>();
            // Each start is the previous start plus the previous length: lengths 300, 240 and 410
            // give starts 0, 300 and 540.
            foreach (var l in lens) starts.Add(starts.Count == 0 ? 0 : starts[^1] + lens[starts.Count - 1]);
            var f = DevShots.RichFilm(false);
            if (mode == "mbresume")
            {
               // A saved draft is built from the first medium of the first release. Its positions
               // come from MbMatch.Sync followed by MbMatch.Moved.
               var tr = media[rs[0].Id];
               var hit = MbMatch.Sync(lens, tr[0].Tracks);
               hit = MbMatch.Moved(hit, lens.Count, 18, 17);
               MbPick.ShotDraft = new()
               {
                  Film = f.Path, Size = f.Size, Saved = new(2026, 12, 6, 21, 40, 0), Search = "The Lantern Choir - Live at the Old Harbour",
                  Release = rs[0], Media = tr, Medium = 0, Pos = hit.ToList(), Lens = lens,
                  Songs = { [2] = tr[0].Tracks[2].Title + (Words.He ? " (גרסה ארוכה)" : " (long version)") },
                  Chapters = { [0] = Words.He ? "פתיחה וברכות" : "Opening and welcome" },
               };
            }
            MbPick.Show(this, "The Lantern Choir - Live at the Old Harbour", lens, times, f, starts);
         }
         else if (mode == "tips") ShotTips();
         else DevShots.Save((FrameworkElement)Content, DevShots.Out);
         // Shutdown follows whichever branch ran.
         Application.Current.Shutdown();
      }, DispatcherPriority.ContextIdle);
   }

   /// <summary>
   /// Draws the window and three tooltips into one DrawingVisual, then encodes it as a PNG at
   /// DevShots.Out.
   /// </summary>
   void ShotTips()
   {
      var root = (FrameworkElement)Content;
      // Forces layout so ActualWidth and ActualHeight hold real sizes before they are rounded up
      // to whole pixels.
      root.UpdateLayout();
      int w = (int)Math.Ceiling(root.ActualWidth), h = (int)Math.Ceiling(root.ActualHeight);
      var dv = new DrawingVisual();
      using (var dc = dv.RenderOpen())
      {
         // The background is painted first, so transparent parts of the window come out in the Bg
         // colour instead of as alpha in the PNG.
         dc.DrawRectangle((Brush)FindResource("Bg"), null, new(0, 0, w, h));
         dc.DrawRectangle(new VisualBrush(root), null, new(0, 0, w, h));
         foreach (var (el, key) in new (FrameworkElement, string)[] { (ScanBtn, "tip.scan"), (ParAuto, "tip.q.parAuto"), (EndSleep, "tip.q.endSleep") })
         {
            // Each tooltip is opened and laid out so it has a size; it is rendered on its own and
            // drawn at the element's bottom-left corner, matching PlacementMode.Bottom.
            var tip = new ToolTip { Content = Words.T(key), PlacementTarget = el, Placement = PlacementMode.Bottom, IsOpen = true };
            tip.UpdateLayout();
            var at = el.TranslatePoint(new(0, el.ActualHeight), root);
            // Width and height are held to at least 1, since RenderTargetBitmap needs positive
            // pixel sizes.
            int tw = Math.Max(1, (int)Math.Ceiling(tip.ActualWidth)), th = Math.Max(1, (int)Math.Ceiling(tip.ActualHeight));
            var shot = new RenderTargetBitmap(tw, th, 96, 96, PixelFormats.Pbgra32);
            shot.Render(tip);
            dc.DrawImage(shot, new(at.X, at.Y, tw, th));
            // Closed right after capture, so the next tooltip opens alone.
            tip.IsOpen = false;
         }
      }
      // At 96 DPI one unit is one pixel, so the PNG is exactly w by h.
      var png = new RenderTargetBitmap(w, h, 96, 96, PixelFormats.Pbgra32);
      png.Render(dv);
      var enc = new PngBitmapEncoder();
      enc.Frames.Add(BitmapFrame.Create(png));
      using var fs = File.Create(DevShots.Out);
      enc.Save(fs);
   }

   /// <summary>
   /// Builds a synthetic frame: even k gives 480x200 with a navy sky and the sun at x 330, odd k
   /// gives 480x270 with a purple sky and the sun at x 150.
   /// </summary>
   static BitmapSource ShotFrame(int k)
   {
      const int W = 480; int H = k % 2 == 0 ? 200 : 270;
      var dv = new DrawingVisual();
      using (var dc = dv.RenderOpen())
      {
         dc.DrawRectangle(new LinearGradientBrush(k % 2 == 0 ? Color.FromRgb(30, 42, 90) : Color.FromRgb(58, 31, 79), Color.FromRgb(232, 138, 60), 90), null, new(0, 0, W, H));
         dc.DrawEllipse(new SolidColorBrush(Color.FromRgb(255, 210, 122)), null, new(k % 2 == 0 ? 330 : 150, 118), 26, 26);
         var g = new StreamGeometry();
         using (var c = g.Open())
         {
            // A filled, closed figure: two curves form a hill line, and the two LineTo calls close
            // it down to the bottom edge.
            c.BeginFigure(new(0, 150), true, true);
            c.BezierTo(new(90, 112), new(170, 170), new(260, 138), true, true);
            c.BezierTo(new(340, 112), new(420, 150), new(W, 128), true, true);
            c.LineTo(new(W, H), true, true); c.LineTo(new(0, H), true, true);
         }
         dc.DrawGeometry(new SolidColorBrush(Color.FromRgb(20, 18, 38)), null, g);
      }
      var png = new RenderTargetBitmap(W, H, 96, 96, PixelFormats.Pbgra32);
      png.Render(dv);
      // Frozen so the bitmap is read-only and can be used from other threads.
      png.Freeze();
      return png;
   }
}
