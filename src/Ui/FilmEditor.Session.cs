/*
 * Holds the film editor dialog's state and the handlers for its GIF options, its close paths and
 * its undo bar. AddGifSection builds the GIF controls into rows and hands each input to a small
 * helper object (GifFromEdit, GifLenPick, GifWidthPick) that writes back into video; the length
 * and width pickers then call Rebuild. OnDone validates the edits, normalizes the languages, drops
 * new subtitles marked for removal and fills result with only the parts that differ from the file
 * before closing. OnClosed then cancels stop and halts the timers on every close path. OfferUndo
 * shows the bar and starts undoClock; Undoing shrinks the clock line and clears the undo when its
 * time is out; Undo hides the bar and runs the given actions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using SolleBex.Core;

namespace SolleBex.Ui;

public static partial class FilmEditor
{
    /// <summary>The editor dialog's shared state: the file, its edits and the window.</summary>
    private sealed partial class Session
    {
        // The film and the edits made to copies of its parts; Show sets them all.
        internal FileFacts f = null!;
        internal Need need;
        internal string[] myLangs = [];
        internal string? fmtPick;
        internal List<ChapterMark> fileMarks = [], marks = [];
        internal List<AudioEdit> audio = [];
        internal List<SubEdit> subs = [];
        internal VideoEdit video = new();
        internal StreamFacts? src;
        internal bool hdr;
        internal Dictionary<AudioEdit, string> firstTitle = [];
        internal Page page;
        internal CancellationTokenSource stop = new();
        internal bool light;
        internal Window w = null!;
        /// <summary>
        /// Stays null unless OnDone fills it, so closing any other way returns no edits. V is null
        /// when the video is unchanged, M is null when the sorted marks match fileMarks, and F is
        /// null when no format was picked or it matches the file's own box; A and S are always the
        /// lists.
        /// </summary>
        internal (VideoEdit? V, List<AudioEdit> A, List<SubEdit> S, List<ChapterMark>? M, string? F)? result;

        // The window's parts
        internal Border box = null!, fmt = null!, helpCard = null!, pvHost = null!, timeHost = null!;
        internal StackPanel rows = null!;
        internal ScrollViewer scroll = null!;
        internal System.Windows.Controls.Primitives.ToggleButton helpBtn = null!;
        internal Dictionary<Page, (RadioButton, TextBlock, Border)> tabOf = [];
        internal Button mine = null!, add = null!;
        internal ContentControl footMsg = null!;

        // The undo bar; an undoAt of MinValue means no undo is pending.
        internal TextBlock undoText = null!;
        internal Button undoBtn = null!;
        internal Border undoTime = null!, undoBar = null!;
        internal StackPanel undoSt = null!;
        internal Action? undoAct;
        internal DispatcherTimer undoClock = null!;
        internal DateTime undoAt;

        // Per build: langBox, hostOf, timeBox, nameBox, lenOf, picBox, cardsNow. The rest lasts
        // while the window is open.
        internal Dictionary<object, TextBox> langBox = [];
        internal HashSet<SubEdit> shown = [], reading = [];
        internal Dictionary<SubEdit, List<(string, string)>?> cues = [];
        internal Dictionary<SubEdit, StackPanel> hostOf = [];
        internal Dictionary<ChapterMark, string> badTime = [];
        internal Dictionary<ChapterMark, TextBox> timeBox = [], nameBox = [];
        internal Dictionary<ChapterMark, TextBlock> lenOf = [];
        internal bool pics;
        internal Dictionary<long, BitmapSource?> picOf = [];
        internal HashSet<long> picLoading = [];
        internal Dictionary<ChapterMark, Border> picBox = [];
        internal ChapterMark? focusMark;
        internal bool pvOn, pvBusy;
        internal int pvMoment;
        internal Dictionary<string, Preview.Shot?> pvShots = [];

        // Moving and dragging cards
        internal object? moved;
        internal int movedWay;
        internal List<(object, Border)> cardsNow = [];
        internal HashSet<object> openCards = [];
        internal object? toggled;
        internal DragRun? drag;
        internal DispatcherTimer scrollTick = null!;
        internal double scrollSpeed;
        internal bool ctrlHeld, mbUsed;

        /// <summary>
        /// When the film's length is known, a saved start at or past its end goes back to zero. For
        /// example, a length of 120 and a GifFrom of 130 give a start of 0.
        /// </summary>
        internal void AddGifSection()
        {
            var gif = new GifFromEdit();
            gif.State = this;
            rows.Children.Add(Section(Words.T("ed.fo.g.t"), Words.T("ed.fo.g.x"), false));
            if (f.Duration > 0 && video.GifFrom >= f.Duration)
                video.GifFrom = 0;
            var gifRow = new WrapPanel();
            var fromCol = new StackPanel { Margin = new Thickness(0, 0, 24, 0) };
            fromCol.Children.Add(new TextBlock { Text = Words.T("ed.fo.g.from"), Foreground = R("Text2"),
                FontSize = 13, Margin = new Thickness(2, 0, 2, 8) });
            var gifFrom = new StackPanel { Orientation = Orientation.Horizontal };
            gif.tb = new TextBox
            {
                Text = Clock(video.GifFrom, false), FlowDirection = FlowDirection.LeftToRight, MaxLength = 12,
                Width = 130, ToolTip = Words.T("ed.fo.g.fromx")
            };
            AutomationProperties.SetName(gif.tb, Words.T("ed.fo.g.from"));
            var gifPlay = new Button
            {
                Content = Words.T("ed.fo.g.play"), Style = S("Btn"), Margin = new Thickness(12, 0, 0, 0)
            };
            // Playback needs the probe (or the screenshot mode) and a known length; otherwise the
            // button stays disabled.
            gifPlay.IsEnabled = (Probe.Ready || DevShots.On) && f.Duration > 0;
            gifPlay.Click += PlayGif;
            gifFrom.Children.Add(gif.tb);
            gifFrom.Children.Add(gifPlay);
            fromCol.Children.Add(gifFrom);
            var bad = new TextBlock { Text = Words.T("ed.fo.g.bad"), Foreground = R("Bad"), FontSize = 13, Margin = new Thickness(2, 8, 2, 0) };
            bad.Visibility = Visibility.Collapsed;
            gif.bad = bad;
            fromCol.Children.Add(gif.bad);
            // Subscribed after Text is set, so filling the box here does not run the check.
            gif.tb.TextChanged += gif.OnFromChanged;
            gifRow.Children.Add(fromCol);
            rows.Children.Add(gifRow);

            // A length outside this list is reset to 6, so exactly one segment shows as chosen; a
            // saved 5 becomes 6. The widths below work the same way with 480.
            double[] lens = { 3, 6, 10, 15, 30 };
            if (!lens.Contains(video.GifLen))
                video.GifLen = 6;
            rows.Children.Add(new TextBlock { Text = Words.T("ed.fo.g.len"), Foreground = R("Text2"), FontSize = 13, Margin = new Thickness(2, 22, 2, 8) });
            // Each choice becomes a (label, selected, action) tuple for Seg; the action is the
            // Apply of a pick object that holds that one value.
            rows.Children.Add(Seg(lens.Select<double, (string, bool, Action)>(GifLenChoice), true, null));
            int[] wids = { 320, 480, 640, 800 };
            if (!wids.Contains(video.GifWidth))
                video.GifWidth = 480;
            rows.Children.Add(new TextBlock { Text = Words.T("ed.fo.g.w"), Foreground = R("Text2"), FontSize = 13, Margin = new Thickness(2, 22, 2, 8) });
            rows.Children.Add(Seg(wids.Select<int, (string, bool, Action)>(GifWidthChoice), true, null));
        }

        internal void PlayGif(object sender, RoutedEventArgs e)
        {
            // The GIF start is passed both as the start time and as the only entry in the list of
            // times.
            ChapterPlay.Show(w, f, video.GifFrom, 1, "GIF", new List<double> { video.GifFrom }, null);
        }

        internal (string, bool, Action) GifLenChoice(double l)
        {
            var pick = new GifLenPick();
            pick.State = this;
            pick.l = l;
            // The pick object fixes this l for its Apply. A lambda would capture the same way, but
            // the object keeps the value and the Session together.
            return (Words.T("ed.fo.g.sec", pick.l.ToString(Inv)), video.GifLen == pick.l, pick.Apply);
        }

        internal (string, bool, Action) GifWidthChoice(int x)
        {
            var pick = new GifWidthPick();
            pick.State = this;
            pick.x = x;
            return (L(Words.T("ed.fo.g.px", pick.x.ToString(Inv))), video.GifWidth == pick.x, pick.Apply);
        }

        internal void OnDone(object sender, RoutedEventArgs e)
        {
            // A failed check leaves the window open and result unset.
            if (!Validate(true))
                return;
            foreach (var a in audio)
            {
                // Blank languages stay as they are; only ones with text are normalized.
                if (a.Lang.Trim().Length > 0)
                    a.Lang = Langs.Norm(a.Lang);
            }
            foreach (var s in subs)
            {
                if (s.Lang.Trim().Length > 0)
                    s.Lang = Langs.Norm(s.Lang);
            }
            // Only entries with a negative Source that are marked Remove are dropped. Ones with a
            // Source of zero or more stay in the list with their Remove flag still set.
            subs.RemoveAll(x => x.Source < 0 && x.Remove);
            var marksNow = SortedMarks();
            // The saved draft for this file, keyed by path and size, is dropped once mbUsed is set
            // and the edits are accepted.
            if (mbUsed)
                MbDraft.Drop(f.Path, f.Size);
            // The pick has no dot, so one is added before it is compared with the file's own box.
            result = (video.Changed ? video : null, audio, subs,
                ChapterMark.Same(marksNow, fileMarks) ? null : marksNow,
                fmtPick == null || Box.Same("." + fmtPick, OwnBox()) ? null : fmtPick);
            w.Close();
        }

        internal void OnKey(object sender, KeyEventArgs e)
        {
            // Escape closes the same way Cancel does, leaving result null.
            if (e.Key == Key.Escape)
                w.Close();
        }

        internal void OnCancel(object sender, RoutedEventArgs e)
        {
            w.Close();
        }

        internal void OnClosed(object? sender, EventArgs e)
        {
            // Runs on every close path: Done, Cancel, Escape and the screenshot paths. The timers
            // and a drag's cursor stop with the window.
            stop.Cancel();
            undoClock.Stop();
            scrollTick.Stop();
            Mouse.OverrideCursor = null;
        }

        internal void OnChapterShot(object? sender, EventArgs e)
        {
            // ContextIdle waits until layout and rendering are done, so the chapter player opens
            // over a drawn window.
            w.Dispatcher.BeginInvoke(new Action(ShowChapters), DispatcherPriority.ContextIdle);
        }

        internal void ShowChapters()
        {
            var sorted = SortedMarks();
            // With more than one mark, the player opens at the second sorted mark and its title;
            // otherwise it opens at 0 with an empty title. For example, marks at 0, 60 and 300
            // open at 60. CloseWindow goes along as the callback.
            ChapterPlay.Show(w, f, sorted.Count > 1 ? sorted[1].Start : 0, 2, sorted.Count > 1 ? sorted[1].Title : "",
                sorted.Select(m => m.Start).ToList(), CloseWindow);
        }

        internal void CloseWindow()
        {
            w.Close();
        }

        internal void OnShot(object? sender, EventArgs e)
        {
            w.Dispatcher.BeginInvoke(new Action(TakeShot), DispatcherPriority.ContextIdle);
        }

        internal void TakeShot()
        {
            // In this mode a sample undo bar with a no-op action is shown, so the Undo button also
            // appears in the image.
            if (ShotUndo)
                OfferUndo(Words.T("ed.u.del", 3), () => { });
            // Layout is forced first so the bar and any pending changes are measured before the
            // box is saved.
            box.UpdateLayout();
            DevShots.Save(box, DevShots.Out);
            w.Close();
        }

        // Shows what was just done on the undo bar, with the undo button when there is a way back,
        // for UndoSecs seconds.
        internal void OfferUndo(string text, Action? undo)
        {
            undoText.Text = text;
            undoAct = undo;
            undoBtn.Visibility = undo != null ? Visibility.Visible : Visibility.Collapsed;
            undoBar.Visibility = Visibility.Visible;
            // NaN lets the clock line take its natural width until Undoing sets a real one.
            undoTime.Width = double.NaN;
            undoAt = DateTime.Now.AddSeconds(UndoSecs);
            undoClock.Start();
        }

        // The clock line shrinks with the time left; when it runs out the bar goes and the undo
        // with it.
        internal void Undoing()
        {
            // The clock line is scaled by the time left. For example, with 2 of 8 seconds left on
            // a 400-wide bar, the line is 100 wide.
            double left = (undoAt - DateTime.Now).TotalSeconds;
            if (left <= 0)
            {
                undoBar.Visibility = Visibility.Collapsed;
                undoAct = null;
                undoAt = DateTime.MinValue;
                undoClock.Stop();
                return;
            }
            undoTime.Width = undoSt.ActualWidth * left / UndoSecs;
        }

        internal void Undo(Action go, Action after)
        {
            // The bar is hidden and the clock stopped before go runs, so an undo cannot run twice
            // from the same bar. undoAct is not cleared here.
            undoBar.Visibility = Visibility.Collapsed;
            undoAt = DateTime.MinValue;
            undoClock.Stop();
            go();
            after();
        }

        private const double UndoSecs = 8;
    }

    // The GIF's start box: a start is taken while typing when it reads as a time and, when the
    // film's length is known, falls before its end. The page is not rebuilt per keystroke.
    private sealed class GifFromEdit
    {
        public Session State = null!;
        public TextBox tb = null!;
        public TextBlock bad = null!;

        internal void OnFromChanged(object sender, TextChangedEventArgs e)
        {
            // A start counts only if it parses and either the length is unknown (zero or less) or
            // the start falls before the end. With a 90-second film, 1:40 (100 s) is rejected, the
            // warning shows and GifFrom keeps its last good value.
            bool ok = ParseClock(tb.Text, out var v) && (State.f.Duration <= 0 || v < State.f.Duration);
            if (ok)
                State.video.GifFrom = v;
            bad.Visibility = ok ? Visibility.Collapsed : Visibility.Visible;
        }
    }

    private sealed class GifLenPick
    {
        public Session State = null!;
        public double l;

        internal void Apply()
        {
            // The page is rebuilt so the segment row redraws with the new choice selected.
            State.video.GifLen = l;
            State.Rebuild();
        }
    }

    private sealed class GifWidthPick
    {
        public Session State = null!;
        public int x;

        internal void Apply()
        {
            // As with the length, the rebuild redraws the width row with this value selected.
            State.video.GifWidth = x;
            State.Rebuild();
        }
    }
}
