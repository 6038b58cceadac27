using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace SolleBex.Core;

/// <summary>
/// Lines up a disc's chapters with a release's tracks by their running lengths.
/// </summary>
public static class MbMatch
{
    /// <summary>
    /// Align tries shifts from -4 to +4, nine in all.
    /// </summary>
    const int MaxShift = 4; // shifts tried either way

    /// <summary>
    /// Each chapter runs to the next start, and the last one runs to the total. Negative lengths
    /// become 0. For example, starts [0, 300, 650] with a total of 900 give [300, 350, 250].
    /// </summary>
    public static List<double> Lengths(IReadOnlyList<double> starts, double total)
    {
        var r = new List<double>();
        for (var i = 0; i < starts.Count; i++)
            r.Add(Math.Max(0, (i + 1 < starts.Count ? starts[i + 1] : total) - starts[i]));
        return r;
    }

    /// <summary>
    /// The tolerance is the larger of 10 s and 8% of the track. A 300 s track accepts 276–324 s,
    /// and a 60 s track accepts 50–70 s. A zero length on either side never agrees.
    /// </summary>
    public static bool Agrees(double chapter, double track) =>
        track > 0 && chapter > 0 && Math.Abs(chapter - track) <= Math.Max(10, track * 0.08);

    public static Fit Align(IReadOnlyList<double> chapters, IReadOnlyList<MbTrack> tracks)
    {
        // More agreeing chapters win, then more pairs, then the smaller shift. A tie between -n
        // and +n keeps -n, because the loop reaches it first.
        bool Better(Fit a, Fit b) =>
            a.Agree != b.Agree ? a.Agree > b.Agree
            : a.Pairs != b.Pairs ? a.Pairs > b.Pairs
            : Math.Abs(a.Shift) < Math.Abs(b.Shift);
        Fit best = null!;
        for (var shift = -MaxShift; shift <= MaxShift; shift++)
            if (At(chapters, tracks, shift) is var f && f.Pairs > 0 && (best is null || Better(f, best)))
                best = f;
        // No shift paired anything, for example when there are no chapters or no tracks.
        return best ?? new Fit(0, 0, 0, 0);
    }

    public static Fit At(IReadOnlyList<double> chapters, IReadOnlyList<MbTrack> tracks,
                            int shift)
    {
        var pairs = 0; var agree = 0; var known = 0;
        for (var i = 0; i < chapters.Count; i++)
        {
            // A positive shift pairs chapter 2 with track 0 when the shift is 2, and chapters 0
            // and 1 stay unpaired.
            var t = i - shift;
            if (t < 0 || t >= tracks.Count) continue;
            pairs++;
            if (tracks[t].Seconds > 0) known++;
            if (Agrees(chapters[i], tracks[t].Seconds)) agree++;
        }
        return new Fit(shift, pairs, agree, known);
    }

    /// <summary>
    /// This is the range in which at least one chapter meets a track. For 5 chapters and 3 tracks
    /// it is (-2, 4). Zero counts are treated as 1 track and 1 chapter.
    /// </summary>
    public static (int lo, int hi) Shifts(int chapters, int tracks) =>
        (-(Math.Max(1, tracks) - 1), Math.Max(0, chapters - 1));

    public static (int Medium, List<MbTrack> Tracks, Fit Fit) Best(
        IReadOnlyList<double> chapters, IReadOnlyList<MbMedium> media)
    {
        var options = new List<(int which, List<MbTrack> tracks)>();
        for (var i = 0; i < media.Count; i++)
            if (media[i].Tracks.Count > 0) options.Add((i, media[i].Tracks));
        // With several media, the whole release is also offered as one run, marked -1.
        if (media.Count > 1) options.Add((-1, media.SelectMany(m => m.Tracks).ToList()));
        if (options.Count == 0) return (-1, [], new Fit(0, 0, 0, 0));

        (int which, List<MbTrack> tracks, Fit fit)? best = null;
        foreach (var (which, tracks) in options)
        {
            var fit = Align(chapters, tracks);
            // A later option replaces the best one only if it agrees on more chapters. On a tie it
            // must have a track count closer to the chapter count, and after that more pairs. Full
            // ties keep the earlier option, so a single medium beats the combined run.
            if (best is (_, var bt, var bf)
                && (fit.Agree != bf.Agree ? fit.Agree < bf.Agree
                    : Math.Abs(tracks.Count - chapters.Count) != Math.Abs(bt.Count - chapters.Count)
                        ? Math.Abs(tracks.Count - chapters.Count) >= Math.Abs(bt.Count - chapters.Count)
                        : fit.Pairs <= bf.Pairs))
                continue;
            best = (which, tracks, fit);
        }
        // This is never null, because options is not empty here.
        return best!.Value;
    }

