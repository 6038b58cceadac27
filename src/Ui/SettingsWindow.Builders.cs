/*
 * Builds the settings pages into h.rows. Rebuild clears the rows and, by h.tab, runs one of four
 * page fillers, each reading the working settings in h.c and making controls whose handlers write
 * back into it. Handlers whose change alters the rest of the page call Refresh, which rebuilds the
 * whole page and puts focus back on the control carrying the same Tag. For that to work, a control
 * that triggers a rebuild is given a tag that stays the same between builds. The other methods are
 * shared builders for heads, cards, chips, notes, meters, icons and switch rows, all painted
 * through R and S.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using SolleBex.Core;
using Colors = System.Windows.Media.Colors;
using Path = System.Windows.Shapes.Path;
using Run = System.Windows.Documents.Run;

namespace SolleBex.Ui;

/*
 * The settings screens themselves: the sound, picture, TV and language pages, and the small
 * building blocks they share (page heads, option cards, chips, notes, meters and switches).
 */
public static partial class SettingsWindow
{
    /// <summary>
    /// Every page is built from scratch from h.c; "a" and any unknown tab key get the sound page.
    /// </summary>
    static void Rebuild(State h)
    {
        h.rows.Children.Clear();
        switch (h.tab)
        {
            case "v": FillPicture(h); break;
            case "tv": FillTv(h); break;
            case "lang": FillLang(h); break;
            default: FillSound(h); break;
        }
    }

    /// Rebuilds the open page and puts the keyboard focus back on the control carrying the given tag (or the tag of whatever had focus).
    static void Refresh(State h, string? focus = null)
    {
        // The tag comes from the argument or, failing that, from the Tag of the element that has
        // keyboard focus before the old controls are cleared.
        var had = focus ?? (Keyboard.FocusedElement as FrameworkElement)?.Tag as string;
        Rebuild(h);
        // Without a tag, or when focus is outside this window, nothing is refocused.
        if (had == null || !h.w.IsKeyboardFocusWithin) return;
        // Deferred to Loaded priority so the new page is in the visual tree before FindTagged
        // walks it; searching right after Rebuild would find nothing to focus.
        h.w.Dispatcher.BeginInvoke(() => { FindTagged(h.rows, had)?.Focus(); }, DispatcherPriority.Loaded);
    }

    /// The two-column panel a page goes in, and the column each half goes into.
    static (StackPanel, StackPanel) OuterPage(State h)
    {
        // Two equal star columns with a fixed 44-px gutter between them.
        var outer = new Grid();
        outer.ColumnDefinitions.Add(new() { Width = new(1, GridUnitType.Star) });
        outer.ColumnDefinitions.Add(new() { Width = new(44) });
        outer.ColumnDefinitions.Add(new() { Width = new(1, GridUnitType.Star) });

        var col1 = new StackPanel();
        var col2 = new StackPanel();
        Grid.SetColumn(col2, 2);
        outer.Children.Add(col1);
        outer.Children.Add(col2);
        h.rows.Children.Add(outer);
        return (col1, col2);
    }

