using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace SolleBex.Core;

/// <summary>
/// The queue as it was last saved, kept as JSON in the given folder. It is written on
/// every change, so a crash or a power cut loses nothing.
/// </summary>
public sealed class SavedQueue
{
    public string Out { get; set; } = "";
    /// <summary>When the queue was saved.</summary>
    public DateTime Saved { get; set; }

    public bool There { get; set; }
    public List<SavedFilm> Films { get; set; } = new();

    static readonly JsonSerializerOptions Opts = new() { WriteIndented = true };

    public static string FileIn(string home) => Path.Combine(home, "queue-saved.json");

    // Written to a sibling first and moved over the old file, so a cut-off write never
    // leaves a half-written queue behind.
    public void Write(string home)
    {
        Directory.CreateDirectory(home);
        var path = FileIn(home);
        var sibling = path + ".new";
        File.WriteAllText(sibling, JsonSerializer.Serialize(this, Opts), new System.Text.UTF8Encoding(false));
        File.Move(sibling, path, overwrite: true);
    }

    public static SavedQueue? Read(string home, Action<string> log)
    {
        var path = FileIn(home);
        if (!File.Exists(path)) return null;
        // A missing file, an unreadable file and JSON that fails to parse all give null, so the
        // caller starts with an empty queue. Only the parse or read failure is logged.
        try { return JsonSerializer.Deserialize<SavedQueue>(File.ReadAllText(path)); }
        catch (Exception ex) { log($"saved queue unreadable: {ex.Message}"); return null; }
    }

    public static void Forget(string home)
    {
        // Any failure to delete is ignored, so forgetting never throws.
        try { File.Delete(FileIn(home)); } catch { }
    }
}
