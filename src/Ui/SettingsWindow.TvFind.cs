/*
 * Builds the TV finder card on the TV page, then the hand-entry part under it. The heading names
 * the TV in use and starts an automatic search. The body shows one state by priority: searching,
 * failed, no result, or a list of TVs to pick. Picking a result, a TV family, a year or a typed
 * model writes into h.c through TvFind.Apply. It also sets h.picked and h.manNote, then calls
 * Refresh with a focus tag. The search runs asynchronously and relies on h.closed to drop a result
 * that comes back after the window has closed.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using SolleBex.Core;

namespace SolleBex.Ui;

/*
 * The TV tab's finder card: the search with its Searching / failed / none / pick-one states, and
 * under it the manual entry — a TV family and year, or a typed model number.
 */
public static partial class SettingsWindow
{
    /// <summary>The card that finds the TV automatically and lets one be set by hand.</summary>
    static UIElement AutoCard(State h)
    {
        var card = new Border
        {
            Background = R("Panel2"), BorderBrush = R("Info"), BorderThickness = new(1.5),
            CornerRadius = new(10), Padding = new(18, 16, 18, 16), Margin = new(0, 0, 0, 16),
        };
        var outer = new StackPanel();
        var heading = new Grid();
        heading.ColumnDefinitions.Add(new() { Width = GridLength.Auto });
        heading.ColumnDefinitions.Add(new() { Width = new(1, GridUnitType.Star) });
        heading.ColumnDefinitions.Add(new() { Width = GridLength.Auto });
        heading.Children.Add(new Viewbox
        {
            Width = 58, Height = 58, Child = HelpWindow.ArtTvFind(), FlowDirection = FlowDirection.LeftToRight,
            VerticalAlignment = VerticalAlignment.Center, Margin = new(0, 0, 16, 0),
        });
        var words = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
        Grid.SetColumn(words, 1);
        words.Children.Add(new TextBlock { Text = Words.T("set.auto.t"), FontSize = 15, FontWeight = FontWeights.SemiBold, Foreground = R("Text") });
        // The TV in use is named only while no search result is on screen.
        bool noSearchOrNote = h.found == null && !h.searching && !h.failed && h.manNote == null;
        var mine = TvFind.Of(h.c);
        // A TV found as made reads "now"; one changed by hand afterwards, going by TvFind.AsMade,
        // reads "edited".
        words.Children.Add(new TextBlock
        {
            Text = mine != null && noSearchOrNote ? Words.T(TvFind.AsMade(h.c) ? "set.auto.now" : "set.auto.edited", Name(mine)) : Words.T("set.auto.x"),
            Margin = new(0, 6, 0, 0), Foreground = R("Text2"), FontSize = 13, TextWrapping = TextWrapping.Wrap, LineHeight = 19,
        });
        heading.Children.Add(words);
        // The label says busy while searching, "again" once there are results or a saved model,
        // and "go" otherwise. Disabling it while searching stops a second search starting.
        var btn = new Button
        {
            Content = Words.T(h.searching ? "set.auto.busy" : h.found != null || h.c.TvModel.Length > 0 ? "set.auto.again" : "set.auto.go"),
            Style = S("Btn"), IsEnabled = !h.searching, MinWidth = 150, VerticalAlignment = VerticalAlignment.Center, Margin = new(16, 0, 0, 0), Tag = "auto",
        };
        btn.Click += async (_, _) =>
        {
            // Clears every earlier result and note, then rebuilds so the busy state shows before
            // awaiting.
            h.searching = true; h.found = null; h.failed = false; h.picked = null; h.manNote = null;
            Refresh(h, "auto");
            // The handler runs on the UI thread, so the code after the await resumes there and can
            // touch State and controls.
            var result = await TvFind.Search();
            if (h.closed) return; // the settings window closed while the search was running
            h.searching = false;
            // A null result means the search failed; an empty list means it found nothing.
            if (result == null) h.failed = true;
            else
            {
                h.found = result;
                // A single result is picked at once; among several, only one matching the saved
                // model and shown name is, and with no match nothing is picked and h.c stays as it
                // was. As with a card pick, only a known TV is written into the settings.
                var best = result.Count == 1 ? result[0] : result.FirstOrDefault(x => h.c.TvModel.Length > 0 && x.Model == h.c.TvModel && x.Shown == h.c.TvName);
                if (best != null) { h.picked = best.Id; if (best.Known) h.c = TvFind.Apply(h.c, best); }
            }
            Refresh(h, "auto");
        };
        Tip.Set(btn, "tip.set.auto");
        Grid.SetColumn(btn, 2);
        heading.Children.Add(btn);
        outer.Children.Add(heading);

        // Only one state shows. An empty list counts as "none", not as a list.
        if (h.searching)
        {
            outer.Children.Add(new TextBlock
            {
                Text = Words.T("set.auto.busyx"),
                Margin = new(0, 14, 0, 8), Foreground = R("Text2"), FontSize = 13, TextWrapping = TextWrapping.Wrap,
            });
            outer.Children.Add(new ProgressBar { IsIndeterminate = true, Height = 4, Foreground = R("Info"), Background = R("Line"), BorderThickness = new(0) });
        }
        else if (h.failed)
            outer.Children.Add(Emphasis(Words.T("set.auto.err"), "Bad", Words.T("set.auto.errx")));
        else if (h.found is { Count: 0 })
            outer.Children.Add(Emphasis(Words.T("set.auto.none"), "Warn", Words.T("set.auto.nonex")));
        else if (h.found is { } list)
        {
            if (list.Count > 1) outer.Children.Add(new TextBlock
            {
                Text = Words.T("set.auto.many", list.Count), Margin = new(0, 16, 0, 0), FontWeight = FontWeights.SemiBold, Foreground = R("Text"), FontSize = 13,
            });
            // Two columns for several TVs, one for a single TV. The negative right margin takes
            // back each card's 10-px right margin so the grid lines up with the card edge.
            var grid = new UniformGrid
            {
                Columns = list.Count > 1 ? 2 : 1, Margin = new(0, 10, -10, 0),
            };
            foreach (var tv in list)
            {
                var face = new StackPanel();
                face.Children.Add(new TextBlock { Text = tv.Shown, FontSize = 14, FontWeight = FontWeights.SemiBold, Foreground = R("Text"), TextTrimming = TextTrimming.CharacterEllipsis });
                var codes = new WrapPanel { Margin = new(0, 6, 0, 0) }; // wraps, so the codes always show in full
                codes.Children.Add(Bubble(tv.Model, "Chip"));
                codes.Children.Add(Bubble(tv.Known ? tv.Year.ToString(CultureInfo.InvariantCulture) : Words.T("set.auto.noYear"), tv.Known ? "Chip" : "Warn"));
                if (tv.Series.Length > 0)
                    codes.Children.Add(Bubble(tv.Series, tv.Oled ? "Info" : "Chip"));
                face.Children.Add(codes);
                var pick = Tip.Set(new RadioButton
                {
                    Content = face, Style = S("OptCard"), GroupName = "tvpick" + list.GetHashCode(), IsChecked = tv.Id == h.picked,
                    Margin = new(0, 0, 10, 10),
                    Tag = "tv:" + tv.Id,
                }, "tip.set.tvPick", tv.Shown);
                pick.Checked += (_, _) =>
                {
                    // Ignores the TV already picked. An unknown TV is marked picked but leaves h.c
                    // as it was, and the page then shows the not-recognised warning.
                    if (h.picked == tv.Id) return;
                    h.picked = tv.Id;
                    h.manNote = null;
                    if (tv.Known) h.c = TvFind.Apply(h.c, tv);
                    Refresh(h, "tv:" + tv.Id);
                };
                grid.Children.Add(pick);
            }
            outer.Children.Add(grid);
            // chosen is the picked TV, or null when none is picked.
            var chosen = list.FirstOrDefault(x => x.Id == h.picked);
            // A known pick gets the done note with its name and year; an unknown pick gets a
            // warning with its model.
            if (chosen != null && chosen.Known) outer.Children.Add(Emphasis(
                Words.T("set.auto.done", Bi(chosen.Shown), chosen.Year),
                "Good", Words.T("set.auto.donex")));
            else if (chosen != null) outer.Children.Add(Emphasis(Words.T("set.auto.unknown", Bi(chosen.Model)), "Warn", Words.T("set.auto.unknownx")));
            // The "miss" note shows when nothing is picked or a known TV is picked, with a smaller
            // gap when nothing is picked.
            if (chosen == null || chosen.Known) outer.Children.Add(new TextBlock
            {
                Text = Words.T("set.auto.miss"), Margin = new(0, chosen == null ? 4 : 12, 0, 0), Foreground = R("Text2"), FontSize = 13, TextWrapping = TextWrapping.Wrap, LineHeight = 19,
            });
        }

        ManualPanel(h, outer);
        card.Child = outer;
        return card;
    }

