using System;
using System.IO;

namespace SolleBex.Core
{
	// One stream of the source.
	public sealed record StreamFacts(
		int Index,
		string Type,
		string Codec,
		string Profile,
		int Channels,
		string Layout,
		string Lang,
		string Title,
		bool AttachedPic,
		bool Default = false,
		bool Forced = false,
		int Id = -1,
		string FieldOrder = "",
		int Bits = 0)
	{
		public int Width { get; init; }
		public int Height { get; init; }
		public string Sar { get; init; } = "";
		public string Dar { get; init; } = "";
		public double Fps { get; set; }
		public string PixFmt { get; set; } = "";
		public string Transfer { get; set; } = "";
		public bool Dovi { get; set; }
		public long BitRate { get; set; }
		public int SampleRate { get; set; }
		public long Frames { get; set; }
		public long Bytes { get; set; }

		/// <summary>
		/// Dolby Vision counts as HDR whatever the transfer; otherwise only the PQ and HLG
		/// transfers do.
		/// </summary>
		public bool Hdr => Dovi || Transfer is "smpte2084" or "arib-std-b67";
	}

	// One subtitle of the output, in the order it will occupy there.
	// Source -1 marks an added file, which has no stream of its own to map:
	// AddPath carries it instead and Codec is inferred from it.
	public sealed class SubEdit
	{
		/// <summary>
		/// Stays -1 unless set, which marks an added file rather than a source stream.
		/// </summary>
		public int Source { get; init; } = -1;
		public string AddPath { get; init; } = "";
		public string Codec { get; init; } = "";
		public string Lang { get; set; } = "";
		public string Title { get; set; } = "";
		public bool Default { get; set; }
		public bool Forced { get; set; }
		public bool Remove { get; set; }
		public long Frames { get; init; }
		public long Bytes { get; init; }

		/// <summary>
		/// Takes stream codec names as well as extension-style names such as "srt" and "text".
		/// </summary>
		public bool IsText => Codec is "subrip" or "webvtt" or "ass" or "ssa"
									 or "srt" or "mov_text" or "text";
		public bool IsPgs => Codec == "hdmv_pgs_subtitle";

		/// <summary>
		/// Every property has to be listed here, or the copy silently keeps that property's
		/// default.
		/// </summary>
		public SubEdit Copy() => new() {
			Source = Source, AddPath = AddPath, Codec = Codec, Lang = Lang, Title = Title,
			Default = Default, Forced = Forced, Remove = Remove, Frames = Frames, Bytes = Bytes
		};

		/// <summary>
		/// Any extension not listed, or none at all, is taken as subrip.
		/// </summary>
		public static string CodecOfFile(string path) =>
			Path.GetExtension(path).ToLowerInvariant() switch
			{
				".srt" => "subrip",
				".ass" => "ass",
				".ssa" => "ssa",
				".vtt" => "webvtt",
				".sup" => "hdmv_pgs_subtitle",
				_ => "subrip"
			};
	}

	// One audio track of the output, in the order it will occupy there.
	public sealed class AudioEdit
	{
		public int Source { get; init; }
		public int Channels { get; init; }
		public int Bits { get; init; }
		public string Codec { get; init; } = "";
		public string Lang { get; set; } = "";
		public string Title { get; set; } = "";
		public bool Default { get; set; }
		public bool Forced { get; set; }
		public bool Remove { get; set; }
		public string Profile { get; init; } = "";
		public string Layout { get; init; } = "";
		public int SampleRate { get; init; }
		public long BitRate { get; init; }
		public string To { get; set; } = "";
		public int ToCh { get; set; }
		public bool NoAdd { get; set; }
		public bool AddAfter { get; set; }

		public AudioEdit Copy() => new() {
			Source = Source, Codec = Codec, Channels = Channels, Bits = Bits, Lang = Lang,
			Title = Title, Default = Default, Forced = Forced, Remove = Remove, Profile = Profile,
			Layout = Layout, SampleRate = SampleRate, BitRate = BitRate, To = To,
			ToCh = ToCh, NoAdd = NoAdd, AddAfter = AddAfter
		};

