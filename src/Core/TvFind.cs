using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;

namespace SolleBex.Core;

// LG TVs found on the network over UPnP, the TV the settings pin,
// and what a model can play, read from its year.
public static class TvFind
{
    const string LgTv = "urn:lge:device:tv:1";

    // The saved choice for every TV besides the ones found.
    public const string Other = "*other";

    /// <summary>
    /// Runs on its own STA thread; any failure ends as null, never as a faulted task.
    /// </summary>
    public static Task<List<TvFound>?> Search()
    {
        var done = new TaskCompletionSource<List<TvFound>?>();
        var worker = new Thread(() =>
        {
            try { done.TrySetResult(Find()); }
            catch { done.TrySetResult(null); }
        })
        { IsBackground = true };
        worker.SetApartmentState(ApartmentState.STA); // the UPnP finder is a COM object
        worker.Start();
        return done.Task;
    }

    static List<TvFound> Find()
    {
        var finder = Activator.CreateInstance(Type.GetTypeFromProgID("UPnP.UPnPDeviceFinder")
                     ?? throw new InvalidOperationException("no UPnP"))!;
        object? list = null, enumerator = null;
        try
        {
            list = Call(finder, "FindByType", BindingFlags.InvokeMethod, LgTv, 0);
            var found = new List<TvFound>();
            if (list is null) return found; // nothing on the network
            enumerator = Call(list, "_NewEnum", BindingFlags.GetProperty);

            var items = new List<object>();
            // _NewEnum may come back as a managed IEnumerator or a raw IEnumVARIANT, so both are
            // drained and null items dropped.
            if (enumerator is System.Collections.IEnumerator e)
                while (e.MoveNext()) { if (e.Current is not null) items.Add(e.Current); }
            else if (enumerator is System.Runtime.InteropServices.ComTypes.IEnumVARIANT ev)
            {
                var one = new object?[1];
                while (ev.Next(1, one, IntPtr.Zero) == 0)
                    if (one[0] is not null) items.Add(one[0]!);
            }

            foreach (var dev in items)
            {
                try
                {
                    if (!Text(dev, "ManufacturerName").StartsWith("LG", StringComparison.OrdinalIgnoreCase)) continue;
                    // Everything from the first dot on is dropped: "OLED55C4ZSC.AUS" becomes
                    // "OLED55C4ZSC".
                    var model = Text(dev, "ModelName").Split('.')[0].Trim();
                    if (model.Length == 0) continue;
                    var id = Text(dev, "UniqueDeviceName");
                    var (year, oled) = YearOf(model);
                    // Devices sharing a unique name are kept once, the first one seen.
                    if (found.All(x => x.Id != id))
                        found.Add(new TvFound(id, Text(dev, "FriendlyName").Trim(), model, year, oled));
                }
                finally { if (Marshal.IsComObject(dev)) Marshal.ReleaseComObject(dev); }
            }
            return found.OrderBy(x => x.Shown, StringComparer.CurrentCultureIgnoreCase).ToList();
        }
        finally
        {
            foreach (var o in new[] { enumerator, list, finder })
                if (o is not null && Marshal.IsComObject(o)) Marshal.ReleaseComObject(o);
        }
    }

    static object? Call(object o, string name, BindingFlags how, params object?[] args)
        => o.GetType().InvokeMember(name, how, null, o, args);

    static string Text(object o, string name)
    {
        // A failed read or a non-string value gives "", never an exception.
        try { return Call(o, name, BindingFlags.GetProperty) as string ?? ""; }
        catch { return ""; }
    }


