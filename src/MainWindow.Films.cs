using Microsoft.Win32;
using SolleBex.Core;
using SolleBex.Ui;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace SolleBex;

public partial class MainWindow : Window
{
    void Files_Click(object s, RoutedEventArgs e)
    {
        if (job is not null || checking)
        {
            Toast.Show(Tone.Info, Words.T("t.scan.busy"), null, null);
            return;
        }
        // Example: extensions ".mkv" and ".mp4" give the pattern "*.mkv;*.mp4".
        var many = string.Join(";", Scanner.Exts.Select(x => "*" + x));
        var pick = new OpenFileDialog
        {
            Multiselect = true,
            CheckFileExists = true,
            Title = Words.T("pickFiles"),
            // One word catches the compound forms by suffix, and what the
            // program cannot open is said by the scanner, not hidden here.
            Filter = Words.T("pickFiles.kind") + "|" + many,
        };
        // The dialog starts in the last picked-files folder, else the folder box, else the system
        // default.
        var at = filesDir.Length > 0 && Directory.Exists(filesDir) ? filesDir
            : Directory.Exists(FolderBox.Text) ? FolderBox.Text : "";
        if (at.Length > 0) pick.InitialDirectory = at;
        if (pick.ShowDialog(this) != true || pick.FileNames.Length == 0) return;
        // Only the first file's folder is remembered for next time.
        filesDir = Path.GetDirectoryName(pick.FileNames[0]) ?? "";
        SavePrefs();
        Scan(pick.FileNames, every: true, dropped: true);
    }

    void FolderBox_KeyDown(object s, System.Windows.Input.KeyEventArgs e)
    {
        if (e.Key == System.Windows.Input.Key.Enter) Scan_Click(s, e);
    }

    // A local edit settles on its own, so the mark never outstays what it says.
    void FolderBox_TextChanged(object s, TextChangedEventArgs e)
    {
        // While a reach check runs, the mark is left for the check to set.
        if (FolderMsg is not null && !checking) Check.Clear(FolderBox, FolderMsg);
    }

    // Scanning over the network is awaited here, because the consequence of
    // trusting the answer is the whole batch.
    async void Scan_Click(object s, RoutedEventArgs e)
    {
        if (job is not null)
        {
            Toast.Show(Tone.Info, Words.T("t.scan.busy"), null, null);
            return;
        }
        if (checking) return;
        // Quotes are stripped so a path pasted as "C:\Films" still resolves.
        var a = FolderBox.Text.Trim().Trim('"');
        if (!await FolderOk(a)) return;
        SavePrefs();
        Scan([a]);
    }

    // The folder's answer, if it is one worth asking.
    // Answering is only worth it when the place would open; slowness is left
    // to the per-file check.
    async Task<bool> FolderOk(string p)
    {
        var bad = Check.PathError(p);
        if (bad is not null)
            return Refuse(FolderBox, FolderMsg,
                Words.T(bad == "empty" ? "v.folder.empty" : "v.folder.bad"));
        checking = true;
        ScanBtn.IsEnabled = false;
        SummaryText.Text = Words.T("v.checking");
        try
        {
            var worst = await Check.ReachAsync(p);
            var share = Connect.ShareOf(p);
            // A denied share gets one connect prompt and one retry. Other results are reported as
            // they are.
            if (worst == Reach.Denied && share.Length > 0 && Connect.Ask(this, share, read: true))
            {
                askedShares.Add(share);
                Toast.Show(Tone.Ok, Words.T("t.cn.ok"), null, share);
                worst = await Check.ReachAsync(p);
            }
            if (worst == Reach.Ok) { Check.Clear(FolderBox, FolderMsg); return true; }
            return Refuse(FolderBox, FolderMsg,
                Words.T(worst == Reach.Denied ? "v.folder.denied"
                      : worst == Reach.Missing ? "v.folder.missing" : "v.folder.slow"));
        }
        finally
        {
            // Clearing the flag in finally keeps Files, Drop, Drive and Scan usable even when the
            // check throws. The button stays off if a scan job has meanwhile started.
            checking = false;
            ScanBtn.IsEnabled = job is null;
            Refresh();     // the line that read "Checking" says what it found
        }
    }