		// Channels it comes out with: the source's own count unchanged when it is not
		// re-encoded, or the request cut to what the source has - never more channels
		// than it started with.
		public int OutCh => To.Length == 0
			? Channels
			: ToCh <= 0 ? Math.Min(6, Channels) : Math.Min(ToCh, Channels);

		// Bitrate in kb/s for the target codec and channel count.
		public static int RateOf(string to, int ch) => to switch
		{
			"ac3" => ch >= 6 ? 640 : ch >= 2 ? 256 : 192,
			"eac3" => ch >= 6 ? 1024 : ch >= 2 ? 384 : 192,
			_ => ch >= 6 ? 384 : ch >= 2 ? 192 : 128
		};

		// Display name for the target codec and channel count.
		public static string NameOf(string to, int ch) => (to switch
		{
			"ac3" => "Dolby Digital",
			"eac3" => "Dolby Digital Plus",
			_ => "AAC"
		}) + " " + (ch >= 6 ? "5.1" : ch >= 2 ? "2.0" : "1.0");

		public bool DiscPcm => Codec is "pcm_bluray" or "pcm_dvd";

		public bool Heavy => Settings.Now.Unplayable(Codec);
		// The TV cannot play it and it is not converted itself, so a playable Dolby track is made
		// from it (unless NoAdd says no).
		public bool AddDolby => Heavy && To.Length == 0;
		public bool Dolby => Codec is "ac3" or "eac3";
		/// <summary>
		/// When the track is not re-encoded, the source codec is checked in place of the target.
		/// </summary>
		public bool DolbyOut => Settings.Now.Fills(To.Length == 0 ? Codec : To);
	}

	public sealed class VideoEdit
	{
		// Time span the gif tab starts with.
		public const double GifLenDefault = 6;
		public const int GifWidthDefault = 480;

		public bool Encode { get; set; }
		public int Height { get; set; }
		/// <summary>
		/// Integer division truncates, so 1080 gives 1920, 720 gives 1280 and 480 gives 853.
		/// </summary>
		public int BoxWidth => Height * 16 / 9;
		public string Aspect { get; set; } = "";
		public int Quality { get; set; }
		public string Codec { get; set; } = "";
		public double GifFrom { get; set; }
		public double GifLen { get; set; } = GifLenDefault;
		public int GifWidth { get; set; } = GifWidthDefault;

		public VideoEdit Copy() => new() {
			Encode = Encode, Height = Height, Aspect = Aspect, Quality = Quality, Codec = Codec,
			GifFrom = GifFrom, GifLen = GifLen, GifWidth = GifWidth
		};

		/// <summary>
		/// A requested height counts as encoding even when Encode is off.
		/// </summary>
		public bool Encodes => Encode || Height > 0;

		// Whether anything differs from the defaults.
		public bool Changed => Encodes || Aspect.Length > 0 || Quality > 0 || Codec.Length > 0
			|| GifFrom > 0 || GifLen != GifLenDefault || GifWidth != GifWidthDefault;

		// Width:Height as whole numbers, reduced. (0, 0) when either side does not
		// parse or is not positive, such as 12:0 or an expression.
		public static (int, int) Ratio(string a)
		{
			var p = a.Split(':');
			// Parsed with the invariant culture so "2.35" reads the same whatever the machine's
			// locale.
			if (p.Length != 2
				|| !double.TryParse(p [0], System.Globalization.NumberStyles.Float,
					System.Globalization.CultureInfo.InvariantCulture, out double w)
				|| !double.TryParse(p [1], System.Globalization.NumberStyles.Float,
					System.Globalization.CultureInfo.InvariantCulture, out double h) || w <= 0 || h <= 0)
			{
				return (0, 0);
			}

			// Scaling by 100 keeps two decimals before reducing, so "2.35:1" becomes 235:100 and
			// then 47:20, while "16:9" goes 1600:900 back to 16:9.
			int wn = (int)Math.Round(w * 100), hn = (int)Math.Round(h * 100);
			int g = Gcd(wn, hn);
			return (wn / g, hn / g);
		}

		public static int Gcd(int a, int b)
		{
			while (b != 0)
			{
				(a, b) = (b, a % b);
			}

			// Floored at 1 so Ratio never divides by zero, even when both values round to 0.
			return Math.Max(1, Math.Abs(a));
		}
	}
}