    /// <summary>The tracks of one medium, or of all media for a medium that is negative or out of range.</summary>
    public static List<MbTrack> Run(IReadOnlyList<MbMedium> media, int medium) =>
        medium < 0 || medium >= media.Count
            ? media.SelectMany(m => m.Tracks).ToList()
            : media[medium].Tracks;

    /// <summary>How far the closest medium's track count, or the release's, is from the disc's chapters.</summary>
    public static int CountGap(MbRelease r, int chapters) =>
        r.Media.Select(m => Math.Abs(m.Tracks - chapters)).Append(Math.Abs(r.Tracks - chapters)).Min();

    /// <summary>
    /// The chooser's order: releases with a score of at least 40 or with tracks, those
    /// whose count lies within three of the disc's chapters first, then live ones,
    /// then by score, then by the count gap.
    /// </summary>
    public static List<MbRelease> Order(IEnumerable<MbRelease> list, int chapters) =>
        list.Where(r => r.Score >= 40 || r.Tracks > 0)
            .OrderBy(r => Math.Min(CountGap(r, chapters), 3))
            .ThenByDescending(r => r.Live)
            .ThenByDescending(r => r.Score)
            .ThenBy(r => CountGap(r, chapters))
            .ToList();

    /// <summary>Each chapter's title from the track the shift pairs it with, or null where there is none.</summary>
    public static List<string?> Names(int chapters, IReadOnlyList<MbTrack> tracks, int shift)
    {
        var r = new List<string?>();
        for (var i = 0; i < chapters; i++)
        {
            var t = i - shift;
            // An empty title counts as no title.
            r.Add(t >= 0 && t < tracks.Count && tracks[t].Title.Length > 0 ? Clip(tracks[t].Title) : null);
        }
        return r;
    }

    /// <summary>
    /// Track t sits on chapter t + shift. Positions can fall below 0 or past the last chapter, and
    /// In then never finds them. For 3 tracks and shift 1 the result is [1, 2, 3].
    /// </summary>
    public static int?[] Laid(int tracks, int shift) => Enumerable.Range(0, tracks).Select(t => (int?)(t + shift)).ToArray();

    /// <summary>
    /// Null positions never match. This is a linear scan, so checking every chapter costs chapters
    /// × tracks.
    /// </summary>
    public static List<int> In(int?[] pos, int chapter)
    {
        var r = new List<int>();
        for (var i = 0; i < pos.Length; i++) if (pos[i] == chapter) r.Add(i);
        return r;
    }

    public static Fit Of(IReadOnlyList<double> chapters, IReadOnlyList<MbTrack> tracks, int?[] pos)
    {
        int n = 0, g = 0, m = 0;
        for (var c = 0; c < chapters.Count; c++)
        {
            var t = In(pos, c);
            if (t.Count == 0) continue;
            n++;
            // A chapter counts as Known only if every track on it has a length.
            if (t.All(i => tracks[i].Seconds > 0)) m++;
            if (AgreesAt(chapters, tracks, pos, c)) g++;
        }
        var first = Enumerable.Range(0, pos.Length).FirstOrDefault(i => pos[i] != null, -1);
        // The shift comes from the first placed track alone. For [null, 2, 3] it is 2 - 1 = 1.
        // With no placed track it is 0.
        return new Fit(first < 0 ? 0 : pos[first]!.Value - first, n, g, m);
    }