    /// The Dolby Digital / Dolby Digital Plus page, the first and main one. Audio format and keeping the original are each a two-way choice of cards.
    static void FillSound(State h)
    {
        var (col1, col2) = OuterPage(h);

        col1.Children.Add(PageHead(Words.T("set.s.new"), Words.T("set.s.newx"), first: true));
        var format = new Grid();
        format.ColumnDefinitions.Add(new() { Width = new(1, GridUnitType.Star) });
        format.ColumnDefinitions.Add(new() { Width = new(16) });
        format.ColumnDefinitions.Add(new() { Width = new(1, GridUnitType.Star) });
        // Picking Dolby Digital sets codec "ac3" with 640 kb/s, and Dolby Digital Plus sets "eac3"
        // with 1024. Refresh then rebuilds so the rate list switches between AcRates and EacRates.
        // The chips turn red when the TV switches say the format doesn't play.
        format.Children.Add(OptionCard("codec", !h.c.Plus, "Dolby Digital", h.c.TvAc3
            ? new[] { ("AC-3", "Chip"), (Words.T("set.most"), "Good") }
            : new[] { ("AC-3", "Chip"), (Words.T("set.tvNo"), "Bad") },
            Words.T("set.ac3x"), () => { h.c.Codec = "ac3"; h.c.Kbps = 640; Refresh(h); }));
        var dd2 = OptionCard("codec", h.c.Plus, "Dolby Digital Plus", h.c.TvEac3
            ? new[] { ("E-AC-3", "Chip") }
            : new[] { ("E-AC-3", "Chip"), (Words.T("set.tvNo"), "Bad") },
            Words.T("set.eac3x"), () => { h.c.Codec = "eac3"; h.c.Kbps = 1024; Refresh(h); });
        Grid.SetColumn(dd2, 2);
        format.Children.Add(dd2);
        col1.Children.Add(format);

        var enc = new Grid { Margin = new(0, 18, 0, 0) };
        enc.ColumnDefinitions.Add(new() { Width = GridLength.Auto });
        enc.ColumnDefinitions.Add(new() { Width = new(1, GridUnitType.Star) });
        enc.Children.Add(new TextBlock { Text = Words.T("set.rate"), FontWeight = FontWeights.SemiBold, Foreground = R("Text"),
            VerticalAlignment = VerticalAlignment.Center, Margin = new(0, 0, 16, 0) });
        var seg = new Border { Style = S("SegBar") };
        var row = new StackPanel { Orientation = Orientation.Horizontal };
        // The pill equal to h.c.Rate starts checked, so a rate not in the list leaves none
        // checked.
        foreach (var rate in h.c.Plus ? Settings.EacRates : Settings.AcRates)
        {
            // The leading left-to-right mark keeps number and unit in order in a right-to-left
            // layout.
            var p = Tip.Set(new RadioButton
            {
                Content = "\u200E" + rate + " kb/s",
                Style = S("Pill"), GroupName = "rate", IsChecked = h.c.Rate == rate,
                Margin = new(row.Children.Count > 0 ? 2 : 0, 0, 0, 0),
            }, "tip.set.rate", rate);
            // Only Kbps changes here; nothing else on the page depends on it, so there is no
            // Refresh.
            p.Checked += (_, _) => h.c.Kbps = rate;
            row.Children.Add(p);
        }
        seg.Child = row;
        var ratePanel = new StackPanel { Orientation = Orientation.Horizontal };
        ratePanel.Children.Add(seg);
        Grid.SetColumn(ratePanel, 1);
        enc.Children.Add(ratePanel);
        // The rate picker shows only when Made equals the chosen Codec. Otherwise an info box
        // names the chosen format and the name AudioEdit.NameOf gives for Made, with " 5.1"
        // removed.
        if (h.c.Made == h.c.Codec)
        {
            col1.Children.Add(enc);
            col1.Children.Add(new TextBlock
            {
                Text = Words.T(h.c.Plus ? "set.rate.eac3" : "set.rate.ac3"), Foreground = R("Text2"), FontSize = 13, TextWrapping = TextWrapping.Wrap,
                Margin = new(0, 10, 0, 0), LineHeight = 19,
            });
        }
        if (h.c.Made != h.c.Codec)
            col1.Children.Add(InfoBox(Words.T("set.madeOther", h.c.Plus ? "Dolby Digital Plus" : "Dolby Digital",
                AudioEdit.NameOf(h.c.Made, 6).Replace(" 5.1", ""))));
        col1.Children.Add(InfoBox(Words.T("set.ch71")));

        col2.Children.Add(PageHead(Words.T("set.s.orig"), Words.T("set.s.origx"), first: true));
        var keep = new Grid();
        keep.ColumnDefinitions.Add(new() { Width = new(1, GridUnitType.Star) });
        keep.ColumnDefinitions.Add(new() { Width = new(16) });
        keep.ColumnDefinitions.Add(new() { Width = new(1, GridUnitType.Star) });
        // Keep and drop only set KeepOriginal; nothing else on the page depends on it, so they
        // don't rebuild.
        keep.Children.Add(OptionCard("orig", h.c.KeepOriginal, Words.T("set.keep"), [], Words.T("set.keepx"),
            () => h.c.KeepOriginal = true));
        var drop = OptionCard("orig", !h.c.KeepOriginal, Words.T("set.drop"), [], Words.T("set.dropx"),
            () => h.c.KeepOriginal = false);
        Grid.SetColumn(drop, 2);
        keep.Children.Add(drop);
        col2.Children.Add(keep);
        col2.Children.Add(InfoBox(Words.T("set.ed")));
    }

