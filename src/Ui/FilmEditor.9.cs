using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using SolleBex.Core;

namespace SolleBex.Ui;

public static partial class FilmEditor
{
    /// <summary>The editor dialog's shared state: the file, its edits and the window.</summary>
    private sealed partial class Session
    {
        internal void AddGifSection()
        {
            var gif = new GifFromEdit();
            gif.State = this;
            rows.Children.Add(Section(Words.T("ed.fo.g.t"), Words.T("ed.fo.g.x"), false));
            // A start at or past the end is reset to zero. It is kept when the duration is unknown
            // (zero or less).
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
            // Playing needs a ready probe, or developer screenshots, and a known positive
            // duration.
            gifPlay.IsEnabled = (Probe.Ready || DevShots.On) && f.Duration > 0;
            gifPlay.Click += PlayGif;
            gifFrom.Children.Add(gif.tb);
            gifFrom.Children.Add(gifPlay);
            fromCol.Children.Add(gifFrom);
            var bad = new TextBlock { Text = Words.T("ed.fo.g.bad"), Foreground = R("Bad"), FontSize = 13, Margin = new Thickness(2, 8, 2, 0) };
            bad.Visibility = Visibility.Collapsed;
            gif.bad = bad;
            fromCol.Children.Add(gif.bad);
            gif.tb.TextChanged += gif.OnFromChanged;
            gifRow.Children.Add(fromCol);
            rows.Children.Add(gifRow);

            double[] lens = { 3, 6, 10, 15, Indent };
            // A stored length outside the choices falls back to 6, so exactly one segment shows as
            // selected.
            if (!lens.Contains(video.GifLen))
                video.GifLen = 6;
            rows.Children.Add(new TextBlock { Text = Words.T("ed.fo.g.len"), Foreground = R("Text2"), FontSize = 13, Margin = new Thickness(2, 22, 2, 8) });
            rows.Children.Add(Seg(lens.Select<double, (string, bool, Action)>(GifLenChoice), true, null));
            int[] wids = { 320, 480, 640, 800 };
            // Likewise, an unlisted width falls back to 480.
            if (!wids.Contains(video.GifWidth))
                video.GifWidth = 480;
            rows.Children.Add(new TextBlock { Text = Words.T("ed.fo.g.w"), Foreground = R("Text2"), FontSize = 13, Margin = new Thickness(2, 22, 2, 8) });
            rows.Children.Add(Seg(wids.Select<int, (string, bool, Action)>(GifWidthChoice), true, null));
        }

        internal void PlayGif(object sender, RoutedEventArgs e)
        {
            ChapterPlay.Show(w, f, video.GifFrom, 1, "GIF", new List<double> { video.GifFrom }, null);
        }

        internal (string, bool, Action) GifLenChoice(double l)
        {
            var pick = new GifLenPick();
            pick.State = this;
            pick.l = l;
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
            // Done does nothing until validation passes, so invalid edits never reach the result.
            if (!Validate(true))
                return;
            foreach (var a in audio)
            {
                // Blank languages are left as typed. Only non-blank ones are normalised.
                if (a.Lang.Trim().Length > 0)
                    a.Lang = Langs.Norm(a.Lang);
            }
            foreach (var s in subs)
            {
                if (s.Lang.Trim().Length > 0)
                    s.Lang = Langs.Norm(s.Lang);
            }
            // Only tracks with a negative Source that are also marked Remove are dropped here.
            // Tracks with a non-negative Source keep their Remove flag in the result.
            subs.RemoveAll(x => x.Source < 0 && x.Remove);
            var marksNow = SortedMarks();
            if (mbUsed)
                MbDraft.Drop(f.Path, f.Size);
            // Each part is null when unchanged: video when not Changed, marks when they equal the
            // file's, format when none was picked or it matches the source extension.
            result = (video.Changed ? video : null, audio, subs,
                ChapterMark.Same(marksNow, fileMarks) ? null : marksNow,
                fmtPick == null || Box.Same("." + fmtPick, SourceExt()) ? null : fmtPick);
            w.Close();
        }

        internal void OnKey(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                w.Close();
        }

        internal void OnCancel(object sender, RoutedEventArgs e)
        {
            w.Close();
        }

        internal void OnClosed(object sender, EventArgs e)
        {
            // Runs on every close path: Done, Cancel, Escape and the screenshot paths.
            stop.Cancel();
        }

