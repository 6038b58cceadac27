/*
 * Builds the small WPF pieces the film editor lays out: headings, cards, tags, fact rows and
 * tiles, option cards, pill bars, notes, status lines and an aspect-ratio preview, all coloured by
 * named keys such as "Text", "Text2" and "Panel2". The second half turns probed file, stream,
 * audio and subtitle facts into the short strings those pieces show, such as the container,
 * durations, bitrates, sizes, codec names, resolution class, bit depth, HDR kind, aspect ratios
 * and channel layouts. It also reads a language from a file name. Every helper builds fresh
 * elements or strings from its arguments. The one exception is Seg, which bumps the shared group
 * counter so that each pill bar gets a radio group of its own.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using SolleBex.Core;

namespace SolleBex.Ui;

public static partial class FilmEditor
{
    #region primitives

    /// <summary>
    /// The first section gets no top margin so it sits flush with the page, and later ones are
    /// pushed down by Indent. Only a null sub is left out: an empty string still adds an empty
    /// second line.
    /// </summary>
    static UIElement Section(string title, string? sub, bool first)
    {
        var panel = new StackPanel
        {
            Margin = new Thickness(0, first ? 0 : Indent, 0, 16),
            Children =
            {
                new TextBlock { Text = title, FontSize = 17, FontWeight = FontWeights.Bold, Foreground = R("Text") },
            },
        };
        if (sub is not null) panel.Children.Add(new TextBlock { Text = sub, Margin = new Thickness(0, 6, 0, 0), Foreground = R("Text2"), FontSize = 13, TextWrapping = TextWrapping.Wrap, LineHeight = 19 });
        return panel;
    }

    static UIElement Plain(string text) => new TextBlock
    {
        Text = text, Foreground = R("Text2"), Margin = new Thickness(2, 0, 2, 6),
        TextWrapping = TextWrapping.Wrap,
    };

    static FrameworkElement Label(string text) => new TextBlock
    {
        Text = text, Foreground = R("Text2"), FontSize = 13, FontWeight = FontWeights.SemiBold,
        VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 14, 0),
    };

    /// <summary>
    /// Cards for removed items are dimmed to 0.82 opacity but stay fully laid out.
    /// </summary>
    static Border CardBox(bool removed) => new()
    {
        Background = R("Panel2"), BorderBrush = R("Line"), BorderThickness = new Thickness(1),
        CornerRadius = new CornerRadius(10), Padding = new Thickness(22, 18, 22, 20),
        Margin = new Thickness(0, 0, 0, 14), Opacity = removed ? 0.82 : 1,
    };

    /// <summary>
    /// The head row holds a round number chip, the kind text, a language tag and an optional extra
    /// tag. In that extra tag, Item1 is looked up through Words.T and Item2 is the tint key passed
    /// to Tag.
    /// </summary>
    static UIElement Head(int n, string kind, string lang, bool removed, (string, string)? tag = null)
    {
        var h = new WrapPanel { VerticalAlignment = VerticalAlignment.Center };
        h.Children.Add(new Border
        {
            Width = 26, Height = 26, CornerRadius = new CornerRadius(13), Background = R("Chip"),
            Margin = new Thickness(0, 0, 12, 0), VerticalAlignment = VerticalAlignment.Center,
            Child = new TextBlock { Text = n.ToString(Inv), FontSize = 12.5, FontWeight = FontWeights.Bold, Foreground = R("Text2"), HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center },
        });
        h.Children.Add(new TextBlock { Text = kind, FontSize = 16, FontWeight = FontWeights.SemiBold, Foreground = R(removed ? "Text2" : "Text"), VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 12, 0) });
        var full = Langs.NameOf(Langs.Norm(lang));
        // The language tag is picked in this order: a blank or whitespace code shows the
        // "ed.noLang" word, then the full name if Langs has one, otherwise L applied to the
        // trimmed raw code.
        h.Children.Add(Tag(lang.Trim().Length == 0 ? Words.T("ed.noLang") : full.Length > 0 ? full : L(lang.Trim()), "Chip"));
        if (tag is not null) h.Children.Add(Tag(Words.T(tag.Value.Item1), tag.Value.Item2));
        return h;
    }

    /// <summary>
    /// The tint "Chip" keeps the chip background with Text2 text. Any other tint colours the text
    /// and fills the background with the same colour at 0.18 opacity. That key must resolve to a
    /// SolidColorBrush, or the cast throws.
    /// </summary>
    static Border Tag(string text, string tint)
    {
        var c = tint == "Chip" ? null : R(tint);
        return new Border
        {
            CornerRadius = new CornerRadius(5), Padding = new Thickness(9, 3, 9, 4), Margin = new Thickness(0, 2, 8, 2), VerticalAlignment = VerticalAlignment.Center,
            Background = c is null ? R("Chip") : new SolidColorBrush(((SolidColorBrush)c).Color) { Opacity = 0.18 },
            Child = new TextBlock { Text = text, FontSize = 12.5, FontWeight = FontWeights.SemiBold, Foreground = c ?? R("Text2") },
        };
    }

    /// Compact label·value facts run under the head.
    static UIElement FactLine(params (string, string?)[] facts)
    {
        var line = new WrapPanel { Margin = new Thickness(68, 10, 0, 0) };
        // Facts with a null value are skipped, so callers can pass optional facts without checking
        // them first. An empty string still shows.
        foreach (var (name, value) in facts.Where(x => x.Item2 != null))
        {
            line.Children.Add(new StackPanel
            {
                Orientation = Orientation.Horizontal, Margin = new Thickness(0, 2, 26, 2),
                Children =
                {
                    new TextBlock { Text = name, Foreground = R("Text2"), FontSize = 13, Margin = new Thickness(0, 0, 8, 0) },
                    new TextBlock { Text = value, Foreground = R("Text"), FontSize = 13, FontWeight = FontWeights.SemiBold },
                },
            });
        }
        return line;
    }

    static UIElement Facts(params (string, string?)[] facts)
    {
        // Tiles sit in five equal columns. The -6 side margins cancel the 6px margin on the outer
        // tiles so their edges line up with the content around them. Unlike FactLine, null values
        // are not filtered out here and give a tile with an empty value.
        var g = new UniformGrid { Columns = 5, Margin = new Thickness(-6, 0, -6, 0) };
        foreach (var (name, value) in facts)
        {
            g.Children.Add(new Border
            {
                Background = R("Panel2"), BorderBrush = R("Line"), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(9),
                Padding = new Thickness(16, 12, 16, 14), Margin = new Thickness(6),
                Child = new StackPanel { Children =
                {
                    new TextBlock { Text = name, Foreground = R("Text2"), FontSize = 12.5 },
                    new TextBlock { Text = value, Foreground = R("Text"), FontSize = 15, FontWeight = FontWeights.SemiBold, Margin = new Thickness(0, 7, 0, 0), TextTrimming = TextTrimming.CharacterEllipsis, ToolTip = value },
                } },
            });
        }
        return g;
    }

    /// <summary>
    /// Two equal star columns with a fixed 16px gutter between them; a stays in the default column
    /// 0.
    /// </summary>
    static UIElement TwoCols(UIElement a, UIElement b)
    {
        var g = new Grid();
        g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(16) });
        g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        Grid.SetColumn(b, 2);
        g.Children.Add(a);
        g.Children.Add(b);
        return g;
    }

    static RadioButton OptCard(string groupName, bool on, string title, string text, bool enabled, Action pick)
    {
        var card = new StackPanel
        {
            Children =
            {
                new TextBlock { Text = title, FontSize = 15, FontWeight = FontWeights.SemiBold, Foreground = R("Text") },
                new TextBlock { Text = text, Margin = new Thickness(0, 8, 0, 0), Foreground = R("Text2"), FontSize = 13, TextWrapping = TextWrapping.Wrap, LineHeight = 19 },
            },
        };
        // IsChecked is set before any handler is attached, so building the card never runs pick;
        // it runs only when the user checks the card. The handler goes on what Tip.Text returns,
        // and that object is what the caller gets.
        var r = new RadioButton { Content = card, Style = S("OptCard"), GroupName = groupName, IsChecked = on, IsEnabled = enabled };
        var tipped = Tip.Text(r, title, text);
        tipped.Checked += (_, _) => pick();
        return tipped;
    }

    /// Mutually-exclusive pills inside one shared field.
    static Border Seg(IEnumerable<(string Label, bool On, Action Pick)> items, bool enabled = true, IList<string>? tips = null)
    {
        var host = new StackPanel { Orientation = Orientation.Horizontal };
        // Each call takes a new group name, so pill bars on the same screen do not uncheck one
        // another.
        var groupName = "g" + ++group;
        foreach (var (label, on, pick) in items)
        {
            // Only pills after the first get a 2px left gap.
            var b = new RadioButton { Content = label, Style = S("Pill"), GroupName = groupName, IsChecked = on, Margin = new Thickness(host.Children.Count > 0 ? 2 : 0, 0, 0, 0) };
            // Tips are matched to pills by position. Pills past the end of the list get no tip,
            // and extra tips are ignored.
            if (tips != null && host.Children.Count < tips.Count) b.ToolTip = tips[host.Children.Count];
            b.Checked += (_, _) => pick();
            host.Children.Add(b);
        }
        // The enabled flag is set on the whole bar, not on each pill.
        return new Border { Style = S("SegBar"), IsEnabled = enabled, Child = host };
    }

    static UIElement Note(string text)
    {
        var grid = new Grid();
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        // The icon is forced left-to-right so the drawn glyph is not mirrored in a right-to-left
        // layout.
        var icon = new Grid { Width = 18, Height = 18, VerticalAlignment = VerticalAlignment.Top, Margin = new Thickness(0, 1, 12, 0), FlowDirection = FlowDirection.LeftToRight };
        icon.Children.Add(new Ellipse { Fill = R("Info"), Opacity = 0.2 });
        // Draws an "i" on the 18x18 tinted disc: a dot at (9, 5.4) and a rounded stroke below it
        // from y 8.6 to 13.4.
        icon.Children.Add(new System.Windows.Shapes.Path { Data = new EllipseGeometry(new Point(9, 5.4), 1.3, 1.3), Fill = R("Info") });
        icon.Children.Add(new System.Windows.Shapes.Path { Data = Geometry.Parse("M9,8.6 L9,13.4"), Stroke = R("Info"), StrokeThickness = 2, StrokeStartLineCap = PenLineCap.Round, StrokeEndLineCap = PenLineCap.Round });
        grid.Children.Add(icon);
        var body = new TextBlock { Text = text, Foreground = R("Text2"), FontSize = 13, TextWrapping = TextWrapping.Wrap, LineHeight = 19 };
        Grid.SetColumn(body, 1);
        grid.Children.Add(body);
        return new Border { Background = R("Panel2"), BorderBrush = R("Line"), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(8), Padding = new Thickness(16, 12, 16, 12), Margin = new Thickness(0, 14, 0, 0), Child = grid };
    }

    /// <summary>
    /// The tone key colours the dot and the text, except "Info", whose text uses the normal "Text"
    /// colour.
    /// </summary>
    static UIElement Said(string text, string tone)
    {
        var row = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(Indent, 16, 0, 0) };
        row.Children.Add(new Ellipse { Width = 8, Height = 8, Fill = R(tone), VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 1, 10, 0) });
        row.Children.Add(new TextBlock { Text = text, Foreground = R(tone == "Info" ? "Text" : tone), FontSize = 13, FontWeight = FontWeights.SemiBold, TextWrapping = TextWrapping.Wrap });
        return row;
    }

    /// <summary>
    /// Each word becomes an Info-tinted tag after a bold label, inside an accent-bordered box.
    /// </summary>
    static UIElement Outcome(string label, List<string> words)
    {
        var host = new WrapPanel();
        host.Children.Add(new TextBlock { Text = label, FontSize = 14, FontWeight = FontWeights.Bold, Foreground = R("Text"), VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 16, 0) });
        foreach (var word in words) host.Children.Add(Tag(word, "Info"));
        return new Border
        {
            Background = R("AccentSoft"), BorderBrush = R("Accent"), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(10),
            Padding = new Thickness(20, 14, 20, 14), Margin = new Thickness(0, Indent, 0, 4), Child = host,
        };
    }

    /// <summary>
    /// r is width over height. Zero or negative falls back to 16:9. Width is 58 times r, clamped to
    /// 52..170: 16:9 gives about 103, 2.39 gives about 139, 1 gives 58, and 3.5 hits the 170 cap.
    /// </summary>
    static FrameworkElement ShapeFrame(double r, string text)
    {
        if (r <= 0) r = 16.0 / 9;
        // The caption is forced left-to-right so ratio text such as "16:9" keeps its order in
        // right-to-left layouts.
        var b = new Border
        {
            Width = Math.Max(52, Math.Min(170, 58 * r)),
            Height = 58,
            CornerRadius = new CornerRadius(5),
            VerticalAlignment = VerticalAlignment.Center,
            Background = new LinearGradientBrush(C("#38BDF8").Color, C("#6366F1").Color, 35),
            Child = new TextBlock
            {
                Text = text,
                Foreground = Brushes.White,
                FontWeight = FontWeights.SemiBold,
                FontSize = 13,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                FlowDirection = FlowDirection.LeftToRight,
            },
        };
        return b;
    }
    #endregion

    #region film data

    /// <summary>
    /// A disc wins first: kind "dvd" gives DVD and any other disc kind gives Blu-ray. Next come the
    /// MKV, MP4 and TS flags, in that order. Otherwise the extension is upper-cased, so "movie.avi"
    /// gives "AVI" and a name with no extension gives "".
    /// </summary>
    static string Container(FileFacts f) => f.Disc is { } d
        ? (d.Kind == "dvd" ? "DVD" : "Blu-ray")
        : f.IsMatroska ? "MKV"
        : f.IsMp4 ? "MP4"
        : f.IsTs ? "TS"
        : System.IO.Path.GetExtension(f.Path).TrimStart('.').ToUpperInvariant();

    /// <summary>
    /// Hours are total hours and never wrap into days. Fractions of a second are dropped, so 5025.7
    /// s shows as "1:23:45" and 100000 s as "27:46:40".
    /// </summary>
    static string Len(double s)
    {
        var t = TimeSpan.FromSeconds(s);
        return ((int)t.TotalHours).ToString(Inv) + ":" + t.Minutes.ToString("00", Inv) + ":" + t.Seconds.ToString("00", Inv);
    }
    /// Clock time with millisecond precision ("h:mm:ss[.mmm]").
    static string Clock(double s, bool exact = false)
    {
        // Negative input counts as 0, and the time is rounded to whole milliseconds. With exact,
        // 5025.4567 s gives "1:23:45.457". When the millisecond part is zero, no fraction is added
        // even if exact is set.
        var t = TimeSpan.FromMilliseconds((long)Math.Round(Math.Max(0, s) * 1000));
        string head = ((int)t.TotalHours).ToString(Inv) + ":" + t.Minutes.ToString("00", Inv) + ":" + t.Seconds.ToString("00", Inv);
        return !exact || t.Milliseconds <= 0 ? head : head + "." + t.Milliseconds.ToString("000", Inv);
    }
    /// <summary>
    /// Accepts "s", "m:s" or "h:m:s", with a comma allowed as the decimal point. Only the last part
    /// may carry a fraction, of at most three digits. Each part folds in as total*60+n, so
    /// "1:02:03,5" gives 3723.5.
    /// </summary>
    static bool ParseClock(string text, out double v)
    {
        v = 0;
        var p = text.Trim().Replace(',', '.').Split(':');
        if (p.Length is < 1 or > 3 || p.Any(x => x.Length == 0)) return false;
        double total = 0;
        for (int i = 0; i < p.Length; i++)
        {
            bool last = i == p.Length - 1;
            if (!(last ? System.Text.RegularExpressions.Regex.IsMatch(p[i], @"^\d+(\.\d{1,3})?$") : System.Text.RegularExpressions.Regex.IsMatch(p[i], @"^\d+$"))) return false;
            double n = double.Parse(p[i], Inv);
            // Only parts after the first must be below 60. The leading part is unbounded, so
            // "90:00" parses to 5400 s, while "1:60" is rejected.
            if (i > 0 && n >= 60) return false;
            total = total * 60 + n;
        }
        v = total;
        return true;
    }
    /// <summary>
    /// From 10 Mb/s up the rate is rounded to a whole number, and below that it keeps one decimal:
    /// 8,500,000 gives "8.5 Mb/s" and 24,300,000 gives "24 Mb/s".
    /// </summary>
    static string Mbps(long b) { double m = b / 1_000_000.0; return m.ToString(b >= 10_000_000 ? "0" : "0.0", Inv) + " Mb/s"; }
    /// <summary>
    /// Below 1 Mb/s the value is whole kilobits, truncated, so 640,999 gives "640 kb/s". Above that
    /// it keeps up to two decimals, so 1,536,000 gives "1.54 Mb/s".
    /// </summary>
    static string Kbps(long b) => b < 1_000_000 ? (b / 1000) + " kb/s" : (b / 1_000_000.0).ToString("0.0#", Inv) + " Mb/s";
    /// <summary>
    /// Uses 1024-based units. Anything under 1 KB, including zero, shows as "1 KB", and 5,242,880
    /// gives "5.0 MB".
    /// </summary>
    static string Bytes(long b) => b < 1_048_576 ? Math.Max(1, b / 1024) + " KB" : (b / 1_048_576.0).ToString("0.0", Inv) + " MB";
    /// <summary>
    /// Any failure reading the file, such as a missing path, gives a size of 0.
    /// </summary>
    static long FileSize(string p) { try { return new FileInfo(p).Length; } catch { return 0; } }

    /// <summary>
    /// Codecs not listed are shown upper-cased.
    /// </summary>
    static string CodecName(string c) => c switch
    {
        "hevc" => "HEVC (H.265)", "h264" => "H.264 (AVC)", "vc1" => "VC-1", "mpeg2video" => "MPEG-2",
        "mpeg4" => "MPEG-4", "av1" => "AV1", "vp9" => "VP9", "msmpeg4v3" => "DivX 3", _ => c.ToUpperInvariant(),
    };
    /// <summary>
    /// Either dimension can reach a class, so cropped frames still rank by their full width:
    /// 1920x800 gives 1080p and 3840x1600 gives 4K. Below 720p only the height counts: 720x576
    /// gives 576p, 720x480 gives "480p", and a zero height gives "-".
    /// </summary>
    static string ResClass(int w, int h)
    {
        if (w >= 3800 || h >= 2100) return "4K";
        if (w >= 2500 || h >= 1400) return "1440p";
        if (w >= 1900 || h >= 1060) return "1080p";
        if (w >= 1260 || h >= 700) return "720p";
        if (h >= 560) return "576p";
        return h > 0 ? h + "p" : "-";
    }
    /// <summary>
    /// A probed bit count wins. Otherwise the pixel format is searched for "12", then "10", so
    /// "yuv420p10le" gives 10; anything else counts as 8.
    /// </summary>
    static int Depth(StreamFacts v) => v.Bits > 0 ? v.Bits : v.PixFmt.Contains("12") ? 12 : v.PixFmt.Contains("10") ? 10 : 8;
    /// <summary>
    /// Dolby Vision with a PQ (smpte2084) transfer shows both names. Without Dolby Vision, PQ means
    /// HDR10, arib-std-b67 means HLG, and anything else is SDR.
    /// </summary>
    static string HdrName(StreamFacts v) => v.Dovi ? "Dolby Vision" + (v.Transfer == "smpte2084" ? " · HDR10" : "")
        : v.Transfer == "smpte2084" ? "HDR10" : v.Transfer == "arib-std-b67" ? "HLG" : "SDR";

    /// <summary>
    /// An empty aspect value and the values "1:1", "0:1" and "N/A" all count as square pixels.
    /// </summary>
    static bool Square(string sar) => sar.Length == 0 || sar is "1:1" or "0:1" or "N/A";
    /// <summary>
    /// Only "w:h" with two positive integers parses. "16:9" gives (16, 9), while "0:1", "N/A" and
    /// "16/9" all give (0, 0).
    /// </summary>
    static (int, int) Frac(string x)
    {
        var p = x.Split(':');
        return p.Length == 2 && int.TryParse(p[0], NumberStyles.Integer, Inv, out var w) && int.TryParse(p[1], NumberStyles.Integer, Inv, out var h) && w > 0 && h > 0 ? (w, h) : (0, 0);
    }
    /// <summary>
    /// A usable display ratio wins. Otherwise the frame size is scaled by the sample ratio: 720x480
    /// with SAR 32:27 gives 23040/12960, about 1.78. A missing size gives 0.
    /// </summary>
    static double Dar(StreamFacts v)
    {
        var (dw, dh) = Frac(v.Dar);
        if (dw > 0) return (double)dw / dh;
        if (v.Width <= 0 || v.Height <= 0) return 0;
        var (sw, sh) = Frac(v.Sar);
        return sw <= 0 ? (double)v.Width / v.Height : (double)v.Width * sw / (v.Height * (double)sh);
    }
    // Compact for the card.
    static string DarShort(StreamFacts v)
    {
        var (dw, dh) = Frac(v.Dar);
        // Small fractions such as "16:9", "4:3" or "21:9" are shown as they are. Larger ones, like
        // "64:27", and computed ratios become a decimal such as "2.37:1".
        if (dw > 0 && dw <= 21 && dh <= 12) return dw + ":" + dh;
        double r = Dar(v);
        return r > 0 ? r.ToString("0.00", Inv) + ":1" : "-";
    }
    // The tooltip can spare the extra precision a card cannot.
    static string DarText(StreamFacts v)
    {
        string s = DarShort(v);
        double r = Dar(v);
        // The decimal is added only when the short form is a fraction, giving "16:9  ·  1.78:1". A
        // short form already ending in ":1", or an unknown ratio, is returned unchanged.
        return s.EndsWith(":1", StringComparison.Ordinal) || r <= 0 ? s : s + "  ·  " + r.ToString("0.00", Inv) + ":1";
    }

    /// <summary>
    /// Eight or more channels show as 7.1. Counts not listed show as "n.0", so 3 gives "3.0" and 0
    /// gives "0.0".
    /// </summary>
    static string Ch(int ch) => ch switch { 7 => "6.1", 6 => "5.1", 2 => "2.0", 1 => "1.0", >= 8 => "7.1", _ => ch + ".0" };
    /// What the source can offer. No up-mix, only drawn-down or kept.
    static List<int> ChOptions(int ch) => ch >= 6 ? [6, 2] : ch <= 2 ? [Math.Max(1, ch)] : [ch, 2];

    /// <summary>
    /// A DTS profile that starts with "DTS" and is more specific replaces the name, so six channels
    /// with profile "DTS-HD MA" give "DTS-HD MA 5.1". " Atmos" is appended only for the codecs
    /// "truehd" and "eac3".
    /// </summary>
    static string AudioKind(AudioEdit a)
    {
        string k = a.Codec switch { "ac3" => "Dolby Digital", "eac3" => "Dolby Digital Plus", "mlp" or "truehd" => "Dolby TrueHD", "dts" => "DTS", "aac" => "AAC", "flac" => "FLAC", "opus" => "Opus", "mp3" => "MP3", "mp2" => "MP2", "vorbis" => "Vorbis", _ => a.Codec.StartsWith("pcm", StringComparison.Ordinal) || a.Codec == "lpcm" ? "PCM" : a.Codec.ToUpperInvariant() };
        if (a.Codec == "dts" && a.Profile.StartsWith("DTS", StringComparison.Ordinal) && a.Profile != "DTS") k = a.Profile;
        if ((a.Codec is "truehd" or "eac3") && a.Profile.Contains("Atmos", StringComparison.OrdinalIgnoreCase)) k += " Atmos";
        return k + " " + Ch(a.Channels);
    }
    static string SubKind(SubEdit x) => x.Codec switch { "subrip" or "srt" => "SRT", "ass" => "ASS", "ssa" => "SSA", "webvtt" => "VTT", "mov_text" => "MP4 Text", "hdmv_pgs_subtitle" => "PGS", "dvd_subtitle" => "VobSub", "dvb_subtitle" => "DVB", _ => x.Codec.ToUpperInvariant() };

    /// Language code taken from a video's own file name.
    static string LangOf(string path)
    {
        // The name is split on dots, underscores, spaces and hyphens, and only the last three
        // parts are tried, from the end. The first part that normalizes to a three-letter code
        // Langs.Named accepts wins, so in "Movie.Part.eng.forced", "forced" is tried before "eng".
        // If none matches, the result is "".
        var parts = System.IO.Path.GetFileNameWithoutExtension(path).Split('.', '_', ' ', '-');
        for (int i = parts.Length - 1; i >= Math.Max(0, parts.Length - 3); i--)
        {
            string l = Langs.Norm(parts[i]);
            if (l.Length == 3 && Langs.Named(l)) return l;
        }
        return "";
    }
    static string TitleOf(string path) => Langs.NameOf(LangOf(path));
    #endregion
}
