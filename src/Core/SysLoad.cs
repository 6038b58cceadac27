using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace SolleBex.Core;

/// <summary>
/// Cpu, CpuWork, Mem and Commit are percentages from 0 to 100; MemUsed and MemTotal are bytes.
/// </summary>
public sealed record SysSample(double Cpu, double CpuWork, double Mem, long MemUsed, long MemTotal, double Commit, int Cores);

// CPU measured two ways: Cpu is the whole machine from Windows' idle count,
// CpuWork is the share taken by our own live processes.
public static class SysLoad
{
    /// <summary>
    /// Totals from the previous Take; the first call has no baseline and reports Cpu as 0.
    /// </summary>
    private static long lastIdle, lastAll;
    private static DateTime lastAt;
    // CPU each live process has spent so far, by process id
    private static readonly Dictionary<int, TimeSpan> lastWork = [];

    [DllImport("kernel32.dll")] private static extern bool GetSystemTimes(out long idle, out long kernel, out long user);
    [DllImport("kernel32.dll")] private static extern bool GlobalMemoryStatusEx(ref MemStatus m);
    [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
    private static extern bool GetDiskFreeSpaceEx(string dir, out ulong freeForUser, out ulong total, out ulong totalFree);

    private struct MemStatus
    {
        public uint Length, Load;
        public ulong TotalPhys, AvailPhys, TotalPageFile, AvailPageFile, TotalVirtual, AvailVirtual, AvailExtendedVirtual;
    }

    private static readonly HashSet<string> Own = new(StringComparer.OrdinalIgnoreCase) // left out of the top lists: Windows' own processes, ffmpeg and this app
    {
        "Idle", "System", "Registry", "Memory Compression", "smss", "csrss", "wininit", "winlogon",
        "services", "lsass", "LsaIso", "svchost", "dwm", "fontdrvhost", "sihost", "ctfmon", "audiodg",
        "WmiPrvSE", "spoolsv", "conhost", "RuntimeBroker", "SearchHost", "SearchIndexer", "StartMenuExperienceHost",
        "ShellExperienceHost", "TextInputHost", "explorer", "MsMpEng", "NisSrv", "SecurityHealthService",
        "SecurityHealthSystray", "WUDFHost", "dllhost", "taskhostw", "Taskmgr", "ffmpeg", "ffprobe", "SolleBex",
        "MpDefenderCoreService", "smartscreen", "ApplicationFrameHost", "SystemSettings", "LockApp",
        "backgroundTaskHost", "UserOOBEBroker", "CompPkgSrv", "WidgetService", "Widgets", "PhoneExperienceHost",
    };

    public static SysSample Take()
    {
        double cpu = 0, workCpu = 0;
        var at = DateTime.UtcNow;
        if (GetSystemTimes(out long idle, out long kernel, out long user))
        {
            // Kernel time from GetSystemTimes already includes idle time, so kernel plus user is
            // all the time that passed.
            long all = kernel + user;
            long dAll = all - lastAll, dIdle = idle - lastIdle;
            // Busy share of the gap: 1000 ticks with 250 idle gives 75.
            if (lastAll > 0 && dAll > 0) cpu = Math.Clamp(100.0 * (1 - dIdle / (double)dAll), 0, 100);
            lastAll = all; lastIdle = idle;
        }
        // our own work: CPU our processes spent since the last look, over wall clock times cores
        var dt = at - lastAt;
        double dtSec = dt.TotalSeconds;
        var seen = new Dictionary<int, TimeSpan>();
        double dWork = 0;
        foreach (var p in Pause.Live())
        {
            try
            {
                if (p.HasExited) continue;
                var t = p.TotalProcessorTime;
                seen[p.Id] = t;
                // A process seen for the first time only sets its baseline and adds nothing.
                if (lastWork.TryGetValue(p.Id, out var was)) dWork += (t - was).TotalSeconds;
            }
            catch { }
        }
        // Rebuilt from this pass so that exited ids drop out.
        lastWork.Clear();
        foreach (var kv in seen) lastWork[kv.Key] = kv.Value;
        if (lastAt != default && dtSec > 0)
            workCpu = Math.Clamp(dWork / (dtSec * Environment.ProcessorCount) * 100, 0, cpu > 0 ? cpu : 100);
        lastAt = at;
        // GlobalMemoryStatusEx needs Length set to the struct size before the call.
        var m = new MemStatus { Length = (uint)Marshal.SizeOf<MemStatus>() };
        double mem = 0, commit = 0;
        long used = 0, total = 0;
        if (GlobalMemoryStatusEx(ref m))
        {
            total = (long)m.TotalPhys;
            used = (long)(m.TotalPhys - m.AvailPhys);
            mem = total > 0 ? 100.0 * used / total : 0;
            // TotalPageFile is the commit limit, so this is the share of that limit in use.
            commit = m.TotalPageFile > 0 ? 100.0 * (m.TotalPageFile - m.AvailPageFile) / m.TotalPageFile : 0;
        }
        return new(cpu, workCpu, mem, used, total, commit, Environment.ProcessorCount);
    }

    // Free space for the user and the drive's size; null when it can't be read.
    public static (long free, long total)? Space(string dir)
    {
        try
        {
            // The directory is given a trailing backslash for the API, and the ulong sizes are
            // clamped to fit a long.
            return GetDiskFreeSpaceEx(dir.EndsWith('\\') ? dir : dir + "\\",
                out ulong freeUser, out ulong total, out _)
                ? ((long)Math.Min(freeUser, long.MaxValue), (long)Math.Min(total, long.MaxValue))
                : null;
        }
        catch { return null; }
    }

    // The drive root without its slash ("C:"), or the share name for a UNC path.
    public static string Where(string dir)
    {
        try
        {
            var full = Path.GetFullPath(dir);
            if (full.StartsWith(@"\\"))
            {
                var p = full.TrimStart('\\').Split('\\');
                // \\server\share\x splits into server, share and x; the share is returned, or the
                // server when it stands alone.
                return p.Length > 1 ? p[1] : p[0];
            }
            return (Path.GetPathRoot(full) ?? full).TrimEnd('\\');
        }
        catch { return dir; }
    }

    // Days since Windows started.
    public static double UpDays => Environment.TickCount64 / 86_400_000.0;

    // Top memory users by working set, summed per process name.
    public static List<(string Name, long Bytes)> TopMemory(int n)
    {
        // The first process seen with each name is kept to read the shown description from.
        var by = new Dictionary<string, (long Bytes, Process Sample)>(StringComparer.OrdinalIgnoreCase);
        int me = Environment.ProcessId;
        foreach (var p in Process.GetProcesses())
        {
            try
            {
                if (p.Id == me || Own.Contains(p.ProcessName)) continue;
                long b = p.WorkingSet64;
                by[p.ProcessName] = by.TryGetValue(p.ProcessName, out var o) ? (o.Bytes + b, o.Sample) : (b, p);
            }
            catch { }
        }
        return by.OrderByDescending(kv => kv.Value.Bytes).Take(n).Select(kv => (Shown(kv.Value.Sample, kv.Key), kv.Value.Bytes)).ToList();
    }

    // Top CPU users, summed per process name. CPU comes from the gap in
    // TotalProcessorTime across one second, as a share of all cores.
    public static async Task<List<(string Name, double Pct)>> TopCpu(int n)
    {
        int me = Environment.ProcessId;
        var before = new Dictionary<int, (string Name, TimeSpan Cpu)>();
        foreach (var p in Process.GetProcesses())
        {
            try { if (p.Id != me && !Own.Contains(p.ProcessName)) before[p.Id] = (p.ProcessName, p.TotalProcessorTime); }
            catch { }
        }
        var t0 = DateTime.UtcNow;
        await Task.Delay(1000);
        // Measured rather than assumed to be 1 s, since the delay can overrun; 1.02 s on 8 cores
        // is 8.16 core-seconds.
        var wall = (DateTime.UtcNow - t0).TotalSeconds * Environment.ProcessorCount;
        var c = new Dictionary<string, (double Busy, Process Sample)>(StringComparer.OrdinalIgnoreCase);
        foreach (var p in Process.GetProcesses())
        {
            try
            {
                // A pid that began after the first pass has no baseline, and one
                // with another name is a different program reusing the number
                if (!before.TryGetValue(p.Id, out var then) || then.Name != p.ProcessName) continue;
                double took = (p.TotalProcessorTime - then.Cpu).TotalSeconds;
                c[p.ProcessName] = c.TryGetValue(p.ProcessName, out var o) ? (o.Busy + took, o.Sample) : (took, p);
            }
            catch { }
        }
        // 2.04 s busy over 8.16 gives 25; names with no CPU in the window are dropped.
        return c.Where(kv => kv.Value.Busy > 0).OrderByDescending(kv => kv.Value.Busy).Take(n).Select(kv => (Shown(kv.Value.Sample, kv.Key), Math.Round(kv.Value.Busy / wall * 100))).ToList();
    }

    // The program's file description when it has a short one, else the process
    // name. MainModule can throw (access denied, exited mid-call).
    private static string Shown(Process p, string name)
    {
        try
        {
            var d = p.MainModule?.FileVersionInfo.FileDescription?.Trim();
            // Descriptions longer than 40 characters fall back to the process name.
            if (!string.IsNullOrEmpty(d) && d.Length <= 40) return d;
        }
        catch { }
        return name;
    }
}
