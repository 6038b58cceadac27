// A stand-in for the MusicBrainz web service (ws/2), not MusicBrainz itself: a small HTTP server on
// 127.0.0.1 that answers the two requests src/Core/MusicBrainz.cs makes, from the releases in
// releases.json. SOLLEBEX_MUSICBRAINZ=http://127.0.0.1:PORT/ws/2/ points the program at it.
//   GET .../release/?fmt=json&limit=N&query=release:(words) OR artist:(words)
//       the releases whose title or artist credit hold the words, best first, with a score
//   GET .../release/ID?fmt=json&inc=recordings
//       that release with its media and tracks; 404 when there is none with that id
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace SolleBex.Stubs;

public sealed class MusicBrainzStub : IDisposable
{
    readonly HttpListener http = new();
    readonly JsonArray releases;

    /// <summary>The address to give SOLLEBEX_MUSICBRAINZ.</summary>
    public string Api { get; }

    /// <summary>Starts listening on 127.0.0.1:port, with the releases of data (releases.json beside the program when null).</summary>
    public MusicBrainzStub(int port, string? data = null)
    {
        releases = JsonNode.Parse(File.ReadAllText(data ?? Path.Combine(AppContext.BaseDirectory, "releases.json")))!.AsArray();
        Api = $"http://127.0.0.1:{port}/ws/2/";
        http.Prefixes.Add($"http://127.0.0.1:{port}/");
        http.Start();
        _ = Serve();
    }

    /// <summary>A port no one listens on now, from the system.</summary>
    public static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    public void Dispose() => http.Close();

    async Task Serve()
    {
        while (http.IsListening)
        {
            HttpListenerContext c;
            try { c = await http.GetContextAsync(); }
            catch (Exception) when (!http.IsListening) { return; }
            catch (HttpListenerException) { return; }
            var (status, body) = Answer(c.Request.Url!.AbsolutePath, c.Request.QueryString);
            var bytes = Encoding.UTF8.GetBytes(body.ToJsonString());
            c.Response.StatusCode = status;
            c.Response.ContentType = "application/json; charset=utf-8";
            c.Response.ContentLength64 = bytes.Length;
            try { await c.Response.OutputStream.WriteAsync(bytes); c.Response.Close(); }
            catch (Exception) { c.Response.Abort(); }
        }
    }

    (int, JsonNode) Answer(string path, System.Collections.Specialized.NameValueCollection q)
    {
        if (Regex.IsMatch(path, "/release/?$"))
            return (200, Search(q["query"] ?? "", int.TryParse(q["limit"], out int n) ? Math.Clamp(n, 1, 100) : 25,
                int.TryParse(q["offset"], out int o) ? Math.Max(0, o) : 0));
        var m = Regex.Match(path, "/release/([^/]+)$");
        if (!m.Success) return (404, new JsonObject { ["error"] = "Not Found" });
        if (!Regex.IsMatch(m.Groups[1].Value, "^[0-9a-fA-F]{8}(-[0-9a-fA-F]{4}){3}-[0-9a-fA-F]{12}$"))
            return (400, new JsonObject { ["error"] = "Invalid mbid." });
        var r = releases.FirstOrDefault(x => string.Equals((string?)x!["id"], m.Groups[1].Value, StringComparison.OrdinalIgnoreCase));
        if (r == null) return (404, new JsonObject { ["error"] = "Not Found" });
        var one = r.DeepClone();
        // Without inc=recordings a release comes with its media but not their tracks.
        if (!(q["inc"] ?? "").Split('+', ' ').Contains("recordings"))
            foreach (var md in one["media"]!.AsArray()) md!.AsObject().Remove("tracks");
        return (200, one);
    }

    /// <summary>
    /// The query's field:(words) groups, release for the title and artist for the credit's names. A word
    /// counts when one of its groups' fields holds it; the score is the share of the words that count,
    /// and a release none count for is left out.
    /// </summary>
    JsonObject Search(string query, int limit, int offset)
    {
        var asked = Regex.Matches(query, @"(\w+):\(([^)]*)\)")
            .SelectMany(g => Words(g.Groups[2].Value).Select(w => (field: g.Groups[1].Value.ToLowerInvariant(), word: w))).ToList();
        var words = asked.Select(a => a.word).Distinct().ToList();
        var found = new List<(int score, JsonNode r)>();
        foreach (var r in releases)
        {
            var title = Words((string?)r!["title"] ?? "");
            var artist = Words(string.Join(" ", r["artist-credit"]!.AsArray().Select(c => (string?)c!["name"] ?? (string?)c["artist"]?["name"] ?? "")));
            int hit = words.Count(w => asked.Any(a => a.word == w && (a.field == "release" ? title : a.field == "artist" ? artist : []).Contains(w)));
            if (hit > 0) found.Add((100 * hit / words.Count, r));
        }
        var list = new JsonArray();
        foreach (var (score, r) in found.OrderByDescending(x => x.score).Skip(offset).Take(limit))
        {
            var media = new JsonArray();
            foreach (var md in r["media"]!.AsArray())
                media.Add(new JsonObject { ["format"] = md!["format"]?.DeepClone(), ["track-count"] = md["tracks"]!.AsArray().Count });
            list.Add(new JsonObject
            {
                ["id"] = r["id"]!.DeepClone(), ["score"] = score, ["title"] = r["title"]!.DeepClone(),
                ["date"] = r["date"]?.DeepClone(), ["country"] = r["country"]?.DeepClone(),
                ["track-count"] = media.Sum(md => (int)md!["track-count"]!),
                ["artist-credit"] = r["artist-credit"]!.DeepClone(), ["release-group"] = r["release-group"]?.DeepClone(),
                ["media"] = media,
            });
        }
        return new JsonObject { ["created"] = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"), ["count"] = found.Count, ["offset"] = offset, ["releases"] = list };
    }

    /// <summary>Lower-case words of letters and digits, apostrophes dropped, as the query's words come.</summary>
    static List<string> Words(string s) =>
        Regex.Split(s.Replace("'", "").ToLowerInvariant(), @"[^\p{L}\p{Nd}]+").Where(w => w.Length > 0).ToList();
}
