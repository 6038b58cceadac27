using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using Media = System.Windows.Media;
using Point = System.Windows.Point;
using Path = System.Windows.Shapes.Path;
using Panel = System.Windows.Controls.Panel;
using Cursors = System.Windows.Input.Cursors;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using Grid = System.Windows.Controls.Grid;

namespace SolleBex.Ui;

/// <summary>
/// Notification (toast) cards. Each closes by itself as its bar fills, and pauses while the
/// pointer is over it. Errors and warnings stay longer, those with an action button a bit longer.
/// </summary>
public static class Toast
{
    static Panel? host;
    /// <summary>No-animation mode: cards come and go at once, and no timer is set.</summary>
    public static bool NoMotion;
    const int Most = 4;

    static Brush R(string k) => (Brush)Application.Current.Resources[k];
    static Style S(string k) => (Style)Application.Current.Resources[k];

    /// <summary>Sets the container the cards are added to.</summary>
    public static void Init(Panel p) => host = p;

    /// <summary>
    /// Shows the notification and returns the card's Border. Called from outside the UI
    /// thread, it hands the showing to the dispatcher and returns null.
    /// </summary>
    public static Border? Show(Tone tone, string title, string? text = null,
        string? name = null, string? action = null, Action? onAction = null)
    {
        if (host == null) return null;
        // When called from another thread, the card is built later on the UI thread, so the caller
        // gets no handle to dismiss it.
        if (!host.Dispatcher.CheckAccess()) { host.Dispatcher.BeginInvoke(() => Show(tone, title, text, name, action, onAction)); return null; }

        // At most four cards; so a new one does not crowd the screen, the oldest goes.
        while (host.Children.Count >= Most) Drop((Border)host.Children[0]);

        var fg = R(tone switch { Tone.Ok => "Good", Tone.Warn => "Warn", Tone.Error => "Bad", _ => "Info" });
        // The more serious it is, the longer it stays; a bit longer again if it has a button.
        var secs = (tone == Tone.Error ? 9.0 : tone == Tone.Warn ? 7.0 : 4.5) + (onAction != null ? 3 : 0);

        var card = new Border
        {
            Background = R("Panel"), BorderBrush = R("Line"), BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(10), Margin = new Thickness(0, 12, 0, 0),
            Effect = new DropShadowEffect { BlurRadius = 28, ShadowDepth = 8, Direction = 270,
                Opacity = App.Light ? 0.14 : 0.55, Color = Media.Colors.Black },
            RenderTransform = new TranslateTransform()
        };

        var stack = new Grid();
        stack.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        stack.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

        var top = new Grid { Margin = new Thickness(16, 14, 12, 10) };
        top.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        top.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        top.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        top.Children.Add(Mark(tone, fg));

        var body = new StackPanel { Margin = new Thickness(14, 5, 10, 4) };
        body.Children.Add(new TextBlock { Text = title, FontSize = 14.5, FontWeight = FontWeights.SemiBold,
            Foreground = R("Text"), TextWrapping = TextWrapping.Wrap, LineHeight = 20 });
        if (!string.IsNullOrEmpty(text))
            body.Children.Add(new TextBlock { Text = text, FontSize = 13, Foreground = R("Text2"),
                TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 4, 0, 0), LineHeight = 19 });
        if (!string.IsNullOrEmpty(name))
            body.Children.Add(new TextBlock { Text = name, FontSize = 13, Foreground = R("Text2"),
                Margin = new Thickness(0, 4, 0, 0), TextTrimming = TextTrimming.CharacterEllipsis,
                FlowDirection = FlowDirection.LeftToRight, HorizontalAlignment = HorizontalAlignment.Left });
        if (action != null && onAction != null)
        {
            var act = new Button { Content = action, Style = S("Btn"), MinHeight = 30,
                Padding = new Thickness(14, 3, 14, 3), FontSize = 13, Margin = new Thickness(0, 12, 0, 2),
                HorizontalAlignment = HorizontalAlignment.Left };
            // The card starts closing before the callback runs, so the callback sees it already
            // leaving.
            act.Click += (_, _) => { Close(card); onAction(); };
            body.Children.Add(act);
        }
        Grid.SetColumn(body, 1);
        top.Children.Add(body);

        var x = new Button { Style = S("ChipX"), VerticalAlignment = VerticalAlignment.Top,
            ToolTip = Words.T("tip.toast.close"), Margin = new Thickness(0, 2, 0, 0) };
        AutomationProperties.SetName(x, Words.T("t.close"));
        x.Click += (_, _) => Close(card);
        Grid.SetColumn(x, 2);
        top.Children.Add(x);
        stack.Children.Add(top);

        // The bar that fills from the left, showing the time left.
        var left = new ScaleTransform(0, 1);
        var bar = new Border { Height = 3, CornerRadius = new CornerRadius(1.5), Background = fg,
            Opacity = 0.6, Margin = new Thickness(16, 0, 16, 9), RenderTransform = left,
            RenderTransformOrigin = new Point(0, 0.5) };
        Grid.SetRow(bar, 1);
        stack.Children.Add(bar);

        card.Child = stack;
        host.Children.Add(card);
        // With no motion, the bar stays fixed at 0.4 and no timer is created. Tag stays null, so
        // the card remains until it is closed or pushed out by a newer card.
        if (NoMotion) { left.ScaleX = 0.4; return card; }