    public static bool AgreesAt(IReadOnlyList<double> chapters, IReadOnlyList<MbTrack> tracks,
                                 int?[] pos, int i)
    {
        var t = In(pos, i);
        // One track with no length stops the chapter from agreeing.
        if (t.Count == 0 || !t.All(k => tracks[k].Seconds > 0)) return false;
        var s = t.Sum(k => tracks[k].Seconds);
        // If the next chapter has no track, this chapter and the next one together may match the
        // sum instead.
        return Agrees(chapters[i], s)
            || i + 1 < chapters.Count && In(pos, i + 1).Count == 0 && Agrees(chapters[i] + chapters[i + 1], s);
    }

    /// <summary>
    /// Every track placed on a chapter, in order: two chapters may share one track or one
    /// chapter two tracks at a cost of 0.3, and a track left out costs 0.1.
    /// </summary>
    public static int?[] Sync(IReadOnlyList<double> chapters, IReadOnlyList<MbTrack> tracks)
    {
        // An exact match scores 1.5, and each tolerance of difference costs 1, down to -3. With a
        // 300 s track the tolerance is 24, so 324 scores 0.5 and 348 scores -0.5. A chapter longer
        // than the track, up to 2.5 times, scores at least 0.1. An unknown length scores 0.3.
        double Near(double ch, double song)
        {
            if (song <= 0 || ch <= 0) return 0.3;
            var tol = Math.Max(10, song * 0.08);
            var s = Math.Max(-3.0, 1.5 - Math.Abs(ch - song) / tol);
            return ch > song && ch <= song * 2.5 ? Math.Max(s, 0.1) : s;
        }
        var n = chapters.Count; var m = tracks.Count;
        // score holds the best total for the first i chapters and j tracks. how holds the step: 1
        // pairs one with one, 4 pairs two chapters with one track, 5 pairs one chapter with two
        // tracks, 2 skips a chapter and 3 skips a track.
        var score = new double[n + 1, m + 1]; var how = new byte[n + 1, m + 1];
        for (var i = 0; i <= n; i++) for (var j = 0; j <= m; j++)
        {
            if (i == 0 && j == 0) continue;
            var best = double.NegativeInfinity; byte via = 0;
            // Only a gain above 1e-9 replaces the best, so near ties keep the step tried first, in
            // the order 1, 4, 5, 2, 3.
            void Try(double v, byte k) { if (v > best + 1e-9) { best = v; via = k; } }
            if (i > 0 && j > 0) Try(score[i - 1, j - 1] + Near(chapters[i - 1], tracks[j - 1].Seconds), 1);
            // Merges need known lengths on the tracks involved.
            if (i > 1 && j > 0 && tracks[j - 1].Seconds > 0)
                Try(score[i - 2, j - 1] + Near(chapters[i - 2] + chapters[i - 1], tracks[j - 1].Seconds) - 0.3, 4);
            if (i > 0 && j > 1 && tracks[j - 1].Seconds > 0 && tracks[j - 2].Seconds > 0)
                Try(score[i - 1, j - 2] + Near(chapters[i - 1], tracks[j - 2].Seconds + tracks[j - 1].Seconds) - 0.3, 5);
            // Skipping a chapter is free. Skipping a track costs 0.1, so the first row falls by
            // 0.1 per track.
            if (i > 0) Try(score[i - 1, j], 2);
            if (j > 0) Try(score[i, j - 1] - 0.1, 3);
            score[i, j] = best; how[i, j] = via;
        }
        var pos = new int?[m];
        for (int i = n, j = m; i > 0 || j > 0;)
            switch (how[i, j])
            {
                case 1: pos[j - 1] = i - 1; i--; j--; break;
                // The track goes on the first of the two chapters. The second chapter is left
                // empty, which is the case AgreesAt's pair rule matches.
                case 4: pos[j - 1] = i - 2; i -= 2; j--; break;
                case 5: pos[j - 1] = i - 1; pos[j - 2] = i - 1; i--; j -= 2; break;
                case 2: i--; break;
                // Step 3 leaves the track's position null.
                default: j--; break;
            }
        return pos;
    }