    /// <summary>
    /// The language page offers two cards, right-to-left "heb" and left-to-right "eng". The card
    /// whose direction matches Words.He is checked.
    /// </summary>
    static void FillLang(State h)
    {
        h.rows.Children.Add(PageHead(Words.T("set.s.lang"), Words.T("set.s.langx"), first: true));

        var grid = new Grid { MaxWidth = 760, HorizontalAlignment = HorizontalAlignment.Left };
        grid.ColumnDefinitions.Add(new() { Width = new(1, GridUnitType.Star) });
        grid.ColumnDefinitions.Add(new() { Width = new(16) });
        grid.ColumnDefinitions.Add(new() { Width = new(1, GridUnitType.Star) });
        var group = "uilang" + ++groups;
        // Each language names itself, in its own script, beside its flag.
        void LangButton(bool rtl, string code, int col)
        {
            // Falls back to the code itself when LangList has no entry.
            var native = LangList.Of(code)?.Native ?? code;
            var body = new StackPanel { Orientation = Orientation.Horizontal };
            // The flag is added only when LangList.FlagOf returns one.
            if (LangList.FlagOf(code, 56) is { } flag) { flag.Margin = new(0, 0, 18, 0); body.Children.Add(flag); }
            var words = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
            words.Children.Add(new TextBlock
            {
                Text = native, FontSize = 18, FontWeight = FontWeights.SemiBold, Foreground = R("Text"),
                FlowDirection = rtl ? FlowDirection.RightToLeft : FlowDirection.LeftToRight, HorizontalAlignment = HorizontalAlignment.Left,
            });
            words.Children.Add(new TextBlock
            {
                Text = Words.T(rtl ? "set.lang.rtl" : "set.lang.ltr"), Margin = new(0, 6, 0, 0), FontSize = 13, Foreground = R("Text2"),
            });
            body.Children.Add(words);
            var picked = Tip.Set(new RadioButton
            {
                Content = body, Style = S("OptCard"), GroupName = group, IsChecked = Words.He == rtl,
            }, "tip.set.lang", native);
            AutomationProperties.SetName(picked, native);
            picked.Checked += (_, _) =>
            {
                // Ignores the language already in use, and any pick during a screenshot run.
                if (Words.He == rtl || DevShots.On) return;
                Words.He = rtl;
                // The window closes and comes back in the new language.
                LangChanged?.Invoke();
                // Show sees reopen after ShowDialog returns and opens a new window on this tab,
                // keeping h.c.
                h.reopen = true;
                h.w.Close();
            };
            Grid.SetColumn(picked, col);
            grid.Children.Add(picked);
        }
        LangButton(rtl: true, "heb", 0);
        LangButton(rtl: false, "eng", 2);
        h.rows.Children.Add(grid);

        var note = InfoBox(Words.T("set.lang.note"));
        note.MaxWidth = 760;
        note.HorizontalAlignment = HorizontalAlignment.Left;
        h.rows.Children.Add(note);
    }

