using System;
using System.Diagnostics;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using SolleBex.Core;
using Path = System.Windows.Shapes.Path;

namespace SolleBex.Ui {

  /// <summary>The machine's state, always in view: a ring per resource (CPU, GPU, memory, disk) with its name and a
  /// detail line, and an advice panel that can be closed or open Task Manager.</summary>
  public sealed class SysBar : Border {
    /// <summary>
    /// Ring is the ring's box and Thick its stroke. WordsMax caps a meter's text column, and
    /// CpuLine measures against it, so a line that passes is never cut by the ellipsis.
    /// </summary>
    const double Ring = 44, Thick = 5, WordsMax = 240;

    readonly Meter cpu, gpu, mem, disk;
    readonly Border advice;
    readonly Button tasks;
    readonly Button close;
    SysSample last;                         // kept for a language switch: Relabel redraws what is on screen
    (long Free, long Total)? room;
    bool working;
    GpuLoad.Reading lastGpu;
    string gpuName;
    bool gpuWorking;

    // The chip's name and maker, read once: it does not change while the program runs.
    static readonly (string Chip, string Maker) Processor = ChipName();

    static Brush R(string k) => (Brush)Application.Current.Resources[k];

    /// <summary>Fired with the advice closed from the bar.</summary>
    public event Action AdviceClosed;

    readonly TextBlock adviceTitle = new TextBlock { FontSize = 13.5, FontWeight = FontWeights.SemiBold, TextWrapping = TextWrapping.Wrap };
    readonly TextBlock adviceText = new TextBlock { FontSize = 12.5, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 3, 0, 0), LineHeight = 18 };
    string where = "";