    // One way to say a field failed, so every screen refuses the same way.
    static bool Refuse(Control field,
        ContentControl msg, string text)
    {
        Check.Mark(field, msg, text);
        Check.Shake(field);
        field.Focus();
        return false;
    }

    void OnDrop(object s, DragEventArgs e)
    {
        if (!e.Data.GetDataPresent(DataFormats.FileDrop)) return;
        if (job is not null || checking)
        {
            Toast.Show(Tone.Info, Words.T("t.scan.busy"), null, null);
            return;
        }
        var paths = (string[])e.Data.GetData(DataFormats.FileDrop)!;
        // One folder is a folder; one file is left to the scanner below.
        if (paths.Length == 1 && Directory.Exists(paths[0]))
        {
            FolderBox.Text = paths[0];
            Check.Clear(FolderBox, FolderMsg);
        }
        // "Every film" applies only when all dropped paths are files. A folder or a mixed drop
        // follows the "all films" box.
        Scan(paths, every: paths.All(File.Exists), dropped: true);
    }

    // With films already listed, "all films" still means every film, so it
    // checks the reach and rescans the folder fresh.
    async void AllFilms_Click(object s, RoutedEventArgs e)
    {
        var a = FolderBox.Text.Trim().Trim('"');
        // An empty folder box, a running job or a pending check makes this click do nothing.
        if (a.Length > 0 && job is null && !checking && await FolderOk(a))
            Scan([a]);
    }

    // A film filed by hand to nothing becomes the next pass's work, so the
    // action line says the change instead of waiting silently.
    void FilmPick_Click(object s, RoutedEventArgs e) => Refresh();

    // A film can be taken off the list without leaving its folder.
    // Only before a pass starts, and only a
    // film that nothing is open on.
    void FilmRemove_Click(object s, RoutedEventArgs e)
    {
        if (((FrameworkElement)s).DataContext is Item it) RemoveFilm(it);
    }

    void RemoveFilm(Item it)
    {
        if (!it.Editable || job is not null) return;
        var at = items.IndexOf(it);
        if (at < 0) return;
        items.RemoveAt(at);
        // Undo is the answer to a click that was a mistake, and also shows
        // that the click reached the film at all.
        Toast.Show(Tone.Info, Words.T("t.film.removed"), null, it.Name,
            Words.T("t.undo"), () =>
            {
                // Undo is refused while a job runs, or if the film came back by another route such
                // as a rescan. The index is clamped because the list may have shrunk since the
                // removal.
                if (items.Contains(it) || job is not null) return;
                items.Insert(Math.Min(at, items.Count), it);
            });
    }

    // Delete takes the selected film off the list, where the list owns the
    // key; inside a text box Delete still deletes text.
    void List_KeyDown(object s, System.Windows.Input.KeyEventArgs e)
    {
        if (e.Key != System.Windows.Input.Key.Delete ||
            List.SelectedItem is not Item it || e.OriginalSource is TextBox) return;
        // The index is read before removal, because removing the item moves the selection.
        var spot = List.SelectedIndex;
        RemoveFilm(it);
        if (!items.Contains(it) && items.Count > 0)
        {
            // Focus follows the selection down the list, so the next film is
            // ready for the next Delete instead of the key going nowhere.
            List.SelectedIndex = Math.Min(spot, items.Count - 1);
            (List.ItemContainerGenerator.ContainerFromIndex(List.SelectedIndex)
                as ListBoxItem)?.Focus();
        }
        // Delete is consumed whenever a film was selected outside a text box, even if RemoveFilm
        // refused it.
        e.Handled = true;
    }

    Item WithDefaults(Item it)
    {
        it.Choose(fmtAll);
        var d = it.Facts.Disc;
        // Locked discs and plain files keep only the format chosen above. Title and track defaults
        // are set for open discs alone.
        if (d is null || d.Locked) return it;
        // The main title is taken from the list itself, so it is never picked
        // blind; let the user change it.
        var main = d.MainTitle;
        // A disc with no main title starts with no titles picked.
        it.Pick = new DiscChoice { Titles = main is null ? [] : [main.Id] };
        var a = it.Facts.AudioNow();
        var c = it.Facts.SubsNow();
        // The current audio and subtitle lists pass through Langs.Apply with the user's languages
        // before they are stored on the film.
        Langs.Apply(a, c, myLangs);
        it.Audio = a;
        it.Subs = c;
        return it;
    }

