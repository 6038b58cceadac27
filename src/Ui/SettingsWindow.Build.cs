/*
 * Opens the settings dialog over owner and returns the edited settings, or null when it closes
 * without Save. Show fills a State for this one opening, starting from carry or now.Copy(). It
 * builds the frame, title, tab strip, footer and scroller, calls Rebuild for the first page, then
 * blocks in ShowDialog. All handlers read and write that State, and each change rebuilds the page
 * rather than patching it. A language pick sets reopen, so Show calls itself again on the language
 * tab with the edits carried over.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using SolleBex.Core;
using Colors = System.Windows.Media.Colors;

namespace SolleBex.Ui;

/*
 * Where a settings window is set up and opens: the window frame, the title, the tab strip, the
 * scroller the pages go in, and the footer with Reset, Save and Cancel.
 */
public static partial class SettingsWindow
{
    public static Settings? Show(Window owner, Settings now, string? startTab = null, Settings? carry = null)
    {
        // Finder fields start empty except in a screenshot run, where they come from
        // ShotSearching, ShotFound and ShotHand. In that run the first shot result counts as
        // picked, and ShotHand "bad" also fills in a model for the not-recognised note.
        var h = new State
        {
            c = carry ?? now.Copy(),
            reopen = false,
            searching = DevShots.On && ShotSearching,
            found = DevShots.On ? ShotFound : null,
            picked = DevShots.On ? ShotFound?.FirstOrDefault()?.Id : null,
            failed = false, closed = false, manNote = DevShots.On ? ShotHand : null,
            badModel = DevShots.On && ShotHand == "bad" ? "XY123" : "",
        };
        // The model box is prefilled only with a saved model that TvFind.ByHand rejects, so a
        // family picked by hand never appears as typed text. In a screenshot run the bad model
        // replaces it.
        h.typed = h.c.TvModel.Length > 0 && !TvFind.ByHand(h.c.TvModel) ? h.c.TvModel : "";
        if (h.badModel.Length > 0) h.typed = h.badModel;
        var shownTv = TvFind.Of(h.c);
        // The year stepper starts at the known TV's year clamped to FirstYear..LastYear, so a TV
        // older than FirstYear starts at FirstYear. With no known TV it starts at LastYear.
        h.manYear = shownTv is { Known: true } ? Math.Clamp(shownTv.Year, TvFind.FirstYear, TvFind.LastYear) : TvFind.LastYear;

        // Outside a screenshot run the size follows the owner less 40 but is held in a range. An
        // owner 1200 wide gives 1160; one 900 wide still gives 1040, so the window can be wider
        // than a small owner.
        h.w = new()
        {
            Owner = owner, WindowStyle = WindowStyle.None, AllowsTransparency = true, Background = Brushes.Transparent,
            // A screenshot run gets a fixed width and shows every row at once; otherwise the window fits inside its owner.
            Width = DevShots.On ? 1480 : Math.Max(1040, Math.Min(1560, owner.ActualWidth - 40)),
            SizeToContent = DevShots.On ? SizeToContent.Height : SizeToContent.Manual,
            Height = DevShots.On ? double.NaN : Math.Max(640, Math.Min(980, owner.ActualHeight - 40)),
            MaxHeight = DevShots.On ? 4000 : Math.Max(640, owner.ActualHeight - 40),
            WindowStartupLocation = WindowStartupLocation.CenterOwner, ResizeMode = ResizeMode.NoResize,
            ShowInTaskbar = false, FlowDirection = owner.FlowDirection, FontFamily = owner.FontFamily, FontSize = 14,
        };
        // Stays null unless Save runs, so Cancel, Escape and the close button all make Show return
        // null.
        h.result = null;

        var light = App.Light;
        // own is static and replaced on every Show, so R resolves these keys for the window opened
        // last. They are also copied into the window's resources so lookups inside the window find
        // the same brushes.
        own = new()
        {
            ["Panel2"] = light ? Brushes.White : White(23),
            ["Hover"] = light ? C("#E3F3F6") : White(38),
            ["Line"] = light ? C("#BFDDE5") : White(44),
            ["Chip"] = light ? C("#DAEEF2") : White(33),
            ["Text2"] = light ? C("#4A6175") : C("#A9C5D3"),
        };
        foreach (var (k, v) in own)
            h.w.Resources[k] = v;
        // This box is the whole visible window; its 20-px margin inside the transparent window
        // leaves room for the shadow.
        var box = new Border
        {
            Background = new LinearGradientBrush(C(light ? "#E9F8F9" : "#0F4354").Color, C(light ? "#E3EBFF" : "#111C45").Color, 55),
            BorderBrush = C(light ? "#7FD0DE" : "#2CB6CB"), BorderThickness = new(1.5),
            CornerRadius = new(14), Padding = new(34, 30, 34, 28),
            Margin = new(DevShots.On ? 0 : 20),
            Effect = DevShots.On ? null // no shadow on a screenshot, so the shot is the box alone
                : new DropShadowEffect { BlurRadius = 34, ShadowDepth = 6, Opacity = 0.55, Color = Colors.Black },
        };
        h.box = box;
        var dock = new DockPanel();
        box.Child = dock;

        var head = new Grid { Margin = new(0, 0, 0, 20) };
        DockPanel.SetDock(head, Dock.Top);
        head.ColumnDefinitions.Add(new() { Width = new(1, GridUnitType.Star) });
        head.ColumnDefinitions.Add(new() { Width = GridLength.Auto });
        var titles = new StackPanel();
        titles.Children.Add(new TextBlock { Text = Words.T("set.t"), FontSize = 22, FontWeight = FontWeights.Bold, Foreground = R("Text") });
        titles.Children.Add(new TextBlock
        {
            Text = Words.T("set.x"),
            Margin = new(0, 10, 0, 0), Foreground = R("Text2"), FontSize = 13, TextWrapping = TextWrapping.Wrap, LineHeight = 20,
        });
        head.Children.Add(titles);
        var close = Tip.Set(new Button { Style = S("CloseX"), VerticalAlignment = VerticalAlignment.Top, Margin = new(28, 0, 0, 0) }, "tip.set.x");
        AutomationProperties.SetName(close, Words.T("t.close"));
        Grid.SetColumn(close, 1);
        head.Children.Add(close);
        dock.Children.Add(head);

        // The first tab is the shot tab, the caller's tab, or sound. A key Rebuild doesn't know
        // falls to the sound page with no tab button checked.
        h.tab = DevShots.On ? ShotTab : (startTab ?? "a");
        h.scroller = null;
        h.rows = new StackPanel();
        var tabBar = new UniformGrid { Rows = 1 };
        var tabStrip = new Border
        {
            Child = tabBar, CornerRadius = new(15), Padding = new(3, 5, 3, 5), BorderThickness = new(1),
            HorizontalAlignment = HorizontalAlignment.Left, Margin = new(0, 0, 0, 22), BorderBrush = R("Line"),
            Background = light
                ? new SolidColorBrush(Color.FromArgb(184, 255, 255, 255))
                : new SolidColorBrush(Color.FromArgb(77, 0x04, 0x06, 0x18)),
        };
        DockPanel.SetDock(tabStrip, Dock.Top);
        dock.Children.Add(tabStrip);
        // The static counter gives each opening its own radio group name, so tab buttons of
        // another settings window never share a group with these.
        var group = "settab" + ++groups;
        h.tabButtons = [];
        foreach (var (t, art) in new (string, Func<Canvas>)[] { ("a", HelpWindow.ArtSound), ("v", HelpWindow.ArtScreen), ("tv", HelpWindow.ArtTvFind), ("lang", HelpWindow.ArtLang) })
        {
            var line = new StackPanel { Orientation = Orientation.Horizontal };
            line.Children.Add(new Viewbox { Width = 30, Height = 30, Child = art(), FlowDirection = FlowDirection.LeftToRight });
            line.Children.Add(new TextBlock { Text = Words.T("set.tab." + t), Margin = new(12, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center });
            // IsChecked is set before the Checked handler is attached, so building the strip
            // triggers no rebuild.
            var b = Tip.Set(new RadioButton
            {
                Style = S("Tab"), Content = line, GroupName = group, IsChecked = t == h.tab, Margin = new(3, 0, 3, 0), MinWidth = 200,
            }, "tip.set.tab." + t);
            AutomationProperties.SetName(b, Words.T("set.tab." + t));
            b.Checked += (_, _) =>
            {
                // Ignores a Checked for the tab already shown, so the page isn't rebuilt twice.
                if (h.tab == t) return;
                h.tab = t;
                Rebuild(h);
                h.scroller?.ScrollToTop();
            };
            tabBar.Children.Add(b);
            h.tabButtons.Add(b);
        }

        var foot = new DockPanel { Margin = new(0, 24, 0, 0) };
        DockPanel.SetDock(foot, Dock.Bottom);
        var reset = Tip.Set(new Button { Content = Words.T("set.reset"), Style = S("Btn") }, "tip.set.reset");
        DockPanel.SetDock(reset, Dock.Left);
        foot.Children.Add(reset);
        var save = Tip.Set(new Button { Content = Words.T("subs.save"), Style = S("BtnMain"), MinWidth = 120, IsDefault = true }, "tip.set.save");
        var cancel = Tip.Set(new Button { Content = Words.T("ask.no"), Style = S("Btn"), MinWidth = 110, Margin = new(12, 0, 0, 0), IsCancel = true }, "tip.cancel");
        var actions = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
        actions.Children.Add(save); actions.Children.Add(cancel);
        foot.Children.Add(actions);
        dock.Children.Add(foot);

        // The header, tab strip and footer are docked first, so the scroller, added last, fills
        // the height left between them.
        h.scroller = new() { Content = h.rows, VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Padding = new(0, 0, 10, 0) };
        dock.Children.Add(h.scroller);

        // Reset puts a fresh Settings in place of the working one and clears every finder and
        // hand-entry value, then rebuilds the current page. The interface language is not touched,
        // and nothing is returned until Save.
        reset.Click += (_, _) =>
        {
            h.c = new(); h.found = null; h.picked = null; h.failed = false;
            h.manNote = null; h.typed = ""; h.badModel = ""; h.manYear = TvFind.LastYear; Rebuild(h);
        };
        // Lets a TV search still running when the window closes drop its result.
        h.w.Closed += (_, _) => h.closed = true;
        // Save writes h.c.Rate into Kbps, hands h.c back as the result and closes.
        save.Click += (_, _) => { h.c.Kbps = h.c.Rate; h.result = h.c; h.w.Close(); };
        h.w.KeyDown += (_, e) => { if (e.Key == Key.Escape) h.w.Close(); };
        close.Click += (_, _) => h.w.Close();
        // Ctrl+Tab moves to the next tab and Ctrl+Shift+Tab to the previous, wrapping round; the
        // key is marked handled so focus doesn't move as well. Going back adds Count-1 so the
        // index stays positive: with four tabs and the first checked, (0+3)%4 picks the last. With
        // none checked, FindIndex gives -1 and forward lands on the first.
        h.w.PreviewKeyDown += (_, e) =>
        {
            if (e.Key != Key.Tab || (Keyboard.Modifiers & ModifierKeys.Control) == 0) return;
            e.Handled = true;
            var at = h.tabButtons.FindIndex(b => b.IsChecked == true);
            var nextTab = h.tabButtons[(at + ((Keyboard.Modifiers & ModifierKeys.Shift) == 0 ? 1 : h.tabButtons.Count - 1)) % h.tabButtons.Count];
            // Checking the button runs its Checked handler, which rebuilds the page.
            nextTab.IsChecked = true; nextTab.Focus();
        };
        h.w.Content = h.box;
        Rebuild(h);
        if (DevShots.On)
            // One shot once the page has been laid out, then the window closes.
            h.w.ContentRendered += (_, _) => h.w.Dispatcher.BeginInvoke(() =>
            {
                DevShots.Save(box, DevShots.Out);
                h.w.Close();
            }, DispatcherPriority.ContextIdle);
        // Blocks until the window closes. After a language change Show runs again on the language
        // tab with the edited settings as carry, against the caller's original now.
        h.w.ShowDialog();
        return h.reopen ? Show(owner, now, "lang", h.c) : h.result;
    }
}
