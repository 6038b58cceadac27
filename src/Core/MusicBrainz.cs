using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace SolleBex.Core;

/// Talks to MusicBrainz at most one request per second, which is the limit
/// they ask of everyone.
public static class MusicBrainz
{
    // SOLLEBEX_MUSICBRAINZ points it at another server, such as the stand-in in stubs/musicbrainz.
    private static readonly string Api = Environment.GetEnvironmentVariable("SOLLEBEX_MUSICBRAINZ") ?? "https://musicbrainz.org/ws/2/";

    private static readonly HttpClient Http = Make();

    public static int Asked { get; private set; }

    private static HttpClient Make()
    {
        HttpClient c = new(new HttpClientHandler { AutomaticDecompression = DecompressionMethods.All });
        c.Timeout = TimeSpan.FromSeconds(20);
        // ToString(3) gives three parts, such as "1.4.2". The value falls back to "0" when the
        // assembly has no version.
        string v = typeof(MusicBrainz).Assembly.GetName().Version?.ToString(3) ?? "0";
        c.DefaultRequestHeaders.TryAddWithoutValidation(
            "User-Agent", "SolleBex/" + v + " ( https://converter.example )");
        c.DefaultRequestHeaders.TryAddWithoutValidation("Accept", "application/json");
        return c;
    }


    /// <summary>
    /// The one slot is shared by every caller, so Search and Tracks calls queue behind each other.
    /// The field last is only read and written while it is held.
    /// </summary>
    private static readonly SemaphoreSlim Gate = new(1, 1);
    private static DateTime last = DateTime.MinValue;
    public static readonly TimeSpan Gap = TimeSpan.FromMilliseconds(1100);

    /// One GET to MusicBrainz. A 503 or 429 means the server is busy rather
    /// than that the item is missing, so it is allowed one retry; anything
    /// that still fails says which way, so the page can say it was busy and
    /// not just that it found nothing.
    private static async Task<Got<JsonDocument>> Ask(string path, CancellationToken ct)
    {
        for (int round = 0; round < 2; round++)
        {
            await Gate.WaitAsync(ct);
            try
            {
                // Wait out the rest of the gap that might be left over,
                // measured from when the last request went out.
                TimeSpan still = last + Gap - DateTime.UtcNow;
                if (still > TimeSpan.Zero)
                    await Task.Delay(still, ct);
                // This is set before sending as well, so the gap still counts from the send time
                // when GetAsync throws.
                last = DateTime.UtcNow;
                // Each attempt counts, so a busy answer followed by a retry adds 2.
                Asked++;

                using HttpResponseMessage res = await Http.GetAsync(Api + path, ct);
                // The gap now starts from when the answer arrived, so a
                // slow request can't bring the next one closer together.
                last = DateTime.UtcNow;

                if (res.StatusCode == HttpStatusCode.ServiceUnavailable ||
                    res.StatusCode == HttpStatusCode.TooManyRequests)
                {
                    if (round == 0)
                    {
                        // This pushes the next wait to 2 s plus Gap, so the retry goes out about
                        // 3.1 s after the busy answer instead of 1.1 s.
                        last = DateTime.UtcNow + TimeSpan.FromSeconds(2);
                        continue;
                    }
                    return new Got<JsonDocument>(null, "mb.e.busy");
                }
                if (res.StatusCode == HttpStatusCode.NotFound)
                    return new Got<JsonDocument>(null, "mb.e.gone");
                if (!res.IsSuccessStatusCode)
                    return new Got<JsonDocument>(null, "mb.e.bad");

                // The caller owns the returned document and must dispose it, as Search and Tracks
                // do with using.
                return new Got<JsonDocument>(JsonDocument.Parse(await res.Content.ReadAsStringAsync(ct)), null);
            }
            catch (OperationCanceledException) when (ct.IsCancellationRequested) { throw; }
            catch (HttpRequestException) { return new Got<JsonDocument>(null, "mb.e.net"); }
            catch (TaskCanceledException) { return new Got<JsonDocument>(null, "mb.e.net"); } // timed out
            catch (JsonException) { return new Got<JsonDocument>(null, "mb.e.bad"); }
            finally { Gate.Release(); }
        }
        return new Got<JsonDocument>(null, "mb.e.busy");
    }

    /// Albums whose words match, in the order MusicBrainz finds them.
    public static async Task<Got<List<MbRelease>>> Search(string words, CancellationToken ct = default)
    {
        string clean = Lucene(words);
        // When nothing usable is left, no request is made, and the result is an empty list with no
        // error.
        if (clean.Length == 0) return new Got<List<MbRelease>>(new(), null);

        // The same words are matched against album title or artist, so "Abbey Road" becomes
        // release:(Abbey Road) OR artist:(Abbey Road).
        string q = "release:(" + clean + ") OR artist:(" + clean + ")";
        Got<JsonDocument> g = await Ask(
            "release/?fmt=json&limit=15&query=" + Uri.EscapeDataString(q), ct);
        if (g.Value == null) return new Got<List<MbRelease>>(null, g.Why);

        using JsonDocument d = g.Value;
        return new Got<List<MbRelease>>(Releases(d.RootElement), null);
    }

    /// The track lengths of one album, for when the person picks it.
    public static async Task<Got<List<MbMedium>>> Tracks(string id, CancellationToken ct = default)
    {
        // Only 36 hex digits and hyphens pass, which also keeps the id from adding path or query
        // parts.
        if (!Regex.IsMatch(id, "^[0-9a-fA-F-]{36}$"))
            return new Got<List<MbMedium>>(null, "mb.e.bad");

        Got<JsonDocument> g = await Ask("release/" + id + "?fmt=json&inc=recordings", ct);
        if (g.Value == null) return new Got<List<MbMedium>>(null, g.Why);

        using JsonDocument d = g.Value;
        return new Got<List<MbMedium>>(Media(d.RootElement), null);
    }

