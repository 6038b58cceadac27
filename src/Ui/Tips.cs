using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;

namespace SolleBex.Ui {

  /// <summary>Process-wide tooltip behaviour and the helpers that set a tooltip at runtime.</summary>
  public static class Tip {
    public static void Init() {
      // shorter than WPF's stock delays, a long display time, and tips on disabled controls too
      Over(ToolTipService.InitialShowDelayProperty, 450);
      // These values are in milliseconds. A tip opens after 450, stays up to a minute, and a
      // neighbour's tip follows after 150 once one has shown.
      Over(ToolTipService.ShowDurationProperty, 60000);
      Over(ToolTipService.BetweenShowDelayProperty, 150);
      Over(ToolTipService.ShowOnDisabledProperty, true);
      // every tip opens in the language's reading direction
      EventManager.RegisterClassHandler(typeof(ToolTip), ToolTip.OpenedEvent, new RoutedEventHandler(
        (s, _) => { if (s is ToolTip tt) tt.FlowDirection = Words.He ? FlowDirection.RightToLeft : FlowDirection.LeftToRight; }));
    }

    static void Over(DependencyProperty p, object value) {
      // An override on DependencyObject becomes the default for every element that sets no value
      // of its own.
      try { p.OverrideMetadata(typeof(DependencyObject), new FrameworkPropertyMetadata(value)); }
      catch (ArgumentException) { /* already overridden: the existing value stays */ }
    }

    /// <summary>Sets the tooltip and the automation HelpText to the same localized string. Line breaks in the help
    /// text become spaces: in the tip they are layout, not pauses for a screen reader.</summary>
    public static T Set<T>(T el, string key, params object[] args) where T : FrameworkElement {
      string text = Words.T(key, args);
      el.ToolTip = text;
      AutomationProperties.SetHelpText(el, text.Replace('\n', ' '));
      return el;
    }

    /// <summary>A tip headed by its caption: the title on the first line, the text under it.</summary>
    public static T Text<T>(T el, string title, string text) where T : FrameworkElement {
      // The newline is what TipView splits on, so the title becomes the caption. With an empty
      // text the title stands alone and shows as plain text.
      el.ToolTip = string.IsNullOrEmpty(text) ? title : title + "\n" + text;
      return el;
    }
  }

  /// <summary>Tooltip view: the first line of a multi-line text as a bold caption, the rest as a secondary body
  /// under it; a single line is shown as plain text.</summary>
  public sealed class TipView : StackPanel {
    public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
      nameof(Text), typeof(object), typeof(TipView),
      new PropertyMetadata(null, (d, _) => ((TipView)d).Build()));

    public object Text { get => GetValue(TextProperty); set => SetValue(TextProperty, value); }

    public TipView() {
      MaxWidth = 340;
    }

    void Build() {
      // Every change of Text rebuilds the view from scratch; until Text is set, the view stays
      // empty.
      Children.Clear();
      string text = (Text?.ToString() ?? "").Trim();
      // After Trim the text cannot begin with a newline. So cut is either -1, for one line that
      // goes whole into the body, or the caption's end. For example, "Save\nWrites the file" gives
      // the head "Save".
      int cut = text.IndexOf('\n');
      string head = cut > 0 ? text[..cut].Trim() : "";
      string body = cut > 0 ? text[(cut + 1)..].Trim() : text;
      if (head.Length > 0) {
        var caption = new TextBlock { Text = head, FontSize = 14, FontWeight = FontWeights.SemiBold,
          TextWrapping = TextWrapping.Wrap };
        caption.SetResourceReference(TextBlock.ForegroundProperty, "Text");
        Children.Add(caption);
      }
      if (body.Length > 0) {
        var rest = new TextBlock { Text = body, FontSize = 13, LineHeight = 19, TextWrapping = TextWrapping.Wrap,
          Margin = new Thickness(0, head.Length > 0 ? 6 : 0, 0, 0) };
        // Without a caption the body takes the main text colour.
        rest.SetResourceReference(TextBlock.ForegroundProperty, head.Length > 0 ? "Text2" : "Text");
        Children.Add(rest);
      }
    }
  }
}