    // The year a model comes from, read out of its name, and whether
    // it is an OLED.
    public static (int Year, bool Oled) YearOf(string model)
    {
        var m = model.Trim().ToUpperInvariant();

        // OLED55C4ZSC: the size, the series letter, then the year digit.
        var oled = Regex.Match(m, @"^OLED\d{2,3}[A-Z]([0-9X])(.*)$");
        if (oled.Success)
        {
            var b = oled.Groups[1].Value[0];
            var rest = oled.Groups[2].Value;
            if (b == 'X') return (2020, true);
            var y = b - '0';
            // 6 or 7 means 2026 or 2027 only when more than one character follows, so OLED65B6P
            // gives 2016. Digit 0 gives 0.
            var year = y switch
            {
                >= 1 and <= 5 => 2020 + y,            // 1..5 => 2021..2025
                6 or 7 => rest.Length > 1 ? 2020 + y : 2010 + y,
                8 or 9 => 2010 + y,                   // 2018, 2019
                _ => 0,
            };
            return (year, true);
        }

        var n = Regex.Match(m, @"^\d{2,3}");
        if (!n.Success) return (0, false);
        var rest2 = m[n.Length..];
        if (rest2.StartsWith("ART", StringComparison.Ordinal)) return (2022, false); // StanbyME: 27ART30

        // Here only LX followed by a digit marks an OLED, and only when a year is found.
        var flex = Regex.IsMatch(rest2, @"^LX\d");

        // The series letter, then the year letter: 43UQ7500 gives 2022.
        if (rest2.Length > 1 && rest2[0] is 'L' or 'S' or 'U')
            if (Letter.TryGetValue(rest2[1], out var z))
                return (z >= 2025 && rest2.Length < 8 ? 0 : z, flex);

        // QNED826SH: the year letter sits after a digit
        foreach (Match q in Regex.Matches(rest2, @"\d([A-Z]+)"))
            foreach (var z in q.Groups[1].Value)
                if (Letter.TryGetValue(z, out var year))
                    return (year, flex);

        // no year letter found
        return (0, false);
    }

    // Whether a name is the TV's default one rather than one its
    // owner gave it.
    public static bool IsDefaultName(string name)
        => Regex.IsMatch(name.Trim(), @"^\[?\s*LG\s*\]?\s*webOS\s*TV\b", RegexOptions.IgnoreCase);

    /// <summary>
    /// The series a model name belongs to, or "" when it fits none. SM and NANO both give NanoCell.
    /// </summary>
    public static string SeriesOf(string model)
    {
        var m = model.Trim().ToUpperInvariant();
        if (m.StartsWith("OLED", StringComparison.Ordinal)) return "OLED";

        var n = Regex.Match(m, @"^\d{2,3}");
        if (!n.Success) return "";
        var rest = m[n.Length..];
        if (rest.StartsWith("LX", StringComparison.Ordinal)) return "OLED Flex";
        if (rest.StartsWith("ART", StringComparison.Ordinal)) return "StanbyME";
        if (rest.StartsWith("QNED", StringComparison.Ordinal)) return "QNED";
        if (rest.StartsWith("NANO", StringComparison.Ordinal)) return "NanoCell";
        if (rest.StartsWith("SM", StringComparison.Ordinal)) return "NanoCell";
        if (rest.Length > 1 && rest[0] == 'U' && Letter.ContainsKey(rest[1])) return "UHD";
        return "";
    }

    // The saved choice for a TV by hand: the series and the year,
    // kept apart from found models by the first character.
    public static string HandKey(bool oled, int year) => (oled ? "*oled:" : "*lg:") + year.ToString(CultureInfo.InvariantCulture);
    /// <summary>
    /// Other starts with '*' too, so it counts as chosen by hand.
    /// </summary>
    public static bool ByHand(string model) => model.StartsWith('*');

    // the years a model can be chosen with: built from the one table, so a new letter reaches the
    // list the day it reaches the table
    public static int FirstYear => Letter.Values.Min();
    public static int LastYear => Letter.Values.Max();

    // The year letter in LG's model names.
    static readonly Dictionary<char, int> Letter = new()
    {
        ['H'] = 2016, ['J'] = 2017, ['K'] = 2018, ['M'] = 2019, ['N'] = 2020,
        ['P'] = 2021, ['Q'] = 2022, ['R'] = 2023, ['T'] = 2024, ['A'] = 2025, ['B'] = 2026,
    };

