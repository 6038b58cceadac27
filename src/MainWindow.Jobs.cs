using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using SolleBex.Core;
using SolleBex.Ui;

namespace SolleBex;

public partial class MainWindow : Window
{
    /// <summary>Stops the countdown to the end action; a shutdown already scheduled is aborted.</summary>
    void EndCancel(bool say)
    {
        // With no countdown running there is nothing to stop, but the box is still hidden.
        if (!endTick.IsEnabled) { CountBox.Visibility = Visibility.Collapsed; return; }
        endTick.Stop();
        // shutdown /a aborts a system shutdown that has already been scheduled.
        if (endOff) Run("shutdown", "/a");                          // it was already under way: take it back
        CountBox.Visibility = Visibility.Collapsed;
        if (say)
        {
            SumFails.Text = (SumFails.Text.Length > 0 ? SumFails.Text + Environment.NewLine : "") + Words.T("q.kept");
            Toast.Show(Tone.Info, Words.T("q.kept"));
        }
        SumFails.Visibility = SumFails.Text.Length > 0 ? Visibility.Visible : Visibility.Collapsed;
    }

    /// <summary>Starts a helper process without a window; if it can't be started, that is only logged.</summary>
    static void Run(string exe, params string[] args)
    {
        try
        {
            var si = new ProcessStartInfo(exe) { UseShellExecute = false, CreateNoWindow = true };
            // ArgumentList quotes each argument separately, so no command line has to be built by
            // hand.
            foreach (string a in args) si.ArgumentList.Add(a);
            Process.Start(si);
        }
        catch (Exception x) { Log(exe + " failed: " + x.Message); }
    }

    /// <summary>The one live-picture switch for the whole list.</summary>
    void Live_Click(object s, RoutedEventArgs e)
    {
        QItem.LiveOn = LiveSw.IsChecked == true;
        LiveWord.Text = Words.T(QItem.LiveOn ? "ed.n.on" : "ed.n.off");
        foreach (QItem q in queue)
        {
            // Clearing Frame also makes the next switch-on log its first picture again.
            if (!QItem.LiveOn) q.Frame = null;                      // switched off: drop the picture shown
            q.LiveChanged();
        }
        SavePrefs();
        if (QItem.LiveOn) LiveStep();                               // switched on: fetch a picture right away
    }

    /// <summary>
    /// For each running item that isn't already fetching, has a source with video and a position reached, fetches one
    /// picture at that position.
    /// </summary>
    void LiveStep()
    {
        if (!QItem.LiveOn || Pause.On) return;
        foreach (QItem q in queue)
        {
            if (q.State != QState.Running || q.Fetching || q.Cts == null) continue;
            FileFacts src = q.Src;
            if (src == null || q.SrcPos <= 0 || src.Video == null) continue;
            // Fetching is cleared only in LiveFetch's finally, so each item has at most one fetch
            // in flight.
            q.Fetching = true;
            _ = LiveFetch(q, src, q.SrcPos, q.Cts.Token);
        }
    }

    async Task LiveFetch(QItem q, FileFacts src, double at, CancellationToken ct)
    {
        try
        {
            BitmapSource bmp = await Frames.At(src, at, ct, 480, true);
            // A title switch, a stop or the live switch being turned off may have happened during
            // the fetch. A picture from an earlier source or state is dropped.
            if (bmp != null && QItem.LiveOn && q.State == QState.Running && ReferenceEquals(q.Src, src))
            {
                if (q.Frame == null) Log($"live picture: the first one for {q.Name}, at {Clock(at)}");
                q.FrameAt = $"{Clock(at)} / {Clock(src.Duration)}";
                q.Frame = bmp;
            }
        }
        catch (OperationCanceledException) { }
        catch (Exception x) { Log("live picture failed: " + x.Message); }
        finally { q.Fetching = false; }
    }

