using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace SolleBex.Core;

/// <summary>
/// Rascunho - a edição que ainda não foi gravada como tag - guardado em JSON numa pasta local, um arquivo por origem.
/// A chave é o SHA256 do caminho completo com o tamanho do arquivo da origem.
/// </summary>
public sealed class MbDraft
{
    public int V { get; set; } = 1;
    /// <summary>O arquivo da origem - conferido ao abrir o rascunho.</summary>
    public string Film { get; set; } = "";
    public long Size { get; set; }
    public DateTime Saved { get; set; }
    /// <summary>A busca da edição.</summary>
    public string Search { get; set; } = "";
    public MbRelease? Release { get; set; }
    public List<MbMedium> Media { get; set; } = new();
    public int Medium { get; set; } = -1;
    public List<int?> Pos { get; set; } = new();
    /// <summary>Títulos editados, por índice; capítulos com o texto do editor.</summary>
    public Dictionary<int, string> Songs { get; set; } = new();
    public Dictionary<int, string> Chapters { get; set; } = new();
    /// <summary>Medidas, por índice.</summary>
    public List<double> Lens { get; set; } = new();

    /// <summary>
    /// Public fields are serialized too, not just properties.
    /// </summary>
    private static readonly JsonSerializerOptions Opt = new() { IncludeFields = true };

    /// <summary>Pasta dos rascunhos.</summary>
    public static string Folder = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SolleBex", "drafts");

    /// <summary>Caminho do rascunho: SHA256 do caminho completo (minúsculo) com o tamanho, 32 dígitos hex.</summary>
    public static string FileOf(string film, long size)
    {
        // E.g. "c:\music\a.flac|5242880". A change in size gives a new key, so a changed source
        // never picks up an older draft.
        string id = Path.GetFullPath(film).ToLowerInvariant() + "|" + size.ToString(CultureInfo.InvariantCulture);
        byte[] h = SHA256.HashData(Encoding.UTF8.GetBytes(id));
        // Only the first 32 of the 64 hex digits are kept, 128 bits of the hash.
        return Path.Combine(Folder, Convert.ToHexString(h)[..32].ToLowerInvariant() + ".json");
    }

    /// <summary>O rascunho do arquivo, se houver, tiver edição e for do mesmo caminho e tamanho; senão null.</summary>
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

    /// <summary>Nunca lança - uma falha ao salvar só devolve false.</summary>
    public static bool Save(MbDraft d)
    {
        try
        {
            Directory.CreateDirectory(Folder);
            string f = FileOf(d.Film, d.Size);
            // Temporário único por save (GUID), depois movido por cima: quem lê nunca vê um arquivo pela metade.
            string tmp = f + "." + Guid.NewGuid().ToString("N")[..8] + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(d, Opt), new UTF8Encoding(false));
            // If this throws, the temporary file stays behind until Sweep removes it after an
            // hour.
            File.Move(tmp, f, true);
            return true;
        }
        catch { return false; }
    }

    /// <summary>Apaga o rascunho do arquivo, se houver; falhas são ignoradas.</summary>
    public static void Drop(string film, long size)
    {
        try { string f = FileOf(film, size); if (File.Exists(f)) File.Delete(f); } catch { }
    }

    /// <summary>Limpa sobras: .tmp com mais de uma hora e rascunhos com mais de <paramref name="days"/> dias.</summary>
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
