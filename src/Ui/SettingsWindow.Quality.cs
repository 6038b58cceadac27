using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SolleBex.Ui;

/*
 * The caption chips laid over the picture-quality preview.
 */
public static partial class SettingsWindow
{
    /// <summary>A dark translucent caption chip in a top corner of the preview picture.</summary>
    static UIElement Chip(string text, HorizontalAlignment side)
    {
        // The translucent dark back keeps the white text readable on any part of the picture; the
        // margin holds the chip off the rounded corners.
        var b = new Border
        {
            Background = new SolidColorBrush(Color.FromArgb(180, 5, 10, 28)),
            CornerRadius = new(6),
            Padding = new(10, 4, 10, 5),
            Margin = new(10), HorizontalAlignment = side, VerticalAlignment = VerticalAlignment.Top,
        };
        b.Child = new TextBlock { Text = text, Foreground = Brushes.White, FontSize = 12.5, FontWeight = FontWeights.SemiBold };
        return b;
    }
}