    /// <summary>Runs a conversion job off the UI thread; cancellation and errors come back as a failed result.</summary>
    async Task<Converter.Result> Run(Job j, IProgress<double> prog, CancellationToken ct)
    {
        try { return await Task.Run(() => Converter.Fix(j, prog, ct, Log)); }
        catch (OperationCanceledException) { return new Converter.Result(false, "", "CANCELLED", new List<string>()); }
        catch (Exception x) { return new Converter.Result(false, "", x.Message, new List<string>()); }
    }

    /// <summary>Converts a single file. If going on from saved parts fails, the parts are deleted and the file is written from the start.</summary>
    async Task<Converter.Result> DoFilm(QItem q, string there)
    {
        Item it = q.It;
        q.Src = it.Facts;
        q.Joining = false;
        var prog = new Progress<double>(v =>
        {
            // v is the share of the whole film done, parts kept from last time included.
            q.Pct = it.Pct = v * 100;
            q.SrcPos = v * it.Facts.Duration;
            TaskbarHandler.Progress = v * 100;
            RunLine(q);
            if (q.Joining && !Pause.On) q.Line = it.Status = Words.T("st.join", (int)(v * 100));
        });
        // With no output folder the value stays null. Otherwise the file's subfolder under the
        // scanned folder is kept below the output folder.
        string outDir = there == null ? null : it.RelDir.Length > 0 ? Path.Combine(there, it.RelDir) : there;
        Converter.Result r = await Run(new Job { F = it.Facts, Need = it.Doing, Audio = it.Audio, Subs = it.Subs, Video = it.Video, Marks = it.Marks,
            OutDir = outDir, Format = it.Format, Parts = q.Resume?.Parts, Leave = q.Leave, Joining = () => q.Joining = true }, prog, q.Cts.Token);
        if (r.Error.StartsWith("RESUME_FAILED", StringComparison.Ordinal))
        {   // going on failed: the saved parts go, and the file is written from the start
            Log("going on failed (" + r.Error + "): " + it.Facts.Path + " written from the start");
            // Parts that can't be deleted are left behind without stopping the rerun.
            foreach (Part p in q.Resume?.Parts ?? new List<Part>()) try { File.Delete(p.Path); } catch { }
            q.Resume = null; q.Joining = false;
            r = await Run(new Job { F = it.Facts, Need = it.Doing, Audio = it.Audio, Subs = it.Subs, Video = it.Video, Marks = it.Marks,
                OutDir = outDir, Format = it.Format, Leave = q.Leave, Joining = () => q.Joining = true }, prog, q.Cts.Token);
        }
        return r;
    }