    async Task Scan(IEnumerable<string> roots, bool every = false, bool dropped = false)
    {
        if (job is not null || !Probe.Ready)
        {
            if (!Probe.Ready)
                Ask.Show(this, Words.T("noff.t"), Words.T("noff.x"), Words.T("ok"), null, false);
            return;
        }

        // The job is set before the first await, so a second click, drop or drive scan sees it and
        // backs off while this scan is in flight.
        job = new();
        items.Clear();
        ScanBusy(true);
        var stopped = false;
        var failed = false;
        // Counters reset here so the closing toast reports this scan alone.
        total = 0; scanned = 0;
        try
        {
            // Normalised the same way the scan root is, so the longest
            // matching root is the closest one above each file.
            var rootList = roots.Where(Directory.Exists)
                .Select(r => Path.GetFullPath(r).TrimEnd('\\') + "\\").ToList();
            var scan = await Task.Run(() => Scanner.Films(roots).ToList());
            total = scan.Count;
            ScanBar.Visibility = Visibility.Visible;
            // The bar needs a positive maximum even when nothing was found.
            ScanBar.Maximum = Math.Max(1, total);
            ScanBar.Value = 0;
            SummaryText.Text = Words.T("scanning", 0, total);
            // A pick of files or a drop of only files always takes every film. Otherwise the "all
            // films" box decides.
            await Scanner.Run(scan, every || AllFilms.IsChecked == true, (f, n) =>
            {
                Dispatcher.Invoke(() =>
                {
                    // A film already waiting in the queue is this stop's
                    // resume point, so it stays exactly as it was parked.
                    var kept = queue.FirstOrDefault(q => SamePlace(q.It, f)
                        && (q.State == QState.Waiting || q.State == QState.Running));
                    if (kept is not null) items.Add(kept.It);
                    else items.Add(WithDefaults(new(f, n)
                    {
                        Status = f.Disc is { Locked: true } ? "" : Words.T("st.wait"),
                        StatusBrush = FindResource("Text2") as System.Windows.Media.Brush,
                        RelDir = f.Disc is not null ? RelOf(rootList, f.Disc.Root.TrimEnd('\\')) : RelOf(rootList, f.Path),
                    }));
                });
            }, k => Dispatcher.Invoke(() =>
            {
                scanned = k;
                ScanBar.Value = k;
                SummaryText.Text = Words.T("scanning", k, total);
            }), job.Token);
            // Scanning is slow, so results are collected on the way in and
            // shown in the settled sorted order at the end.
            var shown = items.OrderBy(i => i.Facts.Path, StringComparer.CurrentCultureIgnoreCase).ToList();
            items.Clear();
            foreach (var i in shown) items.Add(i);
        }
        catch (OperationCanceledException) { stopped = true; }
        catch (Exception ex)
        {
            failed = true;
            Log("scan failed: " + ex);
        }
        finally
        {
            ScanBar.Visibility = Visibility.Collapsed;
            job = null;
            ScanBusy(false);
        }
        // The summary says what a raised box would: what broke, what was
        // stopped, or what really was not there.
        if (failed) Toast.Show(Tone.Error, Words.T("t.scan.fail"), null, null);
        else if (stopped) Toast.Show(Tone.Info, Words.T("t.scan.stop"), Words.T("t.scan.part", scanned, total), null);
        else if (total == 0) Toast.Show(Tone.Warn, Words.T(dropped ? "t.drop.none" : "t.scan.empty"),
            Words.T(dropped ? "t.drop.nonex" : "t.scan.emptyx"), null);
        else Toast.Show(Tone.Ok, Words.T("t.scan.done"),
            items.Count == 0 ? Words.T("none") : Words.T("found", items.Count(i => i.Need != 0), total), null);
    }

    static bool SamePlace(Item it, FileFacts f) =>
        string.Equals(it.Facts.Path, f.Path, StringComparison.OrdinalIgnoreCase);

    void All_Click(object s, RoutedEventArgs e)
    {
        // Select-all skips finished films and films with no work. Select-none clears every
        // editable film.
        foreach (var it in items) if (!it.Done && it.Work && it.Editable) it.On = true;
        Refresh();
    }

