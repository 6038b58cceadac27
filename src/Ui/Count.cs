using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;

namespace SolleBex.Ui;

/// A count shown as a round pill beside its words, coloured from the
/// control it sits in.
public static class Count
{
    /// the words, then the number in its pill; filled takes the control's
    /// foreground as the pill, otherwise a faint pill with coloured digits
    public static FrameworkElement Make(string words, int n, bool filled = true)
    {
        var row = new StackPanel { Orientation = Orientation.Horizontal };
        row.Children.Add(new TextBlock { Text = words, VerticalAlignment = VerticalAlignment.Center });
        // The nearest Control up the tree gives the colour. Outside any Control the pill gets
        // nothing.
        var bind = new Binding("Foreground")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(Control), 1),
        };
        var box = new Grid
        {
            Margin = new Thickness(10, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center,
            MinWidth = 24, Height = 22,
        };
        // A radius of 11 is half the 22 height, so the ends are fully round.
        var pill = new Border
        {
            CornerRadius = new CornerRadius(11), Opacity = filled ? 1 : .2,
        };
        pill.SetBinding(Border.BackgroundProperty, bind);
        box.Children.Add(pill);
        var num = new TextBlock
        {
            Text = n.ToString(System.Globalization.CultureInfo.InvariantCulture),
            FontSize = 13, FontWeight = FontWeights.Bold,
            HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(8, 0, 8, 1),
            FlowDirection = FlowDirection.LeftToRight,
        };
        // Every digit gets the same width, so counts of equal length line up.
        Typography.SetNumeralAlignment(num, FontNumeralAlignment.Tabular);
        // Filled pills swap the colours: the control's background becomes the digits' colour, so
        // they read on the solid pill.
        if (filled) num.SetBinding(TextBlock.ForegroundProperty, new Binding("Background")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(Control), 1),
        });
        else num.SetBinding(TextBlock.ForegroundProperty, bind);
        box.Children.Add(num);
        row.Children.Add(box);
        // Screen readers hear the words and the number together.
        AutomationProperties.SetName(row, words + " " + n.ToString());
        return row;
    }
}
