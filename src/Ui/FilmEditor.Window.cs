/*
 * Builds the film editor's borderless modal window entirely in code and returns what the user
 * saved. Show first seeds the Session's fields from the file and from copies of the caller's
 * edits. It then assembles a header, the tab row, a help card, the bottom buttons, an undo bar and
 * the scrolling page. It wires the key, click and timer handlers before Build fills the page.
 * ShowDialog blocks until the window closes, so the returned result is whatever was set by then,
 * or null.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Automation;
using SolleBex.Core;
using MColor = System.Windows.Media.Color;

namespace SolleBex.Ui;

/// The film editor: picture, audio, subtitles and chapters in one page of tabs.
public static partial class FilmEditor
{
    /// <summary>
    /// Returns the edited copies on save and null otherwise. Each call runs its own Session, so
    /// nothing carries over from an earlier editor.
    /// </summary>
    public static (VideoEdit? V, List<AudioEdit> A, List<SubEdit> S, List<ChapterMark>? M, string? F)? Show(
        Window owner, FileFacts f, VideoEdit? videoNow, List<AudioEdit>? audioNow, List<SubEdit>? subsNow,
        List<ChapterMark>? marksNow, string[] myLangs, string? formatNow = null, Need need = Need.None,
        Page? openOn = null)
        => new Session().Show(owner, f, videoNow, audioNow, subsNow, marksNow, myLangs, formatNow, need, openOn);

    private sealed partial class Session
    {
        /// <summary>
        /// Runs once per Session and returns only after the window has closed.
        /// </summary>
        internal (VideoEdit? V, List<AudioEdit> A, List<SubEdit> S, List<ChapterMark>? M, string? F)? Show(
            Window owner, FileFacts f, VideoEdit? videoNow, List<AudioEdit>? audioNow, List<SubEdit>? subsNow,
            List<ChapterMark>? marksNow, string[] myLangs, string? formatNow = null, Need need = Need.None,
            Page? openOn = null)
        {
            // Nothing may read these before this point.
            this.f = f; this.need = need; this.myLangs = myLangs; fmtPick = formatNow;
            // Keeps the file's own marks apart from the working list below, which is a separate
            // sorted list of copies.
            fileMarks = f.MarksNow();
            // The chapter marks we fill in: the ones passed in, otherwise the file's own, by start.
            marks = (marksNow ?? fileMarks).Select(m => m.Copy()).OrderBy(m => m.Start).ToList();
            // ToList makes a new list, so adding or removing audio tracks here leaves the caller's
            // list unchanged until a save hands results back.
            audio = (audioNow ?? f.AudioNow()).Select(x => x.Copy()).ToList();
            subs = (subsNow ?? f.SubsNow()).Select(x => x.Copy()).ToList();
            // With no video edit passed in, editing starts from a fresh VideoEdit rather than
            // null.
            video = videoNow?.Copy() ?? new VideoEdit();
            src = f.Video;
            // False when the file has no video stream.
            hdr = src != null && src.Hdr;
            // Records the title each audio edit had when the editor opened.
            firstTitle = audio.ToDictionary(a => a, a => a.Title);
            // Screenshot mode forces ShotPage; otherwise the caller's page wins and lastPage is
            // the fallback.
            page = DevShots.On ? ShotPage : (openOn ?? lastPage);
            stop = new CancellationTokenSource();
            light = App.Light;
            // The window's own brushes: the light and dark theme put level panels on a different rung
            own = light
                ? new() { ["Panel2"] = Brushes.White, ["Hover"] = C("#E3EDFF"), ["Line"] = C("#C8D6F0"), ["Chip"] = C("#DEE8FA"), ["Text2"] = C("#4B5D7E") }
                : new() { ["Panel2"] = White(22), ["Hover"] = White(36), ["Line"] = White(42), ["Chip"] = White(31), ["Text2"] = C("#AEBFE0") };
            // Size is the owner's size minus 40, clamped, which matches the 20 margin on each side
            // of box. For example, an owner 900 wide gives 860, raised to 980; one 1500 wide gives
            // 1460, cut to 1320. AllowsTransparency needs WindowStyle.None, and the transparent
            // background lets the rounded box and its shadow show.
            var win = new Window
            {
                Owner = owner, WindowStyle = WindowStyle.None, AllowsTransparency = true, Background = Brushes.Transparent,
                Width = DevShots.On ? 1240 : Math.Max(980d, Math.Min(1320d, owner.ActualWidth - 40)),
                Height = DevShots.On ? ShotTall ? 1900 : 1000 : Math.Max(640d, Math.Min(980d, owner.ActualHeight - 40)),
                WindowStartupLocation = WindowStartupLocation.CenterOwner, ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false, FontFamily = owner.FontFamily, FontSize = 14
            };
            // Resource lookups from elements inside this window reach these keys before any of the
            // same name further up.
            foreach (var (key, val) in own) win.Resources[key] = val;
            w = win;

            // Null until Save sets it, so a cancelled editor returns nothing.
            result = null;
            // The gradient runs at 55 degrees between two theme colours.
            var bg = new LinearGradientBrush(C(light ? "#EAF3FF" : "#12335F").Color, C(light ? "#EEEBFF" : "#1B1A4C").Color, 55);
            // Screenshot mode drops the outer margin and the shadow so captures are tight.
            box = new Border
            {
                Background = bg, BorderBrush = C(light ? "#9DBEF0" : "#3F7FE0"), BorderThickness = new Thickness(1.5), CornerRadius = new CornerRadius(14),
                Padding = new Thickness(34, 28, 34, 26), Margin = new Thickness(DevShots.On ? 0 : 20),
                FlowDirection = owner.FlowDirection,
                Effect = DevShots.On ? null : new DropShadowEffect { BlurRadius = 34, ShadowDepth = 6, Opacity = 0.55, Color = Colors.Black }
            };
            // DockPanel places children in the order added and lets the last one fill what is
            // left, so the order of the Add calls below sets the layout.
            var dp = new DockPanel();
            box.Child = dp;
            rows = new StackPanel { Margin = new Thickness(18, 6, 14, 18) };
            // The negative left margin cancels the 18 left margin of rows so cards line up with
            // the header while keeping room inside the scroller.
            scroll = new ScrollViewer { Content = rows, VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Margin = new Thickness(-18, 16, 0, 0), Focusable = false };

            // Three columns: icon and close button take their own width, and the text column takes
            // the rest.
            var head = new Grid { Margin = new Thickness(0, 0, 0, 22) };
            DockPanel.SetDock(head, Dock.Top);
            head.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            head.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            head.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            var close = new Button { Style = S("CloseX"), VerticalAlignment = VerticalAlignment.Top, Margin = new Thickness(28, 0, 0, 0) };
            AutomationProperties.SetName(close, Words.T("t.close"));
            Tip.Set(close, "tip.ed.x");
            Grid.SetColumn(close, 2);
            head.Children.Add(close);
            var fIcon = Art(HelpWindow.ArtFilm(), 64);
            fIcon.Margin = new Thickness(0, 0, 20, 0);
            fIcon.VerticalAlignment = VerticalAlignment.Top;
            head.Children.Add(fIcon);
            var htxt = new StackPanel();
            Grid.SetColumn(htxt, 1);
            htxt.Children.Add(new TextBlock { Text = Words.T("ed.t"), FontSize = 22, FontWeight = FontWeights.Bold, Foreground = R("Text") });
            // Disc name when the file is a disc, otherwise just the file name, always laid out
            // left to right and trimmed with an ellipsis.
            htxt.Children.Add(new TextBlock
            {
                Text = f.Disc != null ? f.Disc.Name : System.IO.Path.GetFileName(f.Path), Margin = new Thickness(0, 6, 0, 0),
                FontSize = 15, Foreground = R("Text"), FlowDirection = FlowDirection.LeftToRight,
                HorizontalAlignment = HorizontalAlignment.Left, TextTrimming = TextTrimming.CharacterEllipsis
            });
            var facts = new WrapPanel { Margin = new Thickness(0, 10, 0, 0) };
            // Empty strings are filtered out, so an unknown duration or size adds no chip. Size
            // shows in GB with one decimal: 4,831,838,208 bytes / 1,073,741,824 gives 4.5 GB.
            foreach (var t in new[] { Container(f), f.Duration > 0 ? Len(f.Duration) : "",
                                     f.Size > 0 ? (f.Size / (1024.0 * 1024 * 1024)).ToString("0.0", Inv) + " GB" : "" }.Where(t => t.Length > 0))
                facts.Children.Add(Tag(L(t), "Chip"));
            // Counts come from the file's streams, not from the edited lists.
            facts.Children.Add(Tag(Words.T("ed.tracks", f.Audio.Count(), f.Streams.Count(s => s.Type == "subtitle")), "Chip"));
            // Starts with empty text and an outline-only style; the field keeps it reachable after
            // Show.
            fmt = Tag("", "Info");
            fmt.Background = Brushes.Transparent; fmt.BorderBrush = R("Info"); fmt.BorderThickness = new Thickness(1);
            facts.Children.Add(fmt);
            htxt.Children.Add(facts);
            head.Children.Add(htxt);
            dp.Children.Add(head);

            // The tabs with the help question mark at the far end of the same row
            var selRow = new DockPanel();
            DockPanel.SetDock(selRow, Dock.Top);
            // Checked at start only in screenshot mode with ShotHelp.
            helpBtn = new System.Windows.Controls.Primitives.ToggleButton
            {
                Style = S("HelpQ"), Content = Art(HelpWindow.ArtAsk(R("Info")), 20), ToolTip = Words.T("tip.ed.help"),
                IsChecked = DevShots.On && ShotHelp, VerticalAlignment = VerticalAlignment.Center
            };
            AutomationProperties.SetName(helpBtn, Words.T("ed.help"));
            DockPanel.SetDock(helpBtn, Dock.Right);
            selRow.Children.Add(helpBtn);

            // The tabs, evenly spaced in one bubble
            var sel = new System.Windows.Controls.Primitives.UniformGrid { Rows = 1 };
            var selWrap = new Border
            {
                Child = sel,
                CornerRadius = new CornerRadius(15), Padding = new Thickness(3, 5, 3, 5),
                BorderThickness = new Thickness(1), HorizontalAlignment = HorizontalAlignment.Left,
                // A fainter bubble behind the tabs: white in the light theme, a dark blue in the dark one.
                Background = light ? new SolidColorBrush(MColor.FromArgb(184, 255, 255, 255))
                                   : new SolidColorBrush(MColor.FromArgb(77, 4, 6, 24)),
                BorderBrush = R("Line")
            };
            selRow.Children.Add(selWrap);
            tabOf = [];
            // A fresh number per session gives these tabs a group name no earlier session used.
            int gen = ++group;
            // Five tabs, each given as its page, its text key and a factory for its icon.
            foreach (var (p, loc, art) in new (Page, string, Func<Canvas>)[] { (Page.Picture, "ed.tab.v", HelpWindow.ArtScreen),
                     (Page.Sound, "ed.tab.a", HelpWindow.ArtSound), (Page.Subs, "ed.tab.s", HelpWindow.ArtSubs),
                     (Page.Chapters, "ed.tab.c", HelpWindow.ArtChapters), (Page.Format, "ed.tab.f", HelpWindow.ArtFormat) })
            {
                var inner = new StackPanel { Orientation = Orientation.Horizontal };
                // Indent doubles as the icon size.
                inner.Children.Add(Art(art(), Indent));
                inner.Children.Add(new TextBlock { Text = Words.T(loc), Margin = new Thickness(12, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center });
                // A count in a round tint
                var count = new TextBlock { FontSize = 12, FontWeight = FontWeights.SemiBold, FlowDirection = FlowDirection.LeftToRight };
                var countBg = new Border { CornerRadius = new CornerRadius(10), Padding = new Thickness(9, 1, 9, 2), Margin = new Thickness(12, 0, 0, 0), Child = count, VerticalAlignment = VerticalAlignment.Center };
                inner.Children.Add(countBg);
                // Exactly one tab starts checked, the one for page. Checked handlers are attached
                // only later, so this initial check does not call OpenPage.
                var rb = new RadioButton { Style = S("Tab"), Content = inner, GroupName =  $"edtab{gen}", IsChecked = p == page, Margin = new Thickness(3, 0, 3, 0), MinWidth = 150 };
                AutomationProperties.SetName(rb, Words.T(loc));
                // The tip key is the tab key with "tip." in front, e.g. "tip.ed.tab.v".
                Tip.Set(rb, "tip." + loc);
                sel.Children.Add(rb);
                // Keeps each tab's button, count text and count background per page.
                tabOf[p] = (rb, count, countBg);
            }
            dp.Children.Add(selRow);

            // Help: one card, on top of whatever page is open
            helpCard = new Border { BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(10), Padding = new Thickness(24, 20, 24, 18), Margin = new Thickness(0, 18, 0, 0), Visibility = Visibility.Collapsed };
            // In the dark theme the card is a faint violet tint, alpha 0x2e, with a stronger 0x55
            // border.
            helpCard.Background = light ? C("#F4F1FF") : new SolidColorBrush(MColor.FromArgb(0x2e, 0x9d, 0x95, 0xff));
            helpCard.BorderBrush = light ? C("#C9C2FA") : new SolidColorBrush(MColor.FromArgb(0x55, 0x9d, 0x95, 0xff));
            DockPanel.SetDock(helpCard, Dock.Top);
            dp.Children.Add(helpCard);

            // What the buttons do, and the only way out
            var bottom = new DockPanel { Margin = new Thickness(0, 20, 0, 0) };
            // Docked to the bottom first, so it sits lowest; the message and undo bar docked later
            // stack above it.
            DockPanel.SetDock(bottom, Dock.Bottom);
            var left = new StackPanel { Orientation = Orientation.Horizontal };
            // Disabled when there are no languages of the user's own to apply.
            mine = new Button { Content = Words.T("trk.mine", string.Join(", ", myLangs)), Style = S("Btn"), IsEnabled = myLangs.Length > 0 };
            add = new Button { Content = Words.T("subs.add"), Style = S("Btn"), Margin = new Thickness(12, 0, 0, 0) };
            Tip.Set(mine, "tip.ed.mine"); Tip.Set(add, "tip.ed.addSubs");
            left.Children.Add(mine);
            left.Children.Add(add);
            DockPanel.SetDock(left, Dock.Left);
            bottom.Children.Add(left);

            var right = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            var save = new Button { Content = Words.T("subs.save"), Style = S("BtnMain"), MinWidth = 120, Margin = new Thickness(12, 0, 0, 0) };
            // No Click handler is attached here; with IsCancel set, WPF clicks it on Esc and, in a
            // ShowDialog window, closes the window, which leaves result null.
            var cancel = new Button { Content = Words.T("ask.no"), Style = S("Btn"), MinWidth = 110, Margin = new Thickness(12, 0, 0, 0), IsCancel = true };
            Tip.Set(save, "tip.ed.save"); Tip.Set(cancel, "tip.cancel");
            right.Children.Add(save);
            right.Children.Add(cancel);
            bottom.Children.Add(right);
            dp.Children.Add(bottom);

            // Sits above the button row because it is docked bottom after it.
            footMsg = Check.Msg(new Thickness(0, 16, 0, 0));
            DockPanel.SetDock(footMsg, Dock.Bottom);
            dp.Children.Add(footMsg);

            // What the last change was, and a way back to it.
            undoText = new TextBlock { Foreground = R("Text"), FontSize = 13.5, FontWeight = FontWeights.SemiBold, VerticalAlignment = VerticalAlignment.Center, TextWrapping = TextWrapping.Wrap };
            // Tip.Set returns the button it was given, which is what gets stored.
            undoBtn = Tip.Set(new Button { Content = Words.T("t.undo"), Style = S("BtnMain"), MinWidth = 100, Margin = new Thickness(16, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center }, "tip.undo");
            // The undo clock as a thin line under the row
            undoTime = new Border { Height = 3, CornerRadius = new CornerRadius(1.5), Background = R("Info"), HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 10, 0, 0) };
            var undoRow = new DockPanel();
            DockPanel.SetDock(undoBtn, Dock.Right);
            undoRow.Children.Add(undoBtn);
            undoRow.Children.Add(undoText);
            undoSt = new StackPanel();
            undoSt.Children.Add(undoRow);
            undoSt.Children.Add(undoTime);
            // Hidden until there is something to undo.
            undoBar = new Border { Background = R("Panel2"), BorderBrush = R("Info"), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(10), Padding = new Thickness(18, 12, 14, 10), Margin = new Thickness(0, 16, 0, 0), Visibility = Visibility.Collapsed, Child = undoSt };
            DockPanel.SetDock(undoBar, Dock.Bottom);
            dp.Children.Add(undoBar);
            undoAct = null;
            // Ticks every 50 ms into Undoing; undoAt at MinValue means no undo window has started.
            undoClock = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(50) };
            undoAt = DateTime.MinValue;
            undoClock.Tick += (_, _) => Undoing();
            // The action is taken and undoAct cleared before Undo runs, so a second click
            // meanwhile finds null and does nothing. The callback rebuilds the page and refreshes
            // counts afterwards.
            undoBtn.Click += (_, _) => { if (undoAct != null) { var go = undoAct; undoAct = null; Undo(go, () => { Rebuild(); Recount(); }); } };

            // Added last so the page fills the space left between the header rows and the bottom
            // rows.
            dp.Children.Add(scroll);

            // Every per-page collection starts empty for this session.
            langBox = [];
            shown = [];
            cues = [];
            reading = [];
            hostOf = [];
            // Screenshot mode opens the text of the first subtitle.
            if (DevShots.On && ShotText && subs.Count > 0) shown.Add(subs[0]);
            badTime = [];
            timeBox = [];
            nameBox = [];
            lenOf = [];
            timeHost = new Border();
            pics = DevShots.On && ShotPics;
            picOf = [];
            picLoading = [];
            picBox = [];
            focusMark = null;
            pvOn = DevShots.On;
            pvMoment = 0;
            pvShots = [];
            pvBusy = false;
            pvHost = new Border();

            // Drag and drop between the cards
            moved = null;
            movedWay = 0;
            cardsNow = [];
            openCards = [];
            // Screenshot mode opens every audio and subtitle card unless ShotClosed asks for them
            // closed.
            if (DevShots.On && !ShotClosed) { foreach (var a in audio) openCards.Add(a); foreach (var s in subs) openCards.Add(s); }
            toggled = null;
            drag = null;
            // About 60 ticks a second. Each tick of Turn moves the view by scrollSpeed pixels, so a
            // speed of 10 scrolls roughly 600 px a second.
            scrollTick = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(16) };
            // Zero means no edge scrolling; Turn moves the view by this many pixels per tick.
            scrollSpeed = 0;
            helpBtn.Click += (_, _) => ToggleHelp();
            scrollTick.Tick += Turn;
            w.PreviewKeyDown += (_, e) =>
            {
                // Only Ctrl keys matter here; while ctrlHeld is set, key repeat from holding Ctrl
                // does not show the help again.
                if (e.Key != Key.LeftCtrl && e.Key != Key.RightCtrl) return;
                if (ctrlHeld) return; ShowCtrlHelp();
            };
            // Releasing Ctrl after it was held clears the flag and toggles the help back.
            w.PreviewKeyUp += (_, e) => { if ((e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl) && ctrlHeld) { ctrlHeld = false; ToggleHelp(); } };
            mbUsed = false;

            add.Click += AddSubs;
            mine.Click += ApplyLangs;
            save.Click += OnDone;
            // Attached only now, so building the tabs with one checked did not open a page early.
            foreach (var (p, (rb, _, _)) in tabOf) rb.Checked += (_, _) => OpenPage(p);
            // Esc during a drag only drops the card back: Keyed marks it handled before the window
            // sees it.
            w.PreviewKeyDown += Keyed;
            // Any Esc that reaches the window unhandled closes it.
            w.KeyDown += (_, e) => { if (e.Key == Key.Escape) CloseWindow(); };
            close.Click += (_, _) => CloseWindow();
            // Runs once the window has closed, before ShowDialog returns.
            w.Closed += OnClosed;

            win.Content = box;
            // Build runs only after every field and control above exists.
            Build();
            // Screenshot mode hooks a capture handler that runs once the content has rendered.
            if (DevShots.On && ShotPlay) win.ContentRendered += OnChapterShot;
            else if (DevShots.On) win.ContentRendered += OnShot;
            // Blocks until the window closes; result is null unless a save set it meanwhile.
            win.ShowDialog();
            return result;
        }
    }
}