    public SysBar() {
      Background = R("Panel");
      BorderBrush = R("Line");
      BorderThickness = new Thickness(1);
      CornerRadius = new CornerRadius(10);
      Padding = new Thickness(20, 10, 16, 10);
      SetResourceReference(BackgroundProperty,  "Panel");    // follows a theme switch
      SetResourceReference(BorderBrushProperty, "Line");

      var g = new Grid();
      g.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
      g.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });   // the advice opens a row of its own when it does not fit
      // The four rings take sized columns in the order cpu, gpu, mem, disk. The fifth, star-sized
      // column holds the advice while it shares their row, and Place spans all five when it drops
      // below.
      for (int i = 0; i < 4; i++) g.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
      g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

      cpu = Make(g, 0, "RingCpu");
      gpu = Make(g, 1, "RingGpu");
      mem = Make(g, 2, "RingMem");
      disk = Make(g, 3, "RingDisk");
      gpu.Root.Visibility = Visibility.Collapsed;            // no card, no GPU ring

      tasks = new Button { Style = (Style)Application.Current.Resources["Btn"], Padding = new Thickness(14, 6, 14, 6), FontSize = 13,
        VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(14, 0, 0, 0) };
      // The start goes through the shell rather than .NET's default direct start. If it fails, the
      // bar stays as it was and nothing is shown.
      tasks.Click += (_, _) => { try { Process.Start(new ProcessStartInfo("taskmgr.exe") { UseShellExecute = true }); } catch { } };

      close = new Button { Style = (Style)Application.Current.Resources["IconBtnS"],
        Content = "\uE711", VerticalAlignment = VerticalAlignment.Center,   // Cancel glyph
        Margin = new Thickness(8, 0, 0, 0) };
      // AdviceClosed fires only from this button; a call to Unadvise from code closes the panel
      // silently.
      close.Click += (_, _) => { Unadvise(); AdviceClosed?.Invoke(); };

      // the advice sits at the end of the bar's row while there is room for it, and in a row of its own under the
      // rings once it stops fitting (see Place)
      var words = new StackPanel { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(12, 0, 0, 0), MaxWidth = 560 };
      adviceTitle.SetResourceReference(TextBlock.ForegroundProperty, "Text");
      adviceText.SetResourceReference(TextBlock.ForegroundProperty, "Text2");
      words.Children.Add(adviceTitle);
      words.Children.Add(adviceText);

      var line = new DockPanel { LastChildFill = true };
      var gauge = Gauge();
      DockPanel.SetDock(gauge, Dock.Left);  line.Children.Add(gauge);
      // Docking order counts. Close, added first, takes the far right edge and tasks sits left of
      // it; words, added last, fills what the gauge and buttons leave.
      DockPanel.SetDock(close, Dock.Right); line.Children.Add(close);
      DockPanel.SetDock(tasks, Dock.Right); line.Children.Add(tasks);
      line.Children.Add(words);
      advice = new Border { Child = line, CornerRadius = new CornerRadius(9), BorderThickness = new Thickness(1),
        Padding = new Thickness(12, 8, 8, 8), HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center,
        Margin = new Thickness(12, 0, 0, 0), Visibility = Visibility.Collapsed };
      advice.SetResourceReference(BackgroundProperty,  "AdviceBg");
      advice.SetResourceReference(BorderBrushProperty, "AdviceLine");
      g.Children.Add(advice);

      Child = g;
      // This first Place runs with ActualWidth 0 and keeps the advice in the rings' row; the real
      // placement follows the first SizeChanged.
      Place();
      SizeChanged += (_, _) => Place();
      // Relabel also sets every tooltip and gives the disk ring its no-reading state, so the bar
      // reads right before the first sample.
      Relabel();
    }

    Meter Make(Grid g, int col, string tint) {
      var m = new Meter { Tint = tint };

      var ring = new Grid { Width = Ring, Height = Ring, VerticalAlignment = VerticalAlignment.Center };
      var track = new Ellipse { StrokeThickness = Thick, Margin = new Thickness(Thick / 2) };   // the theme's off-state line
      track.SetResourceReference(Shape.StrokeProperty, "Chip");
      ring.Children.Add(track);
      ring.Children.Add(m.Arc);
      m.Pct.SetResourceReference(TextBlock.ForegroundProperty, "Text");
      ring.Children.Add(m.Pct);
      m.Root.Children.Add(ring);

      var words = new StackPanel { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(12, 0, 0, 0), MinWidth = 150, MaxWidth = WordsMax };
      m.Name.SetResourceReference(TextBlock.ForegroundProperty, "Text");
      m.Line.SetResourceReference(TextBlock.ForegroundProperty, "Text2");
      words.Children.Add(m.Name);
      words.Children.Add(m.Line);
      m.Root.Children.Add(words);

      Grid.SetColumn(m.Root, col);
      // A meter's width follows its text, and that changes the room left for the advice.
      m.Root.SizeChanged += (_, _) => Place();
      g.Children.Add(m.Root);

      Fill(m, -1);    // nothing read yet: no arc, the grey ring is the track
      return m;
    }

    static void Fill(Meter m, double pct) {
      bool has = pct >= 0;                     // below 0 is no reading, not an empty ring
      double p = Math.Clamp(pct, 0, 100);
      // The colour follows the clamped value: 90 and over is Hot, 75 up to 90 is Warn, and
      // anything lower uses the meter's own tint. A reading above 100 draws as 100.
      m.Arc.SetResourceReference(Shape.StrokeProperty, p >= 90 ? "Hot" : p >= 75 ? "Warn" : m.Tint);
      m.Pct.Text = has ? Math.Round(p).ToString(CultureInfo.InvariantCulture) + "%" : "-";

      // With Ring 44 and Thick 5, r = 19.5 and c = 22, so the arc starts at the top, at (22, 2.5).
      const double r = Ring / 2 - Thick / 2, c = Ring / 2;
      // Below 0.5 the label rounds to 0%, so no arc is drawn.
      if (!has || p < 0.5) { m.Arc.Data = Geometry.Empty; return; }
      // From 99.5 the label reads 100%, and an arc whose end meets its start would draw nothing,
      // so a full ellipse is drawn instead.
      if (p >= 99.5) { m.Arc.Data = new EllipseGeometry(new Point(c, c), r, r); return; }
      // The arc runs clockwise from twelve o'clock: p = 25 gives a = π/2 and ends at (41.5, 22).
      // Past 50 the large-arc flag is set.
      double a = p / 100 * 2 * Math.PI;
      var fig = new PathFigure { StartPoint = new Point(c, c - r), IsClosed = false };
      fig.Segments.Add(new ArcSegment(new Point(c + r * Math.Sin(a), c - r * Math.Cos(a)), new Size(r, r),
        0, p > 50, SweepDirection.Clockwise, true));
      var geo = new PathGeometry(new[] { fig });
      geo.Freeze();
      m.Arc.Data = geo;
    }

    public void Show(SysSample s, bool atWork) {
      last = s; working = atWork;
      Fill(cpu, s.Cpu);
      Fill(mem, s.Mem);
      // A share of 0.5 or more rounds to at least 1. For example, Cpu 62.4 and CpuWork 40.2 give
      // 40 and 22. Max keeps the rest at 0 when the share reads above the total.
      cpu.Line.Text = atWork && s.CpuWork >= 0.5                     // the conversion's share of the load, and the rest
        ? Words.T("sys.cpuWork", Math.Round(s.CpuWork), Math.Max(0, Math.Round(s.Cpu - s.CpuWork)))
        : CpuLine(s.Cores);
      mem.Line.Text = Words.T("sys.memOf", Gb(s.MemUsed), Gb(s.MemTotal));
    }

    /// <summary>"AMD · 16 cores": the chip's own name where it fits the column, else its maker, else the cores alone.
    /// Under Hebrew the separator opens with the right-to-left mark.</summary>
    string CpuLine(int cores) {
      string tail = Words.T("sys.cores", cores);
      string gap = Words.He ? "\u200F · " : " · ";
      foreach (var line in new[] {
          Processor.Chip.Length > 0 ? Processor.Chip + gap + tail : null,
          Processor.Maker.Length > 0 && Processor.Maker != Processor.Chip ? Processor.Maker + gap + tail : null }) {
        // The candidates are tried in order, chip name first and then maker. The first that fits
        // WordsMax in the detail line's own font wins.
        if (line != null && TextWidth(cpu.Line, line) <= WordsMax) return line;
      }
      return tail;
    }

    /// <summary>Pixel width of the string set in the label's typeface and size.</summary>
    static double TextWidth(TextBlock tb, string s)
      => new FormattedText(s, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
           new Typeface(tb.FontFamily, tb.FontStyle, tb.FontWeight, tb.FontStretch), tb.FontSize, Brushes.Black, 1.0)
         .WidthIncludingTrailingWhitespace;

    /// <summary>The chip's name and maker, from the registry's processor name - "AMD Ryzen 9 8945HS",
    /// "12th Gen Intel(R) Core(TM) i7-1260P" - stripped of trademarks, generation, clock and filler words. An
    /// unreadable registry gives empty strings.</summary>
    static (string Chip, string Maker) ChipName() {
      try {
        using var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"HARDWARE\DESCRIPTION\System\CentralProcessor\0");
        string name = (key?.GetValue("ProcessorNameString") as string ?? "").Trim();
        // Order counts here. Trademarks go first, so "Intel(R) Core(TM)" becomes "Intel Core"
        // before the later patterns run. The generation pattern is anchored at the start, which
        // the earlier Trim makes the name's first word.
        name = Regex.Replace(name, @"\((R|TM)\)", "", RegexOptions.IgnoreCase);
        name = Regex.Replace(name, @"^\d+(st|nd|rd|th) Gen\s+", "", RegexOptions.IgnoreCase);
        name = Regex.Replace(name, @"\s*@\s*[\d.]+\s*GHz", "", RegexOptions.IgnoreCase);
        // For example, "AMD Ryzen 7 5800X 8-Core Processor" loses "8-Core" and "Processor", and
        // once the spaces are folded it reads "AMD Ryzen 7 5800X".
        name = Regex.Replace(name, @"\s+(with|w/)\s+Radeon.*$|\b\d+-Core\b|\bProcessor\b|\bCPU\b", "", RegexOptions.IgnoreCase);
        name = Regex.Replace(name, @"\s+", " ").Trim(' ', '-');
        if (name.Length == 0) return ("", "");
        // AMD is checked as a prefix and Intel anywhere in the name; any other maker is taken as
        // the first word.
        string maker = name.StartsWith("AMD", StringComparison.OrdinalIgnoreCase) ? "AMD"
          : name.Contains("Intel", StringComparison.OrdinalIgnoreCase) ? "Intel"
          : name.Split(' ')[0];
        return (name, maker);
      } catch {
        return ("", "");   // a chip that cannot be named keeps the cores, with no brand
      }
    }

    /// <summary>null hides the ring. name is the graphics card's name for the detail line; while converting, the line
    /// shows the conversion's share of the load and the rest of the total.</summary>
    public void ShowGpu(GpuLoad.Reading r, string name, bool atWork) {
      lastGpu = r; gpuName = name; gpuWorking = atWork;    // kept for a language switch
      var vis = r != null ? Visibility.Visible : Visibility.Collapsed;
      // Place runs only when the ring's visibility actually changes.
      if (gpu.Root.Visibility != vis) { gpu.Root.Visibility = vis; Place(); }       // a ring coming or going moves the advice
      if (r == null) return;
      Fill(gpu, r.Pct);
      gpu.Line.Text = atWork && r.Work >= 0.5
        ? Words.T("sys.cpuWork", Math.Round(r.Work), Math.Max(0, Math.Round(r.Pct - r.Work)))
        : name ?? Words.T("sys.noDisk");
    }

    /// <summary>Puts the advice at the end of the rings' row while at least 520 px are left there, else in its own
    /// row under them.</summary>
    void Place() {
      // Meter SizeChanged hooks are added while the meters are still being made. Until Child is
      // the grid, not all four meters exist.
      if (Child is not Grid) return;
      double rings = 0;
      foreach (var m in new[] { cpu, gpu, mem, disk })
        if (m.Root.Visibility == Visibility.Visible) rings += m.Root.ActualWidth + m.Root.Margin.Left + m.Root.Margin.Right;
      // Padding and the border are layout space the ring sum does not carry
      double need = ActualWidth - Padding.Left - Padding.Right - BorderThickness.Left - BorderThickness.Right - rings;
      // Before the first layout ActualWidth is 0, which would make need negative; this check keeps
      // the advice in the rings' row until there is a width.
      bool below = ActualWidth > 0 && need < 520;
      Grid.SetRow(advice, below ? 1 : 0);
      Grid.SetColumn(advice, below ? 0 : 4);
      Grid.SetColumnSpan(advice, below ? 5 : 1);
      advice.Margin = below ? new Thickness(0, 10, 0, 0) : new Thickness(12, 0, 0, 0);
      advice.HorizontalAlignment = below ? HorizontalAlignment.Center : HorizontalAlignment.Right;
    }

    /// <summary><paramref name="name"/> is the drive's own name - what the owner calls it, or its letter.</summary>
    public void ShowDisk(string name, (long Free, long Total)? space) {
      where = name;
      room = space;
      disk.Name.Text = Words.T("sys.disk", name);
      // A null space or a total of 0 gives no reading instead of a division by zero. For example,
      // a 512 GB total with 128 GB free gives 75%, drawn in Warn.
      if (space is { Total: > 0 } sp) {
        Fill(disk, 100.0 * (sp.Total - sp.Free) / sp.Total);
        disk.Line.Text = Words.T("sys.free", Room(sp.Free), Room(sp.Total));
      } else {
        Fill(disk, -1);
        disk.Line.Text = Words.T("sys.noDisk");
      }
    }

    public bool Advising => advice.Visibility == Visibility.Visible;

    public void Advise(string title, string text) {
      adviceTitle.Text = title;
      adviceText.Text = text;
      advice.Visibility = Visibility.Visible;
      Place();
    }
    /// <summary>
    /// Hiding needs no Place, because a collapsed advice takes no room in either row.
    /// </summary>
    public void Unadvise() => advice.Visibility = Visibility.Collapsed;

    public void Relabel() {
      cpu.Name.Text = Words.T("sys.cpu");
      gpu.Name.Text = Words.T("sys.gpu");
      mem.Name.Text = Words.T("sys.mem");
      tasks.Content = Words.T("sys.tasks");
      Tip.Set(cpu.Root,  "tip.sys.cpu");
      Tip.Set(gpu.Root,  "tip.sys.gpu");
      Tip.Set(mem.Root,  "tip.sys.mem");
      Tip.Set(disk.Root, "tip.sys.disk");
      Tip.Set(tasks, "tip.sys.tasks");
      Tip.Set(close, "tip.sys.close");
      if (last != null) Show(last, working);   // the detail lines follow the language too
      if (lastGpu != null) ShowGpu(lastGpu, gpuName, gpuWorking);
      ShowDisk(where, room);
    }

    static string Gb(long b) {
      // 1073741824 is 2^30. For example, 17179869184 bytes gives "16.0", and from 100 up the
      // decimal is dropped.
      double g = b / 1073741824.0;
      return g >= 100 ? Math.Round(g).ToString(CultureInfo.InvariantCulture) : g.ToString("0.0", CultureInfo.InvariantCulture);
    }

    /// <summary>A space figure: gigabytes, and from a terabyte terabytes. One decimal below a hundred gigabytes or ten
    /// terabytes, none above. Pinned left-to-right with marks on both sides.</summary>
    static string Room(long b) {
      string text;
      double n;
      // 1099511627776 is 2^40, and the two format cut-offs are 10 TB and 100 GB in bytes. For
      // example, 1.5 × 2^40 bytes reads "1.5 TB" and 500 × 2^30 reads "500 GB".
      if (b >= 1099511627776L) {
        n = b / 1099511627776.0;
        text = n.ToString(b >= 10995116277760L ? "0" : "0.0", CultureInfo.InvariantCulture) + " TB";
      } else {
        n = b / 1073741824.0;
        text = n.ToString(b >= 107374182400L ? "0" : "0.0", CultureInfo.InvariantCulture) + " GB";
      }
      return "\u200E" + text + "\u200E";
    }

    /// <summary>A small gauge icon for the advice: three coloured zones, a needle and its hub.</summary>
    static FrameworkElement Gauge() {
      var c = new Canvas { Width = 34, Height = 28, VerticalAlignment = VerticalAlignment.Center };
      Path P(string d, string brush) {
        var p = new Path { Data = Geometry.Parse(d) };
        p.SetResourceReference(Shape.FillProperty, brush);
        return p;
      }
      // The zones are a half ring between radius 9 and 14 around the hub at (17, 24). The Hot band
      // is added after Warn, so it is drawn over Warn's right end.
      c.Children.Add(P("M3,24 A14,14 0 0 1 17,10 L17,15 A9,9 0 0 0 8,24 Z",        "RingMem"));
      c.Children.Add(P("M17,10 A14,14 0 0 1 31,24 L26,24 A9,9 0 0 0 17,15 Z",      "Warn"));
      c.Children.Add(P("M27.6,13.6 A14,14 0 0 1 31,24 L26,24 A9,9 0 0 0 23.9,17.3 Z", "Hot"));
      c.Children.Add(P("M15.6,23.2 L26.2,15.2 L27.0,16.4 L18.4,25.2 Z",             "Text"));
      c.Children.Add(P("M14,24 A3,3 0 1 1 20,24 A3,3 0 1 1 14,24 Z",               "Text"));   // hub
      return c;
    }

    sealed class Meter {
      public readonly Path Arc;
      public readonly TextBlock Pct, Name, Line;
      public readonly StackPanel Root;
      public string Tint;   // the theme's colour for an unstressed ring
      public Meter() {
        Arc = new Path { StrokeThickness = Thick, StrokeStartLineCap = PenLineCap.Round, StrokeEndLineCap = PenLineCap.Round };
        Pct = new TextBlock { FontSize = 12.5, FontWeight = FontWeights.SemiBold, HorizontalAlignment = HorizontalAlignment.Center,
          VerticalAlignment = VerticalAlignment.Center, FlowDirection = FlowDirection.LeftToRight };   // the percentage is not mirrored under RTL
        Name = new TextBlock { FontSize = 13.5, FontWeight = FontWeights.SemiBold };
        Line = new TextBlock { FontSize = 12.5, Margin = new Thickness(0, 2, 0, 0), TextTrimming = TextTrimming.CharacterEllipsis };
        // a transparent background makes the whole panel hit-testable, so its tooltip does not drop over the gaps
        Root = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 34, 0), Background = Brushes.Transparent };
        Tint = "";
      }
    }
  }
}