    void None_Click(object s, RoutedEventArgs e)
    {
        foreach (var it in items) if (it.Editable) it.On = false;
        Refresh();
    }

    void Stop_Click(object s, RoutedEventArgs e) => job?.Cancel();

    void Subs_Click(object s, RoutedEventArgs e)
    {
        if (((FrameworkElement)s).DataContext is not Item it || !it.Editable) return;
        if (EditTracks(it)) Waiting(it);
    }

    void Disc_Click(object s, RoutedEventArgs e)
    {
        // Only films read from a disc have titles to pick, which also guards the Disc! below.
        if (((FrameworkElement)s).DataContext is not Item it || !it.Editable || it.Facts.Disc is null) return;
        if (EditDisc(it)) Waiting(it);
    }

    // One window for everything in a film - tabs for video, sound, subtitles
    // and chapters - so nothing is changed blind and a cancel touches
    // nothing.
    bool EditTracks(Item it, FilmEditor.Page? on = null)
    {
        var r = FilmEditor.Show(this, it.Facts, it.Video, it.Audio, it.Subs,
            it.Marks, myLangs, it.Format, it.Need, on);
        // A null result is a cancel and leaves the film untouched.
        if (r is null) return false;
        it.Video = r.Value.V;
        it.Marks = r.Value.M;
        it.Audio = r.Value.A;
        it.Subs = r.Value.S;
        it.Choose(r.Value.F);
        it.Relabel();
        Toast.Show(Tone.Ok, Words.T("t.tracks.saved"), Words.T("t.tracks.when"), it.Name);
        return true;
    }

    bool EditDisc(Item it)
    {
        var r = DiscPick.Show(this, it.Facts.Disc!, it.Pick ?? new DiscChoice());
        if (r is null) return false;
        it.Pick = r;
        it.Relabel();
        Toast.Show(Tone.Ok, Words.T("t.disc.saved"),
            r.Titles.Count == 1 ? Words.T("t.disc.one") : Words.T("t.disc.n", r.Titles.Count), it.Name);
        return true;
    }

    // Settings changes only matter the next time the film is checked, so
    // the row goes back to waiting instead of keeping old advice.
    void Waiting(Item it)
    {
        it.Done = false;
        // A changed setting reselects the film so the new choice is applied on the next pass.
        if (it.Work) it.On = true;     // a choice only matters when there is something to apply
        it.Status = Words.T("st.wait");
        it.StatusBrush = FindResource("Text2") as System.Windows.Media.Brush;
        it.Relabel();
        Refresh();
    }

    void Fmt_Click(object s, RoutedEventArgs e)
    {
        if ((s as FrameworkElement)?.DataContext is not FmtOpt o || !o.It.Editable) return;
        var it = o.It;
        // The row is relabelled even when the editor is cancelled.
        if (o.More) { if (EditTracks(it, FilmEditor.Page.Format)) Waiting(it); it.Relabel(); return; }

        var k = o.Ext.TrimStart('.').ToLowerInvariant();
        // An extension outside Box.Kinds becomes null, leaving the film's format unset.
        it.Choose(Box.Kinds.Contains(k) ? k : null);
        // Carries out what these buttons always promised: answering a film
        // selects it, so the batch holds what the buttons said.
        if (it.Work && !it.Done) it.On = true;
        it.Relabel();
        Refresh();
    }

    void FmtAll_Click(object s, RoutedEventArgs e)
    {
        // Any other sender, such as the "same" button, gives null, which keeps each film's own
        // format. FmtAllShow maps the value back the same way.
        fmtAll = s == FmtMkv ? "mkv" : s == FmtMp4 ? "mp4" : s == FmtMov ? "mov"
            : s == FmtAvi ? "avi" : s == FmtWebm ? "webm" : null;
        var hdrKept = 0;       // HDR with no lossless path is said, not hidden
        foreach (var it in items.Where(i => i.Editable && !i.Done && i.Facts.Disc?.Locked != true))
        {
            // An HDR film whose video Box.VideoTo would still have to handle for the new container
            // keeps its current format. It is counted so the toast can say how many stayed.
            if (fmtAll is not null && it.Facts.Video?.Hdr == true
                && Box.VideoTo(it.Facts, it.Doing, it.Video, "." + fmtAll) is not null)
            {
                hdrKept++;
                continue;
            }
            it.Choose(fmtAll);
            it.Relabel();
        }
        if (hdrKept > 0)
            Toast.Show(Tone.Info, Words.T("fmt.hdrKept", hdrKept), Words.T("ed.fo.hdrNo"), null);
        SavePrefs();
        Refresh();
    }

