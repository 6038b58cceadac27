using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SolleBex.Ui;

public static partial class FilmEditor
{
    public static bool ShotHelp, ShotText, ShotTall, ShotPics, ShotPlay, ShotUndo, ShotClosed;
    public static List<(string File, string Text)> ShotCues = new();

    // Shell: issue "The film editor" settles the tabs.
    public enum Page { Picture, Sound, Subs, Chapters, Format }

    private static int group;

    private const double LabelW = 92, Indent = 30;
    private static Dictionary<string, Brush>? own;
    /// <summary>
    /// Keys in own win over the app theme; own must be assigned before first use, or the lookup
    /// throws.
    /// </summary>
    private static Brush R(string k) => own!.TryGetValue(k, out Brush? o) ? o : (Brush)Application.Current.Resources[k];
    /// <summary>
    /// The hex text must parse as a colour, or the conversion throws.
    /// </summary>
    private static SolidColorBrush C(string hex) => new((Color)ColorConverter.ConvertFromString(hex));
    /// <summary>
    /// Only alpha varies; for example, White(128) gives roughly half-opaque white.
    /// </summary>
    private static SolidColorBrush White(byte a) => new(Color.FromArgb(a, 255, 255, 255));
    private static Style S(string k) => (Style)Application.Current.Resources[k];
    // Wraps a label in left-to-right marks.
    private static string L(string s) => "\u200E" + s + "\u200E";

    // Scales the glyph canvas to fill a square box, kept left-to-right under an RTL layout.
    private static FrameworkElement Art(Canvas c, double size) => new Viewbox
        { Width = size, Height = size, Child = c, FlowDirection = FlowDirection.LeftToRight };

} // FilmEditor
