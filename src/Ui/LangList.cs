using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SolleBex.Ui;

/// <summary>One language: its three-letter code, the flag file's name, its own name, and its names in Hebrew and English.</summary>
/// <remarks><c>Name</c> picks <c>He</c> or <c>En</c> to match the current interface language.</remarks>
public record LangInfo(string Code, string Flag, string Native, string He, string En)
{
	/// <summary>
	/// This is read on every access, so it follows the current Words.He rather than the value when
	/// the record was built.
	/// </summary>
	public string Name => Words.He ? He : En;
}

/// <summary>The languages the program knows, looked up by code, with the flag and the chip drawn for one.</summary>
/// <remarks>Kept in one place, so the pages that name a language share its codes, flags and names.</remarks>
public static class LangList
{
	/// <summary>Each flag, keyed by its file name, decoded once and then shared by every chip that shows it.</summary>
	private static readonly Dictionary<string, ImageSource> Flags = new();

	/// <summary>Every language known, Hebrew first; the language picker shows them in this order.</summary>
	public static readonly LangInfo[] All =
	[
		new("heb", "il", "עברית", "עברית", "Hebrew"),
		new("eng", "gb", "English", "אנגלית", "English"),
		new("ara", "sa", "العربية", "ערבית", "Arabic"),
		new("rus", "ru", "Русский", "רוסית", "Russian"),
		new("fre", "fr", "Français", "צרפתית", "French"),
		new("spa", "es", "Español", "ספרדית", "Spanish"),
		new("ger", "de", "Deutsch", "גרמנית", "German"),
		new("ita", "it", "Italiano", "איטלקית", "Italian"),
		new("por", "pt", "Português", "פורטוגזית", "Portuguese"),
		new("dut", "nl", "Nederlands", "הולנדית", "Dutch"),
		new("jpn", "jp", "日本語", "יפנית", "Japanese"),
		new("kor", "kr", "한국어", "קוריאנית", "Korean"),
		new("chi", "cn", "中文", "סינית", "Chinese"),
		new("tur", "tr", "Türkçe", "טורקית", "Turkish"),
		new("pol", "pl", "Polski", "פולנית", "Polish"),
		new("gre", "gr", "Ελληνικά", "יוונית", "Greek"),
		new("swe", "se", "Svenska", "שוודית", "Swedish"),
		new("nor", "no", "Norsk", "נורווגית", "Norwegian"),
		new("dan", "dk", "Dansk", "דנית", "Danish"),
		new("fin", "fi", "Suomi", "פינית", "Finnish"),
		new("hun", "hu", "Magyar", "הונגרית", "Hungarian"),
		new("cze", "cz", "Čeština", "צ'כית", "Czech"),
		new("rum", "ro", "Română", "רומנית", "Romanian"),
		new("ukr", "ua", "Українська", "אוקראינית", "Ukrainian"),
		new("bul", "bg", "Български", "בולגרית", "Bulgarian"),
		new("hrv", "hr", "Hrvatski", "קרואטית", "Croatian"),
		new("srp", "rs", "Српски", "סרבית", "Serbian"),
		new("slo", "sk", "Slovenčina", "סלובקית", "Slovak"),
		new("hin", "in", "हिन्दी", "הינדי", "Hindi"),
		new("tha", "th", "ไทย", "תאית", "Thai"),
		new("per", "ir", "فارسی", "פרסית", "Persian"),
		new("ind", "id", "Bahasa Indonesia", "אינדונזית", "Indonesian"),
		new("vie", "vn", "Tiếng Việt", "וייטנאמית", "Vietnamese"),
		new("amh", "et", "አማርኛ", "אמהרית", "Amharic"),
	];

	/// <summary>
	/// This is an exact, case-sensitive scan of All, and the first match wins. Any code not in the
	/// list gives null.
	/// </summary>
	public static LangInfo? Of(string code) => All.FirstOrDefault(l => l.Code == code);