        // Pauses while the pointer is over it, so auto-close does not clear away
        // warnings nobody has read.
        var timer = new System.Windows.Threading.DispatcherTimer();
        // Tag holds the running timer while the card is live. Close and Drop set it to null, and
        // the hover handlers check that null to ignore a card that is already leaving.
        card.Tag = timer; timer.Tick += (_, _) => Close(card);

        void Run(double rest)
        {
            // The floor of 0.4 seconds stops a nearly full bar from getting a zero or tiny
            // interval when the pointer leaves.
            rest = Math.Max(0.4, rest);
            timer.Stop(); timer.Interval = TimeSpan.FromSeconds(rest); timer.Start();
            // Filling starts from the current ScaleX, not from 0, so a resumed bar continues from
            // where it paused.
            left.BeginAnimation(ScaleTransform.ScaleXProperty, new DoubleAnimation(left.ScaleX, 1, TimeSpan.FromSeconds(rest)));
        }
        card.MouseEnter += (_, _) =>
        {
            if (card.Tag == null) return;   // does nothing on a card already closing
            timer.Stop();
            // Removing the animation snaps ScaleX back to its base value, so the animated value is
            // saved first and written back. This freezes the bar where it was.
            var s = left.ScaleX;
            left.BeginAnimation(ScaleTransform.ScaleXProperty, null); left.ScaleX = s;
        };
        // Time left comes from how full the bar is. For example, with secs 9 and ScaleX 0.5, the
        // card runs another 4.5 seconds.
        card.MouseLeave += (_, _) => { if (card.Tag != null) Run((1 - left.ScaleX) * secs); };

        card.Opacity = 0;
        card.BeginAnimation(UIElement.OpacityProperty,
            new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(220)));
        var up = (TranslateTransform)card.RenderTransform;
        up.BeginAnimation(TranslateTransform.YProperty,
            new DoubleAnimation(16, 0, TimeSpan.FromMilliseconds(280)) { EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut } });
        Run(secs);
        return card;
    }

    /// <summary>Closes the card; does nothing when it is null.</summary>
    public static void Dismiss(Border? card)
    {
        if (card == null) return;
        Close(card);
    }

    static void Close(Border card)
    {
        if (card.Tag is System.Windows.Threading.DispatcherTimer t) t.Stop();
        card.Tag = null;   // so a closing card does not restart when the pointer comes over it
        // A card that was already evicted, or whose removal has finished, is left alone.
        if (host == null || !host.Children.Contains(card)) return;
        if (NoMotion) { host.Children.Remove(card); return; }
        // A fading card takes no clicks or hover events.
        card.IsHitTestVisible = false;
        var up = new ScaleTransform(1, 1);
        // A LayoutTransform shrinks the space the card takes up, so neighbouring cards close the
        // gap smoothly. RenderTransform is already used by the slide-in.
        card.LayoutTransform = up;
        var fade = new DoubleAnimation(0, TimeSpan.FromMilliseconds(180));
        fade.Completed += (_, _) => host?.Children.Remove(card);
        card.BeginAnimation(UIElement.OpacityProperty, fade);
        up.BeginAnimation(ScaleTransform.ScaleYProperty,
            new DoubleAnimation(0, TimeSpan.FromMilliseconds(160)) { BeginTime = TimeSpan.FromMilliseconds(40),
                EasingFunction = new CubicEase { EasingMode = EasingMode.EaseIn } });
    }

    /// <summary>
    /// This removes the card at once, without a fade. The eviction loop in Show needs the child
    /// count to drop immediately, while Close leaves the card in Children until its fade ends.
    /// </summary>
    static void Drop(Border card)
    {
        if (card.Tag is System.Windows.Threading.DispatcherTimer t) t.Stop();
        card.Tag = null;      // so a removed card is not started again
        host?.Children.Remove(card);
    }

    /// <summary>The mark for the tone: success a tick, error a cross, warning an exclamation mark;
    /// info an "i". On a round background, aligned to the top.</summary>
    static FrameworkElement Mark(Tone tone, Brush tint)
    {
        // Path coordinates are laid out inside the 32×32 badge, centred on (16,16).
        Shape Stroke(string f) => new Path { Data = Geometry.Parse(f), Stroke = tint, StrokeThickness = 2.4,
            StrokeStartLineCap = PenLineCap.Round, StrokeEndLineCap = PenLineCap.Round, StrokeLineJoin = PenLineJoin.Round };
        Shape Dot(double x, double y) => new Path { Data = new EllipseGeometry(new Point(x, y), 1.7, 1.7), Fill = tint };

        var badge = new Grid { Width = 32, Height = 32, VerticalAlignment = VerticalAlignment.Top,
            FlowDirection = FlowDirection.LeftToRight };
        badge.Children.Add(new Ellipse { Fill = tint, Opacity = 0.17 });
        switch (tone)
        {
            case Tone.Ok: badge.Children.Add(Stroke("M10.6,16.6 L14.4,20.3 L21.6,12.4")); break;
            case Tone.Error: badge.Children.Add(Stroke("M12,12 L20,20 M20,12 L12,20")); break;
            case Tone.Warn:
                badge.Children.Add(Stroke("M16,9.6 L16,17.2"));
                badge.Children.Add(Dot(16, 22)); break;
            default:
                badge.Children.Add(Dot(16, 10));
                badge.Children.Add(Stroke("M16,14.6 L16,22.2")); break;
        }
        return badge;
    }
}