    static void FillPicture(State h)
    {
        h.rows.Children.Add(PageHead(Words.T("set.s.q"), Words.T("set.s.qx"), first: true));
        var (col1, col2) = OuterPage(h);
        // Encoder.Level maps the stored Quality to one of Encoder.Levels; the pill equal to that
        // level is checked, and the note, meters and preview all use it.
        var level = Core.Encoder.Level(h.c.Quality);
        var seg = new Border { Style = S("SegBar") };
        var row = new StackPanel { Orientation = Orientation.Horizontal };
        var group = "qlevel" + ++groups;
        foreach (var q in Core.Encoder.Levels)
        {
            var p = Tip.Set(new RadioButton
            {
                Content = "\u200E" + q + "%", Style = S("Pill"), GroupName = group, IsChecked = level == q,
                MinWidth = 74, Tag = "q:" + q, Margin = new(row.Children.Count > 0 ? 2 : 0, 0, 0, 0),
            }, "tip.set.q", q, Words.T("set.q.w" + q));
            p.Checked += (_, _) =>
            {
                // A pick equal to the stored Quality does nothing. Otherwise Quality is set and
                // the page rebuilt, with focus kept on the same pill through its "q:" tag.
                if (h.c.Quality == q) return;
                h.c.Quality = q;
                Refresh(h, "q:" + q);
            };
            row.Children.Add(p);
        }
        seg.Child = row;
        var slide = new StackPanel { HorizontalAlignment = HorizontalAlignment.Left };
        slide.Children.Add(seg);
        var ends = new Grid { Margin = new(6, 8, 6, 0) };
        ends.ColumnDefinitions.Add(new() { Width = new(1, GridUnitType.Star) });
        ends.ColumnDefinitions.Add(new() { Width = new(1, GridUnitType.Star) });
        ends.Children.Add(new TextBlock { Text = Words.T("set.q.hi"), FontSize = 12.5, Foreground = R("Text2") });
        var lo = new TextBlock { Text = Words.T("set.q.lo"), FontSize = 12.5, Foreground = R("Text2"), TextAlignment = TextAlignment.Right };
        Grid.SetColumn(lo, 1);
        ends.Children.Add(lo);
        slide.Children.Add(ends);
        col1.Children.Add(slide);

        var note = new TextBlock
        {
            Margin = new(0, 22, 0, 0), Foreground = R("Text"), FontSize = 15, TextWrapping = TextWrapping.Wrap, LineHeight = 22,
        };
        note.Inlines.Add(new Run("\u200E" + level + "%") { FontWeight = FontWeights.Bold, FontSize = 18 });
        note.Inlines.Add(new Run("   " + Words.T("set.q.w" + level)));
        col1.Children.Add(note);

        // The size note says full size at level 100; otherwise it shows size as a rounded
        // percentage, so 0.42 gives 42.
        var size = Core.Encoder.SizeOf(level);
        col1.Children.Add(Meter(Words.T("set.q.size"), size,
            level == 100 ? Words.T("set.q.sizeFull") : Words.T("set.q.sizex", (int)Math.Round(size * 100)), "Info"));
        // The score is out of 100, so the meter gets score/100. The label uses one optional
        // decimal in invariant culture: 87.24 shows as "87.2", 90 as "90".
        var score = QualityArt.Score(level);
        col1.Children.Add(Meter(Words.T("set.q.score"), score / 100, Words.T("set.q.scorex", score.ToString("0.#", CultureInfo.InvariantCulture)), "Good"));
        col1.Children.Add(InfoBox(Words.T("set.q.when")));
        col1.Children.Add(InfoBox(Words.T("set.q.each")));

        col2.Children.Add(new TextBlock
        {
            Text = Words.T("set.q.art"), FontSize = 15, FontWeight = FontWeights.SemiBold, Foreground = R("Text"),
        });
        // The preview halves follow the window's reading direction through Split. The image itself
        // is kept left-to-right so its pixels are never mirrored. The original chip goes on the
        // left and the level chip on the right.
        var rtl = h.w.FlowDirection == FlowDirection.RightToLeft;
        var artwork = new Image
        {
            Source = QualityArt.Split(level, rtl), Stretch = Stretch.Uniform, FlowDirection = FlowDirection.LeftToRight,
            MaxWidth = 640,
        };
        RenderOptions.SetBitmapScalingMode(artwork, BitmapScalingMode.HighQuality);
        var stage = new Grid { HorizontalAlignment = HorizontalAlignment.Left };
        stage.Children.Add(artwork);
        stage.Children.Add(Chip(Words.T("ed.v.pvOrig"), HorizontalAlignment.Left));
        stage.Children.Add(Chip("\u200E" + level + "%", HorizontalAlignment.Right));
        // The clip is remade on each size change so the rounded 10-px corners fit the current
        // size.
        stage.SizeChanged += (_, e) =>
            stage.Clip = new RectangleGeometry(new(e.NewSize), 10, 10); // rounded corners for the picture
        col2.Children.Add(new Border { Child = stage, Margin = new(0, 12, 0, 0), HorizontalAlignment = HorizontalAlignment.Left });
        col2.Children.Add(new TextBlock
        {
            Text = Words.T("set.q.artx"), Margin = new(0, 12, 0, 0), Foreground = R("Text2"), FontSize = 13, TextWrapping = TextWrapping.Wrap, LineHeight = 19,
        });
    }

