/*
 * Builds and shows a modal, borderless About dialog entirely in code, with colours chosen once
 * from App.Light and brushes and styles taken from application resources. Show assembles a card
 * with three parts: a header with icon, title, the version badge from Version(), a blurb and a
 * site link; a footer with a close button and a powered-by link; and a scrolling credits panel
 * that a header button expands or collapses while rotating a chevron. The local Link helper makes
 * flat text buttons that underline on hover or keyboard focus and open their address through the
 * shell. When DevShots.On is set, the margin, shadow and height cap are dropped, and the rendered
 * card is saved to an image before the dialog closes itself; ShotOpen decides whether the credits
 * start expanded in that mode.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace SolleBex.Ui;

/// <summary>
/// A modal, themed "About" card: app icon + name + version, a product blurb, the product site
/// link, and a collapsible credits section (FFmpeg, FFmpeg-Builds, MusicBrainz) with their links.
/// Opens themed (light/dark); the links open in the browser.
/// </summary>
public static class AboutWindow
{
    /// <summary>
    /// SiteUrl is what the header link opens; SiteShown is only the text the user sees for it.
    /// </summary>
    const string SiteUrl = "https://tv.vendor.example/Converter/";
    const string SiteShown = "tv.vendor.example/Converter";

    /// <summary>
    /// R and S cast whatever the application resources hold under the key, so a resource of another
    /// type throws. C parses a hex string such as "#A5B4FC" into a Color and throws on a malformed
    /// string.
    /// </summary>
    static Brush R(string k) => (Brush)Application.Current.Resources[k];
    static Style S(string k) => (Style)Application.Current.Resources[k];
    static Color C(string hex) => (Color)ColorConverter.ConvertFromString(hex);

    /// <summary>The app version for display (normalised to major.minor.patch), or null when none is known.</summary>
    public static string Version()
    {
        var asm = typeof(AboutWindow).Assembly;
        var info = asm.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
        // The informational version may carry a commit hash after a '+'. Show only the release part.
        if (!string.IsNullOrWhiteSpace(info))
            return info.Split('+')[0].Trim();
        return asm.GetName().Version?.ToString(3);
    }

    public static void Show(Window owner)
    {
        // The theme is read once, so a theme change while the dialog is open does not restyle it.
        bool lt = App.Light;
        // WPF requires WindowStyle.None with AllowsTransparency, and the transparent background
        // lets the rounded card and its shadow show. Width is fixed and height follows content.
        var dlg = new Window
        {
            Owner = owner, WindowStyle = WindowStyle.None, AllowsTransparency = true,
            Background = Brushes.Transparent, Width = 680, SizeToContent = SizeToContent.Height,
            WindowStartupLocation = WindowStartupLocation.CenterOwner, ResizeMode = ResizeMode.NoResize, ShowInTaskbar = false,
            FontFamily = owner.FontFamily, FontSize = 14, Title = Words.T("about.t"),
        };
        // Caps the height at the owner's height minus 20, but never below 480. An owner 900 tall
        // gives 880, and one 300 tall gives 480. Content that overflows scrolls inside the credits
        // viewer.
        if (!DevShots.On) dlg.MaxHeight = Math.Max(480, owner.ActualHeight - 20);

        // The 20 margin leaves room inside the transparent window for the drop shadow. Devshot
        // mode removes both the margin and the shadow so the saved image holds just the card.
        var box = new Border
        {
            Background = new LinearGradientBrush(C(lt ? "#F2F1FF" : "#2B2675"), C(lt ? "#E2EAFF" : "#151B4D"), 55),
            BorderBrush = new SolidColorBrush(lt ? C("#A5B4FC") : C("#7C6FF5")),
            BorderThickness = new Thickness(1.5), CornerRadius = new CornerRadius(14),
            Padding = new Thickness(34, 26, 34, 28), Margin = new Thickness(DevShots.On ? 0 : 20),
            FlowDirection = owner.FlowDirection,
            Effect = DevShots.On ? null : new DropShadowEffect { BlurRadius = 34, ShadowDepth = 6, Opacity = 0.55, Color = Colors.Black },
        };
        // Docking order matters here. Head docks Top, then actions and the separator dock Bottom,
        // so the separator sits above the actions. The credits scroller is added last and fills
        // the remaining space as the last child.
        var top = new DockPanel();
        box.Child = top;
        var head = new Grid();
        DockPanel.SetDock(head, Dock.Top);
        // The negative right margin pulls the close glyph into the card's right padding.
        var close = new Button
        {
            Style = S("IconBtnS"), Content = "\uE711", HorizontalAlignment = HorizontalAlignment.Right,
            VerticalAlignment = VerticalAlignment.Top, Margin = new Thickness(0, 0, -14, 0)
        };
        // The button shows only an icon glyph, so assistive tools need this name.
        AutomationName(close, Words.T("t.close"));
        Tip.Set(close, "tip.close");
        var stack = new StackPanel { HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(0, 6, 0, 0) };
        var appIcon = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/Assets/logo.png")), Width = 92, Height = 92, HorizontalAlignment = HorizontalAlignment.Center };
        RenderOptions.SetBitmapScalingMode(appIcon, BitmapScalingMode.HighQuality);
        stack.Children.Add(appIcon);
        stack.Children.Add(new TextBlock { Text = Words.T("title"), Margin = new Thickness(0, 16, 0, 0), FontSize = 24, FontWeight = FontWeights.Bold, Foreground = R("Text"), HorizontalAlignment = HorizontalAlignment.Center });
        // The version badge is added only when Version() returns a value; otherwise no badge is
        // shown.
        var ver = Version();
        if (ver != null)
            stack.Children.Add(new Border
            {
                CornerRadius = new CornerRadius(11), Padding = new Thickness(12, 3, 12, 4),
                Margin = new Thickness(0, 10, 0, 0), HorizontalAlignment = HorizontalAlignment.Center,
                BorderThickness = new Thickness(1), BorderBrush = R("Info"),
                Child = new TextBlock { Text = Words.T("about.ver", ver), FontSize = 13, FontWeight = FontWeights.SemiBold, Foreground = R("Info") }
            });
        stack.Children.Add(new TextBlock { Text = Words.T("about.pro"), Margin = new Thickness(0, 16, 0, 0), FontSize = 14, Foreground = R("Text2"), TextWrapping = TextWrapping.Wrap, TextAlignment = TextAlignment.Center, LineHeight = 22, MaxWidth = 560 });
        // Link is a local function declared further down in Show, which C# allows to be called
        // before its declaration.
        var site = Link(SiteShown, SiteUrl, "tip.about.web", 14.5, bold: true);
        site.HorizontalAlignment = HorizontalAlignment.Center;
        site.Margin = new Thickness(0, 12, 0, 0);
        stack.Children.Add(site);
        head.Children.Add(stack);
        head.Children.Add(close);
        top.Children.Add(head);
        var actions = new DockPanel { Margin = new Thickness(0, 22, 0, 0) };
        DockPanel.SetDock(actions, Dock.Bottom);
        // IsDefault and IsCancel let both Enter and Escape trigger this button.
        var btn = new Button { Content = Words.T("t.close"), Style = S("BtnMain"), MinWidth = 130, IsDefault = true, IsCancel = true };
        Tip.Set(btn, "tip.close");
        DockPanel.SetDock(btn, Dock.Right);
        actions.Children.Add(btn);
        // Forced left-to-right so this phrase and its link keep their order inside a right-to-left
        // owner.
        var poweredBy = new StackPanel { Orientation = Orientation.Horizontal, FlowDirection = FlowDirection.LeftToRight, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
        poweredBy.Children.Add(new TextBlock { Text = "Powered by", FontSize = 14, Foreground = R("Text2"), VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 6, 0) });
        poweredBy.Children.Add(Link("vendor.example", "https://vendor.example", "tip.about.site", 14, true));
        actions.Children.Add(poweredBy);
        top.Children.Add(actions);
        var sep = new Rectangle { Height = 1, Fill = new SolidColorBrush(lt ? C("#D3D7F6") : Color.FromArgb(42, 255, 255, 255)), Margin = new Thickness(0, 24, 0, 0) };
        DockPanel.SetDock(sep, Dock.Bottom);
        top.Children.Add(sep);
        var credits = new Border
        {
            Background = new SolidColorBrush(lt ? Colors.White : Color.FromArgb(22, 255, 255, 255)), BorderBrush = new SolidColorBrush(lt ? C("#D3D7F6") : Color.FromArgb(42, 255, 255, 255)), BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(10), Padding = new Thickness(24, 20, 24, 20), Margin = new Thickness(0, 26, 0, 0)
        };
        var crs = new StackPanel();
        var ff = new StackPanel();
        ff.Children.Add(new TextBlock { Text = "FFmpeg", FontSize = 16, FontWeight = FontWeights.SemiBold, Foreground = R("Text") });
        ff.Children.Add(new TextBlock { Text = Words.T("about.ffmpeg"), Margin = new Thickness(0, 6, 0, 0), FontSize = 13.5, Foreground = R("Text2"), TextWrapping = TextWrapping.Wrap, LineHeight = 20 });
        var ffw = new WrapPanel { Margin = new Thickness(0, 8, 0, 0) };
        var ffm = Link("ffmpeg.org", "https://ffmpeg.org", "tip.about.ffmpeg", 13.5);
        ffm.Margin = new Thickness(0, 0, 22, 0);
        ffw.Children.Add(ffm);
        ffw.Children.Add(Link("FFmpeg-Builds", "https://github.com/FFmpeg-Builds/FFmpeg-Builds", "tip.about.builds", 13.5));
        ff.Children.Add(ffw);
        crs.Children.Add(ff);
        crs.Children.Add(new Rectangle { Height = 1, Fill = new SolidColorBrush(lt ? C("#D3D7F6") : Color.FromArgb(42, 255, 255, 255)), Margin = new Thickness(0, 18, 0, 16) });
        var mb = new StackPanel();
        mb.Children.Add(new TextBlock { Text = "MusicBrainz", FontSize = 16, FontWeight = FontWeights.SemiBold, Foreground = R("Text") });
        mb.Children.Add(new TextBlock { Text = Words.T("about.mb"), Margin = new Thickness(0, 6, 0, 0), FontSize = 13.5, Foreground = R("Text2"), TextWrapping = TextWrapping.Wrap, LineHeight = 20 });
        var mbl = Link("musicbrainz.org", "https://musicbrainz.org", "tip.about.mb", 13.5);
        mbl.Margin = new Thickness(-4, 8, -4, 0);
        mbl.HorizontalAlignment = HorizontalAlignment.Left;
        mb.Children.Add(mbl);
        crs.Children.Add(mb);
        crs.Children.Add(new Rectangle { Height = 1, Fill = new SolidColorBrush(lt ? C("#D3D7F6") : Color.FromArgb(42, 255, 255, 255)), Margin = new Thickness(0, 18, 0, 16) });
        crs.Children.Add(new TextBlock { Text = Words.T("about.tm"), FontSize = 13, Foreground = R("Text2"), TextWrapping = TextWrapping.Wrap, LineHeight = 20 });
        credits.Child = crs;
        // This margin replaces the one set in the initializer and spaces the panel below the
        // credits header button.
        credits.Margin = new Thickness(0, 10, 0, 0);
        // Collapsed by default; opened up front only for a devshot capture that asks for it.
        credits.Visibility = DevShots.On && ShotOpen ? Visibility.Visible : Visibility.Collapsed;
        var creditsArea = new StackPanel { Margin = new Thickness(0, 26, 0, 0) };
        // The chevron starts at 180 degrees when the credits start visible and at 0 when they
        // start collapsed. The centre origin makes it flip in place.
        var chev = new Path { Data = Geometry.Parse("M1,1 L7,7 L13,1"), Stroke = R("Info"), StrokeThickness = 2, StrokeStartLineCap = PenLineCap.Round, StrokeEndLineCap = PenLineCap.Round, StrokeLineJoin = PenLineJoin.Round, Width = 14, Height = 8, VerticalAlignment = VerticalAlignment.Center, RenderTransformOrigin = new Point(.5, .5), RenderTransform = new RotateTransform(credits.Visibility == Visibility.Visible ? 180 : 0), Margin = new Thickness(16, 0, 0, 0) };
        DockPanel.SetDock(chev, Dock.Right);
        var creditsHeader = new DockPanel(); creditsHeader.Children.Add(chev);
        var creditsSummary = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
        creditsSummary.Children.Add(new TextBlock { Text = Words.T("about.credits"), FontSize = 15, FontWeight = FontWeights.SemiBold, Foreground = R("Text"), VerticalAlignment = VerticalAlignment.Center });
        creditsSummary.Children.Add(new TextBlock { Text = Words.T("about.credits.sub"), FontSize = 13, Foreground = R("Text2"), Margin = new Thickness(14, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center });
        creditsHeader.Children.Add(creditsSummary);
        // The header button's whole look comes from this template, a padded Border named "f"
        // around a ContentPresenter. The triggers below use that name as their setter target.
        var hf = new FrameworkElementFactory(typeof(Border)); hf.Name = "f"; hf.SetValue(Border.BackgroundProperty, new SolidColorBrush(lt ? Colors.White : Color.FromArgb(22, 255, 255, 255))); hf.SetValue(Border.BorderBrushProperty, new SolidColorBrush(lt ? C("#D3D7F6") : Color.FromArgb(42, 255, 255, 255))); hf.SetValue(Border.BorderThicknessProperty, new Thickness(1)); hf.SetValue(Border.CornerRadiusProperty, new CornerRadius(10)); hf.SetValue(Border.PaddingProperty, new Thickness(22, 14, 22, 14)); hf.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
        var headerTemplate = new ControlTemplate(typeof(Button)) { VisualTree = hf };
        var hoverTrig = new Trigger { Property = Button.IsMouseOverProperty, Value = true };
        hoverTrig.Setters.Add(new Setter(Border.BorderBrushProperty, R("Info"), "f"));
        headerTemplate.Triggers.Add(hoverTrig);
        // Keyboard focus thickens the border from 1 to 2 and cuts the padding from 22,14 to 21,13.
        // Because 1 + 22 = 2 + 21, the content does not move when focus arrives.
        var keyboardTrig = new Trigger { Property = Button.IsKeyboardFocusedProperty, Value = true };
        keyboardTrig.Setters.Add(new Setter(Border.BorderBrushProperty, R("Info"), "f"));
        keyboardTrig.Setters.Add(new Setter(Border.BorderThicknessProperty, new Thickness(2), "f"));
        keyboardTrig.Setters.Add(new Setter(Border.PaddingProperty, new Thickness(21, 13, 21, 13), "f")); // Compensate thickness.
        headerTemplate.Triggers.Add(keyboardTrig);
        // The default focus rectangle is turned off because the keyboard trigger already draws the
        // focus state.
        var creditsHeaderButton = new Button { Content = creditsHeader, Template = headerTemplate, Cursor = Cursors.Hand, FocusVisualStyle = null, HorizontalContentAlignment = HorizontalAlignment.Stretch }; // Native button semantics.
        AutomationName(creditsHeaderButton, Words.T("about.credits"));
        Tip.Set(creditsHeaderButton, "tip.about.cred");
        // Flips the panel's visibility and keeps the chevron in step. The cast holds because
        // RenderTransform was set to a RotateTransform when the chevron was created.
        creditsHeaderButton.Click += (_, _) =>
        {
            bool vis = credits.Visibility != Visibility.Visible;
            credits.Visibility = vis ? Visibility.Visible : Visibility.Collapsed;
            ((RotateTransform)chev.RenderTransform).Angle = vis ? 180 : 0;
        };
        // Builds a flat, hand-cursor text button in the Info colour that opens url when clicked.
        // Its text stays left-to-right so domain names read correctly in right-to-left layouts.
        Button Link(string text, string url, string tip, double size, bool bold = false)
        {
            var txt = new TextBlock { Text = text, FontSize = size, FontWeight = bold ? FontWeights.SemiBold : FontWeights.Normal, Foreground = R("Info"), FlowDirection = FlowDirection.LeftToRight };
            var b = new Button { Content = txt, Cursor = Cursors.Hand, Margin = new Thickness(-4, 0, -4, 0) };
            b.Background = Brushes.Transparent; b.BorderThickness = new Thickness(0); b.Focusable = true; b.FocusVisualStyle = null; // Same keyboard treatment as credits header.
            // The underline stays on while either the mouse is over the button or it has keyboard
            // focus. Losing one state keeps the underline if the other still holds.
            void Underline(bool on) => txt.TextDecorations = on ? TextDecorations.Underline : null;
            b.MouseEnter += (_, _) => Underline(true);
            b.MouseLeave += (_, _) => Underline(b.IsKeyboardFocused);
            b.GotKeyboardFocus += (_, _) => Underline(true);
            b.LostKeyboardFocus += (_, _) => Underline(b.IsMouseOver);
            // A custom template replaces the default button chrome. The 1.5 border is always
            // present but transparent, so colouring it on keyboard focus does not shift the
            // layout.
            var f = new FrameworkElementFactory(typeof(Border)); f.Name = "f"; f.SetValue(Border.BackgroundProperty, Brushes.Transparent); f.SetValue(Border.CornerRadiusProperty, new CornerRadius(4)); f.SetValue(Border.PaddingProperty, new Thickness(2, 1, 2, 2)); f.SetValue(Border.BorderThicknessProperty, new Thickness(1.5)); f.SetValue(Border.BorderBrushProperty, Brushes.Transparent); f.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            var template = new ControlTemplate(typeof(Button)) { VisualTree = f };
            var trigger = new Trigger { Property = Button.IsKeyboardFocusedProperty, Value = true };
            trigger.Setters.Add(new Setter(Border.BorderBrushProperty, R("Info"), "f"));
            template.Triggers.Add(trigger);
            b.Template = template;
            // UseShellExecute lets the shell open the address in the default browser. Any failure
            // to launch is swallowed, so the click then does nothing.
            b.Click += (_, _) => { try { Process.Start(new ProcessStartInfo(url) { UseShellExecute = true }); } catch { } };
            AutomationName(b, text);
            Tip.Set(b, tip);
            return b;
        }
        creditsArea.Children.Add(creditsHeaderButton);
        creditsArea.Children.Add(credits);
        // The credits scroller is added last, after both bottom-docked elements, so it becomes the
        // DockPanel's fill child.
        var body = top.Children;
        var creditsScroll = new ScrollViewer { Content = creditsArea, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        creditsScroll.Focusable = false; // Dialog header/footer are the actual tab stops.
        body.Add(creditsScroll);
        // The corner icon, the footer button and the Escape key all close the dialog.
        close.Click += (_, _) => dlg.Close();
        btn.Click += (_, _) => dlg.Close();
        dlg.KeyDown += (_, e) => { if (e.Key == Key.Escape) dlg.Close(); };
        dlg.Content = box;
        // Under --devshot only: paint the card on its own and close.
        if (DevShots.On)
            dlg.ContentRendered += (_, _) => dlg.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Runs at ContextIdle, after layout and the first render have finished, so the
                // saved image shows the laid-out card. Only the card is captured, not the
                // transparent window.
                DevShots.Save(box, DevShots.Out);
                dlg.Close();
            }), System.Windows.Threading.DispatcherPriority.ContextIdle);
        // Blocks until the dialog closes; the owner stays disabled while it is open.
        dlg.ShowDialog();
    }

    /// <summary>
    /// Sets the UI Automation name that screen readers announce for the element.
    /// </summary>
    static void AutomationName(DependencyObject element, string name) =>
        AutomationProperties.SetName(element, name);

    /// <summary>Under --devshot: open About with its credits already expanded.</summary>
    public static bool ShotOpen;
}
