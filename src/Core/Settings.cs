/*
 * Holds the user's audio output choices and the streams the TV can play, and derives from them the
 * codec and bitrate actually produced. Made picks the output codec, Rate snaps Kbps to that
 * codec's list, and RateFor and TrackName build on both. One shared instance sits in Now; Load
 * reads and normalises the JSON file and Save writes it back, reporting failure as false.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SolleBex.Core;

public sealed class Settings
{
    // what the user chose; each "Tv" flag says the TV can play that stream
    public string Codec { get; set; } = "ac3";          // "ac3" | "eac3"
    public int Kbps { get; set; } = 640;
    public bool KeepOriginal { get; set; } = true;
    public int Quality { get; set; } = 100;

    public bool TvDts { get; set; }
    public bool TvTrueHd { get; set; }
    public bool TvVc1 { get; set; }
    public bool TvAc3 { get; set; } = true;
    public bool TvEac3 { get; set; } = true;
    public bool TvAtmos { get; set; } = true;

    public string TvName { get; set; } = "";            // name the user gave the TV, editable
    public string TvModel { get; set; } = "";           // e.g. OLED65C2P6L

    [JsonIgnore] public bool Plus => Codec == "eac3";
    /// <summary>
    /// An unlisted Kbps falls back to the codec's default, e.g. eac3 at 640 gives 1024, while ac3
    /// at 448 stays 448.
    /// </summary>
    [JsonIgnore] public int Rate => (Plus ? EacRates : AcRates).Contains(Kbps) ? Kbps : Plus ? 1024 : 640;

    // the codec that actually gets made: the chosen one if the TV plays it, else the other, else aac
    [JsonIgnore] public string Made => !Plus ? TvAc3 ? "ac3" : TvEac3 ? "eac3" : "aac" : TvEac3 ? "eac3" : TvAc3 ? "ac3" : "aac";

    public static readonly int[] AcRates = [448, 640];

    public static readonly int[] EacRates = [768, 1024, 1536];

    /// <summary>
    /// When Made matches the chosen codec, under 6 channels caps the rate, e.g. ac3 at 640 in
    /// stereo gives 448; otherwise the fallback codec's rate for 6 or 2 channels is used.
    /// </summary>
    public int RateFor(int channels) => Made == Codec ? channels < 6 ? Math.Min(Rate, Plus ? 640 : 448) : Rate : AudioEdit.RateOf(Made, channels >= 6 ? 6 : 2);

    public string TrackName(int channels) => AudioEdit.NameOf(Made, Math.Min(6, channels) >= 6 ? 6 : 2);

    public bool Plays(string codec) => codec switch { "dts" => TvDts, "truehd" or "mlp" => TvTrueHd, "ac3" => TvAc3, "eac3" => TvEac3, _ => true };

    /// <summary>
    /// Any codec other than ac3, eac3 or aac returns false.
    /// </summary>
    public bool Fills(string codec) => codec is "ac3" or "eac3" ? Plays(codec) : codec == "aac" && Made == "aac";

    /// <summary>
    /// Only these five codecs can be unplayable; every other codec returns false.
    /// </summary>
    public bool Unplayable(string codec) => codec is "dts" or "truehd" or "mlp" or "ac3" or "eac3" && !Plays(codec);

    public bool SameTv(Settings o) => TvDts == o.TvDts && TvTrueHd == o.TvTrueHd && TvVc1 == o.TvVc1 && TvAc3 == o.TvAc3 && TvEac3 == o.TvEac3;

    /// <summary>
    /// Rate rather than Kbps is compared, so two Kbps values that snap to the same rate count as
    /// equal.
    /// </summary>
    public bool Same(Settings o) => SameTv(o) && Codec == o.Codec && Rate == o.Rate && KeepOriginal == o.KeepOriginal && TvAtmos == o.TvAtmos && Quality == o.Quality;

    public Settings Copy() => (Settings)MemberwiseClone();

    // static = one set for the whole app, not per window
    public static Settings Now { get; set; } = new();

    private static string Where => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SolleBex", "settings.json");

    public static Settings Load()
    {
        try
        {
            if (File.Exists(Where))
            {
                var s = JsonSerializer.Deserialize<Settings>(File.ReadAllText(Where)) ?? new();
                // Any codec other than eac3 is reset to ac3 before Kbps is snapped, so Rate reads
                // the corrected codec.
                if (s.Codec != "eac3") s.Codec = "ac3";
                s.Kbps = s.Rate;
                s.Quality = Encoder.Level(s.Quality);
                return s;
            }
        }
        catch { }
        // A missing file or any read or parse error gives the defaults.
        return new();
    }

    public bool Save()
    {
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Where)!);
            File.WriteAllText(Where, JsonSerializer.Serialize(this, new JsonSerializerOptions { WriteIndented = true }));
            return true;
        }
        catch
        {
            return false;
        }
    }
}