    /// <summary>
    /// Moves one chapter's tracks to another chapter position; the chapters in between
    /// shift by one and take their tracks with them.
    /// </summary>
    public static int?[] Moved(int?[] pos, int chapters, int from, int to)
    {
        // An invalid move or a move to the same place still returns a copy, never the input array.
        if (from == to || from < 0 || to < 0 || from >= chapters || to >= chapters) return (int?[])pos.Clone();
        // Tracks placed beyond the last chapter, or not placed, keep their values.
        var lists = Enumerable.Range(0, chapters).Select(i => In(pos, i)).ToList();
        var moving = lists[from];
        lists.RemoveAt(from);
        lists.Insert(to, moving);
        var r = (int?[])pos.Clone();
        // For chapters [A, B, C], moving 0 to 2 gives [B, C, A], so A's tracks end up on chapter
        // 2.
        for (var c = 0; c < chapters; c++) foreach (var i in lists[c]) r[i] = c;
        return r;
    }

    /// <summary>Each chapter's title from the tracks placed on it, joined with " / ", or null where there are none.</summary>
    public static List<string?> Names(int chapters, IReadOnlyList<MbTrack> tracks, int?[] pos)
    {
        var r = new List<string?>();
        for (var i = 0; i < chapters; i++)
        {
            // Empty titles are dropped before joining.
            var s = string.Join(" / ", In(pos, i).Select(t => tracks[t].Title).Where(s => s.Length > 0));
            r.Add(s.Length > 0 ? Clip(s) : null);
        }
        return r;
    }

    /// <summary>
    /// The result is at most 120 characters: 119 characters, trimmed, plus the ellipsis.
    /// </summary>
    public static string Clip(string s) => s.Length > 120 ? s[..119].TrimEnd() + "…" : s;

    /// <summary>"artist - title" from the given marks, otherwise the file's name without its extension, bracketed parts and release tags.</summary>
    public static string Guess(string name, string title, string artist)
    {
        title = (title ?? "").Trim(); artist = (artist ?? "").Trim();
        if (title.Length > 0)
            return artist.Length > 0 && !title.Contains(artist, StringComparison.OrdinalIgnoreCase) ? $"{artist} - {title}" : title;
        var s = name;
        var ext = Path.GetExtension(s);
        // The extension is dropped only if it is 2–5 characters including the dot and has no
        // space, so ". The End" in "Part 2. The End" stays.
        if (ext.Length is > 1 and <= 5 && !ext.Contains(' ')) s = s[..^ext.Length];
        // Bracketed groups go with their contents, and nesting is not followed.
        s = Regex.Replace(s, @"[\[\(\{][^\]\)\}]*[\]\)\}]", " ");
        s = Regex.Replace(s, @"[._]+", " ");
        // This runs after dots become spaces, so "5.1" and "h.264" are matched here as "5 1" and
        // "h 264".
        s = Regex.Replace(s,
            @"(?i)\b(19|20)\d\d\b|\b(2160p|1080p|1080i|720p|576p|480p|4k|uhd|hdr10?|dv|sdr|blu-?ray|bdrip|brrip|bdremux|remux|web-?dl|webrip|dvdrip|dvd|hevc|h ?26[45]|x26[45]|avc|vc-?1|mpeg-?2|dts(-?hd)?( ?ma)?|truehd|atmos|ac3|e-?ac-?3|dd\+?|aac|flac|lpcm|pcm|5 1|7 1|2 0|multi|complete|proper|repack|extended|edition)\b",
            " ");
        // A dash left dangling at either end is removed.
        s = Regex.Replace(s, @"\s*-\s*$|^\s*-\s*", " ");
        s = Regex.Replace(s, @"\s+", " ").Trim();
        return s;
    }

    /// <param name="Shift">Chapter i pairs with track i - Shift.</param>
    /// <param name="Pairs">Chapters that had a track at all.</param>
    /// <param name="Agree">Chapters whose running length agrees with their track.</param>
    /// <param name="Known">Paired chapters whose track has a known length.</param>
    public sealed record Fit(int Shift, int Pairs, int Agree, int Known);
}