    /// <summary>
    /// Converts the chosen titles of a disc one after another, the main ones first; titles finished before a pause are
    /// skipped. A title other than the main one is probed on its own. Converted in place, the disc is put aside afterwards.
    /// </summary>
    async Task<Converter.Result> DoDisc(QItem q, string there)
    {
        Item it = q.It;
        CancellationToken ct = q.Cts.Token;
        DiscInfo d = it.Facts.Disc;
        // With no pick only the main title is taken. With no main title either, the list is empty.
        DiscChoice pick = it.Pick ?? new DiscChoice { Titles = d.MainTitle == null ? new() : new() { d.MainTitle.Id } };
        // On a seamless disc every title not marked hidden goes too, plus the picked ones.
        // Otherwise only the main title and the picked ones go. The stable sort puts main titles
        // first.
        var titles = d.Titles.Where(t => d.Seamless ? pick.Titles.Contains(t.Id) || !d.Hidden.Contains(t.Id) : t == d.MainTitle || pick.Titles.Contains(t.Id))
            .OrderBy(t => t.Main ? 0 : 1).ToList();
        if (titles.Count == 0) return new Converter.Result(false, "", "NOTHING", new List<string>());
        // With no output folder the titles are written into the disc's own root.
        string filmDir = there == null ? d.Root : Path.Combine(there, it.RelDir, d.Name);
        List<string> notes = new();
        string first = "";
        // titles finished before a pause are not converted again
        SavedFilm back = q.Resume;
        q.DoneTitles.Clear();
        if (back != null) q.DoneTitles.AddRange(back.DoneTitles);
        for (int k = 0; k < titles.Count; k++)
        {
            DiscTitle t = titles[k];
            if (q.DoneTitles.Contains(t.Id)) continue;              // finished before a pause
            q.TitleAt = t.Id;
            int n = k + 1, of = titles.Count;
            var prog = new Progress<double>(v =>
            {
                // Overall progress across the disc: title 2 of 3 at half done gives (2 − 1 + 0.5)
                // / 3 = 0.5. n comes from the list index, so skipped titles count as done.
                double ov = (n - 1.0 + v) / of;
                q.Pct = it.Pct = ov * 100;
                q.SrcPos = v * (q.Src?.Duration ?? 0);
                TaskbarHandler.Progress = ov * 100;
                RunLine(q);
                if (!Pause.On && (q.Joining || of > 1))
                    q.Line = it.Status = q.Joining ? Words.T("st.join", (int)(v * 100)) : Words.T("st.title", n, of, (int)(v * 100));
            });
            FileFacts f;
            // The facts already read are reused only when they describe this very title.
            if (t == d.MainTitle && it.Facts.Title == t) f = it.Facts;
            else
            {   // any other title is read on its own
                f = await Probe.ReadTitle(d, t, ct);
                if (f == null) return new Converter.Result(false, "", "FFMPEG unreadable title " + t.Id, notes);
            }
            q.Src = f;
            q.SrcPos = 0;
            q.Frame = null;
            var audio = it.Audio; var subs = it.Subs;
            // The tracks picked for the main title don't apply to another title, so its tracks are
            // picked again by the preferred languages; its needs are its own too.
            if (f != it.Facts) { audio = f.AudioNow(); subs = f.SubsNow(); Langs.Apply(audio, subs, myLangs); }   // another title: its own tracks, by the preferred languages
            string label = DiscPick.Label(d, t);
            // Saved parts belong only to the title that was running when the pause came. Every
            // other title starts fresh.
            List<Part> parts = back != null && back.TitleAt == t.Id ? back.Parts : null;
            q.Joining = false;
            // Extras go into an Extras folder beside the film, each named by its label.
            var job = new Job { F = f, Need = f == it.Facts ? it.Doing : f.Needs(), Audio = audio, Subs = subs, Video = it.Video, Marks = f == it.Facts ? it.Marks : null,
                Chapters = pick.Chapters, OutDir = t.Main ? filmDir : Path.Combine(filmDir, "Extras"), BaseName = t.Main ? d.Name : label,
                Format = it.Format, Parts = parts, Leave = q.Leave, Joining = () => q.Joining = true };
            Converter.Result r = await Run(job, prog, ct);
            if (r.Error.StartsWith("RESUME_FAILED", StringComparison.Ordinal))
            {
                Log("going on failed (" + r.Error + "): title " + t.Id + " written from the start");
                foreach (Part p in parts ?? new List<Part>()) try { File.Delete(p.Path); } catch { }
                q.Joining = false;
                r = await Run(new Job { F = job.F, Need = job.Need, Audio = audio, Subs = subs, Video = job.Video, Marks = job.Marks,
                    Chapters = job.Chapters, OutDir = job.OutDir, BaseName = job.BaseName, Format = job.Format, Leave = q.Leave, Joining = job.Joining }, prog, ct);
            }
            // On failure the first finished output is still reported, with the notes gathered so
            // far.
            if (!r.Ok) return new Converter.Result(false, first, r.Error, notes);
            q.DoneTitles.Add(t.Id);
            if (first.Length == 0) first = r.NewPath;
            notes.AddRange(r.Notes.Where(PartNote));
            if (!t.Main) notes.Add("EXTRA");
        }
        // This is reached only when every title succeeded, because any failure returns earlier.
        if (there == null)                                          // converted in place: the original disc is put aside
        {
            try { Converter.PutDiscAside(d, Log); notes.Add("DISC_ASIDE"); }
            catch (Exception x) { Log("disc aside failed: " + x.Message); }
        }
        return new Converter.Result(true, first, "", notes);
    }