    /// <summary>
    /// The hand-entry part of the card: a TV family with its year, or a typed model number, and
    /// what the last hand entry came to.
    /// </summary>
    static void ManualPanel(State h, StackPanel st)
    {
        st.Children.Add(new Border { Height = 1, Background = R("Line"), Margin = new(0, 18, 0, 16) });
        st.Children.Add(new TextBlock { Text = Words.T("set.man.t"), FontSize = 14, FontWeight = FontWeights.SemiBold, Foreground = R("Text") });
        var now = TvFind.Of(h.c);
        // hand is the TV in use only when TvFind.ByHand accepts its model, that is, when it was
        // set by hand rather than found.
        var hand = now != null && TvFind.ByHand(now.Model) ? now : null;

        var line = new WrapPanel { Margin = new(0, 10, 0, 0) };
        var seg = new Border { Style = S("SegBar"), Margin = new(0, 0, 20, 8) };
        var pills = new StackPanel { Orientation = Orientation.Horizontal };
        foreach (var (key, label) in new[] { ("oled", "LG OLED"), ("lg", Words.T("set.man.lg")), ("other", Words.T("set.man.other")) })
        {
            // "other" is checked when the model is TvFind.Other. The other two are checked when
            // the model starts with "*oled:" or "*lg:".
            var on = hand != null && (key == "other" ? hand.Model == TvFind.Other : hand.Model.StartsWith("*" + key + ":", StringComparison.Ordinal));
            var p = Tip.Set(new RadioButton
            {
                Content = label, Style = S("Pill"), GroupName = "manpick", IsChecked = on, Tag = "man:" + key,
                Margin = new(pills.Children.Count > 0 ? 2 : 0, 0, 0, 0),
            }, key == "other" ? "tip.set.manOther" : "tip.set.man", label);
            // Checked fires only when a pill becomes checked, so the pill already on does nothing.
            p.Checked += (_, _) => SetHand(h, key, "man:" + key);
            pills.Children.Add(p);
        }
        seg.Child = pills;
        line.Children.Add(seg);
        // The year stepper shows only for a hand-set LG family, not for "other".
        if (hand != null && hand.Model != TvFind.Other)
        {
            var year = new StackPanel { Orientation = Orientation.Horizontal, Margin = new(0, 0, 0, 8) };
            year.Children.Add(new TextBlock
            {
                Text = Words.T("set.man.year"), FontWeight = FontWeights.SemiBold, Foreground = R("Text"),
                VerticalAlignment = VerticalAlignment.Center, Margin = new(0, 0, 12, 0),
            });
            var bar = new Border { Style = S("SegBar") };
            var steps = new StackPanel { Orientation = Orientation.Horizontal };
            // Each step button is disabled at its end of FirstYear..LastYear.
            var less = Tip.Set(new Button
            {
                Content = YearIcon(false), Style = S("IconBtnS"), IsEnabled = h.manYear > TvFind.FirstYear, Tag = "man:less",
            }, "tip.set.yearLess");
            var more = Tip.Set(new Button
            {
                Content = YearIcon(true), Style = S("IconBtnS"), IsEnabled = h.manYear < TvFind.LastYear, Tag = "man:more",
            }, "tip.set.yearMore");
            less.Click += (_, _) =>
            {
                // Each step is clamped again, then the same family is set at the new year.
                h.manYear = Math.Max(TvFind.FirstYear, h.manYear - 1);
                SetHand(h, hand.Oled ? "oled" : "lg", "man:less");
            };
            more.Click += (_, _) =>
            {
                h.manYear = Math.Min(TvFind.LastYear, h.manYear + 1);
                SetHand(h, hand.Oled ? "oled" : "lg", "man:more");
            };
            steps.Children.Add(less);
            steps.Children.Add(new TextBlock
            {
                Text = h.manYear.ToString(CultureInfo.InvariantCulture), FontSize = 14, FontWeight = FontWeights.SemiBold, Foreground = R("Text"),
                MinWidth = 58, TextAlignment = TextAlignment.Center, VerticalAlignment = VerticalAlignment.Center,
            });
            steps.Children.Add(more);
            bar.Child = steps;
            year.Children.Add(bar);
            line.Children.Add(year);
        }
        st.Children.Add(line);

        var entry = new Grid { Margin = new(0, 6, 0, 0) };
        entry.ColumnDefinitions.Add(new() { Width = GridLength.Auto });
        entry.ColumnDefinitions.Add(new() { Width = new(1, GridUnitType.Star), MaxWidth = 260 });
        entry.ColumnDefinitions.Add(new() { Width = GridLength.Auto });
        entry.ColumnDefinitions.Add(new() { Width = new(1, GridUnitType.Star) });
        entry.Children.Add(new TextBlock
        {
            Text = Words.T("set.man.model"), FontWeight = FontWeights.SemiBold, Foreground = R("Text"),
            VerticalAlignment = VerticalAlignment.Center, Margin = new(0, 0, 12, 0),
        });
        var tb = Tip.Set(new TextBox
        {
            Text = h.typed, FlowDirection = FlowDirection.LeftToRight, MaxLength = 24, Tag = "man:model",
            VerticalContentAlignment = VerticalAlignment.Center,
        }, "tip.set.model");
        AutomationProperties.SetName(tb, Words.T("set.man.model"));
        // typed keeps the text between rebuilds, so a Refresh refills the box.
        tb.TextChanged += (_, _) => h.typed = tb.Text;
        // Enter is marked handled and sets the model, as the Set button does.
        tb.PreviewKeyDown += (_, e) =>
        {
            if (e.Key != Key.Enter) return;
            e.Handled = true;
            SetModel(h);
        };
        Grid.SetColumn(tb, 1);
        entry.Children.Add(tb);
        var set = Tip.Set(new Button { Content = Words.T("set.man.set"), Style = S("Btn"), Margin = new(10, 0, 0, 0), Tag = "man:set" }, "tip.set.modelSet");
        set.Click += (_, _) => SetModel(h);
        Grid.SetColumn(set, 2);
        entry.Children.Add(set);
        st.Children.Add(entry);
        st.Children.Add(new TextBlock
        {
            Text = Words.T("set.man.modelx"), Margin = new(0, 8, 0, 0), Foreground = R("Text2"), FontSize = 13, TextWrapping = TextWrapping.Wrap, LineHeight = 19,
        });

        // A bad model shows only its warning and returns, so no done note appears with it.
        if (h.manNote == "bad")
        {
            st.Children.Add(Emphasis(Words.T("set.auto.unknown", Bi(h.badModel)), "Warn", Words.T("set.auto.unknownx")));
            return;
        }
        // A done note names the TV now set; "other" gets a plain info line instead.
        if (h.manNote == "done" && now != null)
            st.Children.Add(now.Model == TvFind.Other
                ? Emphasis(Words.T("set.man.otherSaid"), "Info", null)
                : Emphasis(Words.T("set.man.done", Name(now)), "Good", Words.T("set.auto.donex")));
    }

