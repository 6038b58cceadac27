using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace SolleBex.Ui;

/// Small mistakes on the form, said the same way everywhere: a red edge
/// on the box and one line under it. Path and language checks live here
/// too.
public static class Check
{
    static Brush R(string k) => (Brush)Application.Current.Resources[k]!;

    /// The message line under a box, hidden until there is something to say.
    public static ContentControl Msg(Thickness? margin = null)
    {
        var msg = new ContentControl
        {
            Style = (Style)Application.Current.Resources["FieldMsg"]!,
            Visibility = Visibility.Collapsed,
        };
        if (margin.HasValue) msg.Margin = margin.Value;
        return msg;
    }

    /// the colour goes on the box, the words under it. red only for what
    /// stops everything, amber when the box still works and we say so.
    /// Returns whether the button should go.
    public static bool Mark(Control? field, ContentControl msg, string? text, bool warn = false)
    {
        // A field is optional, so a line can stand under no box. Null text also clears the Tag.
        if (field != null) field.Tag = text == null ? null : warn ? "warn" : "err";
        msg.Content = text;
        msg.Foreground = R(warn ? "Warn" : "Bad");
        msg.Visibility = text == null ? Visibility.Collapsed : Visibility.Visible;
        // Only a red error returns false. A warning shows its line and still lets the button go.
        return text == null || warn;
    }

    public static void Clear(Control? field, ContentControl msg) => Mark(field, msg, null);

    public static void Shake(FrameworkElement el)
    {
        if (Toast.NoMotion) return;
        // An existing TranslateTransform is reused, and any other transform is replaced.
        if (el.RenderTransform is not TranslateTransform t)
        {
            t = new TranslateTransform();
            el.RenderTransform = t;
        }
        var a = new DoubleAnimationUsingKeyFrames { Duration = TimeSpan.FromMilliseconds(380) };
        // Offsets in pixels at each millisecond mark. It ends at 0 on the last frame, so the box
        // comes back where it was.
        foreach (var (x, ms) in new[] { (0.0, 0), (-7, 60), (6, 130), (-4, 200), (2, 280), (0.0, 380) })
            a.KeyFrames.Add(new EasingDoubleKeyFrame(x, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(ms))));
        // Starting again on the same property replaces a running shake, so quick repeats do not
        // stack.
        t.BeginAnimation(TranslateTransform.XProperty, a);
    }

    /// The common part of a path check. What is typed has to be a full
    /// Windows path: C:\a\b\c, \\server\share, \\?\D:\x. Never hits the
    /// network, so it answers at once.
    public static string? PathError(string p)
    {
        if (p.Length == 0) return "empty";
        try
        {
            if (!Path.IsPathFullyQualified(p)) return "bad"; // D:abc is drive relative, not a place
            string root = Path.GetPathRoot(p) ?? "";
            // "\\server" alone leaves one root part and fails; "\\server\share" leaves two.
            if (p.StartsWith(@"\\") && root.Split('\\', StringSplitOptions.RemoveEmptyEntries).Length < 2)
                return "bad";                                // a network root needs host and share
            var bad = Path.GetInvalidFileNameChars();        // the root is left out, it owns the drive colon
            // Both separators split, so "C:\a/b" gives segments "a" and "b". "C:\a:b" fails on its
            // colon.
            foreach (var seg in p[root.Length..].Split(['\\', '/']))
                if (seg.IndexOfAny(bad) >= 0) return "bad";
            Path.GetFullPath(p);                             // normalization parses it too, one more catch
            return null;
        }
        catch { return "bad"; }
    }

    /// Can the path be touched at all, nothing more. Has a deadline,
    /// because a dead server should never stop the form.
    public static async Task<Reach> ReachAsync(string path, int ms = 6000)
    {
        var t = Task.Run(() =>
        {
            try
            {
                if (File.Exists(path)) return Reach.Ok;   // a file path; a share root will not answer this way
                // Opening the folder is the test. The loop stops at the first entry, so a huge
                // folder costs no more than an empty one, and an empty folder still counts as Ok.
                foreach (var _ in Directory.EnumerateFileSystemEntries(path)) break; // one entry is enough
                return Reach.Ok;
            }
            catch (UnauthorizedAccessException) { return Reach.Denied; }
            catch (DirectoryNotFoundException) { return Reach.Missing; }
            catch (IOException x)
            {
                // A refused login (wrong name or password, locked or
                // disabled account, another login already on the server)
                // means the place is there but not for us. Anything else
                // under IOException means it is not there.
                return (x.HResult & 0xFFFF) switch
                {
                    5 or 86 or 1219
                      or 1326 or 1327 or 1331
                      or 1909 or 2242 => Reach.Denied,
                    _ => Reach.Missing,
                };
            }
            catch { return Reach.Missing; }
        });
        // On timeout the read keeps running in the background and its answer is dropped. t.Result
        // cannot block here, because t has finished, and every error inside it is already caught.
        return await Task.WhenAny(t, Task.Delay(ms)) == t ? t.Result : Reach.NoAnswer;
    }

    /// Same place written two ways is still one place.
    static string Full(string p)
    {
        // Trimming the trailing backslash makes "C:\a\" and "C:\a" compare equal. Unparsable text
        // is compared as typed.
        try { return Path.GetFullPath(p).TrimEnd('\\'); }
        catch { return p.TrimEnd('\\'); }
    }

    public static bool Same(string a, string b) =>
        string.Equals(Full(a), Full(b), StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// The added backslash keeps "C:\ab" from counting as inside "C:\a". A path is never inside
    /// itself.
    /// </summary>
    public static bool Inside(string inner, string outer) =>
        Full(inner).StartsWith(Full(outer) + "\\", StringComparison.OrdinalIgnoreCase);

    /// The language box's own line: "v.lang.bad" under a code LangOk refuses, nothing otherwise.
    public static void Lang(TextBox box, ContentControl msg) => Mark(box, msg, LangOk(box.Text) ? null : Words.T("v.lang.bad"));

    /// A language is good when it comes out as three lowercase letters.
    /// Empty means nothing typed, never wrong.
    public static bool LangOk(string text)
    {
        string s = text.Trim();
        if (s.Length == 0) return true;
        string t = Langs.Norm(s);
        // Whatever Norm returns must be exactly three letters a to z; capitals or accented letters
        // fail.
        return t.Length == 3 && t.All(c => c is >= 'a' and <= 'z');
    }
}
