using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SolleBex.Ui;

/// <summary>A yes/no question in a dialog like the rest of the app, in its language and direction.</summary>
public static class Ask {
	/// <summary>Shows a question, returns true only if the confirm button was picked. <paramref name="danger"/> paints confirm bad, and focus lands on cancel so a stray enter can't kill anything.</summary>
	public static bool Show(Window owner, string title, string text, string yes, string? no, bool danger = false) {
		// WPF only allows AllowsTransparency with WindowStyle.None; the rounded card supplies the
		// visible frame.
		Window w = new() {
			Owner = owner, WindowStyle = WindowStyle.None, AllowsTransparency = true, Background = Brushes.Transparent,
			SizeToContent = SizeToContent.WidthAndHeight, WindowStartupLocation = WindowStartupLocation.CenterOwner,
			ResizeMode = ResizeMode.NoResize, ShowInTaskbar = false,
			FlowDirection = owner.FlowDirection, FontFamily = owner.FontFamily, FontSize = 15,
		};
		// Stays false for cancel, Escape or any other close; only the confirm click sets it.
		bool answer = false;
		Border card = new() {
			Background = (Brush)Application.Current.Resources["Panel"], BorderBrush = (Brush)Application.Current.Resources["Line"],
			BorderThickness = new(1), CornerRadius = new(12), Padding = new(36, 32, 36, 30), MaxWidth = 560,
		};
		StackPanel body = new();
		body.Children.Add(new TextBlock { Text = title, FontSize = 22, FontWeight = FontWeights.Bold, Foreground = (Brush)Application.Current.Resources["Text"], TextWrapping = TextWrapping.Wrap });
		body.Children.Add(new TextBlock { Text = text, Margin = new(0, 16, 0, 0), Foreground = (Brush)Application.Current.Resources["Text2"], TextWrapping = TextWrapping.Wrap, LineHeight = 23 });
		StackPanel row = new() { Orientation = Orientation.Horizontal, Margin = new(0, 28, 0, 0), HorizontalAlignment = HorizontalAlignment.Left };
		// In danger mode Enter is not bound to confirm, so it has to be clicked.
		Button go = new() { Content = yes, Style = (Style)Application.Current.Resources[danger ? "BtnDanger" : "BtnMain"], MinWidth = 120, IsDefault = !danger };
		// Set answer before Close, because closing ends ShowDialog.
		go.Click += (_, _) => { answer = true; w.Close(); };
		Tip.Set(go, "tip.ask.go", yes);
		row.Children.Add(go);
		if (no is not null) {
			Button stop = new() { Content = no, Style = (Style)Application.Current.Resources["Btn"], MinWidth = 110, Margin = new(12, 0, 0, 0), IsCancel = true };
			Tip.Set(stop, "tip.ask.no", no);
			stop.Click += (_, _) => w.Close();
			row.Children.Add(stop);
		}
		body.Children.Add(row);
		card.Child = body;
		w.Content = card;
		// With no cancel button there is no IsCancel to catch Escape, so it is handled here as
		// well.
		w.KeyDown += (_, e) => { if (e.Key == System.Windows.Input.Key.Escape) w.Close(); };
		// focus isn't settled until the window is on screen, grab it then
		w.Loaded += (_, _) => (danger && row.Children.Count > 1 ? row.Children[1] : go).Focus();
		// Blocks until the window closes, so answer holds its final value when read.
		w.ShowDialog();
		return answer;
	}
}