    static void FillTv(State h)
    {
        h.rows.Children.Add(PageHead(Words.T("set.s.tv"), Words.T("set.s.tvx"), first: true));
        // The left column holds the finder card; the right holds six capability rows. Their fact
        // chips come from TvFind.FactsOf when a TV is set.
        var (col, col2) = OuterPage(h);
        col.Children.Add(AutoCard(h));

        var tv = TvFind.Of(h.c);
        var facts = tv != null ? TvFind.FactsOf(tv) : null;
        // Each row writes its flag into h.c and rebuilds. The Atmos row shows on only when both
        // Plus and Atmos are on. It is disabled while Plus is off, and then uses "set.atmosOff"
        // for its off text.
        foreach (var r in new[]
        {
            Switch(h, "DTS", "DTS · DTS-HD · DTS:X", Words.T("set.dtsx"), h.c.TvDts, v => h.c.TvDts = v,
                offWord: "set.noplay", src: Facts(facts?.Dts, h.c.TvDts, facts)),
            Switch(h, "Dolby TrueHD", "TrueHD · TrueHD Atmos", Words.T("set.thdx"), h.c.TvTrueHd, v => h.c.TvTrueHd = v,
                offWord: "set.noplay", src: Facts(facts?.TrueHd, h.c.TvTrueHd, facts)),
            Switch(h, Words.T("set.vc1"), "VC-1", Words.T("set.vc1x"), h.c.TvVc1, v => h.c.TvVc1 = v,
                offWord: "set.noplay", src: Facts(facts?.Vc1, h.c.TvVc1, facts)),
            Switch(h, "Dolby Digital", "AC-3", Words.T("set.tv.ac3x"), h.c.TvAc3, v => h.c.TvAc3 = v,
                offWord: "set.noplay", src: Facts(facts?.Ac3, h.c.TvAc3, facts)),
            Switch(h, "Dolby Digital Plus", "E-AC-3", Words.T("set.tv.eac3x"), h.c.TvEac3, v => h.c.TvEac3 = v,
                offWord: "set.noplay", src: Facts(facts?.Eac3, h.c.TvEac3, facts)),
            // Atmos only counts when the TV plays Dolby Digital Plus.
            Switch(h, "Dolby Atmos", "E-AC-3 JOC", Words.T(h.c.TvEac3 ? "set.atmosx" : "set.atmosNo"), h.c.TvEac3 && h.c.TvAtmos,
                v => h.c.TvAtmos = v, h.c.TvEac3, "set.atmosOff", Facts(facts?.Atmos, h.c.TvAtmos, facts)),
        }) col2.Children.Add(r);
    }

    /// <summary>What the known facts for the chosen TV say about one switch, shown as a chip beside its codes. Null when there are no facts for this TV.</summary>
    static (string, string)? Facts(bool? fact, bool mine, TvFacts? facts)
    {
        // No facts for the TV means no chip at all.
        if (facts == null) return null;
        // A fact with no value gives a warning chip.
        if (fact is not bool) return (Words.T("set.f.unknown"), "Warn");
        // A fact equal to the user's switch gives the "model" chip, and a differing one the
        // "yours" chip. For example, facts saying DTS plays while the switch is off give "yours".
        return fact is bool f && f == mine ? (Words.T("set.f.model"), "Info") : (Words.T("set.f.yours"), "Text");
    }