    // The TV the settings name: a TV chosen by hand, the other
    // choice, or a model with its saved name.
    public static TvFound? Of(Settings s)
    {
        var model = s.TvModel;
        if (model.Length == 0) return null;
        if (model == Other) return new TvFound("", "", model, 0, false);
        // Matches only what HandKey writes for a four-digit year, such as "*oled:2023".
        var key = Regex.Match(model, @"^\*(oled|lg):(\d{4})$");
        if (key.Success)
            return new TvFound("", "", model, int.Parse(key.Groups[2].Value, CultureInfo.InvariantCulture), key.Groups[1].Value == "oled");
        var (year, oled) = YearOf(model);
        return new TvFound("", s.TvName, model, year, oled);
    }

    // What a model can play, out of its year alone. What is not
    // known stays unknown.
    public static TvFacts FactsOf(TvFound tv)
    {
        // Other and any TV not Known get every answer unknown.
        if (tv.Model == Other || !tv.Known) return TvFacts.None;
        var yr = tv.Year;

        // DTS: yes up to 2019, no 2020 to 2022, yes 2023 to 2024, no 2025 to 2026, unknown after.
        bool? dts = yr <= 2019 ? true : yr <= 2022 ? false : yr <= 2024 ? true : yr <= 2026 ? false : null;

        // TrueHD: no before 2019 and in 2026, unknown otherwise.
        bool? trueHd = yr >= 2019 ? (yr == 2026 ? false : null) : false;

        bool? vc1 = yr == 2026 ? false : null;

        bool? ac3 = true, eac3 = true;
        // Atmos: OLED yes from 2017 and no before; others yes from 2019, unknown for 2018, no up
        // to 2017.
        bool? atmos = tv.Oled ? yr >= 2017 : (yr >= 2019 ? true : (yr > 2017 ? null : false));

        return new TvFacts(dts, trueHd, vc1, ac3, eac3, atmos);
    }

    // The settings with what the TV can play written in, and the TV
    // named. A question left unanswered leaves its mark as it is,
    // and a TV chosen by hand keeps no name.
    public static Settings Apply(Settings s, TvFound tv)
    {
        var t = s.Copy();
        var f = FactsOf(tv);
        if (f.Dts is { } d) t.TvDts = d;
        if (f.TrueHd is { } h) t.TvTrueHd = h;
        if (f.Vc1 is { } v) t.TvVc1 = v;
        if (f.Ac3 is { } a) t.TvAc3 = a;
        if (f.Eac3 is { } e) t.TvEac3 = e;
        if (f.Atmos is { } at) t.TvAtmos = at;
        // A TV that is neither Other nor Known changes only the marks, not the saved name or
        // model.
        if (tv.Model != Other && !tv.Known) return t;
        t.TvName = ByHand(tv.Model) ? "" : tv.Shown;
        t.TvModel = tv.Model;
        return t;
    }

    // Whether the settings name a TV and every mark still agrees
    // with what that TV is known to play.
    public static bool AsMade(Settings s)
    {
        var tv = Of(s);
        if (tv is null) return false;
        var f = FactsOf(tv);
        // An unknown answer fits either mark, so Other, with no answers, always counts as made.
        return Fits(f.Dts, s.TvDts) && Fits(f.TrueHd, s.TvTrueHd) && Fits(f.Vc1, s.TvVc1)
            && Fits(f.Ac3, s.TvAc3) && Fits(f.Eac3, s.TvEac3) && Fits(f.Atmos, s.TvAtmos);
    }

    static bool Fits(bool? fact, bool now) => fact is null || fact.Value == now;

    public static string Says(TvFacts f)
        => "dts " + YesNo(f.Dts) + ", truehd " + YesNo(f.TrueHd) + ", vc1 " + YesNo(f.Vc1) + ", ac3 " + YesNo(f.Ac3) + ", eac3 " + YesNo(f.Eac3) + ", atmos " + YesNo(f.Atmos);

    static string YesNo(bool? v) => v is null ? "?" : v.Value ? "yes" : "no";
}
