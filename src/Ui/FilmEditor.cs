using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SolleBex.Core;

namespace SolleBex.Ui;

public static partial class FilmEditor
{
    public static bool ShotHelp, ShotText, ShotTall, ShotPics, ShotPlay, ShotUndo, ShotClosed;
    public static List<(string Start, string Lines)> ShotCues = new();

    public enum Page { Picture, Sound, Subs, Chapters, Format }
    // Screenshot mode opens this page; otherwise a new editor opens on the page opened last.
    public static Page ShotPage;
    private static Page lastPage;

    private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    // The preview's moments, as parts of the film's length: 0.25 of 600 s is 150 s.
    private static readonly double[] PvMoments = { 0.25, 0.5, 0.75 };
    // A title that only names a coding ("Dolby Digital 5.1", "AAC 2.0", "DTS-HD MA") counts as
    // automatic.
    private static readonly Regex CodingWords = new(
        @"^(?:[\s\-+/:.,()·]|\d\.\d|dolby|digital|plus|true-?hd|atmos|e-?ac-?3|ac-?3|dd|dts|hd|ma|hra|master|audio|high|resolution|es|x|aac|flac|l?pcm|opus|mp[23]|vorbis|stereo|mono|surround)+$",
        RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

    /// <summary>
    /// Changes a track's channels through change; an automatic title (the converted coding's own
    /// name, blank, or only coding words) follows the new channel count, a chosen title stays.
    /// </summary>
    private static void EditChannels(AudioEdit a, Action change)
    {
        bool auto = a.To.Length > 0 && (a.Title.Trim().Length == 0 || a.Title == AudioEdit.NameOf(a.To, a.OutCh) || CodingWords.IsMatch(a.Title));
        change();
        if (auto) a.Title = AudioEdit.NameOf(a.To, a.OutCh);
    }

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