	/// <summary>The flag, on a rounded base with a thin line that keeps it apart from a dark page; null for an unknown code.</summary>
	/// <remarks>The flags ship as PNG resources, because WPF cannot draw SVG files. Each flag is decoded once, shared, and frozen.</remarks>
	public static FrameworkElement? FlagOf(string code, double w = 24)
	{
		var lang = Of(code);
		// An unknown code returns null and caches nothing. Chip then shows the raw code with no
		// flag.
		if (lang is null) return null;
		// The cache is keyed by the flag, not the language code, so two languages sharing a flag
		// would share one bitmap.
		if (!Flags.TryGetValue(lang.Flag, out var source))
		{
			var bmp = new BitmapImage();
			bmp.BeginInit();
			bmp.UriSource = new Uri($"pack://application:,,,/Assets/flags/{lang.Flag}.png");
			// OnLoad decodes the whole image at EndInit, so the cached bitmap already holds its
			// pixels and does not go back to the resource for each chip.
			bmp.CacheOption = BitmapCacheOption.OnLoad;
			bmp.EndInit();
			// Freezing must follow EndInit. A frozen bitmap can be used by every chip's ImageBrush
			// without change tracking.
			bmp.Freeze();
			Flags[lang.Flag] = source = bmp;
		}
		// Flags sit in a 4:3 box, rounded to a whole pixel: w 24 gives h 18, and the chip's w 20
		// gives 15.
		var h = Math.Round(w * 0.75);
		var border = new Border
		{
			Width = w, Height = h, CornerRadius = new CornerRadius(3),
			BorderThickness = new Thickness(1), BorderBrush = new SolidColorBrush(Color.FromArgb(0x33, 0x80, 0x80, 0x99)),
			Background = new ImageBrush(source) { Stretch = Stretch.UniformToFill },
			VerticalAlignment = VerticalAlignment.Center,
		};
		// WPF's default bitmap scaling can leave rings on flat flag colours, so high-quality scaling is set here.
		RenderOptions.SetBitmapScalingMode(border, BitmapScalingMode.HighQuality);
		return border;
	}

	/// <summary>A chip for a language — flag and native name; if <paramref name="remove"/> it gains an "✕".</summary>
	public static FrameworkElement Chip(string code, Action? remove = null)
	{
		var info = Of(code);
		var panel = new StackPanel { Orientation = Orientation.Horizontal };
		var flag = FlagOf(code, 20);
		if (flag is not null) panel.Children.Add(flag);
		// The left gap is only there when a flag precedes the text.
		panel.Children.Add(new TextBlock
		{
			Text = info?.Native ?? code, Margin = new Thickness(flag is not null ? 8 : 0, 0, 0, 0),
			VerticalAlignment = VerticalAlignment.Center, FontSize = 14, FontWeight = FontWeights.SemiBold,
			Foreground = (Brush)Application.Current.Resources["Text"],
		});
		if (remove is not null)
		{
			var x = new Button
			{
				Style = (Style)Application.Current.Resources["ChipX"], Margin = new Thickness(8, 0, 0, 0),
				VerticalAlignment = VerticalAlignment.Center,
				ToolTip = Words.T("tip.langs.remove", info?.Name ?? code),
			};
			// Screen readers get words for the button, not the "✕" symbol.
			AutomationProperties.SetName(x, Words.T("langs.remove", info?.Name ?? code));
			// This only calls remove. Taking the chip off the page is left to the caller.
			x.Click += (_, _) => remove();
			panel.Children.Add(x);
		}
		// The right padding drops from 12 to 6 when the ✕ button ends the row.
		return new Border
		{
			Child = panel, Background = (Brush)Application.Current.Resources["Panel2"], BorderBrush = (Brush)Application.Current.Resources["Line"],
			BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(5),
			Padding = new Thickness(10, 6, remove is not null ? 6 : 12, 6), Margin = new Thickness(0, 0, 8, 8),
		};
	}
}
