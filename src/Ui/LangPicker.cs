/*
 * Shows a borderless modal dialog of toggle tiles, one per entry of LangList.All, and returns the
 * codes the user chose, or null if the dialog closes without saving. The shared `chosen` list is
 * the single record of the selection: the tiles' Checked and Unchecked handlers add and remove
 * codes in it and refresh the count line. The search box only hides and shows tiles through
 * `byCode`, and never changes the selection. Save copies `chosen` into `result` before closing, so
 * the caller gets the codes passed in, in their original order, followed by new picks in the order
 * they were ticked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace SolleBex.Ui;

/// <summary>A picker over the full language list: a searchable, scrollable grid of checkable tiles.
/// The tiles start checked for the languages already chosen.</summary>
public static class LangPicker
{
    /// <summary>
    /// Both helpers read application resources by key and cast the value, so a key holding a value
    /// of another type throws InvalidCastException.
    /// </summary>
    private static Brush R(string k) => (Brush)Application.Current.Resources[k];
    private static Style S(string k) => (Style)Application.Current.Resources[k];

    public static string[]? Show(Window owner, string[] now)
    {
        // Only codes the language list knows survive here, so unknown codes passed in are dropped
        // on save, and the "!" in ShowCount cannot meet a null.
        var chosen = now.Where(c => LangList.Of(c) != null).ToList();

        var w = new Window
        {
            Owner = owner, WindowStyle = WindowStyle.None, AllowsTransparency = true,
            Background = Brushes.Transparent, Width = 860, SizeToContent = SizeToContent.Height,
            WindowStartupLocation = WindowStartupLocation.CenterOwner, ResizeMode = ResizeMode.NoResize,
            ShowInTaskbar = false, FontFamily = owner.FontFamily, FontSize = 14,
        };

        // Only the save button assigns this, so cancel, Escape or any other close returns null.
        string[]? result = null;

        var box = new Border
        {
            Background = R("Panel"), BorderBrush = R("Line"), BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(12), Padding = new Thickness(32, 28, 32, 26),
            FlowDirection = owner.FlowDirection,
        };

        var dock = new DockPanel();
        box.Child = dock;

        // ── header ──────────────────────────────────────────────
        var head = new StackPanel { Margin = new Thickness(0, 0, 0, 18) };
        DockPanel.SetDock(head, Dock.Top);
        head.Children.Add(new TextBlock { Text = Words.T("lp.title"), FontSize = 22, FontWeight = FontWeights.Bold, Foreground = R("Text") });
        head.Children.Add(new TextBlock { Text = Words.T("lp.sub"), Margin = new Thickness(0, 10, 0, 0), Foreground = R("Text2"), FontSize = 13, TextWrapping = TextWrapping.Wrap, LineHeight = 20 });

        // search, with its placeholder overlaid
        var search = Tip.Set(new TextBox { Margin = new Thickness(0, 20, 0, 0) }, "tip.lp.search");
        // The hint ignores hit testing so clicks reach the text box under it, and its top margin
        // of 20 matches the box's margin so the two line up in the shared grid cell.
        var hint = new TextBlock { Text = Words.T("lp.search"), Foreground = R("Text2"), IsHitTestVisible = false, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(14, 20, 14, 0) };
        var sg = new Grid();
        sg.Children.Add(search);
        sg.Children.Add(hint);
        head.Children.Add(sg);
        dock.Children.Add(head);

        // ── footer: selection + buttons ─────────────────────────
        var bar = new DockPanel { Margin = new Thickness(0, 20, 0, 0) };
        DockPanel.SetDock(bar, Dock.Bottom);

        var count = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Foreground = R("Text2"), FontWeight = FontWeights.SemiBold };
        var clear = Tip.Set(new Button { Content = Words.T("lp.clear"), Style = S("Btn"), Margin = new Thickness(16, 0, 0, 0) }, "tip.lp.clear");
        var left = new StackPanel { Orientation = Orientation.Horizontal };
        left.Children.Add(count);
        left.Children.Add(clear);
        DockPanel.SetDock(left, Dock.Left);
        bar.Children.Add(left);

        var ok = Tip.Set(new Button { Content = Words.T("subs.save"), Style = S("BtnMain"), MinWidth = 120, IsDefault = true }, "tip.lp.save");
        var no = Tip.Set(new Button { Content = Words.T("ask.no"), Style = S("Btn"), MinWidth = 110, Margin = new Thickness(12, 0, 0, 0), IsCancel = true }, "tip.cancel");
        var right = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
        right.Children.Add(ok);
        right.Children.Add(no);
        bar.Children.Add(right);

        dock.Children.Add(bar);

        // ── the grid of checkable tiles, scrolling on its own ───
        var grid = new WrapPanel();
        var noMatch = new TextBlock { Text = Words.T("lp.nothing"), Foreground = R("Text2"), Margin = new Thickness(4, 24, 4, 24), Visibility = Visibility.Collapsed, HorizontalAlignment = HorizontalAlignment.Center };

        var scroller = new Grid();
        // Because the window sizes to its content's height, the tile area grows with the list up
        // to 430 pixels and then scrolls.
        scroller.Children.Add(new ScrollViewer
        {
            Content = grid, VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            MaxHeight = 430, Padding = new Thickness(0, 0, 6, 0),
        });
        scroller.Children.Add(noMatch);
        // The scroller is added last so that, with DockPanel's default LastChildFill, it takes the
        // space between the header and the footer.
        dock.Children.Add(scroller);

        // Search, Enter and clear all walk this map rather than the panel's children.
        var byCode = new Dictionary<string, ToggleButton>(StringComparer.Ordinal);
        foreach (var l in LangList.All)
        {
            // the tick sits in its own little plate at the end of the tile, shown only while the tile is checked
            var tick = new Border
            {
                Width = 20, Height = 20, CornerRadius = new CornerRadius(10), Background = R("Accent"),
                VerticalAlignment = VerticalAlignment.Center, FlowDirection = FlowDirection.LeftToRight,
                Child = new System.Windows.Shapes.Path
                {
                    Data = Geometry.Parse("M5,10.5 L8.5,14 L15,6.5"), Stroke = R("AccentText"),
                    StrokeThickness = 2, StrokeStartLineCap = PenLineCap.Round, StrokeEndLineCap = PenLineCap.Round,
                    StrokeLineJoin = PenLineJoin.Round,
                },
            };

            var inner = new Grid();
            inner.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            inner.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            inner.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var flag = LangList.FlagOf(l.Code, 32);
            inner.Children.Add(flag);

            var text = new StackPanel { Margin = new Thickness(12, 0, 8, 0), VerticalAlignment = VerticalAlignment.Center };
            text.Children.Add(new TextBlock { Text = l.Native, FontSize = 14, FontWeight = FontWeights.SemiBold, Foreground = R("Text"), TextTrimming = TextTrimming.CharacterEllipsis });
            var sub = new TextBlock { FontSize = 12, Foreground = R("Text2"), Margin = new Thickness(0, 2, 0, 0) };
            if (l.Name != l.Native)
            {
                sub.Inlines.Add(l.Name);   // the list's name first when it differs from the native one
                sub.Inlines.Add(" · ");
            }
            // The code is forced left to right so it keeps its letter order when the owner window
            // flows right to left.
            sub.Inlines.Add(new System.Windows.Documents.Run(l.Code) { FlowDirection = FlowDirection.LeftToRight });
            text.Children.Add(sub);
            Grid.SetColumn(text, 1);
            inner.Children.Add(text);

            Grid.SetColumn(tick, 2);
            inner.Children.Add(tick);

            // the tile itself toggles the language
            var tile = new ToggleButton { Content = inner, Style = S("LangTile"), IsChecked = chosen.Contains(l.Code), Tag = l,
                ToolTip = Words.T("tip.lp.tile", l.Name + " (" + l.Code + ")") };
            // mirror the state onto the tick plate and let it get hidden/shown by the same checked flag
            tick.Visibility = tile.IsChecked == true ? Visibility.Visible : Visibility.Hidden;
            // The Contains check keeps codes in `chosen` unique. No event fires for the initial
            // IsChecked set above, because these handlers are attached after it.
            tile.Checked += (_, _) => { tick.Visibility = Visibility.Visible; if (!chosen.Contains(l.Code)) chosen.Add(l.Code); ShowCount(); };
            tile.Unchecked += (_, _) => { tick.Visibility = Visibility.Hidden; chosen.Remove(l.Code); ShowCount(); };

            byCode[l.Code] = tile;
            grid.Children.Add(tile);
        }

        // ── behaviour ───────────────────────────────────────────
        void ShowCount() => count.Text = chosen.Count == 0
            ? Words.T("lp.chosen0")
            : Words.T("lp.chosen", chosen.Count) + ": " + string.Join(", ", chosen.Select(c => LangList.Of(c)!.Native));

        // This first call fills the count line, since building the tiles raised no Checked events.
        ShowCount();

        search.TextChanged += (_, _) =>
        {
            // For example, typing " fr " gives "fr", which keeps every tile whose Native, He, En
            // or Code text contains "fr" in any case. Hidden tiles are collapsed so the wrap panel
            // closes the gaps, and an empty query shows all tiles again.
            var q = search.Text.Trim();
            hint.Visibility = q.Length > 0 ? Visibility.Collapsed : Visibility.Visible;
            int shown = 0;
            foreach (var t in byCode.Values)
            {
                var l = (LangInfo)t.Tag;
                bool hit = q.Length == 0 || new[] { l.Native, l.He, l.En, l.Code }.Any(x => x.Contains(q, StringComparison.CurrentCultureIgnoreCase));
                t.Visibility = hit ? Visibility.Visible : Visibility.Collapsed;
                if (hit) shown++;
            }
            noMatch.Visibility = shown == 0 ? Visibility.Visible : Visibility.Collapsed;
        };
        search.KeyDown += (_, e) =>
        {   // Enter picks the only visible match
            if (e.Key != Key.Return) return;
            // Enter acts only when exactly one tile is visible. It ticks that tile, marks the key
            // handled, and clears the search, whose TextChanged handler then shows every tile
            // again.
            var vis = byCode.Values.Where(t => t.Visibility == Visibility.Visible).ToList();
            if (vis.Count == 1) { vis[0].IsChecked = true; search.Clear(); e.Handled = true; }
        };

        // Every tile is unchecked, hidden ones included. Each uncheck runs its Unchecked handler,
        // which empties `chosen` and refreshes the count.
        clear.Click += (_, _) => { foreach (var t in byCode.Values) t.IsChecked = false; };
        // ToArray takes a copy, so later changes to `chosen` cannot reach the returned array.
        ok.Click += (_, _) => { result = chosen.ToArray(); w.Close(); };
        no.Click += (_, _) => w.Close();

        w.Content = box;
        w.Loaded += (_, _) => search.Focus();
        // When DevShots.On is set, the dialog passes `box` and DevShots.Out to DevShots.Save and
        // then closes itself, leaving `result` null. The call is queued at ContextIdle so that it
        // runs after the first render and layout.
        if (DevShots.On) w.ContentRendered += (_, _) => w.Dispatcher.BeginInvoke(() => { DevShots.Save(box, DevShots.Out); w.Close(); }, DispatcherPriority.ContextIdle);

        // ShowDialog blocks until the window closes, so `result` holds its final value by the next
        // line.
        w.ShowDialog();
        return result;
    }
}