    void FmtAllShow() => (fmtAll switch { "mkv" => FmtMkv, "mp4" => FmtMp4, "mov" => FmtMov,
        "avi" => FmtAvi, "webm" => FmtWebm, _ => FmtSame }).IsChecked = true;

    // There is only one choice until someone picks one.
    void Save_Changed(object s, RoutedEventArgs e)
    {
        // The checked event can fire during loading, before these boxes are created.
        if (OutBox is null || OutMsg is null) return;   // raised before the box exists
        var there = SaveThere.IsChecked == true;
        OutBox.Visibility = OutBtn.Visibility = there ? Visibility.Visible : Visibility.Collapsed;
        NoteText.Text = Words.T(there ? "note.there" : "note");
        // Switching to "next to the film" clears a mark saying otherwise,
        // and a parked row then tries again:
        OutOk(false);
        // …and asks the user to pick one, instead of saving silently
        // somewhere the mode name gave away too late.
        if (there && IsLoaded && OutBox.Text.Trim().Length == 0) OutBox.Focus();
        // Not while LoadPrefs sets the saved choice: the lines after it are not read yet.
        if (IsLoaded) SavePrefs();
    }

    void Drive_Click(object s, RoutedEventArgs e)
    {
        if (job is not null || checking)
        {
            Toast.Show(Tone.Info, Words.T("t.scan.busy"), null, null);
            return;
        }
        var drives = Optical.Drives();
        if (drives.Count == 0)
        {
            Ask.Show(this, Words.T("drv.none.t"), Words.T("drv.none.x"), Words.T("ok"), null, false);
            return;
        }
        var ready = drives.Where(d => d.ready).Select(d => d.drive).ToList();
        if (ready.Count == 0)
        {
            Ask.Show(this, Words.T("drv.empty.t"), Words.T("drv.empty.x"), Words.T("ok"), null, false);
            return;
        }
        // One card is the one the user meant; two need asking which, so the
        // scan never starts on a drive the user did not name.
        var info = ready[0];
        // Only the first two ready drives are offered. Declining the first button picks the
        // second.
        if (ready.Count > 1 && !Ask.Show(this,
            Words.T("drv.two.t"), Words.T("drv.two.x",
                Optical.NameOf(ready[0].RootDirectory.FullName),
                Optical.NameOf(ready[1].RootDirectory.FullName)),
            ready[0].Name.TrimEnd('\\'), ready[1].Name.TrimEnd('\\')))
            info = ready[1];
        var path = info.RootDirectory.FullName;
        // Saving next to the films (the default) cannot work on a read-only disc, so unless
        // saving to a chosen folder is already on, a folder off the drive is asked for first.
        if (SaveThere.IsChecked != true && !DriveOut()) return;
        FolderBox.Text = path;
        Check.Clear(FolderBox, FolderMsg);
        SavePrefs();
        Toast.Show(Tone.Info, Words.T("t.drv.read"), null, Optical.NameOf(path));
        Scan([path]);
    }

    // Asks whether to save off the drive. On yes, saving to a chosen folder is switched on;
    // true only when a usable folder off the drive results.
    bool DriveOut()
    {
        if (!Ask.Show(this, Words.T("drv.out.t"), Words.T("drv.out.x"),
            Words.T("drv.out.go"), Words.T("ask.no"), danger: false)) return false;
        SaveThere.IsChecked = true;
        // The folder picker opens only when the save box is empty or points at an optical drive.
        // The result counts only if it ends up non-empty and off the drive.
        if (OutBox.Text.Trim().Length == 0 || Optical.IsOn(OutBox.Text.Trim())) Out_Click(this, new());
        return OutBox.Text.Trim().Length > 0 && !Optical.IsOn(OutBox.Text.Trim());
    }

