using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace SolleBex.Core;

/// <summary>
/// Draft - the edit not yet written as tags - kept as JSON in a local folder, one file per source.
/// The key is the SHA256 of the source's full path together with its file size.
/// </summary>
public sealed class MbDraft
{
    public int V { get; set; } = 1;
    /// <summary>The source file - checked when the draft is opened.</summary>
    public string Film { get; set; } = "";
    public long Size { get; set; }
    public DateTime Saved { get; set; }
    /// <summary>The release search.</summary>
    public string Search { get; set; } = "";
    public MbRelease? Release { get; set; }
    public List<MbMedium> Media { get; set; } = new();
    public int Medium { get; set; } = -1;
    public List<int?> Pos { get; set; } = new();
    /// <summary>Edited titles, by index; chapters with the editor's text.</summary>
    public Dictionary<int, string> Songs { get; set; } = new();
    public Dictionary<int, string> Chapters { get; set; } = new();
    /// <summary>Lengths, by index.</summary>
    public List<double> Lens { get; set; } = new();

    /// <summary>
    /// Public fields are serialized too, not just properties.
    /// </summary>
    private static readonly JsonSerializerOptions Opt = new() { IncludeFields = true };

    /// <summary>The drafts' folder.</summary>
    public static string Folder = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SolleBex", "drafts");

    /// <summary>The draft's path: SHA256 of the full path (lower case) with the size, 32 hex digits.</summary>
    public static string FileOf(string film, long size)
    {
        // E.g. "c:\music\a.flac|5242880". A change in size gives a new key, so a changed source
        // never picks up an older draft.
        string id = Path.GetFullPath(film).ToLowerInvariant() + "|" + size.ToString(CultureInfo.InvariantCulture);
        byte[] h = SHA256.HashData(Encoding.UTF8.GetBytes(id));
        // Only the first 32 of the 64 hex digits are kept, 128 bits of the hash.
        return Path.Combine(Folder, Convert.ToHexString(h)[..32].ToLowerInvariant() + ".json");
    }

    /// <summary>The file's draft, if there is one, it has a release and it is for the same path and size; otherwise null.</summary>
    public static MbDraft? Load(string film, long size)
    {
        try
        {
            string f = FileOf(film, size);
            if (!File.Exists(f)) return null;
            var d = JsonSerializer.Deserialize<MbDraft>(File.ReadAllText(f, Encoding.UTF8), Opt);
            // Film and Size are checked again, so a draft is returned only for the path and size
            // it was saved with. A draft without Release counts as no draft.
            return d != null && d.Release != null && d.Size == size && string.Equals(d.Film, film, StringComparison.OrdinalIgnoreCase) ? d : null;
        }
        catch { return null; }
    }

    /// <summary>Never throws - a failed save just returns false.</summary>
    public static bool Save(MbDraft d)
    {
        try
        {
            Directory.CreateDirectory(Folder);
            string f = FileOf(d.Film, d.Size);
            // A temporary file unique to each save (GUID), then moved over the old one: a reader never sees a half-written file.
            string tmp = f + "." + Guid.NewGuid().ToString("N")[..8] + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(d, Opt), new UTF8Encoding(false));
            // If this throws, the temporary file stays behind until Sweep removes it after an
            // hour.
            File.Move(tmp, f, true);
            return true;
        }
        catch { return false; }
    }

    /// <summary>Deletes the file's draft, if any; failures are ignored.</summary>
    public static void Drop(string film, long size)
    {
        try { string f = FileOf(film, size); if (File.Exists(f)) File.Delete(f); } catch { }
    }

    /// <summary>Clears leftovers: .tmp files over an hour old and drafts older than <paramref name="days"/> days.</summary>
    public static void Sweep(int days = 90)
    {
        try
        {
            if (!Directory.Exists(Folder)) return;
            foreach (string f in Directory.GetFiles(Folder))
            {
                var age = DateTime.UtcNow - File.GetLastWriteTimeUtc(f);
                // Age comes from the last write time, so saving a draft again restarts its count.
                if (f.EndsWith(".tmp", StringComparison.OrdinalIgnoreCase) ? age.TotalHours > 1 : age.TotalDays > days)
                    try { File.Delete(f); } catch { }
            }
        }
        catch { }
    }
}