    /// <summary>The notes of one disc title that the disc's own result carries on: what the row says at the end.</summary>
    static bool PartNote(string n) => n.StartsWith("ENCODED:", StringComparison.Ordinal) || n.StartsWith("PGS_SKIPPED", StringComparison.Ordinal)
        || n.StartsWith("SUBS_SKIPPED:", StringComparison.Ordinal) || n.StartsWith("AUDIO_MADE:", StringComparison.Ordinal) || n.StartsWith("GIF:", StringComparison.Ordinal) || n == "ORIG_DROPPED";

    /// <summary>
    /// Passing ES_CONTINUOUS alone clears the earlier keep-awake request.
    /// </summary>
    static void Awake(bool on)
        => SetThreadExecutionState(on ? ES_CONTINUOUS | ES_SYSTEM_REQUIRED : ES_CONTINUOUS);
    /// <summary>Disables the folder and scan controls while a scan runs, and enables Stop.</summary>
    void ScanBusy(bool on)
    {
        ScanBtn.IsEnabled = PickBtn.IsEnabled = FilesBtn.IsEnabled = FolderBox.IsEnabled = AllBtn.IsEnabled = NoneBtn.IsEnabled = !on;
        StopBtn.IsEnabled = on;
        Refresh();
    }

    static void Log(string line)
    {
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(LogFile)!);
            lock (LogFile) File.AppendAllText(LogFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + line + Environment.NewLine);
        }
        catch { }
    }

    // ========================================================================================= settings
    // One value per line: language, folder, where to write, output folder, languages, parallel mode, live picture,
    // downloads folder and output format.

    /// <summary>Reads the saved settings; a missing or damaged file leaves the defaults.</summary>
    void LoadPrefs()
    {
        // In quiet mode no settings are read, and none are written either.
        if (Quiet) return;
        try
        {
            if (!File.Exists(PrefFile)) return;
            string[] p = File.ReadAllLines(PrefFile);
            // Any first line other than "en" selects Hebrew.
            if (p.Length > 0) Words.He = p[0] != "en";
            if (p.Length > 1) FolderBox.Text = p[1];
            // The where-to-write line is read only when the output folder line exists too. It can
            // switch to "there" but never back.
            if (p.Length > 3) { OutBox.Text = p[3]; if (p[2] == "there") SaveThere.IsChecked = true; }
            if (p.Length > 4) myLangs = Langs.Parse(p[4]);
            // "auto" or any unknown value keeps the default parallel choice.
            if (p.Length > 5) { if (p[5] == "1") Par1.IsChecked = true; else if (p[5] == "2") Par2.IsChecked = true; }
            if (p.Length > 6) { QItem.LiveOn = p[6] != "nolive"; LiveSw.IsChecked = QItem.LiveOn; }
            if (p.Length > 7) filesDir = p[7].Trim();
            if (p.Length > 8) fmtAll = p[8] is "mkv" or "mp4" or "mov" or "avi" or "webm" ? p[8] : null;   // an unknown format: none
            FmtAllShow();
        }
        catch { }
    }

    void SavePrefs()
    {
        if (Quiet) return;
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(PrefFile)!);
            // The order of these lines must match the indexes read in LoadPrefs.
            File.WriteAllLines(PrefFile, new[] { Words.He ? "he" : "en", FolderBox.Text.Trim(), SaveThere.IsChecked == true ? "there" : "here", OutBox.Text.Trim(),
                string.Join(", ", myLangs), ParMode == 0 ? "auto" : ParMode.ToString(System.Globalization.CultureInfo.InvariantCulture), QItem.LiveOn ? "live" : "nolive", filesDir,
                fmtAll ?? "same" });
        }
        catch
        {   // tell them once: otherwise the user believes the settings were kept
            // The failure is shown only once per run, and only once the window is up.
            if (!prefsSaid && IsLoaded) { prefsSaid = true; Toast.Show(Tone.Error, Words.T("t.prefs.fail")); }
        }
    }
}
