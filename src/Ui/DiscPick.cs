/*
 * Shows a modal, borderless dialog listing a disc's titles with checkboxes, where the user picks
 * which titles to keep and whether to keep chapters. Show edits a copy of the current choice:
 * checkbox clicks change that copy, and a local refresh closure shows or clears a footer message
 * depending on whether any title is ticked. Only the save button sets the returned value, and only
 * when at least one title is picked, so every other way of closing returns null.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using SolleBex.Core;
using WpfButton = System.Windows.Controls.Button;
using WpfOrientation = System.Windows.Controls.Orientation;

namespace SolleBex.Ui;

public static class DiscPick
{
    /// <summary>
    /// Both helpers read a theme entry by key from the application-wide resources, and the cast
    /// fails if the entry has another type.
    /// </summary>
    static Brush R(string k) => (Brush)Application.Current.Resources[k];
    static Style S(string k) => (Style)Application.Current.Resources[k];

    /// <summary>
    /// Extras are numbered from 1 by their position among the non-main titles, so with titles
    /// [main, A, B], title B gets 2.
    /// </summary>
    public static string Label(DiscInfo d, DiscTitle t) => t.Main ? Words.T("disc.main") : Words.T("disc.extra", d.Titles.Where(x => !x.Main).ToList().IndexOf(t) + 1);

    public static DiscChoice Show(Window owner, DiscInfo d, DiscChoice now)
    {
        // The dialog works on a copy, so cancelling leaves the caller's choice unchanged.
        var c = now.Copy();
        // The height follows the content up to MaxHeight, which is the owner's height minus 40 but
        // never below 520; beyond that the title list scrolls.
        var w = new Window
        {
            Owner = owner, WindowStyle = WindowStyle.None, AllowsTransparency = true,
            Background = Brushes.Transparent, Width = 760, SizeToContent = SizeToContent.Height,
            MaxHeight = Math.Max(520, owner.ActualHeight - 40),
            WindowStartupLocation = WindowStartupLocation.CenterOwner, ResizeMode = ResizeMode.NoResize,
            ShowInTaskbar = false, FlowDirection = owner.FlowDirection, FontFamily = owner.FontFamily, FontSize = 15
        };
        // This stays null unless the save handler accepts the selection.
        DiscChoice result = null;

        var box = new Border
        {
            Background = R("Panel"), BorderBrush = R("Line"), BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(12), Padding = new Thickness(34, 30, 34, 28)
        };
        var dock = new DockPanel();
        box.Child = dock;

        var head = new StackPanel { Margin = new Thickness(0, 0, 0, 18) };
        DockPanel.SetDock(head, Dock.Top);
        head.Children.Add(new TextBlock { Text = Words.T("disc.t"), FontSize = 22, FontWeight = FontWeights.Bold, Foreground = R("Text") });
        // Only the kind "dvd" is labelled DVD, and every other kind is shown as Blu-ray.
        head.Children.Add(new TextBlock { Text = d.Name + "  ·  " + (d.Kind == "dvd" ? "DVD" : "Blu-ray"), Margin = new Thickness(0, 8, 0, 0), Foreground = R("Text2") });
        head.Children.Add(new TextBlock { Text = Words.T("disc.x"), Margin = new Thickness(0, 12, 0, 0), Foreground = R("Text2"), FontSize = 13, TextWrapping = TextWrapping.Wrap, LineHeight = 20 });
        dock.Children.Add(head);

        var foot = new DockPanel { Margin = new Thickness(0, 20, 0, 0) };
        DockPanel.SetDock(foot, Dock.Bottom);
        var chap = Tip.Set(new CheckBox { Content = Words.T("disc.chapters"), IsChecked = c.Chapters, VerticalAlignment = VerticalAlignment.Center }, "tip.disc.chapters");
        // The chapters option is written straight into the copy on each click.
        chap.Click += (_, _) => c.Chapters = chap.IsChecked == true;
        DockPanel.SetDock(chap, Dock.Left);
        foot.Children.Add(chap);

        var go = Tip.Set(new WpfButton { Content = Words.T("subs.save"), Style = S("BtnMain"), MinWidth = 120, Margin = new Thickness(12, 0, 0, 0) }, "tip.disc.save");
        var cancel = Tip.Set(new WpfButton { Content = Words.T("ask.no"), Style = S("Btn"), MinWidth = 110, Margin = new Thickness(12, 0, 0, 0), IsCancel = true }, "tip.cancel");
        var btns = new StackPanel { Orientation = WpfOrientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
        btns.Children.Add(go); btns.Children.Add(cancel);
        foot.Children.Add(btns);

        dock.Children.Add(foot);

        var footMsg = Check.Msg(new Thickness(0, 16, 0, 0));
        DockPanel.SetDock(footMsg, Dock.Bottom);
        // The footer and then the message are both docked to the bottom, so the message sits above
        // the buttons, and the scroll viewer added last fills the space left over.
        dock.Children.Add(footMsg);

        // An empty selection shows a non-warning hint, and any selection clears it.
        void refresh()
        {
            if (c.Titles.Count == 0) Check.Mark(null, footMsg, Words.T("v.disc.none"), warn: false);
            else Check.Clear(null, footMsg);
        }

        var list = new StackPanel();
        dock.Children.Add(new ScrollViewer { Content = list, VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Padding = new Thickness(0, 0, 6, 0) });
        foreach (var t in d.Titles)
        {
            var row = new Border
            {
                Background = R("Panel2"), CornerRadius = new CornerRadius(8),
                Padding = new Thickness(18, 14, 18, 14), Margin = new Thickness(0, 0, 0, 10)
            };
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var cb = Tip.Set(new CheckBox { IsChecked = c.Titles.Contains(t.Id), VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 14, 0) }, "tip.disc.title");
            cb.LayoutTransform = new ScaleTransform(1.3, 1.3);
            // Each click adds or removes this title's id in the copy, then updates the footer
            // hint.
            cb.Click += (_, _) =>
            {
                if (cb.IsChecked == true) c.Titles.Add(t.Id);
                else c.Titles.Remove(t.Id);
                refresh();
            };

            var col = new StackPanel();
            col.Children.Add(new TextBlock { Text = Label(d, t), FontWeight = FontWeights.SemiBold, FontSize = 16, Foreground = R("Text") });
            var meta = new List<string>();
            // Titles of an hour or more show as clock time, so 5400 s becomes 1:30:00, while
            // shorter ones show whole minutes with a floor of 1, so 20 s shows 1 minute.
            if (t.Seconds > 0) meta.Add(t.Seconds >= 3600 ? TimeSpan.FromSeconds(t.Seconds).ToString(@"h\:mm\:ss") : Words.T("disc.min", Math.Max(1, (int)Math.Round(t.Seconds / 60))));
            if (t.Chapters.Count > 1) meta.Add(Words.T("disc.ch", t.Chapters.Count));
            // The size is in units of 2^30 bytes with one decimal in invariant culture, so
            // 3221225472 bytes gives 3.0. The leading left-to-right mark keeps the text ordered in
            // right-to-left layouts.
            if (t.Bytes > 0) meta.Add("\u200E" + Words.T("size", (t.Bytes / 1073741824.0).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture)));
            // Blank language codes are dropped and repeats are removed, keeping the order they
            // first appear in.
            var langs = t.Audio.Select(a => a.Lang).Where(l => l.Length > 0).Distinct().ToList();
            if (langs.Count > 0) meta.Add(Words.T("disc.langs", string.Join(", ", langs)));
            col.Children.Add(new TextBlock { Text = string.Join("  ·  ", meta), Foreground = R("Text2"), FontSize = 13, Margin = new Thickness(0, 6, 0, 0), TextWrapping = TextWrapping.Wrap });
            Grid.SetColumn(col, 1);

            grid.Children.Add(cb);
            grid.Children.Add(col);
            row.Child = grid;
            list.Children.Add(row);
        }

        go.Click += (_, _) =>
        {
            // Saving with nothing ticked is refused: the hint is shown again and shaken, and the
            // dialog stays open.
            if (c.Titles.Count == 0) { refresh(); Check.Shake(footMsg); return; }
            result = c; w.Close();
        };
        refresh();
        // Escape closes the dialog without a result, just as the cancel button does.
        w.KeyDown += (_, e) => { if (e.Key == Key.Escape) w.Close(); };
        w.Content = box;
        // In screenshot mode, once the dialog has first rendered, it saves an image of the panel
        // at idle priority and closes, so Show returns null.
        if (DevShots.On) w.ContentRendered += (_, _) => _ = w.Dispatcher.BeginInvoke(() => { DevShots.Save(box, DevShots.Out); w.Close(); }, DispatcherPriority.ContextIdle);
        w.ShowDialog();
        return result;
    }
}