    /// A labelled bar showing how much of a whole something is.
    static UIElement Meter(string label, double part, string text, string tone)
    {
        // The track is 300 wide. The fill is 300 × part clamped to 0..1, with at least 10 px so
        // zero still shows a dot: 0.42 gives 126.
        var box = new StackPanel { Margin = new(0, 20, 0, 0) };
        box.Children.Add(new TextBlock { Text = label, FontWeight = FontWeights.SemiBold, Foreground = R("Text"), FontSize = 13.5 });
        var line = new StackPanel { Orientation = Orientation.Horizontal, Margin = new(0, 8, 0, 0) };
        var track = new Border
        {
            Width = 300, Height = 10, CornerRadius = new(5), Background = R("Chip"), VerticalAlignment = VerticalAlignment.Center,
            Child = new Border
            {
                Width = Math.Max(10, 300 * Math.Clamp(part, 0, 1)), CornerRadius = new(5), Background = R(tone), HorizontalAlignment = HorizontalAlignment.Left,
            },
        };
        line.Children.Add(track);
        line.Children.Add(new TextBlock { Text = text, Margin = new(16, 0, 0, 0), Foreground = R("Text2"), FontSize = 13, VerticalAlignment = VerticalAlignment.Center });
        box.Children.Add(line);
        return box;
    }

    /// The minus or plus drawn on the year buttons.
    static UIElement YearIcon(bool plus)
    {
        // A 12×2 bar across the middle; the plus adds a 2×12 bar down the middle. It is kept
        // left-to-right so it looks the same in either direction.
        var icon = new Grid { Width = 12, Height = 12, FlowDirection = FlowDirection.LeftToRight };
        icon.Children.Add(new Path { Data = new RectangleGeometry(new Rect(0, 5, 12, 2), 1, 1), Fill = R("Text") });
        if (plus)
            icon.Children.Add(new Path { Data = new RectangleGeometry(new Rect(5, 0, 2, 12), 1, 1), Fill = R("Text") });
        return icon;
    }

    /// A coloured line with a tick or an exclamation mark in front of it, and an optional grey line under it.
    static UIElement Emphasis(string text, string tone, string? sub)
    {
        var row = new Grid { Margin = new(0, 12, 0, 0) };
        row.ColumnDefinitions.Add(new() { Width = GridLength.Auto });
        row.ColumnDefinitions.Add(new() { Width = new(1, GridUnitType.Star) });
        var mark = new Grid
        {
            Width = 20, Height = 20, VerticalAlignment = VerticalAlignment.Top, Margin = new(0, 0, 10, 0), FlowDirection = FlowDirection.LeftToRight,
        };
        mark.Children.Add(new Ellipse { Fill = R(tone), Opacity = 0.2 });
        // Only "Good" gets a tick; every other tone gets an exclamation mark.
        if (tone == "Good")
            mark.Children.Add(new Path
            {
                Data = Geometry.Parse("M6,10.4 L8.8,13 L14,7.4"), Stroke = R(tone), StrokeThickness = 2,
                StrokeStartLineCap = PenLineCap.Round, StrokeEndLineCap = PenLineCap.Round, StrokeLineJoin = PenLineJoin.Round,
            });
        else
        {
            mark.Children.Add(new Path { Data = new RectangleGeometry(new Rect(9, 4.6, 2, 6.6), 1, 1), Fill = R(tone) });
            mark.Children.Add(new Path { Data = new EllipseGeometry(new Point(10, 14.4), 1.25, 1.25), Fill = R(tone) });
        }
        row.Children.Add(mark);
        var words = new StackPanel();
        Grid.SetColumn(words, 1);
        words.Children.Add(new TextBlock { Text = text, Foreground = R(tone), FontWeight = FontWeights.SemiBold, FontSize = 13, TextWrapping = TextWrapping.Wrap, LineHeight = 19 });
        if (sub != null)
            words.Children.Add(new TextBlock { Text = sub, Margin = new(0, 4, 0, 0), Foreground = R("Text2"), FontSize = 13, TextWrapping = TextWrapping.Wrap, LineHeight = 19 });
        row.Children.Add(words);
        return row;
    }

    /// The first focusable element under <paramref name="at"/> whose tag is <paramref name="tag"/>.
    static FrameworkElement? FindTagged(DependencyObject at, string tag)
    {
        // A depth-first walk of the visual tree that returns the first focusable match, or null
        // when none exists.
        if (at is FrameworkElement el && el.Tag as string == tag && el.Focusable) return el;
        for (var i = 0; i < VisualTreeHelper.GetChildrenCount(at); i++)
            if (FindTagged(VisualTreeHelper.GetChild(at, i), tag) is { } hit) return hit;
        return null;
    }

    /// Keeps a name left-to-right inside text of either direction.
    static string Bi(string s) => "\u2066" + s + "\u2069";

