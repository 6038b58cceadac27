using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using SolleBex.Core;

namespace SolleBex.Ui;

/// <summary>
/// The small player: the film from one chapter's start, headed by its number and name, with the
/// chapter starts marked on the place bar. The player in Windows cannot read every film (DTS,
/// TrueHD, a disc), so ffmpeg first makes a playable part of a couple of minutes from the place
/// asked for; the next part is made when one ends, and a new one when the bar moves elsewhere.
/// </summary>
public static class ChapterPlay
{
    /// <summary>Screenshots: the place bar is shown moved on, as while seeking.</summary>
    public static bool ShotSeek;
    /// <summary>Screenshots: the window drawn dimmed under the player; the owner's own content when null.</summary>
    public static FrameworkElement? ShotUnder;

    // How much of the film one part holds, in seconds.
    const double Part = 120;
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    static Brush R(string k) => (Brush)Application.Current.Resources[k];
    static Style S(string k) => (Style)Application.Current.Resources[k];

    /// <summary>
    /// A chapter name as plain text: the direction marks and embeddings an edit may leave in it
    /// are taken out, and the ends trimmed.
    /// </summary>
    public static string Plain(string name) =>
        new string(name.Where(c => c is not ('\u200E' or '\u200F' or '\u061C') and not (>= '\u202A' and <= '\u202E') and not (>= '\u2066' and <= '\u2069')).ToArray()).Trim();