    void Out_Click(object s, RoutedEventArgs e)
    {
        var d = new OpenFolderDialog { Multiselect = false };
        if (Directory.Exists(OutBox.Text)) d.InitialDirectory = OutBox.Text;
        if (d.ShowDialog(this) == true) { OutBox.Text = d.FolderName; OutOk(false); SavePrefs(); }
    }

    // Losing the box is the natural moment to look - what a Save dialog does
    // when a bad place goes in with Enter - yet clearing is left to the next
    // edit, so the mark never jumps while the word is chosen.
    void OutBox_LostFocus(object s, RoutedEventArgs e)
    {
        OutOk(false);
        SavePrefs();    // folders the user chose survive closing the window
    }

    // A local edit settles on its own - outside the input check, which can
    // touch the network and must keep its asynchronous job.
    void OutBox_TextChanged(object s, TextChangedEventArgs e)
    {
        if (OutMsg is not null) Check.Clear(OutBox, OutMsg);
    }

    // What is wrong with the save folder, and (separately) whether it is the
    // documented mistake of being inside the folder being scanned - allowed,
    // but worth a warning.
    string? OutProblem(bool strict, out bool warn)
    {
        warn = false;
        // OutProblem is only reached from OutOk once the save toggle is on, so There() is not null
        // here.
        var o = There()!;
        var bad = Check.PathError(o);
        // An empty save folder only blocks a run. While the user is typing it stays unmarked.
        if (bad == "empty") return strict ? Words.T("v.out.empty") : null;
        if (bad is not null) return Words.T("v.folder.bad");
        var f = FolderBox.Text.Trim().Trim('"');
        var sane = Check.PathError(f) is null;     // a wrong folder waits its turn
        // The same-folder test comes before the inside test, so saving into the scanned folder
        // itself is an error, not just a warning.
        if (sane && Check.Same(o, f)) return Words.T("v.out.same");
        // Share paths skip the drive-root test. Only local roots are checked for existence.
        if (!o.StartsWith(@"\\"))
        {
            var root = Path.GetPathRoot(o);
            if (string.IsNullOrEmpty(root) || !Directory.Exists(root))
                return Words.T("v.out.root");
        }
        if (sane && Check.Inside(o, f))
        {
            warn = true;
            return Words.T("v.out.inside");
        }
        return null;
    }

    // Marks the folder, and on Run a bad one keeps the SaveFileDialog
    // discipline: a mark and a word stop the run.
    bool OutOk(bool strict)
    {
        // Before the controls exist there is nothing to mark, so it counts as fine.
        if (OutBox is null || OutMsg is null) return true;
        if (SaveThere.IsChecked != true) { Check.Clear(OutBox, OutMsg); return true; }
        var why = OutProblem(strict, out var warn);
        // A null reason clears the mark to its ok state. A warning is shown but still lets the run
        // go ahead.
        if (why is null || warn)
        {
            // A word of warning, not a complaint, so no "!" is added.
            Check.Mark(OutBox, OutMsg, why, true);
            return true;
        }
        // Only a strict check shakes and focuses the box. A passive check just marks it and
        // reports false.
        if (strict) return Refuse(OutBox, OutMsg, why);
        Check.Mark(OutBox, OutMsg, why, false);
        return false;
    }

    /// <summary>Where a file sits inside its scanned root - what "keep
    /// subfolders" rebuilds.</summary>
    static string RelOf(List<string> roots, string file)
    {
        // The root list holds full paths ending in exactly one backslash, so "C:\Films\" never
        // matches a file under "C:\Films2\". The longest matching root wins when roots nest.
        // Example: roots "C:\A\" and "C:\A\B\" with file "C:\A\B\x\f.mkv" give "x". A file
        // directly in its root gives "", and so does a file under no root.
        var full = Path.GetFullPath(file);
        var root = roots.Where(x => full.StartsWith(x, StringComparison.OrdinalIgnoreCase))
            .OrderByDescending(x => x.Length).FirstOrDefault();
        return root is null ? "" : Path.GetDirectoryName(full[root.Length..]) ?? "";
    }

    // Where results go: the toggle's choice, with no default path left to
    // taking effect.
    string? There() =>
        SaveThere.IsChecked == true ? OutBox.Text.Trim().Trim('"') : null;
}