        internal void OnChapterShot(object sender, EventArgs e)
        {
            // Deferred to ContextIdle so the window has finished layout before the chapter player
            // opens over it.
            w.Dispatcher.BeginInvoke(new Action(ShowChapters), DispatcherPriority.ContextIdle);
        }

        internal void ShowChapters()
        {
            var sorted = SortedMarks();
            // With two or more marks it opens at the second mark, numbered 2. Otherwise it starts
            // at zero with no title.
            ChapterPlay.Show(w, f, sorted.Count > 1 ? sorted[1].Start : 0, 2, sorted.Count > 1 ? sorted[1].Title : "",
                sorted.Select(m => m.Start).ToList(), CloseWindow);
        }

        internal void CloseWindow()
        {
            w.Close();
        }

        internal void OnShot(object sender, EventArgs e)
        {
            w.Dispatcher.BeginInvoke(new Action(TakeShot), DispatcherPriority.ContextIdle);
        }

        internal void TakeShot()
        {
            // A placeholder undo bar with an empty action, so the screenshot shows the bar.
            if (ShotUndo)
                OfferUndo(Words.T("ed.u.del", 3), () => { });
            // Forces layout so the undo bar is measured and drawn before the image is saved.
            box.UpdateLayout();
            DevShots.Save(box, DevShots.Out);
            w.Close();
        }
    }

    private sealed class HeightChoice
    {
        public (int, string) choice;
        public Session session;

        internal void Apply()
        {
            session.video.Height = choice.Item1;
            session.Rebuild();
        }
    }

    private sealed class AudioRow
    {
        public AudioEdit edit;
        public CheckBox box;
        public Session session;

        internal void ClearAddAfter()
        {
            edit.AddAfter = false;
            session.Rebuild();
        }

        internal void SetAddAfter()
        {
            edit.AddAfter = true;
            session.Rebuild();
        }

        internal void OnAddToggled(object sender, RoutedEventArgs e)
        {
            // An unchecked or indeterminate box sets NoAdd.
            edit.NoAdd = !box.IsChecked.GetValueOrDefault();
            session.Rebuild();
        }
    }

    private sealed class AudioChoices
    {
        public AudioEdit edit;
        public Session session;

        internal (string, bool, Action) FormatOption((string, string) c)
        {
            var pick = new FormatChoice { choice = c, format = this };
            return (c.Item2, edit.To == c.Item1, pick.Apply);
        }

        internal (string, bool, Action) ChannelOption(int c)
        {
            var pick = new ChannelChoice { channels = c, format = this };
            return (L(Ch(c)), edit.OutCh == c, pick.Apply);
        }
    }

    private sealed class FormatChoice
    {
        public (string, string) choice;
        public AudioChoices format;

        internal void Apply()
        {
            format.session.SetFormat(format.edit, choice.Item1);
            format.session.Rebuild();
        }
    }

    private sealed class ChannelChoice
    {
        public int channels;
        public AudioChoices format;

        internal void Apply()
        {
            EditChannels(format.edit, SetChannels);
            format.session.Rebuild();
        }

        internal void SetChannels()
        {
            format.edit.ToCh = channels;
        }
    }

    private sealed class SubRow
    {
        public SubEdit sub;
        public CheckBox def;
        public CheckBox forced;
        public CheckBox keep;
        public Session session;

        internal void OnDefaultChanged(object sender, RoutedEventArgs e)
        {
            // Default is exclusive: setting it on one subtitle clears it on all the others. A null
            // check state counts as unchecked.
            sub.Default = def.IsChecked.GetValueOrDefault();
            if (sub.Default)
            {
                foreach (var o in session.subs)
                    if (!ReferenceEquals(o, sub))
                        o.Default = false;
            }
            session.Rebuild();
        }

        internal void OnForcedChanged(object sender, RoutedEventArgs e)
        {
            // Forced is exclusive across subtitles in the same way.
            sub.Forced = forced.IsChecked.GetValueOrDefault();
            if (sub.Forced)
            {
                foreach (var o in session.subs)
                    if (!ReferenceEquals(o, sub))
                        o.Forced = false;
            }
            session.Rebuild();
        }

        internal void OnKeepChanged(object sender, RoutedEventArgs e)
        {
            sub.Remove = !keep.IsChecked.GetValueOrDefault();
            // A subtitle set for removal cannot stay default or forced.
            if (sub.Remove)
            {
                sub.Default = false;
                sub.Forced = false;
            }
            session.Rebuild();
        }

