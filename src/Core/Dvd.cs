using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace SolleBex.Core;

// Reads the disc's IFOs directly. They hold every program chain, its playback time and
// each audio and subtitle stream. Each long enough PGC becomes one disc title.
internal static class Dvd
{
    /// <summary>
    /// IFO fields are big-endian, so the first byte is the highest; 00 00 01 00 reads as 256.
    /// </summary>
    private static uint U32(byte[] b, int at) => (uint)b[at] << 24 | (uint)b[at + 1] << 16 | (uint)b[at + 2] << 8 | b[at + 3];
    private static int U16(byte[] b, int at) => b[at] << 8 | b[at + 1];
    /// <summary>
    /// One BCD byte holds two decimal digits, so 0x59 gives 59.
    /// </summary>
    private static int Bcd(byte x) => (x >> 4) * 10 + (x & 15);

    // A BCD playback time: hours, minutes, seconds, then frames at the rate its top bits name.
    private static double Time(byte[] b, int at)
    {
        // The top two bits of the frame byte pick the rate: 3 means 29.97, any other value 25.
        var rate = (b[at + 3] >> 6) == 3 ? 29.97 : 25;
        // Only the low six bits count frames. Bytes 00 01 30 50 give 60 + 30 + 10/25 = 90.4
        // seconds.
        return Bcd(b[at]) * 3600 + Bcd(b[at + 1]) * 60 + Bcd(b[at + 2]) + Bcd((byte)(b[at + 3] & 0x3F)) / rate;
    }

    private static string Lang2(byte[] b, int at)
    {
        // Trimming NULs and spaces turns an unset code into "". Two-letter codes outside the table
        // pass through unchanged.
        var code = Encoding.ASCII.GetString(b, at, 2).Trim('\0', ' ').ToLowerInvariant();
		return code switch { "he" or "iw" => "heb", "en" => "eng", "fr" => "fre", "de" => "ger", "es" => "spa", "it" => "ita",
		    "ru" => "rus", "ar" => "ara", "ja" => "jpn", "nl" => "dut", "pt" => "por", "pl" => "pol", "tr" => "tur", "" => "", _ => code };
    }

    // No usable IFO data: the whole title is one VTS's VOBs glued in order.
    private static DiscTitle Whole(string nn, List<string> vobs) => new()
    {
        Id = nn, Seconds = 0, VideoCodec = "mpeg2", Bytes = vobs.Sum(f => new FileInfo(f).Length),
        Input = ["-fflags", "+genpts", "-probesize", "100M", "-analyzeduration", "100M", "-i",
                 "concat:" + string.Join('|', vobs)],
    };