    /// The page hands over words as they would be typed by hand. The query
    /// syntax MusicBrainz uses takes its own characters, so everything else
    /// is taken out rather than relied on to be harmless — an unbalanced
    /// bracket makes a query go nowhere.
    public static string Lucene(string words)
    {
        StringBuilder b = new();
        // Apostrophes survive this pass and are dropped after splitting, so "don't" stays one
        // word, "dont", and "AC/DC" becomes "AC DC".
        foreach (char c in words)
            b.Append(char.IsLetterOrDigit(c) || c == '\'' ? c : ' ');
        return string.Join(" ", b.ToString().Split(' ', StringSplitOptions.RemoveEmptyEntries)
            .Where(w => w != "AND" && w != "OR" && w != "NOT" && w != "TO") // keep them from being read as operators
            .Select(w => w.Replace("'", ""))
            .Where(w => w.Length > 0)
            .Take(12));
    }

    public static List<MbRelease> Releases(JsonElement root)
    {
        List<MbRelease> list = new();
        if (!root.TryGetProperty("releases", out JsonElement arr) || arr.ValueKind != JsonValueKind.Array)
            return list;

        foreach (JsonElement r in arr.EnumerateArray())
        {
            List<(string Format, int Tracks)> media = new();
            if (r.TryGetProperty("media", out JsonElement ms) && ms.ValueKind == JsonValueKind.Array)
            {
                foreach (JsonElement m in ms.EnumerateArray())
                    media.Add((Str(m, "format"), Int(m, "track-count")));
            }

            bool live = r.TryGetProperty("release-group", out JsonElement group)
                && group.TryGetProperty("secondary-types", out JsonElement types)
                && types.ValueKind == JsonValueKind.Array
                && types.EnumerateArray().Any(x => string.Equals(x.GetString(), "Live", StringComparison.OrdinalIgnoreCase));

            list.Add(new MbRelease
            {
                Id = Str(r, "id"),
                Title = Str(r, "title"),
                Artist = Credit(r),
                Date = Str(r, "date"),
                Country = Str(r, "country"),
                Media = media,
                Tracks = r.TryGetProperty("track-count", out _) ? Int(r, "track-count") : media.Sum(m => m.Tracks),
                Score = Int(r, "score"),
                Live = live
            });
        }
        // Entries without an id are dropped, since Tracks cannot fetch them.
        return list.Where(r => r.Id.Length > 0).ToList();
    }

    public static List<MbMedium> Media(JsonElement root)
    {
        List<MbMedium> list = new();
        if (!root.TryGetProperty("media", out JsonElement arr) || arr.ValueKind != JsonValueKind.Array)
            return list;

        foreach (JsonElement m in arr.EnumerateArray())
        {
            List<MbTrack> tracks = new();
            if (m.TryGetProperty("tracks", out JsonElement ts) && ts.ValueKind == JsonValueKind.Array)
            {
                foreach (JsonElement t in ts.EnumerateArray())
                {
                    string title = Str(t, "title");
                    if (title.Length == 0 && t.TryGetProperty("recording", out JsonElement rec))
                        title = Str(rec, "title");

                    // Lengths arrive in milliseconds, so 215000 becomes 215.0. A track with no
                    // length of its own, or one of 0, takes its recording's length, and with
                    // neither it stays 0.
                    double secs = t.TryGetProperty("length", out JsonElement len) && len.ValueKind == JsonValueKind.Number
                        ? len.GetDouble() / 1000.0 : 0.0;
                    if (secs <= 0 && t.TryGetProperty("recording", out JsonElement rec2)
                        && rec2.TryGetProperty("length", out JsonElement len2) && len2.ValueKind == JsonValueKind.Number)
                        secs = len2.GetDouble() / 1000.0;

                    tracks.Add(new MbTrack(title.Trim(), secs));
                }
            }
            list.Add(new MbMedium
            {
                Pos = Int(m, "position"),
                Format = Str(m, "format"),
                Title = Str(m, "title"),
                Tracks = tracks
            });
        }
        // A disc without a position counts as 0 and sorts first. Equal positions keep their order
        // from the response.
        return list.OrderBy(m => m.Pos).ToList();
    }

    private static string Str(JsonElement e, string k)
    {
        if (!e.TryGetProperty(k, out JsonElement v) || v.ValueKind != JsonValueKind.String)
            return "";
        return v.GetString() ?? "";
    }

    private static int Int(JsonElement e, string k)
    {
        // Numbers that are fractional or beyond the int range read as 0.
        if (!e.TryGetProperty(k, out JsonElement v) || v.ValueKind != JsonValueKind.Number || !v.TryGetInt32(out int n))
            return 0;
        return n;
    }

    private static string Credit(JsonElement r)
    {
        if (!r.TryGetProperty("artist-credit", out JsonElement arr) || arr.ValueKind != JsonValueKind.Array)
            return "";
        StringBuilder b = new();
        foreach (JsonElement e in arr.EnumerateArray())
        {
            string name = Str(e, "name");
            if (name.Length == 0 && e.TryGetProperty("artist", out JsonElement artist))
                name = Str(artist, "name");
            // Join phrases sit between names, so "A" + " & " + "B" gives "A & B". A trailing
            // phrase's spaces are trimmed.
            b.Append(name).Append(Str(e, "joinphrase"));
        }
        return b.ToString().Trim();
    }

    /// <summary>
    /// A null Value means failure, and Why holds the message key for it.
    /// </summary>
    public sealed record Got<T>(T Value, string Why);
}
