using System;
using System.Collections.Generic;
using System.Linq;
using SolleBex.Core;

namespace SolleBex.Ui;

/// <summary>
/// Reads the language list the user types in, normalizes each entry to its three-letter code,
/// and names a code in the language that uses it for itself; a code the list does not know has no name.
/// </summary>
public static class Langs
{
    /// <summary>
    /// Case is ignored; two-letter codes, alternate three-letter codes and English names all map to
    /// one three-letter spelling, e.g. "fra" and "French" both give "fre".
    /// </summary>
    private static readonly Dictionary<string, string> Codes = new(StringComparer.OrdinalIgnoreCase)
    {
        ["he"] = "heb", ["iw"] = "heb", ["hebrew"] = "heb",
        ["en"] = "eng", ["english"] = "eng",
        ["ar"] = "ara", ["arabic"] = "ara",
        ["ru"] = "rus", ["russian"] = "rus",
        ["fr"] = "fre", ["fra"] = "fre", ["french"] = "fre",
        ["es"] = "spa", ["spanish"] = "spa",
        ["de"] = "ger", ["deu"] = "ger", ["german"] = "ger",
        ["it"] = "ita", ["italian"] = "ita",
        ["ja"] = "jpn", ["japanese"] = "jpn",
        ["pt"] = "por",
        ["nl"] = "dut", ["nld"] = "dut",
        ["tr"] = "tur",
        ["ko"] = "kor",
        ["zh"] = "chi", ["zho"] = "chi",
        ["pl"] = "pol",
        ["el"] = "gre", ["ell"] = "gre",
        ["sv"] = "swe",
        ["no"] = "nor", ["nb"] = "nor", ["nn"] = "nor", ["nob"] = "nor", ["nno"] = "nor",
        ["da"] = "dan",
        ["fi"] = "fin",
        ["hu"] = "hun",
        ["cs"] = "cze", ["ces"] = "cze",
        ["ro"] = "rum", ["ron"] = "rum",
        ["uk"] = "ukr",
        ["bg"] = "bul",
        ["hr"] = "hrv",
        ["sr"] = "srp",
        ["sk"] = "slo", ["slk"] = "slo",
        ["hi"] = "hin",
        ["th"] = "tha",
        ["fa"] = "per", ["fas"] = "per",
        ["id"] = "ind",
        ["vi"] = "vie",
        ["am"] = "amh",
    };

    /// <summary>
    /// The default key comparer is case-sensitive, so look codes up here only after normalizing
    /// them.
    /// </summary>
    private static readonly Dictionary<string, string> Own = LangList.All.ToDictionary(l => l.Code, l => l.Native);

    /// <summary>The one spelling per code, or the entry as typed (trimmed, lower-case) when it is not known.</summary>
    public static string Norm(string x)
    {
        // "  EN " becomes "eng"; an unknown "xx" comes back as "xx".
        x = x.Trim().ToLowerInvariant();
        return Codes.TryGetValue(x, out var c) ? c : x;
    }

    /// <summary>Whether the language list names this code.</summary>
    public static bool Named(string code) => Own.ContainsKey(code);

    /// <summary>What the language list calls this code, or "" when it does not name it.</summary>
    public static string NameOf(string code) => Own.TryGetValue(code, out var n) ? n : "";

    /// <summary>
    /// The languages the user typed, each normalized. The list is meant to be typed, so it is
    /// handled like typed — commas, spaces, semicolons and slashes all work.
    /// </summary>
    public static string[] Parse(string text) =>
        text.Split(new[] { ',', ' ', ';', '/' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(Norm).Where(x => x.Length > 0).Distinct().ToArray();

    /// <summary>
    /// Marks the tracks outside the chosen languages for removal. No languages at all changes nothing.
    /// </summary>
    public static void Apply(List<AudioEdit> audio, List<SubEdit> subs, string[] mine)
    {
        // Existing Remove flags are left as they are, too.
        if (mine.Length == 0) return;

        // A track with no language counts as chosen; track codes are normalized, so "en" matches
        // "eng".
        bool Mine(string l) => l.Length == 0 || mine.Contains(Norm(l));

        for (int n = 0; n < audio.Count; n++)
            // the first track is kept regardless of its language, as is any track without one
            audio[n].Remove = n > 0 && !Mine(audio[n].Lang);

        // Only subtitles with Source at or above zero are weighed; the rest keep their flags.
        var inFilm = subs.Where(s => s.Source >= 0).ToList();
        // subtitles are only weeded when at least one of them is in a chosen language
        if (inFilm.Any(s => s.Lang.Length > 0 && mine.Contains(Norm(s.Lang))))
        {
            foreach (var s in inFilm) s.Remove = !(s.Lang.Length > 0 && mine.Contains(Norm(s.Lang)));
        }
    }
}
