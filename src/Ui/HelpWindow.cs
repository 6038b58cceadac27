/*
 * Builds and shows a modal, borderless help window over a given owner: a header, two pill tabs, a
 * scrolling body and a close button. Show first sets three shared static brushes for the current
 * theme. A local FillTab then clears the body and fills it with numbered StepRow entries and
 * TipCards, or with a two-column grid of FeatureCards; each tab's Checked event calls it again.
 * Each illustration is a Canvas drawn in a 100 by 100 space by small helpers that append Paths in
 * order, so later shapes paint over earlier ones. When DevShots.On, the window sizes to its
 * content, hands the box to DevShots.Save after its first render, and closes itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;

namespace SolleBex.Ui;

/// <summary>
/// The in-app guide (the “?” button). Styled, theme-aware and localised.
/// </summary>
public static class HelpWindow
{
    /// <summary>
    /// Looks a brush up by key in the application resources, so the text colours follow whatever
    /// dictionary is loaded at call time; a resource of another type makes the cast throw.
    /// </summary>
    static Brush R(string k) => (Brush)Application.Current.Resources[k];
    /// <summary>
    /// Same lookup for a Style, used for the tab bar, the pills and the close button.
    /// </summary>
    static Style S(string k) => (Style)Application.Current.Resources[k];

    /// <summary>
    /// Blocks until the window closes, because it ends in ShowDialog. The features flag picks the
    /// tab that is checked and filled first.
    /// </summary>
    public static void Show(Window owner, bool features = false)
    {
        // The window itself is transparent and chromeless; all visible chrome is the rounded
        // Border built below. It takes the owner's flow direction and font, so a right-to-left
        // owner mirrors the whole layout.
        var w = new Window
        {
            Owner = owner,
            WindowStyle = WindowStyle.None,
            AllowsTransparency = true,
            Background = Brushes.Transparent,
            Width = 1040,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            ResizeMode = ResizeMode.NoResize,
            ShowInTaskbar = false,
            FlowDirection = owner.FlowDirection,
            FontFamily = owner.FontFamily,
            FontSize = 14,
            Title = Words.T("help.t")
        };
        // In DevShots mode the height follows the content (capped at 6000) so the full body is
        // laid out rather than scrolled.
        if (DevShots.On)
        {
            w.SizeToContent = SizeToContent.Height;
            w.MaxHeight = 6000;
        }
        else
        {
            // Clamps the height to 560..900 around the owner's height less 40. For an owner 1000
            // tall: 960 → min 900 → 900. For an owner 500 tall: 460 → max 560, so the window can
            // be taller than its owner.
            w.Height = Math.Max(560, Math.Min(900, owner.ActualHeight - 40));
        }

        // The theme is read once per call; everything built below uses the brushes chosen here.
        var light = App.Light;
        // Diagonal background gradient at 55 degrees, with its pair of stops picked by theme.
        var bg = new LinearGradientBrush(C(light ? "#F2F1FF" : "#2B2675"),
                                         C(light ? "#E2EAFF" : "#151B4D"), 55);
        // StepRow, FeatureCard, CodeChip and TipCard read these three statics. They must be set
        // here, before FillTab builds any rows, and each Show overwrites them for the current theme.
        card = light ? Brushes.White
                     : new SolidColorBrush(Color.FromArgb(22, 255, 255, 255));
        cardLine = new SolidColorBrush(light ? C("#D3D7F6")
                                             : Color.FromArgb(42, 255, 255, 255));
        chip = new SolidColorBrush(light ? C("#E8E7FB")
                                         : Color.FromArgb(31, 255, 255, 255));

        // The margin of 20 leaves space inside the transparent window around the rounded border,
        // where the drop shadow is drawn. DevShots mode drops both the margin and the shadow.
        var box = new Border
        {
            Background = bg,
            BorderBrush = new SolidColorBrush(light ? C("#A5B4FC") : C("#7C6FF5")),
            BorderThickness = new Thickness(1.5),
            CornerRadius = new CornerRadius(14),
            Padding = new Thickness(34, 30, 34, 28),
            Margin = new Thickness(DevShots.On ? 0 : 20),
            Effect = DevShots.On ? null : new DropShadowEffect
            {
                BlurRadius = 34, ShadowDepth = 6, Opacity = 0.55, Color = Colors.Black
            }
        };

        // Child order matters here: head, tabs and foot dock to top, top and bottom, and the
        // scroll viewer is added last so it fills the remaining space.
        var dock = new DockPanel();
        box.Child = dock;

        // Two columns: the logo takes its own width, and the title and lead text take the rest and
        // wrap inside it.
        var head = new Grid { Margin = new Thickness(0, 0, 0, 22) };
        head.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        head.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        var logo = new Image
        {
            Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Assets/logo.png")),
            Width = 52, Height = 52, VerticalAlignment = VerticalAlignment.Top,
            Margin = new Thickness(0, -2, 16, 0)
        };
        // Asks for smooth resampling when the bitmap is drawn at 52 by 52.
        RenderOptions.SetBitmapScalingMode(logo, BitmapScalingMode.HighQuality);
        head.Children.Add(logo);
        var heading = new StackPanel();
        heading.Children.Add(new TextBlock
        {
            Text = Words.T("help.t"), FontSize = 22, FontWeight = FontWeights.Bold,
            Foreground = R("Text")
        });
        heading.Children.Add(new TextBlock
        {
            Text = Words.T("help.x"), Margin = new Thickness(0, 8, 0, 0),
            Foreground = R("Text2"), FontSize = 13, TextWrapping = TextWrapping.Wrap,
            LineHeight = 20
        });
        // Column 1 is the star column, so the lead text wraps to the width left after the logo.
        Grid.SetColumn(heading, 1);
        head.Children.Add(heading);
        DockPanel.SetDock(head, Dock.Top);
        dock.Children.Add(head);

        // Two tabs: how the app is used, and what a conversion combines.
        var tabs = new Border
        {
            Style = S("SegBar"),
            Margin = new Thickness(0, 0, 0, 22),
            Background = card,
            BorderBrush = cardLine
        };
        // Both pills share the group name helpTab, so checking one unchecks the other.
        var tabRow = new StackPanel { Orientation = Orientation.Horizontal };
        // IsChecked is set before the Checked handlers are attached, so nothing fires here. The
        // explicit FillTab(features) call below builds the first tab.
        var tabGuide = new RadioButton
        {
            Content = Words.T("help.tab.guide"), Style = S("Pill"), GroupName = "helpTab",
            IsChecked = !features, MinWidth = 150
        };
        // IsChecked here is the inverse of tabGuide's, so exactly one pill starts checked.
        var tabFeat = new RadioButton
        {
            Content = Words.T("help.tab.caps"), Style = S("Pill"), GroupName = "helpTab",
            IsChecked = features, MinWidth = 150, Margin = new Thickness(2, 0, 0, 0)
        };
        // Attaches hover tips by key through Tip.Set; the texts themselves live behind those keys.
        Tip.Set(tabGuide, "tip.help.guide");
        Tip.Set(tabFeat, "tip.help.caps");
        tabRow.Children.Add(tabGuide);
        tabRow.Children.Add(tabFeat);
        tabs.Child = tabRow;
        DockPanel.SetDock(tabs, Dock.Top);
        dock.Children.Add(tabs);

        var foot = new DockPanel { Margin = new Thickness(0, 24, 0, 0) };
        DockPanel.SetDock(foot, Dock.Bottom);
        // IsDefault and IsCancel together make both Enter and Escape activate this button.
        var close = new Button
        {
            Content = Words.T("t.close"), Style = S("BtnMain"), MinWidth = 130,
            IsDefault = true, IsCancel = true, HorizontalAlignment = HorizontalAlignment.Right
        };
        Tip.Set(close, "tip.close");
        foot.Children.Add(close);
        dock.Children.Add(foot);

        // The body panel; FillTab owns its children and replaces them on every tab switch.
        var rows = new StackPanel();
        var scroll = new ScrollViewer
        {
            Content = rows,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            Padding = new Thickness(0, 0, 12, 0)
        };
        dock.Children.Add(scroll);

        // Captures rows and scroll from Show, so it only works inside this call. It always clears
        // first, so calling it twice for the same tab does not duplicate rows.
        void FillTab(bool caps)
        {
            rows.Children.Clear();
            // Resets the offset so a newly chosen tab starts at its top rather than where the
            // other tab was scrolled.
            scroll.ScrollToTop();
            // Guide tab. Each step key expands to two text keys, e.g. g3 → help.g3.t for the title
            // and help.g3.x for the body. The step number passed on is i + 1, so the six steps
            // show 1 to 6.
            if (!caps)
            {
                (Func<Canvas> Art, string Key)[] steps =
                {
                    (ArtFolder, "g1"), (ArtScan, "g2"), (ArtPick, "g3"),
                    (ArtSave, "g4"), (ArtQueue, "g5"), (ArtChecked, "g6")
                };
                for (var i = 0; i < steps.Length; i++)
                {
                    // The last flag is true only for i == 5, so the sixth step gets no connector
                    // stem below its badge.
                    rows.Children.Add(StepRow(i + 1, steps[i].Art(), Words.T("help." + steps[i].Key + ".t"),
                                         Words.T("help." + steps[i].Key + ".x"), i == steps.Length - 1));
                }

                // After the steps comes a heading and then one TipCard for each of the four fixed
                // tip keys.
                rows.Children.Add(SectionTitle(Words.T("help.tips")));
                foreach (var k in new[] {"help.tip1", "help.tip2", "help.tip3", "help.tip4"})
                {
                    rows.Children.Add(TipCard(Words.T(k)));
                }
            }
            else
            {
                (Func<Canvas> Art, string Key, string Ways)[] cards =
                {
                    (ArtSound,    "c1", "DTS · TrueHD  →  AC-3 · E-AC-3"),
                    (ArtPicture,  "c2", "VC-1  →  HEVC"),
                    (ArtDisc,     "c3", "Blu-ray · DVD  →  MKV"),
                    (ArtScreen,   "c4", "HEVC · 720p · AC-3 · E-AC-3 · AAC · SRT"),
                    (ArtNight,    "c5", ""),
                    (ArtShield,   "c6", ""),
                    (ArtGlobe,    "c7", ""),
                    (ArtTv,       "c8", "DTS · TrueHD · VC-1")
                };
                // Feature tab: a grid of two star columns with a 16-pixel gutter column between
                // them.
                var grid = new Grid();
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(16) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                for (var i = 0; i < cards.Length; i++)
                {
                    // A new auto-height row is added at every even index. The eight cards
                    // therefore give four rows, and each row is as tall as its taller card.
                    if (i % 2 == 0)
                    {
                        grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    }

                    var c = cards[i];
                    // This local named card hides the static brush field only inside the loop;
                    // FeatureCard still reads the static card brush. An empty Ways string (c5, c6,
                    // c7) makes FeatureCard skip the code chip.
                    var card = FeatureCard(c.Art(), Words.T("help." + c.Key + ".t"), c.Ways,
                                  Words.T("help." + c.Key + ".x"));
                    // Index to cell: i = 5 → row 5 / 2 = 2, and odd → column 2. Column 1 is the
                    // gutter and never holds a card.
                    Grid.SetRow(card, i / 2);
                    Grid.SetColumn(card, i % 2 == 0 ? 0 : 2);
                    grid.Children.Add(card);
                }

                rows.Children.Add(grid);
                // A closing tip card is placed below the grid, outside it, so it spans the full
                // width.
                rows.Children.Add(TipCard(Words.T("help.more")));
            }
        }

        // Checked fires only when a pill turns on. Clicking the pill that is already checked does
        // not rebuild the body.
        tabGuide.Checked += (_, _) => FillTab(false);
        tabFeat.Checked += (_, _) => FillTab(true);
        close.Click += (_, _) => w.Close();
        // Escape anywhere in the window closes it, including when focus is not on the close
        // button.
        w.KeyDown += (_, e) => { if (e.Key == Key.Escape) w.Close(); };
        w.Content = box;
        // Builds the initial tab directly, since the initial IsChecked values were set before
        // these handlers existed.
        FillTab(features);
        if (DevShots.On)
        {
            // ContentRendered fires after the first frame. The ContextIdle dispatch waits until
            // queued layout and render work has run before the box is saved; closing the window
            // then lets ShowDialog return.
            w.ContentRendered += (_, _) => w.Dispatcher.BeginInvoke(() =>
            {
                DevShots.Save(box, DevShots.Out);
                w.Close();
            }, System.Windows.Threading.DispatcherPriority.ContextIdle);
        }
        // Modal: input to the owner is blocked until this window closes.
        w.ShowDialog();
    }

    // The guide's illustrations, drawn in code on the product's own palette.
    static Color C(string hex) => (Color)ColorConverter.ConvertFromString(hex);
    /// <summary>
    /// The 90-degree angle runs the gradient vertically, from colour a at the top to colour b at
    /// the bottom.
    /// </summary>
    static Brush Grad(string a, string b) => new LinearGradientBrush(C(a), C(b), 90);
    /// <summary>
    /// These palette properties build a new brush on every access, so no two shapes share a brush
    /// instance.
    /// </summary>
    static Brush Sky => Grad("#38BDF8", "#6366F1");
    static Brush Teal => Grad("#2DD4BF", "#3B82F6");
    static Brush Amber => Grad("#FCD34D", "#F97316");
    static Brush AmberDeep => Grad("#F59E0B", "#C2410C");
    static Brush Deep => Grad("#6366F1", "#312E81");
    /// <summary>
    /// Expects a between 0 and 1 and scales it to the alpha byte with truncation, e.g. 0.6 → 153
    /// and 0.5 → 127.
    /// </summary>
    static Brush White(double a) => new SolidColorBrush(Color.FromArgb((byte)(a * 255), 255, 255, 255));

    /// <summary>
    /// Every illustration draws in this 100 by 100 box; callers wrap it in a Viewbox to scale it to
    /// 72 or 76.
    /// </summary>
    static Canvas New() => new() { Width = 100, Height = 100 };

    /// <summary>
    /// Returns the path so a caller can adjust it further, as ArtSound does with the wave
    /// opacities.
    /// </summary>
    static Path Fill(Canvas c, string data, Brush fill)
    {
        var p = new Path { Data = Geometry.Parse(data), Fill = fill };
        c.Children.Add(p);
        return p;
    }

    /// <summary>
    /// Round caps and joins make short strokes look like dots and bars rather than squared ends.
    /// </summary>
    static Path Line(Canvas c, string data, Brush stroke, double width)
    {
        var p = new Path
        {
            Data = Geometry.Parse(data), Stroke = stroke, StrokeThickness = width,
            StrokeStartLineCap = PenLineCap.Round, StrokeEndLineCap = PenLineCap.Round,
            StrokeLineJoin = PenLineJoin.Round
        };
        c.Children.Add(p);
        return p;
    }

    /// <summary>
    /// Rounded rectangle whose corner radius r is used on both axes; it is filled, never stroked.
    /// </summary>
    static void Box(Canvas c, double x, double y, double w, double h, double r, Brush fill) =>
        c.Children.Add(new Path { Data = new RectangleGeometry(new Rect(x, y, w, h), r, r), Fill = fill });

    static void Dot(Canvas c, double x, double y, double r, Brush fill) =>
        c.Children.Add(new Path { Data = new EllipseGeometry(new Point(x, y), r, r), Fill = fill });

    /// <summary>
    /// Unfilled ellipse. The stroke is centred on the outline, so half of its width extends beyond
    /// rx and ry.
    /// </summary>
    static void Ring(Canvas c, double x, double y, double rx, double ry, Brush stroke, double width) =>
        c.Children.Add(new Path { Data = new EllipseGeometry(new Point(x, y), rx, ry), Stroke = stroke, StrokeThickness = width });

    /// <summary>
    /// A tick drawn on a unit square and scaled to the size s; the stroke is
    /// divided by s, so it keeps the given width at any size.
    /// </summary>
    static void Tick(Canvas c, double x, double y, double s, Brush stroke, double width)
    {
        // Fixed left-to-right, so the tick keeps its shape when the window inherits a
        // right-to-left direction. Worked example: s = 16, width = 3 → thickness 0.1875, scaled by
        // 16 back to 3.
        var g = new Canvas { Width = s, Height = s, FlowDirection = FlowDirection.LeftToRight };
        g.Children.Add(new Path
        {
            Data = Geometry.Parse("M0.2,0.54 L0.42,0.75 L0.8,0.3"),
            Stroke = stroke, StrokeThickness = width / s,
            StrokeStartLineCap = PenLineCap.Round, StrokeEndLineCap = PenLineCap.Round,
            StrokeLineJoin = PenLineJoin.Round,
            RenderTransform = new ScaleTransform(s, s)
        });
        Canvas.SetLeft(g, x);
        Canvas.SetTop(g, y);
        c.Children.Add(g);
    }

    /// <summary>
    /// Worked example for r = 15 at (78, 22): the cutting circle sits at (86.25, 16) with radius
    /// 12.75, leaving a crescent that opens to the upper right.
    /// </summary>
    static void Moon(Canvas c, double x, double y, double r, Brush fill)
    {
        // A crescent: a circle with an offset one cut out of it.
        c.Children.Add(new Path
        {
            Data = new CombinedGeometry(GeometryCombineMode.Exclude,
                new EllipseGeometry(new Point(x, y), r, r),
                new EllipseGeometry(new Point(x + r * 0.55, y - r * 0.4), r * 0.85, r * 0.85)),
            Fill = fill
        });
    }

    /// <summary>
    /// The back of the folder is drawn first, then the sheet with its holes and frames, then the
    /// front flap over them, then a bar on the flap.
    /// </summary>
    internal static Canvas ArtFolder()
    {
        // The folder step: a folder with a film strip inside, in its gradient.
        var c = New();
        Fill(c, "M8,30 Q8,22 16,22 L38,22 Q42,22 45,25 L50,30 L84,30 Q92,30 92,38 L92,80 Q92,88 84,88 L16,88 Q8,88 8,80 Z", AmberDeep);
        Box(c, 18, 12, 64, 40, 5, Sky);
        // Five sprocket holes, 12 apart, along the sheet's top edge.
        foreach (var x in new[] { 24.0, 36, 48, 60, 72 })
        {
            Box(c, x, 16, 6, 5, 1.5, White(0.6));
        }

        Box(c, 24, 25, 24, 16, 2, White(0.25));
        Box(c, 52, 25, 24, 16, 2, White(0.25));
        // The front flap covers the lower part of the sheet, so only its top edge shows above the
        // flap.
        Fill(c, "M8,46 Q8,40 14,40 L86,40 Q92,40 92,46 L92,80 Q92,88 84,88 L16,88 Q8,88 8,80 Z", Amber);
        Line(c, "M18,50 L56,50", White(0.5), 4);
        return c;
    }

    /// <summary>
    /// Sprocket holes run along both the top edge (y 25) and the bottom edge (y 66) of the strip,
    /// with two frames between them.
    /// </summary>
    internal static Canvas ArtScan()
    {
        // Scanning: a film strip under a magnifier.
        var c = New();
        Box(c, 6, 20, 66, 56, 8, Sky);
        foreach (var x in new[] { 12.0, 24, 36, 48, 60 })
        {
            Box(c, x, 25, 6, 5, 1.5, White(0.55));
            Box(c, x, 66, 6, 5, 1.5, White(0.55));
        }

        Box(c, 12, 35, 26, 26, 3, White(0.22));
        Box(c, 42, 35, 26, 26, 3, White(0.22));

        // The magnifier: its handle, the lens and the glint on it.
        Line(c, "M82,74 L93,85", AmberDeep, 10);
        // The lens is drawn as a translucent disc first, so the strip shows through, and the ring
        // is stroked on top of it.
        Dot(c, 66, 58, 19, White(0.3));
        Ring(c, 66, 58, 19, 19, Teal, 7);
        Line(c, "M56,50 Q60,45 66,45", White(0.75), 3);
        return c;
    }

    /// <summary>
    /// Rows sit at y 30, 50 and 70; the first two are ticked and the third has an empty ring.
    /// </summary>
    internal static Canvas ArtPick()
    {
        // Picking the tracks: a panel with two rows ticked and one left open.
        var c = New();
        Box(c, 8, 10, 84, 80, 12, Deep);
        double[] rows = { 30, 50, 70 };
        double[] w = { 40, 34, 38 };
        for (var i = 0; i < 3; i++)
        {
            if (i < 2)
            {
                // A ticked row: a filled circle with a tick on it.
                Dot(c, 26, rows[i], 8, Teal);
                // The tick's box starts 8 left of and 8 above the dot's centre and is 16 wide, so
                // it is centred on the dot at (26, row).
                Tick(c, 18, rows[i] - 8, 16, White(1), 3);
            }
            else
            {
                Ring(c, 26, rows[i], 7, 7, White(0.5), 2.5);
            }

            // Bars beside ticked rows are brighter (0.85) than the bar beside the open row (0.4).
            Box(c, 40, rows[i] - 4, w[i], 8, 4, White(i < 2 ? 0.85 : 0.4));
        }

        return c;
    }

    internal static Canvas ArtSave()
    {
        // Where it goes: a file, an arrow, and the folder it lands in.
        var c = New();
        // A page outline with a cut corner; the next triangle fills that corner as the fold.
        Fill(c, "M10,14 L36,14 L48,26 L48,72 Q48,76 44,76 L14,76 Q10,76 10,72 Z", Sky);
        Fill(c, "M36,14 L36,26 L48,26 Z", White(0.5));
        foreach (var y in new[] { 40.0, 50, 60 })
        {
            // Builds a horizontal line per value, e.g. y = 50 gives "M18,50 L40,50".
            Line(c, "M18," + y + " L40," + y, White(0.6), 4);
        }

        // The arrow from the file to the folder.
        Line(c, "M52,38 Q70,16 80,42", Amber, 6);
        // Arrowhead placed at the end of the curve drawn just above it.
        Fill(c, "M84,50 L85.3,38.4 L74.3,43.4 Z", AmberDeep);

        // The folder, back and front.
        Fill(c, "M54,58 Q54,54 58,54 L69,54 L73,58 L90,58 Q94,58 94,62 L94,86 Q94,90 90,90 L58,90 Q54,90 54,86 Z", AmberDeep);
        Fill(c, "M54,67 Q54,64 57,64 L91,64 Q94,64 94,67 L94,86 Q94,90 90,90 L58,90 Q54,90 54,86 Z", Amber);
        return c;
    }

    internal static Canvas ArtQueue()
    {
        // What you wait on: the lined-up jobs, two under way, under a gold moon.
        var c = New();
        // Three track bars, 14 tall and centred on each y.
        double[] ys = { 40, 60, 80 };
        for (var i = 0; i < 3; i++)
        {
            Box(c, 6, ys[i] - 7, 72, 14, 7, Deep);
        }

        // Progress fills drawn over the first two tracks: the first covers 48 of 72, the second
        // 22.
        Box(c, 6, 33, 48, 14, 7, Teal);
        Box(c, 6, 53, 22, 14, 7, Sky);
        // A moon with three small dots around it, all in the amber brushes.
        Moon(c, 78, 22, 15, Amber);
        Dot(c, 50, 12, 2.4, Amber);
        Dot(c, 58, 26, 1.8, Amber);
        Dot(c, 94, 46, 1.8, Amber);
        return c;
    }

    internal static Canvas ArtChecked()
    {
        // Checked: the document and, round on its corner, a check.
        var c = New();
        Fill(c, "M20,8 L56,8 L72,24 L72,82 Q72,88 66,88 L26,88 Q20,88 20,82 Z", Sky);
        Fill(c, "M56,8 L56,24 L72,24 Z", White(0.5));
        // Each pair is a line's y and its end x, so the three lines get shorter going down.
        foreach (var (y, w) in new[] { (36.0, 62.0), (46.0, 58.0), (56.0, 50.0) })
        {
            Line(c, "M30," + y + " L" + w + "," + y, White(0.6), 4);
        }

        // A ringed badge with a tick on it.
        Dot(c, 72, 72, 21, White(0.95));
        // The teal disc of radius 17 on the white one of radius 21 leaves a 4-pixel light rim.
        Dot(c, 72, 72, 17, Teal);
        // Tick box 24 wide starting at 60 spans 60..84, centred on the badge at 72.
        Tick(c, 60, 60, 24, White(1), 4.5);
        return c;
    }

    internal static Canvas ArtSound()
    {
        // Sound: a speaker and three waves.
        var c = New();
        // Speaker cone; the Deep box drawn next covers its rectangular back.
        Fill(c, "M8,38 Q8,36 10,36 L26,36 L46,18 L46,82 L26,64 L10,64 Q8,64 8,62 Z", Sky);
        Box(c, 8, 36, 18, 28, 3, Deep);
        Line(c, "M58,38 Q66,50 58,62", Teal, 6);
        // The waves fade with distance from the speaker: full, 0.8, then 0.55 opacity.
        Line(c, "M68,28 Q82,50 68,72", Teal, 6).Opacity = 0.8;
        Line(c, "M78,18 Q98,50 78,82", Teal, 6).Opacity = 0.55;
        return c;
    }

    /// <summary>
    /// The speaker with a gold badge on its corner: a swap mark when swap is
    /// set, otherwise a plus.
    /// </summary>
    internal static Canvas ArtSoundNew(bool swap)
    {
        // Starts from the plain speaker; the badge at (76, 76) is drawn over the lower ends of the
        // outer waves.
        var c = ArtSound();
        Dot(c, 76, 76, 23, White(0.95));
        Dot(c, 76, 76, 19, Amber);
        if (swap)
        {
            // Two arrows: one pointing right on the upper line, one pointing left on the lower
            // line.
            Line(c, "M65,70 L85,70 M80,65 L85,70 L80,75", White(1), 3.6);
            Line(c, "M87,82 L67,82 M72,77 L67,82 L72,87", White(1), 3.6);
        }
        else
        {
            // A vertical and a horizontal bar crossing at the badge centre.
            Line(c, "M76,65 L76,87", White(1), 5.5);
            Line(c, "M65,76 L87,76", White(1), 5.5);
        }

        return c;
    }

    /// <summary>
    /// The pins are drawn before the chip body so the body covers their inner ends; the body spans
    /// 56..94 on both axes.
    /// </summary>
    internal static Canvas ArtPicture()
    {
        // Video: a picture, and a chip with its pins.
        var c = New();
        Box(c, 4, 12, 78, 56, 8, Deep);
        Box(c, 10, 18, 66, 44, 4, Sky);
        Dot(c, 62, 30, 6, Amber);
        // Hills across the picture's lower edge, over the sky box.
        Fill(c, "M10,62 L10,56 L30,36 L42,50 L52,40 L76,62 Z", Grad("#2DD4BF", "#1D4ED8"));
        foreach (var y in new[] { 62.0, 70, 78 })
        {
            Box(c, 52, y, 6, 3, 1.5, AmberDeep);
            Box(c, 92, y, 6, 3, 1.5, AmberDeep);
        }

        foreach (var x in new[] { 64.0, 72, 80 })
        {
            Box(c, x, 50, 3, 6, 1.5, AmberDeep);
            Box(c, x, 92, 3, 6, 1.5, AmberDeep);
        }

        // The chip's body and its core.
        Box(c, 56, 54, 38, 38, 7, AmberDeep);
        // Lighter inner square, inset 8 on each side of the body.
        Box(c, 64, 62, 22, 22, 4, Amber);
        return c;
    }

    internal static Canvas ArtDisc()
    {
        // Whole disc: the disc, and the file it becomes.
        var c = New();
        // Disc, a faint groove ring, a hub and a centre hole, stacked from largest to smallest.
        Dot(c, 36, 40, 30, Sky);
        Ring(c, 36, 40, 20, 20, White(0.18), 2);
        Dot(c, 36, 40, 11, White(0.4));
        Dot(c, 36, 40, 5, Deep);
        // A short arc across the upper left of the disc.
        Line(c, "M16,28 A23,23 0 0 1 32,18", White(0.6), 4);
        Fill(c, "M58,42 L82,42 L94,54 L94,90 Q94,94 90,94 L62,94 Q58,94 58,90 Z", Teal);
        Fill(c, "M82,42 L82,54 L94,54 Z", White(0.5));

        // A film frame on the file.
        Box(c, 64, 62, 24, 22, 3, White(0.3));
        // Integer values here convert to double for Box; they place the frame's holes along its
        // top and bottom.
        foreach (var x in new[] { 66, 73, 80 })
        {
            Box(c, x, 64, 4, 3, 1, White(0.75));
            Box(c, x, 79, 4, 3, 1, White(0.75));
        }

        // A curved stroke from under the disc toward the file, ending at the arrowhead drawn next.
        Line(c, "M24,76 Q28,90 46,88", Amber, 5);
        Fill(c, "M54,88 L44,81 L44,95 Z", AmberDeep);
        return c;
    }

    internal static Canvas ArtSubs()
    {
        // Closed captions: the TV, and the caption bar running along its foot.
        var c = New();
        // TV body, screen, two caption bars, then stand and base.
        Box(c, 4, 10, 82, 60, 8, Deep);
        Box(c, 10, 16, 70, 48, 4, Grad("#1E40AF", "#312E81"));
        Box(c, 22, 44, 46, 6, 3, White(0.95));
        Box(c, 30, 54, 30, 6, 3, Amber);
        Fill(c, "M38,70 L52,70 L55,80 L35,80 Z", Deep);
        Box(c, 26, 80, 38, 5, 2.5, Deep);

        // A pencil.
        Fill(c, "M62,82 L86,58 L94,66 L70,90 Z", Amber);
        // Pointed end of the pencil body, at its lower left.
        Fill(c, "M62,82 L70,90 L57,95 Z", AmberDeep);
        // Teal cap on the pencil's upper end.
        Fill(c, "M86,58 L89,55 Q92,52 95,55 L97,57 Q100,60 97,63 L94,66 Z", Teal);
        return c;
    }

    internal static Canvas ArtNight()
    {
        // The night run: a clock face and a gold moon.
        var c = New();
        // Teal rim with a lighter face of radius 28 inside it.
        Dot(c, 42, 56, 36, Teal);
        Dot(c, 42, 56, 28, White(0.92));

        // Four marks at distance 23 from the centre (42, 56): above, right, below and left.
        foreach (var (x, y) in new[] { (42.0, 33.0), (65.0, 56.0), (42.0, 79.0), (19.0, 56.0) })
        {
            // A gradient with the same colour at both stops, giving a flat fill.
            Dot(c, x, y, 2.4, Grad("#6366F1", "#6366F1"));
        }

        // Two hands from the hub, one straight up and one to the lower right.
        Line(c, "M42,56 L42,38", Deep, 5);
        Line(c, "M42,56 L55,64", Deep, 5);
        Dot(c, 42, 56, 4, Deep);             // the hub, where the hands meet
        Moon(c, 82, 20, 14, Amber);
        Dot(c, 64, 8, 2.2, Amber);
        Dot(c, 96, 40, 1.8, Amber);
        return c;
    }

    internal static Canvas ArtShield()
    {
        // A shield with a tick on it.
        var c = New();
        // Shield outline; its left half is then overlaid with translucent white for a two-tone
        // face.
        Fill(c, "M50,6 L86,19 L86,46 Q86,75 50,94 Q14,75 14,46 L14,19 Z", Sky);
        Fill(c, "M50,6 L50,94 Q14,75 14,46 L14,19 Z", White(0.14));
        // A 48-wide tick box at (26, 24) is centred at (50, 48) on the shield.
        Tick(c, 26, 24, 48, White(1), 8);
        return c;
    }

    internal static Canvas ArtGlobe()
    {
        // A globe and a speech bubble.
        var c = New();
        Dot(c, 40, 56, 34, Teal);
        // A narrow ellipse (rx 15, ry 34) acts as a meridian, with the equator and two curved
        // parallels after it.
        Ring(c, 40, 56, 15, 34, White(0.55), 3);
        Line(c, "M6,56 L74,56", White(0.55), 3);
        Line(c, "M12,38 Q40,47 68,38", White(0.45), 3);
        Line(c, "M12,74 Q40,65 68,74", White(0.45), 3);
        // Speech bubble with a tail at its lower left, drawn over the globe's upper right.
        Fill(c, "M60,6 L92,6 Q98,6 98,12 L98,34 Q98,40 92,40 L78,40 L66,51 L68,40 L60,40 Q54,40 54,34 L54,12 Q54,6 60,6 Z", Amber);
        Line(c, "M62,17 L90,17", White(0.95), 4);
        Line(c, "M62,28 L82,28", White(0.95), 4);
        return c;
    }

    internal static Canvas ArtTv()
    {
        // A TV showing two switches, one of them on.
        var c = New();
        Box(c, 4, 10, 92, 60, 8, Deep);
        Box(c, 10, 16, 80, 48, 4, Sky);
        // The first switch is teal with its knob on the right; the second is dim with its knob on
        // the left.
        Box(c, 18, 24, 30, 14, 7, Teal);
        Dot(c, 41, 31, 5, White(1));
        Box(c, 18, 44, 30, 14, 7, White(0.3));
        Dot(c, 25, 51, 5, White(1));
        // Label bars beside each switch, brighter for the first.
        Box(c, 56, 28, 26, 6, 3, White(0.85));
        Box(c, 56, 48, 20, 6, 3, White(0.5));
        Fill(c, "M40,70 L60,70 L64,82 L36,82 Z", Deep);
        Box(c, 26, 82, 48, 5, 2.5, Deep);
        return c;
    }

    internal static Canvas ArtChapters()
    {
        // Chapters: film reel with chapter marks (bookmark), gold on theme.
        var c = New();
        // Strip body, then three frames of unequal width.
        Box(c, 4, 50, 92, 26, 8, Deep);
        Box(c, 9, 55, 26, 16, 4, Sky);
        Box(c, 38, 55, 31, 16, 4, Teal);
        Box(c, 72, 55, 19, 16, 4, Sky);
        // For bx = 29 the ribbon spans 29..43 with its notch at 36. The stem at 34.5, 3 wide, is
        // centred on that same 36.
        foreach (var bx in new[] { 29.0, 62 })
        {
            Box(c, bx + 5.5, 38, 3, 14, 1.5, AmberDeep);
            Fill(c, "M" + bx + ",14 L" + (bx + 14) + ",14 L" + (bx + 14) + ",38 L" + (bx + 7) + ",32 L" + bx + ",38 Z", Amber);
        }

        Box(c, 10, 84, 36, 5, 2.5, White(0.5));
        Box(c, 54, 84, 22, 5, 2.5, White(0.32));
        return c;
    }

    internal static Canvas ArtConcert()
    {
        // Concert: film strip under a music note, gold on theme.
        var c = New();
        Box(c, 4, 60, 92, 24, 8, Deep);
        Box(c, 9, 65, 24, 14, 4, Sky);
        Box(c, 36, 65, 31, 14, 4, Teal);
        Box(c, 70, 65, 21, 14, 4, Sky);
        // The beam joining the two stems at their tops.
        Fill(c, "M41,15 L81,7 L81,16 L41,24 Z", AmberDeep);
        Box(c, 41, 15, 5, 31, 2.5, AmberDeep);
        Box(c, 76, 7, 5, 31, 2.5, AmberDeep);
        // Each note head is an ellipse made of two arcs tilted by -20 degrees, ending where each
        // stem's foot is.
        Fill(c, "M26.6,50.4 A10,7.5 -20 1 1 45.4,43.6 A10,7.5 -20 1 1 26.6,50.4 Z", Amber);
        Fill(c, "M61.6,42.4 A10,7.5 -20 1 1 80.4,35.6 A10,7.5 -20 1 1 61.6,42.4 Z", Amber);
        Box(c, 10, 89, 36, 5, 2.5, White(0.5));
        Box(c, 54, 89, 22, 5, 2.5, White(0.32));
        return c;
    }

    internal static Canvas ArtLang()
    {
        // Language: globe with parallels/meridians and a speech bubble, gold on theme.
        var c = New();
        Dot(c, 40, 56, 34, Sky);
        // Meridian ellipse plus a vertical axis and two straight parallels.
        Ring(c, 40, 56, 15, 34, White(0.45), 3.5);
        Line(c, "M40,22 L40,90", White(0.45), 3.5);
        Line(c, "M8,46 L72,46", White(0.45), 3.5);
        Line(c, "M8,66 L72,66", White(0.45), 3.5);
        // Bubble with arc corners of radius 6 and a tail at its lower left.
        Fill(c, "M58,6 L92,6 A6,6 0 0 1 98,12 L98,36 A6,6 0 0 1 92,42 L74,42 L64,52 L66,42 L58,42 A6,6 0 0 1 52,36 L52,12 A6,6 0 0 1 58,6 Z", Amber);
        Box(c, 60, 15, 30, 5, 2.5, White(0.95));
        Box(c, 60, 27, 20, 5, 2.5, White(0.75));
        return c;
    }

    internal static Canvas ArtTvFind()
    {
        // Finding TV shows: a screen with a picture, and a signal above it.
        var c = New();
        Box(c, 4, 32, 70, 46, 7, Deep);
        Box(c, 9, 37, 60, 36, 3, Sky);
        // Hills across the bottom of the screen.
        Fill(c, "M9,73 L9,64 L26,50 L38,60 L48,53 L69,70 L69,73 Z", Grad("#2DD4BF", "#1D4ED8"));
        Fill(c, "M31,78 L47,78 L50,88 L28,88 Z", Deep);
        Box(c, 18, 88, 42, 5, 2.5, Deep);
        Dot(c, 77, 24, 5, Amber);
        // Two arcs around the dot at (77, 24), of radius 11 and 20.
        Line(c, "M77,13 A11,11 0 0 1 88,24", Amber, 5);
        Line(c, "M77,4 A20,20 0 0 1 97,24", AmberDeep, 5);
        return c;
    }

    internal static Canvas ArtScreen()
    {
        // Looking for a playing version: the TV screen with a picture and scan corners.
        var c = New();
        Box(c, 4, 12, 92, 64, 9, Deep);
        Box(c, 10, 18, 80, 52, 4, Sky);

        // The picture: a gold sun over the hills.
        Dot(c, 70, 31, 6, Amber);
        Fill(c, "M10,70 L10,60 L32,40 L46,54 L58,44 L90,68 L90,70 Z", Grad("#2DD4BF", "#1D4ED8"));

        // Four scan corners across the screen.
        foreach (var cd in new[] { "M16,31 L16,24 L23,24", "M77,24 L84,24 L84,31", "M16,57 L16,64 L23,64", "M84,57 L84,64 L77,64" })
        {
            Line(c, cd, White(0.95), 3.5);
        }

        Fill(c, "M41,76 L59,76 L63,86 L37,86 Z", Deep);
        Box(c, 26, 86, 48, 5, 2.5, Deep);
        return c;
    }

    internal static Canvas ArtFormat()
    {
        // Format step: a file with a picture and a strip on it.
        var c = New();
        // Page with a folded corner, then a picture box, a sun dot and hills on it.
        Fill(c, "M14,8 Q14,4 18,4 L64,4 L88,28 L88,90 Q88,96 82,96 L20,96 Q14,96 14,90 Z", Sky);
        Fill(c, "M64,4 L64,24 Q64,28 68,28 L88,28 Z", White(0.55));
        Box(c, 24, 38, 54, 20, 5, Grad("#2DD4BF", "#1D4ED8"));
        Dot(c, 66, 44, 3.5, Amber);
        Fill(c, "M24,58 L24,53 L36,44 L44,51 L50,47 L60,58 Z", Deep);
        Box(c, 24, 64, 54, 12, 4, Amber);
        // Six short bars across the amber strip, which spans 24..78.
        foreach (var x in new[] { 30.0, 38, 46, 54, 62, 70 })
        {
            Line(c, "M" + x + ",67 L" + x + ",73", White(0.75), 2.2);
        }

        Box(c, 24, 82, 34, 6, 3, White(0.9));
        Box(c, 62, 82, 16, 6, 3, White(0.55));
        return c;
    }

    internal static Canvas ArtFilm()
    {
        // Film step: a clapperboard.
        var c = New();
        // Board body; the dark band and its stripes cover its top 14 units.
        Box(c, 8, 42, 84, 50, 8, Sky);
        Fill(c, "M8,50 Q8,42 16,42 L84,42 Q92,42 92,50 L92,56 L8,56 Z", Deep);
        foreach (var x in new[] { 20.0, 40, 60, 80 })
        {
            // Slanted stripe per x, e.g. x = 20 gives the corners (20,42), (29,42), (22,56),
            // (13,56).
            Fill(c, "M" + x + ",42 L" + (x + 9) + ",42 L" + (x + 2) + ",56 L" + (x - 7) + ",56 Z", White(0.85));
        }

        // The slate, raised thirteen degrees about its hinge at (9,38).
        var slate = new Canvas { Width = 100, Height = 100, RenderTransform = new RotateTransform(-13, 9, 38) };
        // The slate's parts are drawn on their own canvas so the one rotation tilts all of them
        // together.
        Box(slate, 8, 24, 84, 14, 4, Deep);
        foreach (var x in new[] { 20.0, 40, 60, 80 })
        {
            Fill(slate, "M" + x + ",24 L" + (x + 9) + ",24 L" + (x + 2) + ",38 L" + (x - 7) + ",38 Z", Amber);
        }

        // Added after the body, so the tilted slate paints over it.
        c.Children.Add(slate);
        Box(c, 20, 66, 38, 6, 3, White(0.55));
        Box(c, 20, 78, 26, 6, 3, White(0.35));
        return c;
    }

    /// <summary>
    /// The "?" glyph as a 20 by 20 canvas, drawn in the given ink.
    /// </summary>
    internal static Canvas ArtAsk(Brush ink)
    {
        var c = new Canvas { Width = 20, Height = 20 };
        c.Children.Add(new Path
        {
            Data = Geometry.Parse("M6.4,7.6 Q6.4,3.6 10,3.6 Q13.6,3.6 13.6,7.1 Q13.6,9.4 11.4,10.6 Q10.2,11.3 10.2,12.6"),
            Stroke = ink, StrokeThickness = 2.4,
            StrokeStartLineCap = PenLineCap.Round, StrokeEndLineCap = PenLineCap.Round,
            StrokeLineJoin = PenLineJoin.Round
        });
        // The dot sits below the open end of the curve.
        Dot(c, 10.2, 16.4, 1.6, ink);
        return c;
    }

    /// <summary>
    /// Shared by every row and card builder and reassigned by each Show. Until the first Show they
    /// are transparent, so builders called before it draw no fill or border.
    /// </summary>
    static Brush card = Brushes.Transparent, cardLine = Brushes.Transparent, chip = Brushes.Transparent;

    /// <summary>
    /// Two columns: a fixed 116 for the badge and stem, and the rest for the text. The label comes
    /// from Words.T with the key help.step and n.
    /// </summary>
    internal static UIElement StepRow(int n, Canvas art, string title, string text, bool last)
    {
        var grid = new Grid();
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(116) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

        // A 96 square badge; its Viewbox shrinks the 100-unit art canvas to 72.
        var badge = new Border
        {
            Background = card, BorderBrush = cardLine, BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(14), Width = 96, Height = 96,
            HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top,
            Child = new Viewbox { Width = 72, Height = 72, Child = art }
        };

        // The badge takes an auto row; the star row below it stretches to whatever height the text
        // column gives the grid.
        var artCol = new Grid();
        artCol.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        artCol.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
        artCol.Children.Add(badge);
        if (!last)
        {
            // The connector between steps. It hangs from the badge, not from
            // the text: the badge is fixed at 96, and a step's text can run to
            // three or four lines. MinHeight rather than Height, so it reaches
            // the text's foot instead of stopping half way when a step is short.
            var stem = new Rectangle
            {
                Width = 2, Fill = cardLine, HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(47, 8, 0, 8), MinHeight = 14
            };
            // Placed in the star row. A left margin of 47 plus half the 2 width puts the line's
            // centre at 48, the middle of the 96-wide badge.
            Grid.SetRow(stem, 1);
            artCol.Children.Add(stem);
        }

        grid.Children.Add(artCol);

        // The 22 bottom gap is omitted after the last step, which also has no stem.
        var step = new StackPanel { Margin = new Thickness(4, 4, 0, last ? 0 : 22) };
        step.Children.Add(new TextBlock
        {
            Text = Words.T("help.step", n), FontSize = 12, FontWeight = FontWeights.Bold,
            Foreground = R("Info")
        });
        step.Children.Add(new TextBlock
        {
            Text = title, Margin = new Thickness(0, 6, 0, 0), FontSize = 17,
            FontWeight = FontWeights.SemiBold, Foreground = R("Text")
        });
        step.Children.Add(new TextBlock
        {
            Text = text, Margin = new Thickness(0, 8, 0, 0), Foreground = R("Text2"),
            FontSize = 13.5, TextWrapping = TextWrapping.Wrap, LineHeight = 21
        });
        Grid.SetColumn(step, 1);
        grid.Children.Add(step);
        return grid;
    }

    /// <summary>
    /// Art on the left at 76 square, then title, optional code chip and body text. codes must not
    /// be null, since its Length is read.
    /// </summary>
    internal static UIElement FeatureCard(Canvas art, string title, string codes, string text)
    {
        var outer = new Border
        {
            Background = card, BorderBrush = cardLine, BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(10), Padding = new Thickness(20, 20, 22, 20),
            Margin = new Thickness(0, 0, 0, 16)
        };
        var grid = new Grid();
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        grid.Children.Add(new Viewbox
        {
            Width = 76, Height = 76, Child = art, VerticalAlignment = VerticalAlignment.Top,
            Margin = new Thickness(0, 2, 18, 0)
        });

        var col = new StackPanel();
        col.Children.Add(new TextBlock
        {
            Text = title, FontSize = 16, FontWeight = FontWeights.SemiBold, Foreground = R("Text"),
            TextWrapping = TextWrapping.Wrap
        });
        // An empty string skips the chip entirely instead of drawing an empty pill.
        if (codes.Length > 0)
        {
            col.Children.Add(CodeChip(codes));
        }

        col.Children.Add(new TextBlock
        {
            Text = text, Margin = new Thickness(0, 10, 0, 0), Foreground = R("Text2"),
            FontSize = 13, TextWrapping = TextWrapping.Wrap, LineHeight = 20
        });
        Grid.SetColumn(col, 1);
        grid.Children.Add(col);
        outer.Child = grid;
        return outer;
    }

    /// <summary>
    /// Fixed left-to-right, so a sequence such as one with → keeps its reading order under a
    /// right-to-left window.
    /// </summary>
    internal static UIElement CodeChip(string text)
    {
        var pill = new Border
        {
            CornerRadius = new CornerRadius(4), Padding = new Thickness(8, 2, 8, 3),
            Margin = new Thickness(0, 8, 0, 0), Background = chip,
            HorizontalAlignment = HorizontalAlignment.Left
        };
        pill.Child = new TextBlock
        {
            Text = text, FontSize = 12, FontWeight = FontWeights.SemiBold,
            Foreground = R("Text2"), FlowDirection = FlowDirection.LeftToRight
        };
        return pill;
    }

    /// <summary>
    /// The 34 top margin separates the heading from the last step above it.
    /// </summary>
    internal static UIElement SectionTitle(string title)
    {
        var sp = new StackPanel { Margin = new Thickness(0, 34, 0, 4) };
        sp.Children.Add(new TextBlock
        {
            Text = title, FontSize = 17, FontWeight = FontWeights.Bold, Foreground = R("Text")
        });
        return sp;
    }

    /// <summary>
    /// A card with a small round mark at the left and wrapping text in the star column.
    /// </summary>
    internal static UIElement TipCard(string text)
    {
        var box = new Border
        {
            Background = card, BorderBrush = cardLine,
            BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(8),
            Padding = new Thickness(16, 12, 16, 12), Margin = new Thickness(0, 12, 0, 0)
        };
        var grid = new Grid();
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        // The mark is an 18 square: a translucent disc filling it, with a small dot above a short
        // vertical bar, all in the Info brush and fixed left-to-right.
        var mark = new Grid
        {
            Width = 18, Height = 18, VerticalAlignment = VerticalAlignment.Top,
            Margin = new Thickness(0, 1, 12, 0), FlowDirection = FlowDirection.LeftToRight
        };
        mark.Children.Add(new Ellipse { Fill = R("Info"), Opacity = 0.2 });
        mark.Children.Add(new Path
        {
            Data = new EllipseGeometry(new Point(9, 5.4), 1.3, 1.3), Fill = R("Info")
        });
        mark.Children.Add(new Path
        {
            Data = Geometry.Parse("M9,8.6 L9,13.4"), Stroke = R("Info"), StrokeThickness = 2,
            StrokeStartLineCap = PenLineCap.Round, StrokeEndLineCap = PenLineCap.Round
        });
        grid.Children.Add(mark);
        var tb = new TextBlock
        {
            Text = text, Foreground = R("Text2"), FontSize = 13, TextWrapping = TextWrapping.Wrap,
            LineHeight = 19
        };
        Grid.SetColumn(tb, 1);
        grid.Children.Add(tb);
        box.Child = grid;
        return box;
    }
}