    static UIElement PageHead(string title, string sub, bool first)
    {
        // The first head on a page gets no top margin; later ones get 30.
        var head = new StackPanel { Margin = new(0, first ? 0 : 30, 0, 16) };
        head.Children.Add(new TextBlock { Text = title, FontSize = 17, FontWeight = FontWeights.Bold, Foreground = R("Text") });
        head.Children.Add(new TextBlock
        {
            Text = sub, Margin = new(0, 6, 0, 0), Foreground = R("Text2"), FontSize = 13, TextWrapping = TextWrapping.Wrap, LineHeight = 19,
        });
        return head;
    }

    /// One option card: a title with its chips, an explanation, and what picking it does.
    static RadioButton OptionCard(string group, bool on, string title, (string, string)[] tags, string text, Action pick)
    {
        var body = new StackPanel();
        var head = new WrapPanel();
        head.Children.Add(new TextBlock
        {
            Text = title, FontSize = 15, FontWeight = FontWeights.SemiBold, Foreground = R("Text"),
            VerticalAlignment = VerticalAlignment.Center, Margin = new(0, 0, 10, 0),
        });
        foreach (var (tag, tint) in tags)
            head.Children.Add(Bubble(tag, tint));
        body.Children.Add(head);
        body.Children.Add(new TextBlock
        {
            Text = text, Margin = new(0, 8, 0, 0), Foreground = R("Text2"), FontSize = 13, TextWrapping = TextWrapping.Wrap, LineHeight = 19,
        });
        // Checked is raised only when the card becomes checked. Building it checked, or clicking
        // it when already checked, does not run pick.
        var card = Tip.Text(new RadioButton { Content = body, Style = S("OptCard"), GroupName = group, IsChecked = on }, title, text);
        card.Checked += (_, _) => pick();
        return card;
    }

    /// A small rounded chip; "Chip" is the neutral one, any other tone tints it.
    static UIElement Bubble(string text, string tint)
    {
        // "Chip" gets the neutral chip brush with grey text. Any other tone gets its colour as
        // text and a new brush of that colour at 16% opacity behind it. The new brush leaves the
        // shared brush unchanged, but the cast requires the tone to be a SolidColorBrush.
        var tone = tint == "Chip" ? null : R(tint);
        Brush back;
        if (tone != null)
        {
            back = new SolidColorBrush(((SolidColorBrush)tone).Color);
            back.Opacity = 0.16;
        }
        else back = R("Chip");
        return new Border
        {
            CornerRadius = new(4), Padding = new(8, 2, 8, 3), Margin = new(0, 2, 6, 2), VerticalAlignment = VerticalAlignment.Center,
            Background = back,
            Child = new TextBlock
            {
                Text = text, FontSize = 12, FontWeight = FontWeights.SemiBold, Foreground = tone ?? R("Text2"), FlowDirection = FlowDirection.LeftToRight,
            },
        };
    }

    /// A note in a framed box with an "i" in front of it.
    static FrameworkElement InfoBox(string text)
    {
        var box = new Border
        {
            Background = R("Panel2"), BorderBrush = R("Line"), BorderThickness = new(1), CornerRadius = new(8),
            Padding = new(16, 12, 16, 12), Margin = new(0, 14, 0, 0),
        };
        var grid = new Grid();
        grid.ColumnDefinitions.Add(new() { Width = GridLength.Auto });
        grid.ColumnDefinitions.Add(new() { Width = new(1, GridUnitType.Star) });
        var mark = new Grid
        {
            Width = 18, Height = 18, VerticalAlignment = VerticalAlignment.Top, Margin = new(0, 1, 12, 0), FlowDirection = FlowDirection.LeftToRight,
        };
        mark.Children.Add(new Ellipse { Fill = R("Info"), Opacity = 0.2 });
        mark.Children.Add(new Path { Data = new EllipseGeometry(new Point(9, 5.4), 1.3, 1.3), Fill = R("Info") });
        mark.Children.Add(new Path
        {
            Data = Geometry.Parse("M9,8.6 L9,13.4"), Stroke = R("Info"), StrokeThickness = 2,
            StrokeStartLineCap = PenLineCap.Round, StrokeEndLineCap = PenLineCap.Round,
        });
        grid.Children.Add(mark);
        var words = new TextBlock { Text = text, Foreground = R("Text2"), FontSize = 13, TextWrapping = TextWrapping.Wrap, LineHeight = 19 };
        Grid.SetColumn(words, 1);
        grid.Children.Add(words);
        box.Child = grid;
        return box;
    }