    /// <summary>
    /// Throws if root has no VIDEO_TS folder. Titles come back sorted, with only the first marked
    /// Main.
    /// </summary>
    public static DiscInfo Read(string root)
    {
        string vts = Path.Combine(root, "VIDEO_TS");
        var found = new List<DiscTitle>();

        // Sorting by name, ignoring case, keeps VTS_01 before VTS_02 whatever order the file
        // system lists them in.
        foreach (var ifo in Directory.GetFiles(vts, "VTS_??_0.IFO").OrderBy(x => x, StringComparer.OrdinalIgnoreCase))
        {
            byte[] b;
            // An IFO that can't be read is skipped, with no whole-VTS fallback.
            try { b = File.ReadAllBytes(ifo); } catch { continue; }
            // The two characters after "VTS_", so VTS_03_0.IFO gives "03".
            string nn = Path.GetFileName(ifo)[4..6];
            // The _0 VOB holds the VTS menus, so it is left out of the title's video.
            var vobs = Directory.GetFiles(vts, $"VTS_{nn}_*.VOB").Where(f => !f.EndsWith("_0.VOB", StringComparison.OrdinalIgnoreCase)).OrderBy(x => x, StringComparer.OrdinalIgnoreCase).ToList();
            // A short file or a wrong signature keeps the VOBs as one untimed title. With no VOBs
            // the VTS is dropped.
            if (b.Length < 1024 || Encoding.ASCII.GetString(b, 0, 12) != "DVDVIDEO-VTS")
            { if (vobs.Count > 0) found.Add(Whole(nn, vobs)); continue; }

            // The audio streams the VTS declares, each with the stream id FFmpeg gives it.
            var audio = new List<DiscTrack>();
            // Reads at most eight 8-byte entries, whatever the count field says.
            int n = U16(b, 0x202);
            for (int k = 0; k < Math.Min(8, n); k++)
            {
                int at = 0x204 + k * 8;
                int coding = b[at] >> 5;
                string codec = coding switch { 0 => "ac3", 2 or 3 => "mp2", 4 => "lpcm", 6 => "dts", _ => "" };
                // The stream id depends only on the coding and the entry's position. An unknown
                // coding gets an empty codec but still an MPEG-range id.
                int ff = coding switch { 0 => 0x80 + k, 6 => 0x88 + k, 4 => 0xA0 + k, _ => 0x1C0 + k };
                // The language is read only when bit 2 is set. The channel count is the low three
                // bits plus one, so 5 gives 6 channels.
                audio.Add(new DiscTrack(ff, codec, (b[at] & 4) != 0 ? Lang2(b, at + 2) : "", (b[at + 1] & 7) + 1));
            }

            var subs = new List<DiscTrack>();
			{
                int n2 = U16(b, 0x254);
                // Reads at most 32 6-byte entries. Ids run from 0x20 in declaration order.
                for (int k = 0; k < Math.Min(32, n2); k++)
                {
                    int at = 0x256 + k * 6;
                    subs.Add(new DiscTrack(0x20 + k, "dvd_subtitle", Lang2(b, at + 2), 0));
                }
			}

            var vid = Directory.GetFiles(vts, $"VTS_{nn}_*.VOB").Where(f => !f.EndsWith("_0.VOB", StringComparison.OrdinalIgnoreCase)).OrderBy(x => x, StringComparer.OrdinalIgnoreCase).ToList();
            if (vid.Count == 0) continue;
            long vidBytes = vid.Sum(f => new FileInfo(f).Length);
            // The table's sector number times 2048 gives its byte offset. If it is zero or past
            // the end of the file, the whole VTS becomes one title.
            int ptt = (int)U32(b, 0xCC) * 2048;
            if (ptt <= 0 || ptt + 8 > b.Length) { found.Add(Whole(nn, vid)); continue; }
            int before = found.Count;
            int count = U16(b, ptt);
            for (int k = 0; k < count; k++)
            {
                int at = ptt + 8 + k * 8;
                // If the table is cut short, reading stops there and keeps the titles already
                // found.
                if (at + 8 > b.Length) break;
                int pgc = ptt + (int)U32(b, at + 4);
                // 236 bytes reach past the two offsets read at +230 and +232.
                if (pgc + 236 > b.Length) continue;

                int cells = b[pgc + 2], programs = b[pgc + 3];
                double seconds = Time(b, pgc + 4);
                // Anything under a minute, or with no programs, is not offered as a title.
                if (seconds < 60 || programs == 0) continue;   // previews, warnings, zero-lengths

                // Both offsets are relative to the PGC's own start.
                int maps = pgc + U16(b, pgc + 230), times = pgc + U16(b, pgc + 232);

                // Playback time of each cell and the sector range they span; each chapter
                // starts after the time of the entries before its program.
                var cellStarts = new List<double>();
                long start = long.MaxValue, stop = 0;
                // Each 24-byte entry gives a time at +4, a first sector at +8 and a last sector at
                // +20.
                for (int c = 0; c < programs; c++)
                {
                    int cellAt = times + c * 24;
                    if (cellAt + 24 > b.Length) break;
                    cellStarts.Add(Time(b, cellAt + 4));
                    start = Math.Min(start, U32(b, cellAt + 8));
                    stop = Math.Max(stop, U32(b, cellAt + 20));
                }
                var chapters = new List<double>();
                for (int c = 0; c < cells && maps + c < b.Length; c++)
                {
                    int program = b[maps + c] - 1;
                    // A chapter starts at the sum of the times before its program. Program 3 after
                    // entries of 120 s and 300 s starts at 420 s. Program 0 or 1 starts at 0.
                    chapters.Add(cellStarts.Take(Math.Max(0, program)).Sum());
                }

                // Sectors are relative to the title VOBs joined together. The end is exclusive, so
                // sectors 0–999 give bytes 0 to 2,048,000.
                long first = start * 2048, last = (stop + 1) * 2048;
                var cat = string.Concat("concat:", string.Join('|', vid));
                // A range covering the whole set, give or take one sector, is passed as plain
                // concat. Otherwise FFmpeg's subfile protocol limits reading to that byte range.
                var addr = first == 0 && last >= vidBytes - 2048 ? cat : $"subfile,,start,{first},end,{last},,:" + cat;
                found.Add(new() {
                    Id = $"{nn}-{k + 1}", Seconds = seconds, Chapters = chapters.Distinct().OrderBy(t => t).ToList(),
                    Audio = audio, Subs = subs, VideoCodec = "mpeg2", Bytes = Math.Min(vidBytes, last - first),
                    Input = ["-fflags", "+genpts", "-probesize", "100M", "-analyzeduration", "100M", "-i", addr],
                });
            }
            // No PGC long enough: keep the whole VTS as one title rather than lose it.
            if (found.Count == before) found.Add(Whole(nn, vid));
        }

        // Longest first, larger on ties; the first one is the main title.
        var titles = found.OrderByDescending(t => t.Seconds).ThenByDescending(t => t.Bytes).ToList();
        for (int i = 0; i < titles.Count; i++) titles[i].Main = i == 0;

        // The main title's VOBs tell whether the disc is scrambled.
        var firstVobs = titles.Count == 0 ? [] : Directory.GetFiles(vts, $"VTS_{titles[0].Id[..2]}_*.VOB")
            .Where(f => !f.EndsWith("_0.VOB", StringComparison.OrdinalIgnoreCase)).OrderBy(x => x, StringComparer.OrdinalIgnoreCase).ToList();
        // Id[..2] is the VTS number of the main title. With no titles, an empty list is passed.
        return new() { Kind = "dvd", Root = root, Name = DiscInfo.NameOf(root), Locked = Optical.Scrambled(firstVobs), Titles = titles };
    }
}