    /// <summary>
    /// Plays the film from <paramref name="at"/> in a window over the owner, until it is closed;
    /// then afterClose runs. n and title head it; starts are the chapter starts, in seconds.
    /// </summary>
    public static void Show(Window owner, FileFacts f, double at, int n, string title, IReadOnlyList<double> starts, Action? afterClose)
    {
        var w = new Window
        {
            Owner = owner, WindowStyle = WindowStyle.None, AllowsTransparency = true,
            Background = Brushes.Transparent, Width = 900, SizeToContent = SizeToContent.Height,
            WindowStartupLocation = WindowStartupLocation.CenterOwner, ResizeMode = ResizeMode.NoResize,
            ShowInTaskbar = false, FlowDirection = owner.FlowDirection, FontFamily = owner.FontFamily, FontSize = 15
        };
        var box = new Border
        {
            Background = R("Panel"), BorderBrush = R("Line"), BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(12), Padding = new Thickness(26, 22, 26, 22)
        };
        var dock = new DockPanel();
        box.Child = dock;
        w.Content = box;

        // The head: the chapter's number and name, and the close button.
        var head = new DockPanel { Margin = new Thickness(0, 0, 0, 14) };
        DockPanel.SetDock(head, Dock.Top);
        var close = Tip.Set(new Button { Content = Words.T("t.close"), Style = S("Btn"), MinWidth = 100 }, "tip.close");
        close.Click += (_, _) => w.Close();
        DockPanel.SetDock(close, Dock.Right);
        head.Children.Add(close);
        string name = Plain(title);
        head.Children.Add(new TextBlock
        {
            Text = Words.T("ed.c.n", n) + (name.Length > 0 ? "  ·  " + name : ""), FontSize = 19, FontWeight = FontWeights.Bold,
            Foreground = R("Text"), VerticalAlignment = VerticalAlignment.Center, TextTrimming = TextTrimming.CharacterEllipsis,
            FlowDirection = MbPick.Dir(name, owner.FlowDirection)
        });
        dock.Children.Add(head);

        // The foot: play or pause, the place bar with the chapter starts, the time.
        var foot = new DockPanel { Margin = new Thickness(0, 14, 0, 0), FlowDirection = FlowDirection.LeftToRight };
        DockPanel.SetDock(foot, Dock.Bottom);
        var play = new Button { Style = S("Btn"), MinWidth = 100, Margin = new Thickness(0, 0, 16, 0) };
        DockPanel.SetDock(play, Dock.Left);
        foot.Children.Add(play);
        double len = f.Duration > 0 ? f.Duration : Math.Max(at, starts.Count > 0 ? starts.Max() : 0) + Part;
        var time = new TextBlock { Foreground = R("Text2"), FontSize = 13, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(16, 0, 0, 0), FontFamily = new FontFamily("Consolas") };
        DockPanel.SetDock(time, Dock.Right);
        foot.Children.Add(time);
        var bar = new Slider
        {
            Minimum = 0, Maximum = len, Value = at, IsMoveToPointEnabled = true, VerticalAlignment = VerticalAlignment.Center,
            Ticks = new DoubleCollection(starts), TickPlacement = TickPlacement.BottomRight
        };
        AutomationProperties.SetName(bar, Words.T("play.seek"));
        foot.Children.Add(bar);
        dock.Children.Add(foot);

        // The picture, with a line over it while a part is made, or when none can be.
        var stage = new Grid { Height = 846 * 9 / 16.0, Background = Brushes.Black, FlowDirection = FlowDirection.LeftToRight };
        var media = new MediaElement { LoadedBehavior = MediaState.Manual, UnloadedBehavior = MediaState.Manual, Stretch = Stretch.Uniform };
        stage.Children.Add(media);
        var said = new TextBlock
        {
            Foreground = Brushes.White, FontSize = 15, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center,
            TextWrapping = TextWrapping.Wrap, FlowDirection = owner.FlowDirection
        };
        stage.Children.Add(said);
        dock.Children.Add(stage);

        string Clock(double s) => TimeSpan.FromSeconds(Math.Max(0, Math.Floor(s))).ToString(@"h\:mm\:ss", Inv);
        void Say(string? key) { said.Text = key == null ? "" : Words.T(key); said.Visibility = key == null ? Visibility.Collapsed : Visibility.Visible; }

        bool playing = false, setting = false, ended = false;
        double from = at;                        // where the part now in the player starts in the film
        string? ready = null;                    // the part in the player
        var made = new List<string>();           // every part made, removed when the window closes
        var stop = new CancellationTokenSource();
        int asked = 0;                           // only the latest request is used
        CancellationTokenSource? part = null;    // the part being made, stopped when another is asked for

        void Place(double s)
        {
            setting = true;
            bar.Value = Math.Min(len, Math.Max(0, s));
            setting = false;
            time.Text = Clock(s) + " / " + Clock(len);
        }
        void ShowPlaying(bool on)
        {
            playing = on;
            play.Content = Words.T(on ? "play.pause" : "play.play");
            Tip.Set(play, on ? "tip.play.pause" : "tip.play.play");
            if (ready == null) return;
            if (on) media.Play(); else media.Pause();
        }

        async void Load(double s)
        {
            int me = ++asked;
            ended = false;
            s = Math.Max(0, Math.Min(s, Math.Max(0, len - 1)));
            Place(s);
            ready = null;
            media.Stop();
            media.Source = null;
            Say("play.wait");
            string path = Path.Combine(Path.GetTempPath(), "sollebex-play-" + Guid.NewGuid().ToString("N") + ".mp4");
            made.Add(path);
            bool ok;
            part?.Cancel();
            part = CancellationTokenSource.CreateLinkedTokenSource(stop.Token);
            try { ok = await MakePart(f, s, path, part.Token); }
            catch (OperationCanceledException) { return; }
            catch { ok = false; }
            if (me != asked || stop.IsCancellationRequested) return;
            if (!ok) { Say("play.bad"); return; }
            from = s;
            ready = path;
            media.Source = new Uri(path);
            Say(null);
            // Play starts the opening; the place is set once the media has opened.
            media.Play();
            if (!playing) media.Pause();
        }

        void Seek(double s)
        {
            // Inside the part in the player it only moves; elsewhere a new part is made.
            if (ready != null && s >= from && s < from + Part - 1 && media.NaturalDuration.HasTimeSpan && s - from < media.NaturalDuration.TimeSpan.TotalSeconds)
            {
                media.Position = TimeSpan.FromSeconds(s - from);
                Place(s);
            }
            else Load(s);
        }

        media.MediaFailed += (_, _) => { ready = null; Say("play.bad"); };
        media.MediaEnded += (_, _) =>
        {
            // The film goes on in the next part, until its end.
            if (from + Part >= len - 0.5) { ShowPlaying(false); Place(len); Say("play.end"); ended = true; }
            else Load(from + Part);
        };
        play.Click += (_, _) =>
        {
            // After the end, play starts again from the chapter.
            if (ended) { ShowPlaying(true); Load(at); return; }
            ShowPlaying(!playing);
        };
        bool dragging = false;
        bar.AddHandler(Thumb.DragStartedEvent, new DragStartedEventHandler((_, _) => dragging = true));
        bar.AddHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler((_, _) => { dragging = false; Seek(bar.Value); }));
        bar.ValueChanged += (_, e) =>
        {
            time.Text = Clock(e.NewValue) + " / " + Clock(len);
            if (!setting && !dragging) Seek(e.NewValue);
        };
        var tick = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(250) };
        tick.Tick += (_, _) => { if (ready != null && playing && !dragging) Place(from + media.Position.TotalSeconds); };
        w.PreviewKeyDown += (_, e) =>
        {
            if (e.Key == Key.Escape) { w.Close(); e.Handled = true; }
            else if (e.Key == Key.Space) { play.RaiseEvent(new RoutedEventArgs(Button.ClickEvent)); e.Handled = true; }
        };
        w.Closed += (_, _) =>
        {
            tick.Stop();
            stop.Cancel();
            media.Stop();
            media.Close();
            foreach (var p in made) { try { File.Delete(p); } catch { } }
        };

        if (DevShots.On)
        {
            // Screenshots: a drawn stand-in scene instead of the film, and no ffmpeg.
            stage.Children.Insert(0, new Image { Source = QualityArt.Scene(), Stretch = Stretch.Uniform });
            ShowPlaying(true);
            Place(ShotSeek ? at + (len - at) * 0.4 : at + 12);
            w.ContentRendered += (_, _) =>
            {
                var under = ShotUnder ?? owner.Content as FrameworkElement ?? box;
                DevShots.SaveOver(under, box, DevShots.Out);
                ShotUnder = null;
                w.Close();
            };
        }
        else
        {
            ShowPlaying(true);
            tick.Start();
            if (Probe.Ready) Load(at); else Say("play.bad");
        }
        w.ShowDialog();
        afterClose?.Invoke();
    }

    // A part of the film that the player in Windows can read: H.264 and stereo AAC in MP4, at most
    // 1280 wide, HDR turned to ordinary colours.
    static async Task<bool> MakePart(FileFacts f, double from, string path, CancellationToken ct)
    {
        var args = new List<string> { "-v", "error", "-nostdin", "-y", "-ss", from.ToString("0.###", Inv) };
        args.AddRange(f.Input.Count > 0 ? f.Input : ["-i", f.Path]);
        args.AddRange(["-t", Part.ToString(Inv)]);
        if (f.Video is { } v)
        {
            args.AddRange(["-map", "0:" + v.Index.ToString(Inv), "-vf", "scale='min(1280,iw)':-2" + (v.Hdr ? "," + Preview.ToneMap : ""),
                "-c:v", "libx264", "-preset", "veryfast", "-crf", "23", "-pix_fmt", "yuv420p"]);
        }
        args.AddRange(["-map", "0:a:0?", "-c:a", "aac", "-ac", "2", "-b:a", "160k", "-sn", "-dn", "-movflags", "+faststart", path]);
        await Preview.Run(args, ct);
        return File.Exists(path) && new FileInfo(path).Length > 0;
    }
}
