using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;

namespace SolleBex.Core;

/// <summary>
/// Pause for every external process the program runs: each registered process is
/// suspended while the pause is on, and the time held can be taken out of a measured
/// duration.
/// </summary>
public static class Pause
{
    /// <summary>
    /// This lock also guards On, since and spans.
    /// </summary>
    static readonly HashSet<Process> live = new();
    static readonly List<(DateTime from, DateTime to)> spans = new();
    static DateTime since;

    [DllImport("ntdll.dll")] static extern int NtSuspendProcess(nint handle);
    [DllImport("ntdll.dll")] static extern int NtResumeProcess(nint handle);

    /// <summary>Whether the pause is on.</summary>
    public static bool On { get; private set; }
    public static DateTime Since => since;

    internal static void Add(Process p)
    {
        // A process added during a pause is suspended at once.
        lock (live) { live.Add(p); if (On) Hold(p, true); }
    }

    internal static void Remove(Process p)
    {
        lock (live) live.Remove(p);
    }

    public static List<Process> Live()
    {
        lock (live) return live.ToList();
    }

    public static void Set(bool on)
    {
        lock (live)
        {
            if (On == on) return;
            On = on;
            // A span is closed only on resume, and Held adds the open one itself.
            if (on) since = DateTime.Now; else spans.Add((since, DateTime.Now));
            foreach (var p in live) Hold(p, on);
        }
    }

    /// <summary>Seconds the process(es) were held within the interval, closed spans plus the one still open.</summary>
    public static double Held(DateTime from, DateTime to)
    {
        lock (live)
        {
            var s = 0.0;
            foreach (var (a, b) in spans) s += Overlap(a, b, from, to);
            if (On) s += Overlap(since, DateTime.Now, from, to);
            return s;
        }
    }

    public static void Reset()
    {
        // Closed spans are dropped, and an open pause now counts from this moment.
        lock (live) { spans.Clear(); if (On) since = DateTime.Now; }
    }

    /// <summary>Kills every process tree still running, even one held suspended, and ends the pause.</summary>
    public static void EndAll()
    {
        lock (live)
        {
            foreach (var p in live)
                try { if (!p.HasExited) p.Kill(entireProcessTree: true); } catch { }
            // The open pause is not added to spans, so Held no longer counts it.
            live.Clear(); On = false;
        }
    }

    static double Overlap(DateTime a, DateTime b, DateTime from, DateTime to)
    {
        // For a span of 10:00–10:05 and an interval of 10:03–10:10, the overlap is 120 s.
        var start = a > from ? a : from; var end = b < to ? b : to;
        return end > start ? (end - start).TotalSeconds : 0;
    }

    static void Hold(Process p, bool hold)
    {
        // The status is ignored. A process that has exited or whose handle fails is passed over.
        try { if (!p.HasExited) _ = hold ? NtSuspendProcess(p.Handle) : NtResumeProcess(p.Handle); } catch { }
    }
}
