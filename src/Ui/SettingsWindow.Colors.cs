using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Colors = System.Windows.Media.Colors;

namespace SolleBex.Ui;

/*
 * The brush and style lookups every settings screen paints with. The window sets a few brushes of
 * its own (own); R looks there first and falls back to the application's resources.
 */
public static partial class SettingsWindow
{
    /// <summary>
    /// A brush this window sets wins over an application resource of the same key; any other key is
    /// looked up in the application's resources.
    /// </summary>
    static Brush R(string k) => own.TryGetValue(k, out var o) ? o : (Brush)Application.Current.Resources[k];
    static SolidColorBrush C(string hex) => new((Color)ColorConverter.ConvertFromString(hex));
    /// <summary>
    /// White at alpha a out of 255; e.g. 23 is about 9% opaque.
    /// </summary>
    static SolidColorBrush White(byte a) => new(Color.FromArgb(a, 255, 255, 255));
    static Style S(string k) => (Style)Application.Current.Resources[k];

    /// The brushes this window sets for itself, looked up before the application's own.
    static Dictionary<string, Brush> own = [];
}
