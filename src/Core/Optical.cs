/*
 * Finds CD-ROM type drives and whether each is ready, tests whether a path lies on a local optical
 * drive or is a drive's root, builds a display name from the volume label, and samples a VOB's
 * sectors for scrambled packets. Most methods catch their own exceptions and return a fallback
 * value instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SolleBex.Core;

/// <summary>Optical drives and the discs in them.</summary>
public static class Optical
{
    public static List<(DriveInfo drive, bool ready)> Drives()
    {
        var r = new List<(DriveInfo, bool)>();
        // If drive enumeration itself fails, the list is returned empty rather than throwing.
        try
        {
            foreach (var d in DriveInfo.GetDrives())
                if (d.DriveType == DriveType.CDRom)
                {
                    bool ready;
                    // A drive whose readiness check throws is still listed, as not ready.
                    try { ready = d.IsReady; } catch { ready = false; }
                    r.Add((d, ready));
                }
        }
        catch { }
        return r;
    }

    /// <summary>Whether the path is on a local optical drive.</summary>
    public static bool IsOn(string path)
    {
        try
        {
            var p = Path.GetFullPath(path);
            // Paths starting with a double backslash (network shares) never count as being on an
            // optical drive.
            if (p.StartsWith(@"\\", StringComparison.Ordinal)) return false;
            var root = Path.GetPathRoot(p);
            return !string.IsNullOrEmpty(root) && new DriveInfo(root).DriveType == DriveType.CDRom;
        }
        catch { return false; }
    }

    public static bool IsRoot(string path)
    {
        try
        {
            var p = Path.GetFullPath(path);
            // Trimming then adding one backslash makes "D:\" match its root "D:\", while
            // "D:\Video" becomes "D:\Video\" and does not.
            return string.Equals(p.TrimEnd('\\') + "\\", Path.GetPathRoot(p), StringComparison.OrdinalIgnoreCase);
        }
        catch { return false; }
    }

    public static string NameOf(string root)
    {
        var label = "";
        try { label = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(root)) ?? root).VolumeLabel; }
        catch { }
        label = label.Replace('_', ' ').Trim();
        // With no label, the drive letter is used, e.g. root "D:\" gives "Disc D".
        if (label.Length == 0) return Letter(root);
        // a label with no lowercase letter is put in title case, word by word
        if (label.Any(char.IsLetter) && !label.Any(char.IsLower))
            label = string.Join(" ", label.Split(' ', StringSplitOptions.RemoveEmptyEntries)
                .Select(w => w.Length > 1 && w.All(char.IsLetter)
                    ? char.ToUpperInvariant(w[0]) + w[1..].ToLowerInvariant() : w));
        return label;

        string Letter(string r) => "Disc " + (Path.GetPathRoot(r) ?? r).TrimEnd('\\', ':');
    }

    /// <summary>Whether sampled sectors of the first sizeable VOB carry PES scrambling control bits. A file that cannot be read counts as scrambled.</summary>
    public static bool Scrambled(IReadOnlyList<string> vobs)
    {
        // Files whose length cannot be read are skipped, not treated as scrambled.
        var path = vobs.FirstOrDefault(f => { try { return new FileInfo(f).Length > 8192; } catch { return false; } });
        if (path == null) return false;
        var b = new byte[2048];
        try
        {
            using var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 2048, FileOptions.RandomAccess);
            var sectors = fs.Length / 2048;
            // For 1000 sectors this reads sectors 2, 125, 333, 500 and 750; on tiny files,
            // out-of-range and repeated positions drop out.
            foreach (var s in new long[] { 2, sectors / 8, sectors / 3, sectors / 2, sectors * 3 / 4 }.Where(x => x >= 0 && x < sectors).Distinct())
            {
                fs.Position = s * 2048;
                if (fs.Read(b, 0, 2048) < 2048 || !PesScrambled(b)) continue;
                return true;
            }
            return false;
        }
        catch (IOException) { return true; }
        catch (UnauthorizedAccessException) { return true; }
    }

    static bool PesScrambled(byte[] b)
    {
        if (b[0] != 0 || b[1] != 0 || b[2] != 1 || b[3] != 0xBA) return false;
        // The pack header is 14 bytes plus the stuffing count held in the low three bits of byte
        // 13.
        var at = 14 + (b[13] & 7);
        for (var k = 0; k < 4 && at + 9 < b.Length; k++) // up to four packets in the sector
        {
            if (b[at] != 0 || b[at + 1] != 0 || b[at + 2] != 1) return false;
            var id = b[at + 3];
            var len = b[at + 4] << 8 | b[at + 5];
            // Video, MPEG audio and private stream 1 packets decide the result: the "10" marker
            // bits must be present and the scrambling control bits non-zero.
            if (id is >= 0xE0 and <= 0xEF or >= 0xC0 and <= 0xDF or 0xBD)
                return (b[at + 6] & 0xC0) == 0x80 && (b[at + 6] & 0x30) != 0;
            // Any other packet is skipped by its 6-byte header plus its stated length.
            at += 6 + len;
        }
        return false;
    }
}