    /// One TV capability row: title, codes and facts chips, an explanation, and either a switch or, when there is nothing to switch, a tick.
    static UIElement Switch(State h, string title, string codes, string text, bool? on, Action<bool>? set, bool can = true,
        string offWord = "set.noplay", (string, string)? src = null)
    {
        var card = new Border
        {
            Background = R("Panel2"), BorderBrush = R("Line"), BorderThickness = new(1), CornerRadius = new(8),
            Padding = new(18, 14, 18, 14), Margin = new(0, 0, 0, 12),
        };
        var grid = new Grid();
        grid.ColumnDefinitions.Add(new() { Width = new(1, GridUnitType.Star) });
        grid.ColumnDefinitions.Add(new() { Width = GridLength.Auto });
        var left = new StackPanel { Margin = new(0, 0, 24, 0) };
        var head = new WrapPanel();
        head.Children.Add(new TextBlock
        {
            Text = title, FontSize = 15, FontWeight = FontWeights.SemiBold, Foreground = R("Text"),
            VerticalAlignment = VerticalAlignment.Center, Margin = new(0, 0, 10, 0),
        });
        head.Children.Add(Bubble(codes, "Chip"));
        if (src is { } fact)
            head.Children.Add(Bubble(fact.Item1, fact.Item2));
        left.Children.Add(head);
        left.Children.Add(new TextBlock
        {
            Text = text, Margin = new(0, 8, 0, 0), Foreground = R("Text2"), FontSize = 13, TextWrapping = TextWrapping.Wrap, LineHeight = 19,
        });
        grid.Children.Add(left);

        var right = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
        var word = new TextBlock
        {
            FontSize = 13, FontWeight = FontWeights.SemiBold, VerticalAlignment = VerticalAlignment.Center, Margin = new(0, 0, 12, 0),
            MinWidth = 64, TextAlignment = TextAlignment.Right,
        };
        right.Children.Add(word);
        void Say(bool v)
        {
            // The label reads "plays" in the good colour when on. When off it uses offWord if the
            // switch can be used, else "set.noplay".
            word.Text = Words.T(v ? "set.plays" : can ? offWord : "set.noplay");
            word.Foreground = R(v ? "Good" : "Text2");
        }
        // A switch is shown only when there is a value and a setter; otherwise the row shows a
        // tick and reads as playing.
        if (on.HasValue && set != null)
        {
            // The switch is disabled when can is false. Its tag uses the codes text, which differs
            // for each row, so Refresh can focus it again.
            var sw = Tip.Text(new CheckBox { Style = S("Switch"), IsChecked = on, IsEnabled = can, Tag = "sw:" + codes }, title, text);
            AutomationProperties.SetName(sw, title);
            // Click runs only on user action, so the setter is not called while the page is being
            // built.
            sw.Click += (_, _) =>
            {
                set(sw.IsChecked == true);
                Refresh(h, "sw:" + codes);
            };
            right.Children.Add(sw);
            Say(on.Value);
        }
        else
        {
            var tick = new Grid { Width = 26, Height = 26, FlowDirection = FlowDirection.LeftToRight, Margin = new(10, 0, 10, 0) };
            tick.Children.Add(new Ellipse { Fill = R("Good"), Opacity = 0.18 });
            tick.Children.Add(new Path
            {
                Data = Geometry.Parse("M8.2,13.4 L11.6,16.6 L17.8,9.8"), Stroke = R("Good"), StrokeThickness = 2.2,
                StrokeStartLineCap = PenLineCap.Round, StrokeEndLineCap = PenLineCap.Round, StrokeLineJoin = PenLineJoin.Round,
            });
            right.Children.Add(tick);
            Say(true);
        }
        Grid.SetColumn(right, 1);
        grid.Children.Add(right);
        card.Child = grid;
        return card;
    }
}