    /// Sets the TV to a family picked by hand ("oled", "lg" or "other") at the year shown.
    static void SetHand(State h, string key, string focus)
    {
        // "other" becomes the Other model with year 0. A family becomes the key TvFind.HandKey
        // builds from its OLED flag and the year shown.
        var tv = key == "other"
            ? new TvFound("", "", TvFind.Other, 0, false)
            : new TvFound("", "", TvFind.HandKey(key == "oled", h.manYear), h.manYear, key == "oled");
        h.c = TvFind.Apply(h.c, tv);
        // Clearing picked leaves no search result selected once a family is set by hand.
        h.picked = null;
        h.manNote = "done";
        Refresh(h, focus);
    }

    /// Sets the TV from the typed model number, or marks it as not recognised.
    static void SetModel(State h)
    {
        // E.g. " ab 12c.x " becomes "AB12C": trimmed, upper-cased, the "LG " prefix dropped if
        // present, cut at the first dot, spaces removed.
        var model = h.typed.Trim().ToUpperInvariant();
        if (model.StartsWith("LG ", StringComparison.Ordinal))
            model = model[3..];
        model = model.Split('.')[0].Replace(" ", "", StringComparison.Ordinal);
        // An entry that is empty after cleaning does nothing and leaves the page as it was.
        if (model.Length == 0) return;
        // A year above zero means TvFind.YearOf recognised the model.
        var (year, oled) = TvFind.YearOf(model);
        h.picked = null;
        if (year > 0)
        {
            h.c = TvFind.Apply(h.c, new TvFound("", "", model, year, oled));
            h.manNote = "done";
            // The stepper year is clamped so its buttons stay within range.
            h.manYear = Math.Clamp(year, TvFind.FirstYear, TvFind.LastYear);
        }
        else
        {
            h.manNote = "bad";
            // The cleaned model is kept for the warning; h.c stays as it was.
            h.badModel = model;
        }
        Refresh(h, "man:model");
    }

    /// How a TV is named in the card's text.
    static string Name(TvFound tv)
    {
        // "other" and hand-set families get fixed names, with the year for a family.
        if (tv.Model == TvFind.Other) return Words.T("set.man.otherName");
        if (TvFind.ByHand(tv.Model))
            return Words.T(tv.Oled ? "set.man.oledName" : "set.man.lgName", tv.Year.ToString(CultureInfo.InvariantCulture));
        // The model is added after the shown name unless the shown name is already the "LG "
        // prefix followed by the model.
        return Bi(tv.Shown == "LG " + tv.Model ? tv.Shown : tv.Shown + " · " + tv.Model);
    }
}
