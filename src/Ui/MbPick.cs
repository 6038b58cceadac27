/*
 * Shows a modal dialog in which the user searches releases through Core.MusicBrainz, picks one,
 * and lines its tracks up against a list of chapters given as lengths and names, returning one
 * name per chapter when the user accepts. Show builds the whole window and keeps all working state
 * in locals that its nested functions share. Find fills the release cards, a checked card calls
 * Open to load that release's media, and Render rebuilds the side panel and chapter table from the
 * current release, medium, track run and per-track chapter positions. Drags, keyboard moves,
 * nudges, sync and name edits each change those positions or the edit maps, then call Render again
 * and offer a timed undo. When a film is given, the session is kept as a draft keyed by the film's
 * path and size; it is saved one second after the last change and on close, and restored on load.
 * Static Shot fields and DevShots.On swap network data, drafts and animations for fixed values in
 * screenshot runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.Windows.Threading;
using Path = System.Windows.Shapes.Path;

namespace SolleBex.Ui
{
    /// <summary>
    /// Static, so the search and track caches below outlive a single dialog and serve later calls
    /// to Show in the same process; the Shot fields are read only when DevShots.On is set.
    /// </summary>
    public static class MbPick
    {
        /// <summary>
        /// When DevShots.On is set and this is not null, Find uses it as the search result and
        /// skips both the cache and the network.
        /// </summary>
        public static List<Core.MbRelease>? ShotReleases;
        /// <summary>
        /// Search results keyed by the trimmed query text with case ignored, so repeating a query,
        /// in this dialog or a later one, reuses the list without a request. Only successful
        /// results are stored.
        /// </summary>
        private static readonly Dictionary<string, List<Core.MbRelease>> found = new(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Per-release media for screenshot runs; a release id missing from it yields an empty
        /// list, which Open then reports as having no tracks.
        /// </summary>
        public static Dictionary<string, List<Core.MbMedium>>? ShotMedia;
        /// <summary>
        /// When set in a screenshot run, Open runs Sync right after it lays out a release.
        /// </summary>
        public static bool ShotSync;
        /// <summary>
        /// Cleared at the start of every Show and set by the save button only when a film was given
        /// and a release is chosen, so callers can tell a saved draft apart from a plain cancel.
        /// </summary>
        public static bool SavedForLater;
        /// <summary>
        /// Draft that screenshot runs restore on load in place of reading one from disk.
        /// </summary>
        public static Core.MbDraft? ShotDraft;
        /// <summary>
        /// Picks the staged state Shoot prepares in a screenshot run: play, drag, drop, typed or
        /// edit; any other value shoots the dialog as loaded.
        /// </summary>
        public static string ShotLook = "";
        /// <summary>
        /// Used both as the width of the pen column in each cell and as the height of the nudge
        /// buttons, so the two line up.
        /// </summary>
        private const double PenW = 34;
        /// <summary>
        /// Pen opacity on a cell whose name was edited, so the edit stays visible while the pen is
        /// otherwise hidden until hover or focus.
        /// </summary>
        private const double PenFaint = 0.5;
        /// <summary>
        /// Theme brushes rebuilt on every Show for the light or dark look; R reads these first and
        /// falls back to application resources for any other key.
        /// </summary>
        private static Dictionary<string, Brush> own = new();
        /// <summary>
        /// Media per release id, filled by successful loads and by Restore, so reopening a release
        /// skips both the delay and the request.
        /// </summary>
        private static readonly Dictionary<string, List<Core.MbMedium>> read = new();

        /// <summary>
        /// Blocks in ShowDialog until the window closes and returns the picked names, or null when
        /// the user leaves any way other than the use button. lens holds the chapter lengths in
        /// seconds and sets the table's row count; names gives the chapter names shown for rows
        /// without songs; film turns on drafts and the save button; starts turns on the play
        /// buttons in the number column.
        /// </summary>
        public static MbPicked? Show(Window owner, string guess, IReadOnlyList<double> lens, IReadOnlyList<string> names, Core.FileFacts? film = null, IReadOnlyList<double>? starts = null)
        {
            FlowDirection ui = Words.He ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
            bool light = App.Light;
            SavedForLater = false;
            own = new Dictionary<string, Brush>
            {
                ["Panel2"] = light ? Brushes.White : White(22),
                ["Hover"] = light ? C("#E3EDFF") : White(36),
                ["Line"] = light ? C("#C8D6F0") : White(42),
                ["Chip"] = light ? C("#DEE8FA") : White(31),
                ["Text2"] = light ? C("#4B5D7E") : C("#AEBFE0")
            };
            // Screenshot runs use a fixed 1920 by 1040 area, and later a window 40 pixels smaller
            // each way, whatever the real screen is.
            var work = DevShots.On ? new Rect(0, 0, 1920, 1040) : SystemParameters.WorkArea;
            // Width is the work area less 24, kept between 1000 and 1480; height is the work area
            // less 24 but at least 620. For example, a 1920 by 1040 area gives 1480 by 1016, and a
            // 1280 wide area gives 1256.
            double wide = Math.Max(1000, Math.Min(1480, work.Width - 24)), tall = Math.Max(620, work.Height - 24);
            var w = new Window
            {
                Owner = owner, WindowStyle = WindowStyle.None, AllowsTransparency = true, Background = Brushes.Transparent,
                Width = DevShots.On ? wide - 40 : wide, Height = DevShots.On ? tall - 40 : tall,
                WindowStartupLocation = WindowStartupLocation.Manual, ResizeMode = ResizeMode.NoResize, ShowInTaskbar = false,
                FontFamily = owner.FontFamily, FontSize = 14, Title = Words.T("mb.t")
            };
            // Centres on the owner, or on the work area when the owner is maximized, then clamps
            // so the window stays 12 pixels inside both side edges; the top is pinned 12 pixels
            // below the work area top.
            double mid = owner.WindowState == WindowState.Maximized ? work.Left + work.Width / 2 : owner.Left + owner.ActualWidth / 2;
            w.Left = Math.Max(work.Left + 12, Math.Min(work.Right - wide - 12, mid - wide / 2));
            w.Top = work.Top + 12;
            // Copies the theme brushes into the window so styles that resolve these keys inside it
            // get the same values R returns.
            foreach (var (k, v) in own)
                w.Resources[k] = v;
            MbPicked? result = null;
            // Cancelled when the window closes, which ends any search, delay or track load still
            // waiting.
            CancellationTokenSource stop = new();

            var sky = new LinearGradientBrush(C(light ? "#EAF3FF" : "#12335F").Color, C(light ? "#EEEBFF" : "#1B1A4C").Color, 55);
            // Screenshot runs drop the outer margin and the shadow, so the saved image holds only
            // the card itself.
            var box = new Border
            {
                Background = sky, BorderBrush = C(light ? "#9DBEF0" : "#3F7FE0"), BorderThickness = new Thickness(1.5),
                CornerRadius = new CornerRadius(14), Padding = new Thickness(34, 28, 34, 26),
                Margin = new Thickness(DevShots.On ? 0 : 20), FlowDirection = ui,
                Effect = DevShots.On ? null : new DropShadowEffect { BlurRadius = 34, ShadowDepth = 6, Opacity = 0.55, Color = Colors.Black }
            };
            var dock = new DockPanel();
            box.Child = dock;

            var head = new Grid();
            DockPanel.SetDock(head, Dock.Top);
            head.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            head.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            head.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            // Kept left-to-right so the art is not mirrored in the right-to-left layout.
            head.Children.Add(new Viewbox
            {
                Width = 64, Height = 64, Child = HelpWindow.ArtConcert(), FlowDirection = FlowDirection.LeftToRight,
                Margin = new Thickness(0, 0, 20, 0), VerticalAlignment = VerticalAlignment.Top
            });
            var titles = new StackPanel();
            Grid.SetColumn(titles, 1);
            titles.Children.Add(new TextBlock { Text = Words.T("mb.t"), FontSize = 22, FontWeight = FontWeights.Bold, Foreground = R("Text") });
            titles.Children.Add(new TextBlock
            {
                Text = Words.T("mb.x"), Margin = new Thickness(0, 8, 0, 0), FontSize = 13.5, Foreground = R("Text2"),
                TextWrapping = TextWrapping.Wrap, LineHeight = 20, MaxWidth = 860, HorizontalAlignment = HorizontalAlignment.Left
            });
            head.Children.Add(titles);
            var close = new Button { Style = S("CloseX"), VerticalAlignment = VerticalAlignment.Top, Margin = new Thickness(24, 0, 0, 0) };
            AutomationProperties.SetName(close, Words.T("t.close"));
            Tip.Set(close, "tip.close");
            Grid.SetColumn(close, 2);
            head.Children.Add(close);
            dock.Children.Add(head);

            var top = new StackPanel { Margin = new Thickness(0, 22, 0, 0) };
            DockPanel.SetDock(top, Dock.Top);
            // Banner for resuming a draft or undoing a start over; collapsed until ShowResume or
            // StartOver fills it.
            var resume = new StackPanel { Margin = new Thickness(0, 0, 0, 14), Visibility = Visibility.Collapsed };
            top.Children.Add(resume);
            var row = new Grid();
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            var q = Tip.Set(new TextBox { Text = guess, MaxLength = 200, VerticalContentAlignment = VerticalAlignment.Center }, "tip.mb.words");
            AutomationProperties.SetName(q, Words.T("mb.hint"));
            // Placeholder laid over the search box in the same grid cell; it ignores hits so
            // clicks reach the box, and it hides whenever the box has text.
            var hint = new TextBlock
            {
                Text = Words.T("mb.hint"), Foreground = R("Text2"), IsHitTestVisible = false, VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(14, 0, 14, 0), Visibility = guess.Length > 0 ? Visibility.Collapsed : Visibility.Visible
            };
            var field = new Grid();
            field.Children.Add(q);
            field.Children.Add(hint);
            row.Children.Add(field);
            var go = Tip.Set(new Button { Content = Words.T("mb.search"), Style = S("Btn"), MinWidth = 120, Margin = new Thickness(12, 0, 0, 0) }, "tip.mb.search");
            Grid.SetColumn(go, 1);
            row.Children.Add(go);
            top.Children.Add(row);
            var said = new TextBlock { Margin = new Thickness(0, 14, 0, 0), FontSize = 13.5, Foreground = R("Text2"), TextWrapping = TextWrapping.Wrap };
            top.Children.Add(said);
            dock.Children.Add(top);

            var foot = new DockPanel { Margin = new Thickness(0, 22, 0, 0) };
            DockPanel.SetDock(foot, Dock.Bottom);
            // Enabled only by Render, once a release is laid out and at least one track is paired
            // with a chapter.
            var use = Tip.Set(new Button { Content = Words.T("mb.use"), Style = S("BtnMain"), MinWidth = 150, IsEnabled = false }, "tip.mb.use");
            var cancel = Tip.Set(new Button { Content = Words.T("ask.no"), Style = S("Btn"), MinWidth = 110, Margin = new Thickness(12, 0, 0, 0), IsCancel = true }, "tip.cancel");
            // Shown only when a film is given, since drafts are keyed by it; Render enables it
            // once a release is laid out.
            var keep = Tip.Set(new Button
            {
                Content = Words.T("mb.save"), Style = S("Btn"), MinWidth = 110, Margin = new Thickness(12, 0, 0, 0),
                IsEnabled = false, Visibility = film == null ? Visibility.Collapsed : Visibility.Visible
            }, "tip.mb.save");
            var buttons = new StackPanel { Orientation = Orientation.Horizontal };
            buttons.Children.Add(use);
            buttons.Children.Add(keep);
            buttons.Children.Add(cancel);
            DockPanel.SetDock(buttons, Dock.Right);
            foot.Children.Add(buttons);
            foot.Children.Add(new TextBlock
            {
                Text = Words.T("mb.cc0"), Foreground = R("Text2"), FontSize = 12.5, VerticalAlignment = VerticalAlignment.Center,
                TextTrimming = TextTrimming.CharacterEllipsis, Margin = new Thickness(0, 0, 16, 0)
            });
            dock.Children.Add(foot);

            // The release list takes one share of the width and the side panel 1.7 shares, with a
            // fixed 24 pixel gutter between them.
            var body = new Grid { Margin = new Thickness(0, 16, 0, 0) };
            body.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            body.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(24) });
            body.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.7, GridUnitType.Star) });
            var list = new StackPanel();
            ScrollViewer listScroll = new() { Content = list, VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Padding = new Thickness(0, 0, 12, 0), Focusable = false };
            body.Children.Add(listScroll);
            var side = new Border
            {
                Background = R("Panel2"), BorderBrush = R("Line"), BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(10), Padding = new Thickness(22, 18, 22, 18)
            };
            Grid.SetColumn(side, 2);
            body.Children.Add(side);
            var sideDock = new DockPanel();
            side.Child = sideDock;
            var sideHead = new StackPanel();
            DockPanel.SetDock(sideHead, Dock.Top);
            sideDock.Children.Add(sideHead);
            var undoText = new TextBlock
            {
                Foreground = R("Text"), FontSize = 13.5, FontWeight = FontWeights.SemiBold,
                VerticalAlignment = VerticalAlignment.Center, TextWrapping = TextWrapping.Wrap
            };
            var undoBtn = Tip.Set(new Button
            {
                Content = Words.T("t.undo"), Style = S("BtnMain"), MinWidth = 100,
                Margin = new Thickness(16, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center
            }, "tip.undo");
            var undoTime = new Border
            {
                Height = 3, CornerRadius = new CornerRadius(1.5), Background = R("Info"),
                HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 10, 0, 0)
            };
            var undoRow = new DockPanel();
            DockPanel.SetDock(undoBtn, Dock.Right);
            undoRow.Children.Add(undoBtn);
            undoRow.Children.Add(undoText);
            var undoPanel = new StackPanel();
            undoPanel.Children.Add(undoRow);
            undoPanel.Children.Add(undoTime);
            // Timed undo strip below the chapter table; ShowUndo fills and shows it, HideUndo
            // collapses it, and undoTime is the bar that shrinks over its six seconds.
            var undoBar = new Border
            {
                Background = R("Panel2"), BorderBrush = R("Info"), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(10),
                Padding = new Thickness(18, 12, 14, 10), Margin = new Thickness(0, 14, 0, 0), Child = undoPanel, Visibility = Visibility.Collapsed
            };
            DockPanel.SetDock(undoBar, Dock.Bottom);
            sideDock.Children.Add(undoBar);
            // Action run by the undo button; null when the strip only informs.
            Action? undoAct = null;
            // Positions from before the first of a run of keyboard moves, so repeated Alt+arrow
            // moves undo back to where the run began; Move sets it, and HideUndo and Sync clear
            // it.
            int?[]? chainBase = null;
            var undoClock = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(50) };
            var undoAt = DateTime.MinValue;
            // Screenshot runs never start the clock, so the countdown bar is drawn at a fixed 60
            // percent of the strip.
            if (DevShots.On)
                undoPanel.SizeChanged += (_, _) => undoTime.Width = undoPanel.ActualWidth * 0.6;
            undoClock.Tick += (_, _) =>
            {
                // Fraction of the six seconds still left; 1.5 seconds after ShowUndo it is 0.75
                // and the bar spans three quarters of the strip.
                double left = 1 - (DateTime.Now - undoAt).TotalSeconds / 6;
                if (left <= 0)
                {
                    HideUndo();
                    return;
                }
                undoTime.Width = Math.Max(0, undoPanel.ActualWidth * left);
            };
            undoBtn.Click += (_, _) =>
            {
                // The action is read before HideUndo clears undoAct, then run once the strip is
                // gone.
                var back = undoAct;
                HideUndo();
                back?.Invoke();
            };
            var rows = new StackPanel();
            ScrollViewer rowsScroll = new()
            {
                Content = rows, VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Padding = new Thickness(0, 0, 10, 0),
                Margin = new Thickness(0, 12, 0, 0), Focusable = false
            };
            sideDock.Children.Add(rowsScroll);
            dock.Children.Add(body);

            // Session state shared by the nested functions: cur is the chosen release and media
            // its loaded media, null while loading; medium is the chosen medium index, with -1 for
            // the all-media pill; run is the track list for that choice; pos holds, for each track
            // in run, the chapter index it sits on or null. Open and Restore check a saved array's
            // length against the track count before using it.
            Core.MbRelease? cur = null;
            List<Core.MbMedium>? media = null;
            int medium = -1;
            // Bumped by each Find and by each Open; an async step that finds it changed after an
            // await returns without touching the UI, so only the latest request of either kind
            // lands.
            int ask = 0;
            List<Core.MbTrack> run = new();
            int?[] pos = Array.Empty<int?>();
            // Chapter row to focus after the next BuildTable; reset to -1 once used.
            int focusAfter = -1;
            // Cells and number elements of the current table, indexed by chapter row; emptied with
            // the table.
            List<Border> cellAt = new();
            List<FrameworkElement> numAt = new();
            // For gap cells only: the element showing the name and the dashed outline shown in its
            // place during a drag.
            Dictionary<Border, (UIElement Orig, UIElement Gap)> gapOf = new();
            // Typed song titles keyed by the track object itself rather than by value, so two
            // tracks with equal fields keep separate edits. An empty string hides that track's
            // title in a row holding several tracks.
            Dictionary<Core.MbTrack, string> songEdit = new(ReferenceEqualityComparer.Instance);
            // Typed names for chapters that show no song, keyed by chapter index.
            Dictionary<int, string> chapEdit = new();
            Dictionary<Border, CellParts> parts = new();
            // Row being edited, or -1; endEdit commits that edit and is set only while one is
            // open.
            int editing = -1;
            Action? endEdit = null;
            // Set when a press lands on a cell's name text, so the matching release opens an edit
            // instead of starting a drag.
            bool nameHit = false;
            // Whether anything worth saving has happened; drafts are written only while it is
            // true.
            bool touched = false;
            // Raised while code checks a card itself, so the Checked handler opens the release
            // without marking a user change.
            bool autoPick = false;
            // Last medium and positions per release id, so going back to a release puts its layout
            // back rather than recomputing it.
            Dictionary<string, (int Medium, int?[] Pos)> leftAt = new();
            // One-second debounce for draft saves; SaveSoon restarts it and SaveNow stops it.
            var saveClock = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            Grid? table = null;
            Rectangle? slot = null;
            // Cell under the mouse from press to release; dragging turns true only after the
            // pointer passes the drag threshold. ending marks a capture release made by this code,
            // and busy marks an animation that must finish before new input is taken.
            Border? held = null;
            int dragFrom = -1, dragTo = -1;
            bool dragging = false, ending = false, busy = false;
            Point dragStart = default;
            // Last Y offset each element was sent to, so Slide can skip repeated requests for the
            // same place.
            Dictionary<UIElement, double> aimed = new();
            // Ticks about sixty times a second during a drag to scroll the chapter list while the
            // pointer is near its top or bottom edge.
            DispatcherTimer scrollClock = new() { Interval = TimeSpan.FromMilliseconds(16) };
            SolidColorBrush liftFill = light ? Brushes.White : C("#2A3D6E");
            DropShadowEffect liftShadow = new() { BlurRadius = 18, ShadowDepth = 4, Direction = 270, Opacity = light ? 0.28 : 0.5, Color = Colors.Black };

            scrollClock.Tick += (_, _) =>
            {
                if (!dragging || held == null || table == null)
                {
                    scrollClock.Stop();
                    return;
                }
                var at = Mouse.GetPosition(rowsScroll);
                double speed = 0;
                // Within 48 pixels of an edge the speed grows linearly to 1 at the edge; 12 pixels
                // from the top gives -0.75, so 10.5 pixels are scrolled up per tick.
                if (at.Y < 48)
                    speed = -Math.Min(1, (48 - at.Y) / 48);
                else if (at.Y > rowsScroll.ActualHeight - 48)
                    speed = Math.Min(1, (at.Y - rowsScroll.ActualHeight + 48) / 48);
                if (speed == 0)
                    return;
                // Clamped to the scrollable range; a move under half a pixel means the edge is
                // reached, so nothing is done.
                double to = Math.Clamp(rowsScroll.VerticalOffset + speed * 14, 0, rowsScroll.ScrollableHeight);
                if (Math.Abs(to - rowsScroll.VerticalOffset) < 0.5)
                    return;
                rowsScroll.ScrollToVerticalOffset(to);
                // Layout is updated before DragTo reads the pointer relative to the table, so the
                // held cell follows the content that just scrolled under it.
                rowsScroll.UpdateLayout();
                DragTo(Mouse.GetPosition(table));
            };
            saveClock.Tick += (_, _) => SaveNow();
            go.Click += (_, _) => Find();
            q.TextChanged += (_, _) => hint.Visibility = q.Text.Length > 0 ? Visibility.Collapsed : Visibility.Visible;
            q.KeyDown += (_, e) =>
            {
                if (e.Key == Key.Enter)
                {
                    e.Handled = true;
                    _ = Find();
                }
            };
            // An open name edit is committed first so Names sees it; touched is forced on so the
            // final state is written to the draft.
            use.Click += (_, _) =>
            {
                endEdit?.Invoke();
                if (cur == null || run.Count == 0)
                    return;
                result = new MbPicked(Names(), cur.Title);
                touched = true;
                SaveNow();
                w.Close();
            };
            // Saves the draft and closes; the caller learns of it through SavedForLater, and the
            // result stays null.
            keep.Click += (_, _) =>
            {
                endEdit?.Invoke();
                touched = true;
                SaveNow();
                SavedForLater = film != null && cur != null;
                w.Close();
            };
            close.Click += (_, _) => w.Close();
            cancel.Click += (_, _) => w.Close();
            q.TextChanged += (_, _) => SaveSoon();
            // Closing by any route commits an open edit and writes the draft; SaveNow does nothing
            // unless something was touched.
            w.Closing += (_, _) =>
            {
                endEdit?.Invoke();
                SaveNow();
            };
            // Escape during a drag is handled in this preview pass, so it only cancels the drag
            // and the KeyDown handler below does not close the window.
            w.PreviewKeyDown += (_, e) =>
            {
                if (dragging && e.Key == Key.Escape)
                {
                    e.Handled = true;
                    CancelDrag();
                }
            };
            w.KeyDown += (_, e) =>
            {
                if (e.Key == Key.Escape)
                    w.Close();
            };
            // Cancelling the token makes pending network waits end with
            // OperationCanceledException, which Find and Open catch and return from.
            w.Closed += (_, _) =>
            {
                stop.Cancel();
                scrollClock.Stop();
                Mouse.OverrideCursor = null;
            };
            w.Content = box;
            Side(Words.T("mb.pickOne"));
            Say(Words.T("mb.empty"));
            w.Loaded += (_, _) =>
            {
                q.Focus();
                // Drafts untouched for 90 days, and .tmp leftovers, are swept before this one is
                // read.
                if (film != null && !DevShots.On)
                    Core.MbDraft.Sweep();
                // The draft is looked up by the film's path and size; screenshot runs use
                // ShotDraft instead.
                var saved = film == null ? null : DevShots.On ? ShotDraft : Core.MbDraft.Load(film.Path, film.Size);
                // A draft that Restore accepts is rendered at once from its stored media, then
                // Find(true) reruns its query while keeping that release chosen; otherwise a
                // search starts only when the query is usable.
                if (saved != null && Restore(saved))
                {
                    q.CaretIndex = q.Text.Length;
                    Render();
                    ShowResume(saved.Saved);
                    Find(true);
                    return;
                }
                q.CaretIndex = q.Text.Length;
                // Core.MusicBrainz.Lucene turning the text into an empty query means nothing to
                // search, here and in Find.
                if (Core.MusicBrainz.Lucene(q.Text).Length > 0)
                    Find();
            };
            // In screenshot runs Shoot runs once rendering is done and the dispatcher is idle, and
            // it closes the window itself.
            if (DevShots.On)
                w.ContentRendered += (_, _) => w.Dispatcher.BeginInvoke(new Action(Shoot), DispatcherPriority.ContextIdle);
            w.ShowDialog();
            return result;

            void HideUndo()
            {
                undoClock.Stop();
                undoBar.Visibility = Visibility.Collapsed;
                undoAct = null;
                chainBase = null;
            }

            // A null action shows the message with no undo button, as Sync does when nothing
            // changed. The bar starts at the strip's width, or automatic width before the strip is
            // measured, and the clock shrinks it.
            void ShowUndo(string text, Action? back)
            {
                undoText.Text = text;
                undoAct = back;
                undoBtn.Visibility = back == null ? Visibility.Collapsed : Visibility.Visible;
                undoAt = DateTime.Now;
                undoBar.Visibility = Visibility.Visible;
                if (!DevShots.On)
                {
                    undoTime.Width = undoPanel.ActualWidth > 0 ? undoPanel.ActualWidth : double.NaN;
                    undoClock.Start();
                }
            }

            // Status line under the search box; bad switches it to the error brush.
            void Say(string text, bool bad = false)
            {
                said.Text = text;
                said.Foreground = bad ? R("Bad") : R("Text2");
            }

            // Replaces the side panel with one message and disables use and save; it also hides
            // the undo strip and tears down the chapter table, which ends any drag or edit.
            void Side(string text, bool bad = false)
            {
                HideUndo();
                sideHead.Children.Clear();
                rows.Children.Clear();
                ClearTable();
                sideHead.Children.Add(new TextBlock
                {
                    Text = text, Foreground = bad ? R("Bad") : R("Text2"), FontSize = 13.5,
                    TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 4, 0, 0)
                });
                use.IsEnabled = false;
                keep.IsEnabled = false;
            }

            // Searches for the query text and refills the release list. With hold, which counts
            // only when a release and its media are loaded, that release stays chosen: it is put
            // first when the results lack it, and checking its card again reopens it from the
            // caches.
            async Task Find(bool hold = false)
            {
                string words = q.Text.Trim();
                list.Children.Clear();
                hold = hold && cur != null && media != null;
                // The current layout is remembered before cur may be cleared, so Open can put it
                // back when this release is chosen again.
                if (cur != null && media != null)
                    leftAt[cur.Id] = (medium, pos.ToArray());
                if (!hold)
                    cur = null;

                // Used when a search gives nothing to list, so the held release still has a card
                // and stays checked.
                void KeepMine()
                {
                    if (!hold || cur == null)
                        return;
                    var again = Card(cur);
                    list.Children.Add(again);
                    autoPick = true;
                    again.IsChecked = true;
                    autoPick = false;
                }

                if (Core.MusicBrainz.Lucene(words).Length == 0)
                {
                    Say(Words.T("mb.empty"));
                    if (hold)
                        KeepMine();
                    else
                        Side(Words.T("mb.pickOne"));
                    return;
                }
                // Taken before the await; if another Find or Open starts meanwhile, this result is
                // dropped at the check below.
                int my = ++ask;
                go.IsEnabled = false;
                Say(Words.T("mb.searching"));
                // Without hold the side panel is reset now, since the old release's card is
                // already gone from the list.
                if (!hold)
                    Side(Words.T("mb.pickOne"));
                List<Core.MbRelease>? got;
                string? why = null;
                if (DevShots.On && ShotReleases != null)
                    got = ShotReleases;
                else if (found.TryGetValue(words, out var known))
                    got = known;
                else
                {
                    try
                    {
                        // Core.MusicBrainz.Search returns a value plus a message key in Why; a
                        // null value means failure and is not cached.
                        var answer = await Core.MusicBrainz.Search(words, stop.Token);
                        got = answer.Value;
                        why = answer.Why;
                    }
                    catch (OperationCanceledException)
                    {
                        return;
                    }
                    if (got != null)
                        found[words] = got;
                }
                if (my != ask)
                    return;
                go.IsEnabled = true;
                if (got == null)
                {
                    // Why is a text key for Words.T, with mb.e.bad as the fallback.
                    Say(Words.T(why ?? "mb.e.bad"), true);
                    KeepMine();
                    return;
                }
                // Core.MbMatch.Order ranks the results using the chapter count.
                var order = Core.MbMatch.Order(got, lens.Count);
                string? mineId = hold ? cur!.Id : null;
                if (mineId != null && !order.Any(r => r.Id == mineId))
                    order.Insert(0, cur!);
                if (order.Count == 0)
                {
                    Say(Words.T("mb.none"));
                    return;
                }
                Say(Words.T("mb.found", order.Count));
                RadioButton? first = null, mine = null;
                foreach (var r in order)
                {
                    var card = Card(r);
                    first ??= card;
                    if (r.Id == mineId)
                        mine = card;
                    list.Children.Add(card);
                }
                listScroll.ScrollToTop();
                // Checking a card fires Open, so autoPick is raised around it to keep this
                // automatic choice from counting as a user change; the held release is preferred
                // over the first card.
                autoPick = true;
                if (mine != null)
                {
                    mine.IsChecked = true;
                    mine.BringIntoView();
                }
                else if (first != null)
                    first.IsChecked = true;
                autoPick = false;
            }

            // Builds a card for a release with title, artist and fact chips; all cards share one
            // group so checking one unchecks the rest, and checking a card opens its release.
            RadioButton Card(Core.MbRelease r)
            {
                var text = new StackPanel();
                text.Children.Add(new TextBlock
                {
                    Text = r.Title, FontSize = 15, FontWeight = FontWeights.SemiBold, Foreground = R("Text"),
                    TextTrimming = TextTrimming.CharacterEllipsis
                });
                if (r.Artist.Length > 0)
                    text.Children.Add(new TextBlock
                    {
                        Text = r.Artist, Margin = new Thickness(0, 5, 0, 0), FontSize = 13.5, Foreground = R("Text"),
                        Opacity = 0.85, TextTrimming = TextTrimming.CharacterEllipsis
                    });
                var chips = new WrapPanel { Margin = new Thickness(0, 10, 0, 0) };
                // A CountGap of zero against the chapter count gives the track chip the Good tint
                // and the matching text.
                bool same = Core.MbMatch.CountGap(r, lens.Count) == 0;
                chips.Children.Add(Chip(Words.T(same ? "mb.tracksSame" : "mb.tracks", r.Tracks), same ? "Good" : "Chip", true));
                if (r.Live)
                    chips.Children.Add(Chip(Words.T("mb.live"), "Info", true));
                // Year, country and the distinct non-empty media formats joined with plus signs;
                // an empty fact gets no chip.
                var facts = new[] { r.Year, r.Country, string.Join(" + ", r.Media.Select(m => m.Format).Where(f => f.Length > 0).Distinct()) };
                foreach (var fact in facts.Where(t => t.Length > 0))
                    chips.Children.Add(Chip(fact, "Chip", false));
                text.Children.Add(chips);
                // The card flows right-to-left when its title starts in a right-to-left script.
                var card = new RadioButton
                {
                    Content = text, Style = S("OptCard"), GroupName = "mb", Margin = new Thickness(0, 0, 0, 10),
                    FlowDirection = Rtl(r.Title) ? FlowDirection.RightToLeft : FlowDirection.LeftToRight
                };
                Tip.Set(card, "tip.mb.release", r.Title);
                AutomationProperties.SetName(card, r.Title + (r.Artist.Length > 0 ? ", " + r.Artist : ""));
                // Open is started without awaiting it; its own request counter discards loads that
                // go stale.
                card.Checked += (_, _) =>
                {
                    if (!autoPick)
                        touched = true;
                    Open(r);
                };
                return card;
            }

            // tint names a resource brush. For anything but Chip the text uses that brush and the
            // background is the same colour at 18 percent opacity, which needs the resource to be
            // a SolidColorBrush. Only chips holding words follow the UI direction; year, country
            // and format chips keep the default.
            Border Chip(string text, string tint, bool words)
            {
                Brush? ink = tint == "Chip" ? null : R(tint);
                var chip = new Border
                {
                    CornerRadius = new CornerRadius(5), Padding = new Thickness(9, 3, 9, 4), Margin = new Thickness(0, 2, 8, 2),
                    VerticalAlignment = VerticalAlignment.Center
                };
                chip.Background = ink != null ? new SolidColorBrush(((SolidColorBrush)ink).Color) { Opacity = 0.18 } : R("Chip");
                var label = new TextBlock { Text = text, FontSize = 12.5, FontWeight = FontWeights.SemiBold, Foreground = ink ?? R("Text2") };
                if (words)
                    label.FlowDirection = ui;
                chip.Child = label;
                return chip;
            }

            // Loads and lays out a release's media. Data comes from ShotMedia, the read cache, or,
            // after a 450 ms pause, Core.MusicBrainz.Tracks; the pause lets a quick switch to
            // another card end this load before any request is sent.
            async Task Open(Core.MbRelease r)
            {
                // The layout of the release being left is stored, unless the same release is being
                // reopened.
                if (cur != null && media != null && cur.Id != r.Id)
                    leftAt[cur.Id] = (medium, pos.ToArray());
                // The old release's media go with it, so a draft saved while this one loads, or
                // after its load fails, never pairs this release with them.
                cur = r;
                media = null;
                int my = ++ask;
                Side(Words.T("mb.loading"));
                List<Core.MbMedium>? got;
                string? why = null;
                if (DevShots.On && ShotMedia != null)
                    got = ShotMedia.TryGetValue(r.Id, out var shot) ? shot : new List<Core.MbMedium>();
                else if (read.TryGetValue(r.Id, out var known))
                    got = known;
                else
                {
                    try
                    {
                        await Task.Delay(450, stop.Token);
                        // Checked after the pause so a newer card choice or search stops this load
                        // before the request.
                        if (my != ask)
                            return;
                        var answer = await Core.MusicBrainz.Tracks(r.Id, stop.Token);
                        got = answer.Value;
                        why = answer.Why;
                    }
                    catch (OperationCanceledException)
                    {
                        return;
                    }
                    if (got != null)
                        read[r.Id] = got;
                }
                // Both checks matter: ask catches any newer Find or Open, and the reference test
                // catches cur having been replaced.
                if (my != ask || !ReferenceEquals(cur, r))
                    return;
                if (got == null)
                {
                    Side(Words.T(why ?? "mb.e.bad"), true);
                    return;
                }
                // Media that all have zero tracks count as a release with nothing to place.
                if (got.All(m => m.Tracks.Count == 0))
                {
                    Side(Words.T("mb.noTracks"));
                    return;
                }
                media = got;
                // A remembered layout is reused only when its medium still yields as many tracks
                // as it has positions; otherwise Core.MbMatch.Best chooses a medium and its tracks
                // from the chapter lengths, and Laid spreads them by the best fit's shift.
                if (leftAt.TryGetValue(r.Id, out var left) && Core.MbMatch.Run(media, left.Medium).Count == left.Pos.Length)
                {
                    medium = left.Medium;
                    run = Core.MbMatch.Run(media, medium);
                    pos = left.Pos.ToArray();
                }
                else
                {
                    var best = Core.MbMatch.Best(lens, media);
                    medium = best.Medium;
                    run = best.Tracks;
                    pos = Core.MbMatch.Laid(run.Count, best.Fit.Shift);
                }
                HideUndo();
                Render();
                if (DevShots.On && ShotSync)
                    Sync();
            }

            // Rebuilds the side panel header and chapter table from cur, media, medium, run and
            // pos, and refreshes the use and save buttons; every edit, move, nudge, sync and undo
            // ends by calling it. It does nothing while no release is fully loaded.
            void Render()
            {
                if (cur == null || media == null)
                    return;
                sideHead.Children.Clear();
                rows.Children.Clear();
                // The fit's Known, Agree and Pairs counts drive the fit line colour and text and
                // whether use is enabled below.
                var fit = Core.MbMatch.Of(lens, run, pos);
                var title = new TextBlock
                {
                    FontSize = 16, FontWeight = FontWeights.Bold, Foreground = R("Text"), TextTrimming = TextTrimming.CharacterEllipsis,
                    ToolTip = cur.Title + (cur.Artist.Length > 0 ? " · " + cur.Artist : "")
                };
                title.Inlines.Add(new Run(cur.Title));
                if (cur.Artist.Length > 0)
                    title.Inlines.Add(new Run("  ·  " + cur.Artist) { FontSize = 13.5, FontWeight = FontWeights.Normal, Foreground = R("Text2") });
                title.FlowDirection = Rtl(cur.Title) ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
                title.HorizontalAlignment = HorizontalAlignment.Left;
                sideHead.Children.Add(title);
                // Medium pills appear only when more than one medium has tracks; the first pill,
                // index -1, stands for all media.
                if (media.Count(m => m.Tracks.Count > 0) > 1)
                {
                    var bar = new Border { Style = S("SegBar"), Margin = new Thickness(0, 12, 0, 0), HorizontalAlignment = HorizontalAlignment.Left };
                    var sp = new StackPanel { Orientation = Orientation.Horizontal };

                    void Pill(string text, int idx)
                    {
                        var pill = new RadioButton
                        {
                            Content = text, Style = S("Pill"), GroupName = "mbm", IsChecked = idx == medium,
                            Margin = new Thickness(sp.Children.Count > 0 ? 2 : 0, 0, 0, 0)
                        };
                        Tip.Set(pill, "tip.mb.disc");
                        // Switching medium re-lays the new run by Core.MbMatch.Align's shift and
                        // drops any open undo; a new undo is offered only when the switch covers
                        // typed chapter names with songs, and it restores the old medium, run and
                        // positions together.
                        pill.Checked += (_, _) =>
                        {
                            if (medium == idx)
                                return;
                            touched = true;
                            var before = Hidden();
                            int wm = medium;
                            var wr = run;
                            var wp = pos;
                            medium = idx;
                            run = Core.MbMatch.Run(media!, idx);
                            pos = Core.MbMatch.Laid(run.Count, Core.MbMatch.Align(lens, run).Shift);
                            HideUndo();
                            Render();
                            string note = HiddenNote(before);
                            if (note.Length > 0)
                                ShowUndo(note, () =>
                                {
                                    medium = wm;
                                    run = wr;
                                    pos = wp;
                                    Render();
                                });
                        };
                        sp.Children.Add(pill);
                    }

                    Pill(Words.T("mb.all"), -1);
                    // A disc label uses the medium's own position when above zero, else its index
                    // plus one, and adds the format when known.
                    for (int k = 0; k < media.Count; k++)
                        if (media[k].Tracks.Count > 0)
                            Pill(Words.T("mb.disc", media[k].Pos > 0 ? media[k].Pos : k + 1) + (media[k].Format.Length > 0 ? " · " + media[k].Format : ""), k);
                    bar.Child = sp;
                    sideHead.Children.Add(bar);
                }
                string fitText = fit.Known == 0 ? Words.T("mb.fitNone") : Words.T("mb.fit", fit.Agree, lens.Count);
                // Green when at least 60 percent of chapters agree: with 12 chapters, 8 agreeing
                // gives 80 against 72 and passes, while 7 gives 70 and does not.
                bool good = fit.Known > 0 && fit.Agree * 10 >= lens.Count * 6;
                var fitLine = new TextBlock
                {
                    Text = fitText, Margin = new Thickness(18, 0, 12, 0), FontSize = 13.5, FontWeight = FontWeights.SemiBold,
                    Foreground = good ? R("Good") : R("Text2"), TextTrimming = TextTrimming.CharacterEllipsis,
                    VerticalAlignment = VerticalAlignment.Center, ToolTip = fitText
                };
                var placed = pos.Where(p => p.HasValue).Select(p => p!.Value).ToList();
                var tools = new DockPanel { Margin = new Thickness(0, 12, 0, 0), LastChildFill = false };
                var syncBtn = Tip.Set(new Button
                {
                    Style = S("BtnMain"), MinWidth = 120, MinHeight = 36, Padding = new Thickness(18, 5, 18, 5), IsEnabled = run.Count > 0
                }, "tip.mb.sync");
                var syncFace = new StackPanel { Orientation = Orientation.Horizontal };
                var arrows = new Canvas
                {
                    Width = 16, Height = 14, FlowDirection = FlowDirection.LeftToRight,
                    VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 10, 0)
                };
                arrows.Children.Add(new Path
                {
                    Data = Geometry.Parse("M1,3.5 H11 M8,0.8 L11,3.5 L8,6.2 M15,10.5 H5 M8,7.8 L5,10.5 L8,13.2"),
                    Stroke = Brushes.White, StrokeThickness = 1.8, StrokeStartLineCap = PenLineCap.Round,
                    StrokeEndLineCap = PenLineCap.Round, StrokeLineJoin = PenLineJoin.Round
                });
                syncFace.Children.Add(arrows);
                syncFace.Children.Add(new TextBlock { Text = Words.T("mb.sync"), VerticalAlignment = VerticalAlignment.Center });
                syncBtn.Content = syncFace;
                AutomationProperties.SetName(syncBtn, Words.T("mb.sync"));
                syncBtn.Click += (_, _) => Sync();
                DockPanel.SetDock(syncBtn, Dock.Right);
                tools.Children.Add(syncBtn);
                var shift = new StackPanel { Orientation = Orientation.Horizontal };
                shift.Children.Add(Nudge(true));
                // firstSet is the first track with any position and firstIn the first whose
                // position is zero or more. If firstSet sits on a chapter, the label names that
                // 1-based chapter; if nudges pushed it before chapter 1, it names the 1-based
                // index of the first track still on a chapter. Positions -2, -1, 0, 1 give mb.skip
                // with 3.
                int firstSet = Enumerable.Range(0, pos.Length).FirstOrDefault(t => pos[t].HasValue, -1);
                int firstIn = Enumerable.Range(0, pos.Length).FirstOrDefault(t => pos[t] >= 0, -1);
                string start = firstSet >= 0
                    ? (pos[firstSet] >= 0 ? Words.T("mb.from", pos[firstSet]!.Value + 1) : firstIn >= 0 ? Words.T("mb.skip", firstIn + 1) : "")
                    : "";
                shift.Children.Add(new TextBlock
                {
                    Text = start, FontSize = 13.5, Foreground = R("Text"), VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(14, 0, 14, 0)
                });
                shift.Children.Add(Nudge(false));
                DockPanel.SetDock(shift, Dock.Left);
                tools.Children.Add(shift);
                DockPanel.SetDock(fitLine, Dock.Left);
                tools.Children.Add(fitLine);
                sideHead.Children.Add(tools);
                // Titles of placed tracks, with edits applied and case ignored; an unplaced track
                // whose title matches one of them is left out of the outside list.
                var have = Enumerable.Range(0, run.Count).Where(t => pos[t].HasValue).Select(Song).ToHashSet(StringComparer.OrdinalIgnoreCase);
                var outside = Enumerable.Range(0, run.Count)
                    .Where(t => !pos[t].HasValue && Song(t).Length > 0 && !have.Contains(Song(t)))
                    .Select(Song).Distinct().ToList();
                // Lists unplaced titled tracks once each on a trimmed line whose tooltip shows
                // them one per line.
                if (outside.Count > 0)
                {
                    var outLine = new DockPanel { FlowDirection = ui, Margin = new Thickness(0, 10, 0, 0), ToolTip = string.Join("\n", outside) };
                    var label = new TextBlock { Text = Words.T("mb.outL"), FontSize = 13, Foreground = R("Text2"), Margin = new Thickness(0, 0, 5, 0) };
                    DockPanel.SetDock(label, Dock.Left);
                    outLine.Children.Add(label);
                    string joined = string.Join(", ", outside);
                    outLine.Children.Add(new TextBlock
                    {
                        Text = joined, FontSize = 13, Foreground = R("Text2"), TextTrimming = TextTrimming.CharacterEllipsis,
                        FlowDirection = Dir(joined, ui), HorizontalAlignment = HorizontalAlignment.Left
                    });
                    sideHead.Children.Add(outLine);
                }
                // The table flows right-to-left when more than half the titled tracks start in a
                // right-to-left script, follows the UI direction on an exact tie, including no
                // titles at all, and is left-to-right otherwise.
                var titled = Enumerable.Range(0, run.Count).Select(Song).Where(s => s.Length > 0).ToList();
                int rtl = titled.Count(Rtl);
                rows.FlowDirection = rtl * 2 > titled.Count ? FlowDirection.RightToLeft : rtl * 2 == titled.Count ? ui : FlowDirection.LeftToRight;
                rows.Children.Add(HeaderRow());
                BuildTable();
                use.IsEnabled = run.Count > 0 && fit.Pairs > 0;
                keep.IsEnabled = true;
                // Each render schedules a draft save, which stays idle until something is touched.
                SaveSoon();

                // Makes the earlier or later step button, which shifts every track's position by
                // one chapter; a track with no position keeps none, since adding to a null int?
                // gives null.
                Button Nudge(bool back)
                {
                    var chevron = new Canvas { Width = 10, Height = 14 };
                    chevron.Children.Add(new Path
                    {
                        Data = Geometry.Parse(back ? "M7.5,1.5 L2,7 L7.5,12.5" : "M2.5,1.5 L8,7 L2.5,12.5"),
                        Stroke = R("Text"), StrokeThickness = 2, StrokeStartLineCap = PenLineCap.Round,
                        StrokeEndLineCap = PenLineCap.Round, StrokeLineJoin = PenLineJoin.Round
                    });
                    var step = new Button { Content = chevron, Style = S("Btn"), Width = 36, Height = PenW, MinHeight = PenW, Padding = new Thickness(0) };
                    // Earlier is enabled while some placed track is past chapter 1; later while
                    // some placed track is before the last chapter. With nothing placed both are
                    // off.
                    step.IsEnabled = placed.Count > 0 && (back ? placed.Max() > 0 : placed.Min() < lens.Count - 1);
                    Tip.Set(step, back ? "tip.mb.earlier" : "tip.mb.later");
                    AutomationProperties.SetName(step, Words.T(back ? "mb.earlier" : "mb.later"));
                    // An undo is offered only when the shift covers typed chapter names, and it
                    // restores the array taken before the shift.
                    step.Click += (_, _) =>
                    {
                        touched = true;
                        var before = Hidden();
                        var wp = pos;
                        pos = pos.Select(p => p + (back ? -1 : 1)).ToArray();
                        HideUndo();
                        Render();
                        string note = HiddenNote(before);
                        if (note.Length > 0)
                            ShowUndo(note, () =>
                            {
                                pos = wp;
                                Render();
                            });
                    };
                    return step;
                }
            }

            // Title of track t in run with any typed edit applied; may be empty when an edit hides
            // it.
            string Song(int t) => songEdit.TryGetValue(run[t], out var s) ? s : run[t].Title;

            // Non-empty titles of the tracks on chapter i, joined with slashes; empty means the
            // row shows no song.
            string SongsAt(int i) => string.Join(" / ", Core.MbMatch.In(pos, i).Select(Song).Where(s => s.Length > 0));

            // Same join built from the original titles, ignoring edits.
            string OrigSongsAt(int i) => string.Join(" / ", Core.MbMatch.In(pos, i).Select(t => run[t].Title).Where(s => s.Length > 0));

            bool EditedAt(int i) => Core.MbMatch.In(pos, i).Any(t => songEdit.ContainsKey(run[t]));

            // Rows beyond the given names list get an empty name.
            string ChapterName(int i) => i >= names.Count ? "" : ChapterPlay.Plain(names[i]);

            // Name shown for chapter i: its songs, else a typed name, else the chapter's own name.
            string NameAt(int i)
            {
                string songs = SongsAt(i);
                if (songs.Length > 0)
                    return songs;
                return chapEdit.TryGetValue(i, out var typed) ? typed : ChapterName(i);
            }

            // Builds the chapter grid with one 42 pixel row per chapter; all drag and slide
            // arithmetic uses that row height. The drop slot stays in row 0 of the cell column and
            // is placed by its translate transform, so its offset is the row index times 42.
            void BuildTable()
            {
                ClearTable();
                int n = lens.Count;
                var grid = new Grid();
                foreach (var col in new[] { new GridLength(44), new GridLength(78), new GridLength(1, GridUnitType.Star) })
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = col });
                for (int k = 0; k < n; k++)
                    grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(42) });
                var place = new Rectangle
                {
                    RadiusX = 8, RadiusY = 8, Stroke = R("Accent"), StrokeThickness = 1.5, StrokeDashArray = new DoubleCollection { 4, 3 },
                    Fill = R("AccentSoft"), Opacity = 0.8, Margin = new Thickness(0, 3, 0, 3), Visibility = Visibility.Collapsed,
                    RenderTransform = new TranslateTransform(), IsHitTestVisible = false
                };
                Grid.SetColumn(place, 2);
                grid.Children.Add(place);
                for (int k = 0; k < n; k++)
                {
                    var line = new Border { BorderBrush = R("Line"), BorderThickness = new Thickness(0, 1, 0, 0), IsHitTestVisible = false };
                    Grid.SetRow(line, k);
                    Grid.SetColumnSpan(line, 3);
                    grid.Children.Add(line);
                    var num = Number(k);
                    Grid.SetRow(num, k);
                    grid.Children.Add(num);
                    numAt.Add(num);
                    var len = new TextBlock { Text = L(Clock(lens[k])), FontSize = 13.5, Foreground = R("Text2"), VerticalAlignment = VerticalAlignment.Center };
                    Grid.SetRow(len, k);
                    Grid.SetColumn(len, 1);
                    grid.Children.Add(len);
                    var cell = Cell(k);
                    Grid.SetRow(cell, k);
                    Grid.SetColumn(cell, 2);
                    // Cells sit above the row lines; Lift raises the held one to 10 and CancelDrag
                    // sets it back to 1.
                    Panel.SetZIndex(cell, 1);
                    grid.Children.Add(cell);
                    cellAt.Add(cell);
                }
                table = grid;
                slot = place;
                rows.Children.Add(grid);
                // Focus is set at Loaded priority, once the new grid is laid out, so BringIntoView
                // can scroll to the row.
                if (focusAfter >= 0 && focusAfter < n && cellAt[focusAfter].Focusable)
                {
                    var target = cellAt[focusAfter];
                    w.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        target.BringIntoView();
                        target.Focus();
                    }), DispatcherPriority.Loaded);
                }
                focusAfter = -1;
            }

            // Without a film, start times or a start for this row the number is a plain badge;
            // otherwise it is a button that plays the chapter from its start through ChapterPlay,
            // named with NameAt at click time.
            FrameworkElement Number(int i)
            {
                string n = (i + 1).ToString(CultureInfo.InvariantCulture);
                if (film == null || starts == null || i >= starts.Count)
                    return new Border
                    {
                        Width = 28, Height = 28, CornerRadius = new CornerRadius(14), Background = R("Chip"),
                        HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center,
                        Child = new TextBlock
                        {
                            Text = n, FontSize = 12.5, FontWeight = FontWeights.Bold, Foreground = R("Text2"),
                            HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center
                        }
                    };
                var play = Tip.Set(new Button
                {
                    Content = n, Style = S("ChNum"), HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center
                }, "tip.ch.play");
                AutomationProperties.SetName(play, Words.T("ch.play") + ", " + Words.T("ed.c.n", n));
                play.Click += (_, _) => ChapterPlay.Show(w, film, starts[i], i + 1, NameAt(i), starts, null);
                return play;
            }

            // Builds the row for chapter i. A gap is a row showing no song title: it shows the
            // chapter name or a typed one and can be renamed but not dragged. A song row shows its
            // joined titles, can be dragged or moved with Alt+arrows, and its pen or Enter edits
            // the title.
            Border Cell(int i)
            {
                var songs = Core.MbMatch.In(pos, i);
                string shown = SongsAt(i);
                bool gap = shown.Length == 0;
                string? typed = gap && chapEdit.TryGetValue(i, out var name) ? name : null;
                string chapter = ChapterName(i);
                bool edited = gap ? typed != null : EditedAt(i);
                string orig = gap ? chapter : OrigSongsAt(i);
                // Total of the tracks' own lengths, shown only when every track on the row has a
                // positive length; one unknown length blanks it.
                double secs = songs.Count > 0 && songs.All(t => run[t].Seconds > 0) ? songs.Sum(t => run[t].Seconds) : 0;
                var grid = new Grid();
                // Columns are grip 22, name, pen, length 70 and tick 30; the grip's 22 plus the
                // cell's left padding of 10 give the 32 pixel offset of the song column header.
                foreach (var col in new[] { new GridLength(22), new GridLength(1, GridUnitType.Star), new GridLength(PenW), new GridLength(70), new GridLength(30) })
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = col });
                if (!gap)
                {
                    var grip = new Canvas { Width = 9, Height = 14, VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Left };
                    foreach (var (x, y) in new[] { (0.0, 0.0), (5.6, 0.0), (0.0, 5.4), (5.6, 5.4), (0.0, 10.8), (5.6, 10.8) })
                    {
                        var dot = new Ellipse { Width = 3.2, Height = 3.2, Fill = R("Text2") };
                        Canvas.SetLeft(dot, x);
                        Canvas.SetTop(dot, y);
                        grip.Children.Add(dot);
                    }
                    grid.Children.Add(grip);
                }
                FrameworkElement view;
                if (!gap || typed != null)
                {
                    string text = gap ? typed! : shown;
                    view = new TextBlock
                    {
                        Text = text, FontSize = 13.5, FontWeight = FontWeights.SemiBold, Foreground = R("Text"),
                        VerticalAlignment = VerticalAlignment.Center, TextTrimming = TextTrimming.CharacterEllipsis,
                        HorizontalAlignment = HorizontalAlignment.Left, FlowDirection = Dir(text, ui), Margin = new Thickness(0, 0, 8, 0)
                    };
                }
                else if (chapter.Length == 0)
                    view = new TextBlock
                    {
                        Text = Words.T("mb.keepNone"), FontSize = 13.5, Foreground = R("Text2"), VerticalAlignment = VerticalAlignment.Center,
                        TextTrimming = TextTrimming.CharacterEllipsis, HorizontalAlignment = HorizontalAlignment.Left,
                        FlowDirection = ui, Margin = new Thickness(0, 0, 8, 0)
                    };
                else
                {
                    var keepLine = new DockPanel
                    {
                        FlowDirection = ui, HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 8, 0)
                    };
                    var label = new TextBlock { Text = Words.T("mb.keepL"), FontSize = 13.5, Foreground = R("Text2"), Margin = new Thickness(0, 0, 5, 0) };
                    DockPanel.SetDock(label, Dock.Left);
                    keepLine.Children.Add(label);
                    keepLine.Children.Add(new TextBlock
                    {
                        Text = chapter, FontSize = 13.5, Foreground = R("Text2"), TextTrimming = TextTrimming.CharacterEllipsis,
                        FlowDirection = Dir(chapter, ui)
                    });
                    view = keepLine;
                }
                Grid.SetColumn(view, 1);
                grid.Children.Add(view);
                var pen = new Button
                {
                    Content = PenIcon(), Style = S("IconBtnS"), Width = 28, Height = 28, MinHeight = 28, Padding = new Thickness(0),
                    Focusable = false, Opacity = edited ? PenFaint : 0,
                    VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center
                };
                Tip.Set(pen, "tip.mb.edit");
                AutomationProperties.SetName(pen, Words.T("mb.edit") + ", " + Words.T("ed.c.n", i + 1));
                pen.Click += (_, _) => StartEdit(i);
                Grid.SetColumn(pen, 2);
                grid.Children.Add(pen);
                var len = new TextBlock
                {
                    Text = secs > 0 ? L(Clock(secs)) : "", FontSize = 13.5, Foreground = R("Text2"), VerticalAlignment = VerticalAlignment.Center
                };
                Grid.SetColumn(len, 3);
                grid.Children.Add(len);
                if (!gap && Core.MbMatch.AgreesAt(lens, run, pos, i))
                {
                    var tick = new Canvas
                    {
                        Width = 16, Height = 16, FlowDirection = FlowDirection.LeftToRight,
                        VerticalAlignment = VerticalAlignment.Center, ToolTip = Words.T("mb.agree")
                    };
                    tick.Children.Add(new Path
                    {
                        Data = Geometry.Parse("M2.5,8.5 L6.5,12.5 L13.5,4"), Stroke = R("Good"), StrokeThickness = 2.2,
                        StrokeStartLineCap = PenLineCap.Round, StrokeEndLineCap = PenLineCap.Round, StrokeLineJoin = PenLineJoin.Round
                    });
                    Grid.SetColumn(tick, 4);
                    grid.Children.Add(tick);
                }
                var c = new Border
                {
                    Child = grid, CornerRadius = new CornerRadius(8), Padding = new Thickness(10, 0, 6, 0), Margin = new Thickness(0, 3, 0, 3),
                    Background = Brushes.Transparent, BorderBrush = Brushes.Transparent, BorderThickness = new Thickness(1.5),
                    RenderTransformOrigin = new Point(0.5, 0.5)
                };
                // Scale must stay child 0 and translate child 1, since Scale and Shift find them
                // by those indexes.
                var moves = new TransformGroup();
                moves.Children.Add(new ScaleTransform());
                moves.Children.Add(new TranslateTransform());
                c.RenderTransform = moves;
                parts[c] = new CellParts(grid, view, pen, edited, orig);
                c.Focusable = true;
                c.FocusVisualStyle = null;

                // The pen shows fully on hover or keyboard focus, faintly when the row was edited,
                // and is invisible otherwise.
                void PenShow() => pen.Opacity = c.IsMouseOver || c.IsKeyboardFocused ? 1 : edited ? PenFaint : 0;

                c.MouseEnter += (_, _) =>
                {
                    if (dragging || busy)
                        return;
                    c.Background = R("Hover");
                    PenShow();
                };
                c.MouseLeave += (_, _) =>
                {
                    // The held cell keeps its lifted background when the pointer leaves it during
                    // a drag.
                    if (c != held)
                        c.Background = Brushes.Transparent;
                    PenShow();
                };
                c.GotKeyboardFocus += (_, e) =>
                {
                    // The accent border is drawn only when the cell itself got focus from the
                    // keyboard, not from a click.
                    if (e.OriginalSource == c && c != held && InputManager.Current.MostRecentInputDevice is KeyboardDevice)
                        c.BorderBrush = R("Accent");
                    PenShow();
                };
                c.LostKeyboardFocus += (_, e) =>
                {
                    if (e.OriginalSource == c && c != held)
                        c.BorderBrush = Brushes.Transparent;
                    PenShow();
                };
                c.KeyDown += (_, e) => CellKey(i, e);
                // Tooltip suffix naming the original text, added only for edited rows.
                string was = edited ? "\n" + Words.T("mb.orig", orig.Length > 0 ? orig : Words.T("mb.keepNone")) : "";
                if (gap)
                {
                    var dash = new Rectangle
                    {
                        RadiusX = 8, RadiusY = 8, Stroke = R("Text2"), StrokeThickness = 1.2, StrokeDashArray = new DoubleCollection { 3, 3 },
                        Opacity = 0.5, Margin = new Thickness(-10, 0, -6, 0), Visibility = Visibility.Collapsed, IsHitTestVisible = false
                    };
                    Grid.SetColumnSpan(dash, 5);
                    grid.Children.Add(dash);
                    gapOf[c] = (view, dash);
                    c.ToolTip = typed != null
                        ? Words.T("tip.mb.typed", typed) + was
                        : Words.T("tip.mb.name", chapter.Length > 0 ? chapter : Words.T("mb.keepNone"));
                    AutomationProperties.SetName(c, Words.T("ed.c.n", i + 1) + ": " + (typed ?? (chapter.Length > 0 ? chapter : Words.T("mb.keepNone"))));
                    view.Cursor = Cursors.IBeam;
                    // A press on a gap's name text is remembered; the edit opens on release only
                    // if the pointer is still over that text.
                    c.MouseLeftButtonDown += (_, e) =>
                    {
                        if (dragging || busy)
                            return;
                        nameHit = view.IsMouseOver;
                        c.Focus();
                        e.Handled = true;
                    };
                    c.MouseLeftButtonUp += (_, e) =>
                    {
                        if (nameHit && view.IsMouseOver)
                        {
                            nameHit = false;
                            e.Handled = true;
                            StartEdit(i);
                        }
                    };
                    return c;
                }
                c.Cursor = HandCursor.Open(w);
                c.ToolTip = Words.T("tip.mb.drag", shown) + was;
                AutomationProperties.SetHelpText(c, ((string)c.ToolTip).Replace('\n', ' '));
                AutomationProperties.SetName(c, Words.T("ed.c.n", i + 1) + ": " + shown);
                // A press only records the start point and captures the mouse; the drag begins in
                // DragTo once movement passes the threshold, and a release before that is treated
                // by Drop as a click.
                c.MouseLeftButtonDown += (_, e) =>
                {
                    if (dragging || busy || held != null || table == null)
                        return;
                    held = c;
                    dragFrom = dragTo = i;
                    dragStart = e.GetPosition(table);
                    nameHit = view.IsMouseOver;
                    c.Focus();
                    c.CaptureMouse();
                    e.Handled = true;
                };
                c.MouseMove += (_, e) =>
                {
                    if (held == c && e.LeftButton == MouseButtonState.Pressed)
                        DragTo(e.GetPosition(table));
                };
                c.MouseLeftButtonUp += (_, e) =>
                {
                    if (held == c)
                    {
                        e.Handled = true;
                        // Drop gets the position relative to the scroll viewer so it can tell a
                        // release outside the list.
                        Drop(e.GetPosition(rowsScroll));
                    }
                };
                // Capture lost without this code releasing it cancels an active drag or forgets a
                // pending press; releases made here set ending so this handler skips them.
                c.LostMouseCapture += (_, _) =>
                {
                    if (held == c && !ending)
                    {
                        if (dragging)
                        {
                            CancelDrag();
                            return;
                        }
                        held = null;
                    }
                };
                return c;
            }

            // Opens an inline text box over the name of row i, unless a drag, animation or another
            // edit is in progress. The box starts with the shown songs, the typed name or the
            // chapter name. For a row already edited, a back button in the pen column commits the
            // original text, which Commit treats as removing the edit.
            void StartEdit(int i)
            {
                if (dragging || busy || editing >= 0 || i < 0 || i >= cellAt.Count)
                    return;
                var c = cellAt[i];
                if (!parts.TryGetValue(c, out var p))
                    return;
                string start = SongsAt(i).Length > 0 ? SongsAt(i) : chapEdit.TryGetValue(i, out var typed) ? typed : ChapterName(i);
                editing = i;
                var edit = new TextBox
                {
                    Text = start, MaxLength = 120, FontSize = 13.5, Height = 30, MinHeight = 30, Padding = new Thickness(6, 0, 6, 0),
                    VerticalContentAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 8, 0), FlowDirection = Dir(start, ui)
                };
                Tip.Set(edit, "tip.mb.box");
                AutomationProperties.SetName(edit, Words.T("mb.box") + ", " + Words.T("ed.c.n", i + 1));
                Grid.SetColumn(edit, 1);
                p.Grid.Children.Add(edit);
                p.View.Visibility = Visibility.Hidden;
                p.Pen.Visibility = Visibility.Collapsed;
                Button? back = null;
                if (p.Edited)
                {
                    back = new Button
                    {
                        Content = BackIcon(), Style = S("IconBtnS"), Width = 28, Height = 28, MinHeight = 28, Padding = new Thickness(0),
                        Focusable = false, VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center
                    };
                    Tip.Set(back, "tip.mb.back", p.Orig.Length > 0 ? p.Orig : Words.T("mb.keepNone"));
                    AutomationProperties.SetName(back, Words.T("mb.back"));
                    Grid.SetColumn(back, 2);
                    p.Grid.Children.Add(back);
                }
                bool done = false;

                // Runs at most once per edit, since Enter, Escape, focus loss and the back button
                // can each reach it. Saving hands off to Commit, which rebuilds the whole table,
                // so only a cancel has to remove the box and restore the row.
                void Finish(bool save, string? text = null, bool keys = false)
                {
                    if (done)
                        return;
                    done = true;
                    editing = -1;
                    endEdit = null;
                    if (save)
                    {
                        Commit(i, text ?? edit.Text, keys);
                        return;
                    }
                    p.Grid.Children.Remove(edit);
                    if (back != null)
                        p.Grid.Children.Remove(back);
                    p.View.Visibility = Visibility.Visible;
                    p.Pen.Visibility = Visibility.Visible;
                    c.Focus();
                }

                // Lets the use, save, close and start over paths commit this edit before they read
                // state.
                endEdit = () => Finish(true);
                edit.TextChanged += (_, _) =>
                {
                    // The box's direction follows the script of what is typed.
                    var d = Dir(edit.Text, ui);
                    if (edit.FlowDirection != d)
                        edit.FlowDirection = d;
                };
                edit.PreviewKeyDown += (_, e) =>
                {
                    if (e.Key == Key.Enter)
                    {
                        e.Handled = true;
                        Finish(true, null, true);
                        return;
                    }
                    if (e.Key == Key.Escape)
                    {
                        e.Handled = true;
                        Finish(false);
                    }
                };
                // Leaving the box by any means saves it.
                edit.LostKeyboardFocus += (_, _) => Finish(true);
                if (back != null)
                    back.Click += (_, _) => Finish(true, p.Orig, true);
                edit.Focus();
                edit.SelectAll();
            }

            // Stores text as the name of row i. For a song row every edit on its tracks is removed
            // first; then text that is non-empty and differs from the original joined titles goes
            // on the first track and empty strings on the rest, so the row reads as just the text.
            // Tracks A and B show A / B; typing Medley sets A to Medley and B to empty. For a gap,
            // empty text or the chapter's own name removes the typed name.
            void Commit(int i, string text, bool keys)
            {
                text = text.Trim();
                // Copies of both edit maps, put back wholesale if the undo below is used.
                var wasS = new Dictionary<Core.MbTrack, string>(songEdit, ReferenceEqualityComparer.Instance);
                var wasC = new Dictionary<int, string>(chapEdit);
                var songs = Core.MbMatch.In(pos, i);
                bool isSong = SongsAt(i).Length > 0;
                bool had = isSong ? EditedAt(i) : chapEdit.ContainsKey(i);
                if (isSong)
                {
                    string orig = OrigSongsAt(i);
                    foreach (int t in songs)
                        songEdit.Remove(run[t]);
                    if (text.Length > 0 && text != orig)
                    {
                        songEdit[run[songs[0]]] = text;
                        foreach (int t in songs.Skip(1))
                            songEdit[run[t]] = "";
                    }
                }
                else if (text.Length == 0 || text == ChapterName(i))
                    chapEdit.Remove(i);
                else
                    chapEdit[i] = text;
                bool has = isSong ? EditedAt(i) : chapEdit.ContainsKey(i);
                touched = true;
                // The rebuild is queued at Input priority so it runs after the current event,
                // often the text box's focus loss, returns; it is skipped if the release was
                // cleared meanwhile, and the scroll offset is kept across it.
                w.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (cur == null || media == null)
                        return;
                    double at = rowsScroll.VerticalOffset;
                    if (keys)
                        focusAfter = i;
                    Render();
                    rowsScroll.ScrollToVerticalOffset(at);
                    // Undo is offered only when this commit removed an edit, as an emptied box or
                    // the back button does.
                    if (had && !has)
                        ShowUndo(Words.T("mb.u.back"), () =>
                        {
                            songEdit.Clear();
                            foreach (var pair in wasS)
                                songEdit[pair.Key] = pair.Value;
                            chapEdit.Clear();
                            foreach (var pair in wasC)
                                chapEdit[pair.Key] = pair.Value;
                            Render();
                        });
                }), DispatcherPriority.Input);
            }

            // Animates an element's Y translate to y over ms milliseconds with an ease-out and
            // runs done at the end. A call for the offset already aimed at with no callback is
            // skipped, so MakeRoom can resend every row on each step. Screenshot runs set the
            // value at once. The animation holds its end value until it is replaced or cleared.
            void Slide(UIElement e, double y, double ms = 180, Action? done = null)
            {
                if ((aimed.TryGetValue(e, out var was) ? was : 0) == y && done == null)
                    return;
                aimed[e] = y;
                var move = Shift(e);
                if (DevShots.On)
                {
                    move.BeginAnimation(TranslateTransform.YProperty, null);
                    move.Y = y;
                    done?.Invoke();
                    return;
                }
                var anim = new DoubleAnimation(y, TimeSpan.FromMilliseconds(ms)) { EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut } };
                if (done != null)
                    anim.Completed += (_, _) => done();
                move.BeginAnimation(TranslateTransform.YProperty, anim);
            }

            // Ends any drag and forgets the per-table state, including an open edit, before the
            // table is dropped or rebuilt.
            void ClearTable()
            {
                if (held != null)
                    EndDrag();
                held = null;
                dragging = busy = false;
                cellAt.Clear();
                numAt.Clear();
                gapOf.Clear();
                parts.Clear();
                editing = -1;
                endEdit = null;
                aimed.Clear();
                table = null;
                slot = null;
            }

            // Moves the held cell with the pointer. Below the threshold, the larger of 4 pixels
            // and the system drag distance, nothing happens; past it the cell is lifted. The
            // target row is the start row plus the offset in rows, rounded: from row 3, an offset
            // of 95 pixels is 2.26 rows and targets row 5.
            void DragTo(Point p)
            {
                if (held == null)
                    return;
                double dy = p.Y - dragStart.Y;
                if (!dragging)
                {
                    if (Math.Abs(dy) < Math.Max(4, SystemParameters.MinimumVerticalDragDistance))
                        return;
                    Lift();
                }
                int n = cellAt.Count;
                // Keeps the cell inside the table; with 10 rows and a start at row 2 the range is
                // -84 to 294 pixels.
                dy = Math.Clamp(dy, -dragFrom * 42.0, (n - 1 - dragFrom) * 42.0);
                Shift(held).Y = dy;
                int to = Math.Clamp((int)Math.Round(dragFrom + dy / 42), 0, n - 1);
                if (to != dragTo)
                {
                    dragTo = to;
                    MakeRoom();
                }
            }

            // Turns a press into a drag: raises and styles the held cell, shows gap outlines and
            // the drop slot at the source row, and outside screenshot runs sets the closed hand
            // cursor and starts edge scrolling.
            void Lift()
            {
                var c = held!;
                dragging = true;
                nameHit = false;
                Panel.SetZIndex(c, 10);
                c.Background = liftFill;
                c.BorderBrush = R("Accent");
                c.Effect = liftShadow;
                ToolTipService.SetIsEnabled(c, false);
                Scale(c, 1.02);
                // A cancelled drag's slide back would hold its end value over the direct sets
                // below and in DragTo, so it is let go first.
                Shift(c).BeginAnimation(TranslateTransform.YProperty, null);
                ShowGaps(true);
                if (slot != null)
                {
                    slot.Visibility = Visibility.Visible;
                    Shift(slot).BeginAnimation(TranslateTransform.YProperty, null);
                    Shift(slot).Y = dragFrom * 42.0;
                    aimed[slot] = dragFrom * 42.0;
                }
                if (DevShots.On)
                    return;
                Mouse.OverrideCursor = HandCursor.Closed(w);
                scrollClock.Start();
            }

            // Slides the rows between source and target one row toward the source to open a space
            // at the target. For a drag from row 2 to row 5, rows 3 to 5 move up 42 pixels, all
            // others go back to 0, and the slot moves to row 5.
            void MakeRoom()
            {
                for (int k = 0; k < cellAt.Count; k++)
                {
                    if (k == dragFrom)
                        continue;
                    double y = dragFrom < dragTo && k > dragFrom && k <= dragTo ? -42
                        : dragTo < dragFrom && k >= dragTo && k < dragFrom ? 42 : 0;
                    Slide(cellAt[k], y);
                }
                if (slot != null)
                    Slide(slot, dragTo * 42.0);
            }

            // Ends a press on a song cell. With no drag it is a click: capture is released and, if
            // the press was on the name, the edit opens. A drag released outside the list or back
            // on its own row is cancelled; any other lands.
            void Drop(Point inList)
            {
                if (held == null)
                    return;
                if (!dragging)
                {
                    var c = held;
                    int at = dragFrom;
                    held = null;
                    // ending keeps the LostMouseCapture handler from treating this release as an
                    // outside loss.
                    ending = true;
                    c.ReleaseMouseCapture();
                    ending = false;
                    if (nameHit)
                    {
                        nameHit = false;
                        StartEdit(at);
                    }
                    return;
                }
                if (inList.X < 0 || inList.Y < 0 || inList.X > rowsScroll.ActualWidth || inList.Y > rowsScroll.ActualHeight || dragTo == dragFrom)
                {
                    CancelDrag();
                    return;
                }
                Land();
            }

            // Stops edge scrolling, resets the cursor and releases capture; held stays set for the
            // animation that follows.
            void EndDrag()
            {
                scrollClock.Stop();
                Mouse.OverrideCursor = null;
                dragging = false;
                if (held != null && held.IsMouseCaptured)
                {
                    ending = true;
                    held.ReleaseMouseCapture();
                    ending = false;
                }
            }

            // Animates everything back: other rows to 0, the slot to the source row and then
            // hidden, and the held cell to its place. busy blocks new input until the held cell's
            // slide ends; that callback restores the cell's look only if the cell still belongs to
            // the current table.
            void CancelDrag()
            {
                var c = held;
                if (c == null)
                    return;
                int from = dragFrom;
                var sl = slot;
                EndDrag();
                busy = true;
                for (int k = 0; k < cellAt.Count; k++)
                    if (k != from)
                        Slide(cellAt[k], 0);
                if (sl != null)
                    Slide(sl, from * 42.0, 200, () => sl.Visibility = Visibility.Collapsed);
                Scale(c, 1);
                Slide(c, 0, 220, () =>
                {
                    if (!cellAt.Contains(c))
                        return;
                    Panel.SetZIndex(c, 1);
                    c.Effect = null;
                    c.Background = c.IsMouseOver ? R("Hover") : Brushes.Transparent;
                    c.BorderBrush = Brushes.Transparent;
                    ToolTipService.SetIsEnabled(c, true);
                    ShowGaps(false);
                    held = null;
                    busy = false;
                });
            }

            // During a drag gap names fade out and dashed outlines show in their place; false
            // reverses it.
            void ShowGaps(bool on)
            {
                foreach (var (orig, mark) in gapOf.Values)
                {
                    orig.Opacity = on ? 0 : 1;
                    mark.Visibility = on ? Visibility.Visible : Visibility.Collapsed;
                }
            }

            // Finishes the slide into the target row, then Move applies the change and rebuilds;
            // if the table was rebuilt in the meantime, Move is skipped.
            void Land()
            {
                var c = held!;
                int from = dragFrom, to = dragTo;
                EndDrag();
                busy = true;
                Scale(c, 1);
                Slide(c, (to - from) * 42.0, 170, () =>
                {
                    if (cellAt.Contains(c))
                        Move(from, to, false);
                });
            }

            // Moves the song on row from to row to through Core.MbMatch.Moved and rebuilds,
            // keeping the scroll offset and focusing the target row. The undo restores the
            // positions from before this move, or, for a keyboard move while the previous keyboard
            // move's undo is still up, from before the first move of that run.
            void Move(int from, int to, bool keys)
            {
                var was = keys && chainBase != null && undoAct != null ? chainBase : pos.ToArray();
                var before = Hidden();
                touched = true;
                pos = Core.MbMatch.Moved(pos, lens.Count, from, to);
                double at = rowsScroll.VerticalOffset;
                focusAfter = to;
                Render();
                rowsScroll.ScrollToVerticalOffset(at);
                // The undo text names the 1-based target row and adds any typed chapter names
                // newly covered by songs.
                ShowUndo(Lines(Words.T("mb.u.move", to + 1), HiddenNote(before)), () =>
                {
                    pos = was;
                    Render();
                });
                chainBase = keys ? was : null;
            }

            // Keys on a cell. Events bubbling up from the inline edit box are ignored. With Alt
            // held the key arrives as Key.System, so the real key comes from SystemKey. Enter or
            // F2 without Alt open an edit; Up and Down are always marked handled, so the list
            // itself does not scroll.
            void CellKey(int i, KeyEventArgs e)
            {
                if (e.OriginalSource is TextBox)
                    return;
                var key = e.Key == Key.System ? e.SystemKey : e.Key;
                if ((key == Key.Enter || key == Key.F2) && (Keyboard.Modifiers & ModifierKeys.Alt) == 0)
                {
                    e.Handled = true;
                    StartEdit(i);
                    return;
                }
                if (key != Key.Up && key != Key.Down)
                    return;
                e.Handled = true;
                if (dragging || busy)
                    return;
                bool up = key == Key.Up;
                // Alt+Up or Alt+Down swaps a song row with its neighbour in a 160 ms animation,
                // then commits through Move as a keyboard move; gap rows and moves past the table
                // edges do nothing.
                if ((Keyboard.Modifiers & ModifierKeys.Alt) != 0)
                {
                    if (gapOf.ContainsKey(cellAt[i]))
                        return;
                    int to = i + (up ? -1 : 1);
                    if (to < 0 || to >= cellAt.Count)
                        return;
                    busy = true;
                    var c = cellAt[i];
                    Panel.SetZIndex(c, 10);
                    Slide(cellAt[to], (i - to) * 42.0, 160);
                    Slide(c, (to - i) * 42.0, 160, () =>
                    {
                        if (cellAt.Contains(c))
                            Move(i, to, true);
                    });
                    return;
                }
                // Plain arrows move focus to the next focusable row in that direction and scroll
                // it into view.
                for (int k = i + (up ? -1 : 1); k >= 0 && k < cellAt.Count; k += up ? -1 : 1)
                {
                    if (cellAt[k].Focusable)
                    {
                        cellAt[k].BringIntoView();
                        cellAt[k].Focus();
                        return;
                    }
                }
            }

            // Screenshot staging: lifts the first focusable cell from row 2 through the third from
            // last, offsets it 100.8 pixels, 2.4 rows, targets two rows down and adds a hand
            // picture to it. Tables of fewer than five rows are left as they are.
            void ShotDrag()
            {
                int at = Enumerable.Range(2, Math.Max(0, cellAt.Count - 4)).FirstOrDefault(j => cellAt[j].Focusable, -1);
                if (at < 0)
                    return;
                held = cellAt[at];
                dragFrom = dragTo = at;
                Lift();
                Shift(held).Y = 100.8;
                dragTo = at + 2;
                MakeRoom();
                var hand = new Image
                {
                    Source = HandCursor.Picture(true, 32), Width = 32, Height = 32, FlowDirection = FlowDirection.LeftToRight,
                    HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top,
                    Margin = new Thickness(120, 8, 0, 0), IsHitTestVisible = false
                };
                Grid.SetColumnSpan(hand, 4);
                Panel.SetZIndex(hand, 5);
                ((Grid)held.Child).Children.Add(hand);
            }

            // Screenshot staging: gives chapter 0 a sample typed name in the UI language and
            // appends a live marker to the first track of the first song row, then opens the edit
            // box on chapter 0 for the edit look.
            void ShotTyped()
            {
                chapEdit[0] = Words.He ? "פתיחה וברכות" : "Opening and welcome";
                int song = Enumerable.Range(0, cellAt.Count).FirstOrDefault(j => SongsAt(j).Length > 0, -1);
                if (song >= 0)
                    foreach (int t in Core.MbMatch.In(pos, song).Take(1))
                        songEdit[run[t]] = run[t].Title + " (Live)";
                Render();
                if (ShotLook == "edit")
                    StartEdit(0);
            }

            // Screenshot staging: applies a move two rows down without a drag and tags the second
            // number button as hot.
            void ShotDrop()
            {
                int at = Enumerable.Range(2, Math.Max(0, cellAt.Count - 4)).FirstOrDefault(j => cellAt[j].Focusable, -1);
                if (at < 0)
                    return;
                Move(at, at + 2, false);
                if (numAt.Count > 1 && numAt[1] is Button hot)
                    hot.Tag = "hot";
            }

            // Re-lays the positions with Core.MbMatch.Sync from the chapter lengths and track run.
            // An unchanged result only shows a note without undo; otherwise the old array can be
            // restored. Either way a run of keyboard moves ends here.
            void Sync()
            {
                if (run.Count == 0)
                    return;
                var was = pos.ToArray();
                var synced = Core.MbMatch.Sync(lens, run);
                chainBase = null;
                if (synced.SequenceEqual(was))
                {
                    ShowUndo(Words.T("mb.u.same"), null);
                    return;
                }
                var before = Hidden();
                if (!DevShots.On)
                    touched = true;
                pos = synced;
                Render();
                ShowUndo(Lines(Words.T("mb.u.sync"), HiddenNote(before)), () =>
                {
                    pos = was;
                    Render();
                });
            }

            // One entry per chapter in order: the shown songs or the typed name, each passed
            // through Core.MbMatch.Clip, or null when the chapter has neither.
            List<string?> Names() => Enumerable.Range(0, lens.Count).Select(i =>
            {
                string songs = SongsAt(i);
                if (songs.Length > 0)
                    return Core.MbMatch.Clip(songs);
                return chapEdit.TryGetValue(i, out var typed) ? Core.MbMatch.Clip(typed) : null;
            }).ToList();

            // Chapters in range whose typed names are now covered by songs and so not shown.
            HashSet<int> Hidden() => chapEdit.Keys.Where(i => i < lens.Count && SongsAt(i).Length > 0).ToHashSet();

            // Lists, 1-based and in order, the chapters newly hidden since the before set; empty
            // when there are none, so callers can skip the undo note.
            string HiddenNote(HashSet<int> before)
            {
                var hid = Hidden().Except(before).OrderBy(i => i).Select(i => (i + 1).ToString(CultureInfo.InvariantCulture)).ToList();
                if (hid.Count == 0)
                    return "";
                return Words.T(hid.Count == 1 ? "mb.u.hid1" : "mb.u.hidN", string.Join(", ", hid));
            }

            // Snapshot of the session for the film, or null until a release is loaded. Song edits
            // are stored by each track's index in the flattened media, since Restore rebuilds them
            // against the stored media; the first index wins if one track object appears twice,
            // and edits on tracks outside these media are dropped.
            Core.MbDraft? Draft()
            {
                if (film == null || cur == null || media == null)
                    return null;
                var all = media.SelectMany(m => m.Tracks).ToList();
                var at = new Dictionary<Core.MbTrack, int>(ReferenceEqualityComparer.Instance);
                for (int k = 0; k < all.Count; k++)
                    at.TryAdd(all[k], k);
                return new Core.MbDraft
                {
                    Film = film.Path, Size = film.Size, Saved = DateTime.Now, Search = q.Text.Trim(), Release = cur, Media = media,
                    Medium = medium, Pos = pos.ToList(),
                    Songs = songEdit.Where(kv => at.ContainsKey(kv.Key)).ToDictionary(kv => at[kv.Key], kv => kv.Value),
                    Chapters = new Dictionary<int, string>(chapEdit),
                    Lens = lens.ToList()
                };
            }

            // Loads a draft into the session. It is refused if it lacks a release or media, has a
            // different chapter count, any chapter length is more than 1.5 away from the current
            // one, or its positions do not match the track count for its medium. A stored length
            // of 182.0 fits a current 183.2 but not 184.0.
            bool Restore(Core.MbDraft d)
            {
                if (d.Release == null || d.Media.Count == 0 || d.Lens.Count != lens.Count || d.Lens.Zip(lens).Any(p => Math.Abs(p.First - p.Second) > 1.5))
                    return false;
                var laid = Core.MbMatch.Run(d.Media, d.Medium);
                if (d.Pos.Count != laid.Count)
                    return false;
                cur = d.Release;
                media = d.Media;
                medium = d.Medium;
                run = laid;
                pos = d.Pos.ToArray();
                // Seeding the media cache lets the Find(true) that follows reopen the release
                // without a request.
                read[cur.Id] = media;
                var all = media.SelectMany(m => m.Tracks).ToList();
                songEdit.Clear();
                foreach (var pair in d.Songs)
                    if (pair.Key >= 0 && pair.Key < all.Count)
                        songEdit[all[pair.Key]] = pair.Value;
                chapEdit.Clear();
                foreach (var pair in d.Chapters)
                    if (pair.Key >= 0 && pair.Key < lens.Count)
                        chapEdit[pair.Key] = pair.Value;
                if (d.Search.Length > 0)
                    q.Text = d.Search;
                // Set so a restored draft is written again on the next change or on close.
                touched = true;
                return true;
            }

            // Restarting the timer pushes the save a full second past the latest call.
            void SaveSoon()
            {
                if (!touched || film == null || DevShots.On)
                    return;
                saveClock.Stop();
                saveClock.Start();
            }

            // Writes the draft now and cancels any pending debounce; nothing is written before a
            // release is loaded.
            void SaveNow()
            {
                saveClock.Stop();
                if (!touched || film == null || DevShots.On)
                    return;
                var draft = Draft();
                if (draft != null)
                    Core.MbDraft.Save(draft);
            }

            // Fills the banner with the draft's save time and a start over button.
            void ShowResume(DateTime at)
            {
                resume.Children.Clear();
                var line = new DockPanel { LastChildFill = false };
                var when = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
                when.Children.Add(new TextBlock
                {
                    Text = Words.T("mb.resume"), FontSize = 13.5, Foreground = R("Text2"), VerticalAlignment = VerticalAlignment.Center
                });
                when.Children.Add(new TextBlock
                {
                    Text = When(at), FontSize = 13.5, FontWeight = FontWeights.SemiBold, Foreground = R("Text"),
                    FlowDirection = FlowDirection.LeftToRight, VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(Words.He ? 0 : 5, 0, 0, 0)
                });
                DockPanel.SetDock(when, Dock.Left);
                line.Children.Add(when);
                var over = Tip.Set(new Button
                {
                    Content = Words.T("mb.over"), Style = S("Btn"), MinHeight = 30, Padding = new Thickness(14, 3, 14, 4),
                    Margin = new Thickness(18, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center
                }, "tip.mb.over");
                over.Click += (_, _) => StartOver();
                DockPanel.SetDock(over, Dock.Left);
                line.Children.Add(over);
                resume.Children.Add(line);
                resume.Visibility = Visibility.Visible;
            }

            // Drops the saved draft, resets the session to the original guess and starts a fresh
            // search. The snapshot taken first backs a six-second undo in the banner that restores
            // it, writes it back to disk and keeps it chosen.
            void StartOver()
            {
                if (film == null)
                    return;
                var old = Draft();
                endEdit?.Invoke();
                Core.MbDraft.Drop(film.Path, film.Size);
                saveClock.Stop();
                touched = false;
                songEdit.Clear();
                chapEdit.Clear();
                leftAt.Clear();
                cur = null;
                media = null;
                run = new List<Core.MbTrack>();
                pos = Array.Empty<int?>();
                q.Text = guess;
                resume.Children.Clear();
                var note = new TextBlock
                {
                    Text = Words.T("mb.u.over"), FontSize = 13.5, FontWeight = FontWeights.SemiBold, Foreground = R("Text"),
                    VerticalAlignment = VerticalAlignment.Center
                };
                var undo = Tip.Set(new Button
                {
                    Content = Words.T("t.undo"), Style = S("BtnMain"), MinWidth = 90, MinHeight = 30, Padding = new Thickness(14, 3, 14, 4),
                    Margin = new Thickness(18, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center
                }, "tip.undo");
                var line = new DockPanel { LastChildFill = false };
                DockPanel.SetDock(note, Dock.Left);
                DockPanel.SetDock(undo, Dock.Left);
                line.Children.Add(note);
                line.Children.Add(undo);
                var bar = new Border
                {
                    Height = 3, CornerRadius = new CornerRadius(1.5), Background = R("Info"),
                    HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 8, 0, 0)
                };
                var card = new StackPanel { HorizontalAlignment = HorizontalAlignment.Left };
                card.Children.Add(line);
                card.Children.Add(bar);
                resume.Children.Add(card);
                resume.Visibility = Visibility.Visible;
                var clock = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(50) };
                var t0 = DateTime.Now;
                clock.Tick += (_, _) =>
                {
                    double left = 1 - (DateTime.Now - t0).TotalSeconds / 6;
                    // The clock also stops once its card has left the banner, as when undo or
                    // ShowResume replaced it; only its own card is ever cleared.
                    if (left <= 0 || !resume.Children.Contains(card))
                    {
                        clock.Stop();
                        if (resume.Children.Contains(card))
                        {
                            resume.Children.Clear();
                            resume.Visibility = Visibility.Collapsed;
                        }
                        return;
                    }
                    bar.Width = Math.Max(0, card.ActualWidth * left);
                };
                if (DevShots.On)
                    card.SizeChanged += (_, _) => bar.Width = card.ActualWidth * 0.6;
                else
                {
                    bar.Width = card.ActualWidth > 0 ? card.ActualWidth : double.NaN;
                    clock.Start();
                }
                undo.Click += (_, _) =>
                {
                    clock.Stop();
                    // With no earlier snapshot, or one Restore now refuses, the banner just goes
                    // away.
                    if (old == null || !Restore(old))
                    {
                        resume.Children.Clear();
                        resume.Visibility = Visibility.Collapsed;
                        return;
                    }
                    Core.MbDraft.Save(old);
                    HideUndo();
                    Render();
                    ShowResume(old.Saved);
                    Find(true);
                };
                Find();
            }

            // Screenshot runs only: the play look opens the chapter player over the dialog and
            // closes the dialog when it ends; other looks stage their state, save an image of the
            // card to DevShots.Out and close.
            void Shoot()
            {
                if (ShotLook == "play" && film != null && starts != null && cellAt.Count > 2)
                {
                    ChapterPlay.ShotUnder = box;
                    ChapterPlay.Show(w, film, starts[2], 3, NameAt(2), starts, () => w.Close());
                    return;
                }
                if (ShotLook == "drag")
                    ShotDrag();
                if (ShotLook == "drop")
                    ShotDrop();
                if (ShotLook is "typed" or "edit")
                    ShotTyped();
                box.UpdateLayout();
                DevShots.Save(box, DevShots.Out);
                w.Close();
            }
        }

        /// <summary>
        /// True when a character in the ranges covering Hebrew, Arabic and nearby right-to-left
        /// scripts and their presentation forms comes before any other letter; digits, spaces and
        /// punctuation are passed over. A Latin word before a Hebrew one gives false; null or empty
        /// gives false.
        /// </summary>
        public static bool Rtl(string? s)
        {
            foreach (var ch in s ?? "")
            {
                if (ch is >= '\u0590' and <= '\u08FF' or >= '\uFB1D' and <= '\uFDFF' or >= '\uFE70' and <= '\uFEFC')
                    return true;
                if (char.IsLetter(ch))
                    return false;
            }
            return false;
        }

        /// <summary>
        /// Brushes from the per-dialog theme first, then from application resources.
        /// </summary>
        static Brush R(string k) => own.TryGetValue(k, out var b) ? b : (Brush)Application.Current.Resources[k];
        static Style S(string k) => (Style)Application.Current.Resources[k];
        /// <summary>
        /// Parses a colour string such as #E3EDFF into a new solid brush.
        /// </summary>
        static SolidColorBrush C(string hex) => new((Color)ColorConverter.ConvertFromString(hex));
        /// <summary>
        /// White at the given alpha, used for the dark theme's translucent panels.
        /// </summary>
        static SolidColorBrush White(byte a) => new(Color.FromArgb(a, 255, 255, 255));
        /// <summary>
        /// Left-to-right marks on both sides keep times such as 4:05 in order inside right-to-left
        /// text.
        /// </summary>
        static string L(string s) => "\u200E" + s + "\u200E";

        /// <summary>
        /// Text with no letter or digit takes the given fallback direction; otherwise Rtl decides.
        /// </summary>
        public static FlowDirection Dir(string s, FlowDirection none)
        {
            if (!s.Any(char.IsLetterOrDigit)) return none;
            return Rtl(s) ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
        }

        /// <summary>
        /// Rounds to whole seconds and uses h:mm:ss from one hour up, else m:ss; zero or less gives
        /// an empty string. 245.6 gives 4:06 and 3725.4 gives 1:02:05.
        /// </summary>
        static string Clock(double s)
        {
            if (s <= 0) return "";
            var t = TimeSpan.FromSeconds(Math.Round(s));
            return t.ToString(t.TotalHours >= 1 ? @"h\:mm\:ss" : @"m\:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Column headings over the chapter table, on the same 44, 78 and star columns as
        /// BuildTable so they line up with the rows.
        /// </summary>
        static UIElement HeaderRow()
        {
            var grid = new Grid { Margin = new Thickness(0, 0, 0, 6) };
            foreach (var col in new[] { new GridLength(44), new GridLength(78), new GridLength(1, GridUnitType.Star) })
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = col });
            var chapters = new TextBlock { Text = Words.T("mb.col.ch"), FontSize = 12.5, FontWeight = FontWeights.SemiBold, Foreground = R("Text2") };
            Grid.SetColumnSpan(chapters, 2);
            grid.Children.Add(chapters);
            var songs = new TextBlock
            {
                Text = Words.T("mb.col.song"), FontSize = 12.5, FontWeight = FontWeights.SemiBold, Foreground = R("Text2"),
                Margin = new Thickness(32, 0, 0, 0)
            };
            Grid.SetColumn(songs, 2);
            grid.Children.Add(songs);
            return grid;
        }

        /// <summary>
        /// Pen glyph drawn on a left-to-right canvas so it is never mirrored.
        /// </summary>
        static UIElement PenIcon()
        {
            var icon = new Canvas { Width = 16, Height = 16, FlowDirection = FlowDirection.LeftToRight };
            icon.Children.Add(new Path { Data = Geometry.Parse("M10.4,3.4 L12.6,5.6 L5.4,12.8 L3.2,10.6 Z"), Fill = C("#4FA3FF") });
            icon.Children.Add(new Path { Data = Geometry.Parse("M2.7,11.2 L4.8,13.3 L1.2,14.8 Z"), Fill = C("#F5B54A") });
            icon.Children.Add(new Path { Data = Geometry.Parse("M11.1,2.7 L12.3,1.5 Q12.9,0.9 13.5,1.5 L14.5,2.5 Q15.1,3.1 14.5,3.7 L13.3,4.9 Z"), Fill = C("#7C6FF5") });
            return icon;
        }

        /// <summary>
        /// Back-arrow glyph for restoring an original name, also kept left-to-right.
        /// </summary>
        static UIElement BackIcon()
        {
            var icon = new Canvas { Width = 16, Height = 16, FlowDirection = FlowDirection.LeftToRight };
            icon.Children.Add(new Path
            {
                Data = Geometry.Parse("M4.6,4.9 A5,5 0 1 1 3.6,10.6"), Stroke = R("Text"), StrokeThickness = 1.9,
                StrokeStartLineCap = PenLineCap.Round, StrokeEndLineCap = PenLineCap.Round
            });
            icon.Children.Add(new Path { Data = Geometry.Parse("M1.4,2.6 L6.6,3.6 L3.2,7.6 Z"), Fill = R("Text") });
            return icon;
        }

        /// <summary>
        /// Gets the translate for an element: the slot carries a bare TranslateTransform, a cell
        /// carries it as child 1 of its group.
        /// </summary>
        static TranslateTransform Shift(UIElement e)
            => e.RenderTransform as TranslateTransform ?? (TranslateTransform)((TransformGroup)e.RenderTransform).Children[1];

        /// <summary>
        /// Scales a cell's group child 0 on both axes, animated over 150 ms or set at once in
        /// screenshot runs.
        /// </summary>
        static void Scale(Border c, double to)
        {
            var scale = (ScaleTransform)((TransformGroup)c.RenderTransform).Children[0];
            foreach (var dp in new[] { ScaleTransform.ScaleXProperty, ScaleTransform.ScaleYProperty })
            {
                if (DevShots.On)
                {
                    scale.BeginAnimation(dp, null);
                    scale.SetValue(dp, to);
                }
                else
                    scale.BeginAnimation(dp, new DoubleAnimation(to, TimeSpan.FromMilliseconds(150)) { EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut } });
            }
        }

        /// <summary>
        /// Joins two messages on separate lines, dropping whichever is empty.
        /// </summary>
        static string Lines(string a, string b) => b.Length == 0 ? a : a.Length == 0 ? b : a + "\n" + b;

        /// <summary>
        /// Save time for the resume banner, day first in the Hebrew UI and with a short month name
        /// otherwise.
        /// </summary>
        static string When(DateTime t)
            => t.ToString(Words.He ? "d.M.yyyy, HH:mm" : "d MMM yyyy, HH:mm", CultureInfo.InvariantCulture);

        /// <summary>
        /// Parts of a built cell that StartEdit swaps or restores, with whether it was edited and
        /// its original text.
        /// </summary>
        private sealed record CellParts(Grid Grid, FrameworkElement View, Button Pen, bool Edited, string Orig);
    }
}