        internal void SetLang(string v)
        {
            sub.Lang = v;
        }

        internal void SetTitle(string v)
        {
            sub.Title = v;
        }

        internal void OnToggleShown(object sender, RoutedEventArgs e)
        {
            // Toggles membership: if Remove finds nothing, the subtitle is added.
            if (!session.shown.Remove(sub))
                session.shown.Add(sub);
            session.Rebuild();
        }
    }

    private sealed class CardFold
    {
        public object item;
        public Button btn;
        public Session session;

        internal void OnToggle(object sender, RoutedEventArgs e)
        {
            if (!session.openCards.Remove(item))
                session.openCards.Add(item);
            // Remembered so focus can return to this card's button after Rebuild.
            session.toggled = item;
            session.Rebuild();
        }

        internal void FocusBack()
        {
            btn.Focus();
            ((FrameworkElement)btn.Parent).BringIntoView();
        }
    }

    private sealed class DragGrip
    {
        public Border grip;
        public IList list;
        public Border card;
        public Session session;

        internal void OnMouseEnter(object sender, MouseEventArgs e)
        {
            if (session.drag == null)
                grip.Background = R("Hover");
        }

        internal void OnMouseLeave(object sender, MouseEventArgs e)
        {
            // The grip being dragged keeps its hover colour until the drag ends.
            if (session.drag == null || session.drag.Grip != grip)
                grip.Background = Brushes.Transparent;
        }

        internal void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Touch also raises promoted mouse events that carry a stylus device. Skipping them
            // leaves touch drags to OnTouchDown alone.
            if (e.StylusDevice != null)
                return;
            var y = e.GetPosition(session.rows).Y;
            // Created once and reused for later mouse drags.
            session.mousePoint ??= () => Mouse.GetPosition(session.rows);
            // The mouse is captured only when BeginDrag accepts the drag.
            if (session.BeginDrag(list, card, grip, y, null, session.mousePoint))
                grip.CaptureMouse();
            e.Handled = true;
        }

        internal void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (session.drag != null && session.drag.Grip == grip && session.drag.Touch == null && grip.IsMouseCaptured)
                session.DragMove(e.GetPosition(session.rows).Y);
        }

        internal void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (session.drag != null && session.drag.Grip == grip && session.drag.Touch == null)
            {
                session.EndDrag(false);
                e.Handled = true;
            }
        }

        internal void OnLostCapture(object sender, MouseEventArgs e)
        {
            // Losing capture outside the normal release ends the drag with true, unlike the
            // button-up path's false. The Ending check keeps the release's own capture loss from
            // ending it twice.
            if (session.drag != null && session.drag.Grip == grip && session.drag.Touch == null && !session.drag.Ending)
                session.EndDrag(true);
        }

        internal void OnTouchDown(object sender, TouchEventArgs e)
        {
            var dev = e.TouchDevice;
            // The position function captures this touch device, so a second finger does not steer
            // the drag.
            if (session.BeginDrag(list, card, grip, e.GetTouchPoint(session.rows).Position.Y, dev,
                    () => dev.GetTouchPoint(session.rows).Position))
                grip.CaptureTouch(dev);
            e.Handled = true;
        }
    }

    private sealed class DragLanding
    {
        public DragRun run;
        public int to;
        public Session session;

        internal void OnLanded(object sender, EventArgs e)
        {
            // The drag is cleared before the list changes. The item is read before RemoveAt, and
            // `to` is an index into the list after removal.
            session.drag = null;
            var item = run.List[run.From];
            if (to != run.From)
            {
                run.List.RemoveAt(run.From);
                run.List.Insert(to, item);
            }
            session.Rebuild();
            if (to != run.From && item != null)
                session.FocusMoved(item);
        }
    }

    private sealed class AspectChoice
    {
        public (string, string) choice;
        public Session session;

        internal void Apply()
        {
            session.video.Aspect = choice.Item1;
            session.Rebuild();
        }
    }

    private sealed class Arrows<T> where T : class
    {
        public List<T> list;
        public T item;
        public Func<T, bool> kept;
        public Session session;

        internal int NextKept(int way)
        {
            // Scans from the item's position in the direction of `way`, skipping items `kept`
            // rejects. For [A, B(not kept), C] with A and way +1 it returns 2. It returns -1 at
            // either end.
            for (var i = list.IndexOf(item) + way; i >= 0 && i < list.Count; i += way)
            {
                if (kept(list[i]))
                    return i;
            }
            return -1;
        }
    }

    private sealed class ArrowClick<T> where T : class
    {
        public int way;
        public Arrows<T> arrows;

        internal void OnClick(object sender, RoutedEventArgs e)
        {
            var cur = arrows.list.IndexOf(arrows.item);
            var moved = arrows.NextKept(way);
            // A missing item or no kept neighbour leaves the order unchanged.
            if (cur < 0 || moved < 0)
                return;
            (arrows.list[cur], arrows.list[moved]) = (arrows.list[moved], arrows.list[cur]);
            // The moved item and its direction are kept so focus can be restored after Rebuild
            // replaces the buttons.
            arrows.session.moved = arrows.item;
            arrows.session.movedWay = way;
            arrows.session.Rebuild();
        }
    }

    private sealed class ArrowFocus<T> where T : class
    {
        public Button want;

        internal void FocusWanted()
        {
            want.Focus();
            want.BringIntoView();
        }
    }

    private sealed class OrderReset<T> where T : class
    {
        public List<T> list;
        public List<T> orig;
        public string said;
        public Session session;

        internal void OnReset(object sender, RoutedEventArgs e)
        {
            // A copy is taken before clearing, so the undo holds the old order rather than the
            // list that is about to be refilled.
            var was = list.ToList();
            list.Clear();
            list.AddRange(orig);
            session.Rebuild();
            var restore = new OrderRestore<T> { was = was, reset = this };
            session.OfferUndo(said, restore.Restore);
        }
    }

    private sealed class OrderRestore<T> where T : class
    {
        public List<T> was;
        public OrderReset<T> reset;

        internal void Restore()
        {
            reset.list.Clear();
            reset.list.AddRange(was);
            reset.session.Rebuild();
        }
    }

    private sealed class ToolStrip
    {
        public WrapPanel tools;
        public TextBox fb;
        public Session session;

        internal Button AddTool(string text, string tip, Action act, bool on = true)
        {
            var btn = new Button { Content = text, Style = S("Btn"), MinHeight = 36 };
            btn.Padding = new Thickness(16, 5, 16, 5);
            btn.Margin = new Thickness(0, 0, 10, 10);
            btn.IsEnabled = on;
            var b = Tip.Set(btn, tip);
            b.Click += (_, _) => act();
            tools.Children.Add(b);
            return b;
        }

        internal void FocusSearch()
        {
            fb.BringIntoView();
            fb.Focus();
            fb.SelectAll();
        }
    }

    private sealed class QualityChoice
    {
        public int n;
        public Session session;

        internal void Apply()
        {
            session.SetQuality(n);
        }
    }

    private sealed class ChapterBar
    {
        public double len;
        public Grid grid;
        public List<ChapterMark> sorted;

        internal double Clamp(ChapterMark m)
        {
            return Math.Min(Math.Max(0, m.Start), len);
        }

        internal void AddBlock(double secs, int? n, int i)
        {
            // Zero or negative spans get no column, so the bar never has a zero-width block.
            if (secs <= 0)
                return;
            // Star widths are proportional to seconds. Spans of 30 and 90 take a quarter and three
            // quarters of the bar.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(secs, GridUnitType.Star) });
            var block = new Border
            {
                CornerRadius = new CornerRadius(5),
                Margin = new Thickness(1.5, 0, 1.5, 0),
                ClipToBounds = true,
                Background = !n.HasValue ? R("Chip") : new LinearGradientBrush(C(i % 2 == 0 ? "#38BDF8" : "#2DD4BF").Color, C(i % 2 == 0 ? "#6366F1" : "#3B82F6").Color, 90),
                ToolTip = !n.HasValue ? null : new ToolTip
                {
                    Content = Words.T("ed.c.n", n.Value) + "  " + L(Clock(sorted[n.Value - 1].Start, false)),
                    FlowDirection = Words.He ? FlowDirection.RightToLeft : FlowDirection.LeftToRight
                }
            };
            // Same one-place number as every other row.
            if (n.HasValue)
                block.Child = new TextBlock
                {
                    Text = n.Value.ToString(Inv), Foreground = Brushes.White, FontSize = 12.5,
                    FontWeight = FontWeights.Bold, HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                };
            // Goes into the column just added above.
            Grid.SetColumn(block, grid.ColumnDefinitions.Count - 1);
            grid.Children.Add(block);
        }
    }

    private sealed class ChapterRow
    {
        public ChapterMark mark;
        public TextBox nb;
        public FlowDirection nbNone;
        public TextBox tb;
        public ContentControl msg;
        public Session session;

        internal void OnPlay(object sender, RoutedEventArgs e)
        {
            // The chapter number is the mark's one-based place in start order, not in list order.
            ChapterPlay.Show(session.w, session.f, mark.Start, session.SortedMarks().IndexOf(mark) + 1, mark.Title,
                session.SortedMarks().Select(x => x.Start).ToList(), null);
        }

        internal void OnTitleChanged(object sender, TextChangedEventArgs e)
        {
            mark.Title = nb.Text;
            session.Recount();
            var dir = MbPick.Dir(nb.Text, nbNone);
            // The direction is only assigned when it differs, to avoid relayout on every
            // keystroke.
            if (nb.FlowDirection != dir)
                nb.FlowDirection = dir;
        }

        internal void OnDelete(object sender, RoutedEventArgs e)
        {
            // The index is taken before removal, so undo can put the mark back at the same
            // position. The message shows it one-based.
            var at = session.marks.IndexOf(mark);
            session.marks.Remove(mark);
            // The mark's bad-time entry goes with it, so a deleted row's invalid text cannot keep
            // blocking Done.
            session.badTime.Remove(mark);
            session.Rebuild();
            var restore = new ChapterRestore { at = at, row = this };
            session.OfferUndo(Words.T("ed.u.del", at + 1), restore.Restore);
        }

        internal void OnTimePlay(object sender, RoutedEventArgs e)
        {
            ChapterPlay.Show(session.w, session.f, mark.Start, session.SortedMarks().IndexOf(mark) + 1, mark.Title,
                session.SortedMarks().Select(x => x.Start).ToList(), null);
        }

        internal void CheckTime()
        {
            var error = session.ParseTime(tb.Text, mark, out var at);
            if (error == null)
            {
                session.badTime.Remove(mark);
                Check.Clear(tb, msg);
                // A change under half a millisecond is ignored, so re-entering the same time does
                // not re-sort or redraw the bar.
                if (Math.Abs(at - mark.Start) > 0.0005)
                {
                    mark.Start = at;
                    session.MarksMoved();
                    session.RefreshBar();
                }
            }
            else
            {
                // The raw text is kept per mark, so Validate and the lost-focus check can tell
                // that this mark is still unparsed.
                session.badTime[mark] = tb.Text;
                Check.Mark(tb, msg, Words.T(error), false);
            }
            session.Recount();
            session.Validate(false);
        }

        internal void OnTimeChanged(object sender, TextChangedEventArgs e)
        {
            CheckTime();
        }

        internal void OnTimeLostFocus(object sender, RoutedEventArgs e)
        {
            // Sorting waits until focus leaves, so a row does not jump while its time is still
            // being typed. It is skipped while the text is invalid or the list order already
            // matches the sorted order.
            if (!session.badTime.ContainsKey(mark) && session.marks.IndexOf(mark) != session.SortedMarks().IndexOf(mark))
            {
                session.marks.Sort((a, b) => a.Start.CompareTo(b.Start));
                session.Rebuild();
            }
        }
    }

    private sealed class QualityTips
    {
        public int setLvl;
        public Session session;

        internal string Describe((int, string) x)
        {
            // Entry 0 describes the level from settings. The others describe their own level.
            return x.Item1 == 0
                ? Words.T("tip.ed.qSet", setLvl)
                : Words.T("tip.ed.qN", x.Item1, Words.T("set.q.w" + x.Item1.ToString(Inv)));
        }
    }

    private sealed class ChapterRestore
    {
        public int at;
        public ChapterRow row;

        internal void Restore()
        {
            // The list may have shrunk since the delete, so the index is capped at the current
            // count before the same mark object is reinserted.
            row.session.marks.Insert(Math.Min(at, row.session.marks.Count), row.mark);
            row.session.Rebuild();
        }
    }

    private sealed class NearMark
    {
        public double at;

        internal bool Matches(ChapterMark m)
        {
            // Strictly within half a second either way.
            return Math.Abs(m.Start - at) < 0.5;
        }
    }

    private sealed partial class MarksSnapshot
    {
        public List<ChapterMark> was;
        public Session session;
    }
}
