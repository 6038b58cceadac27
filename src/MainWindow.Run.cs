using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Win32;
using SolleBex.Core;
using SolleBex.Ui;

namespace SolleBex;

public partial class MainWindow : Window
{
    // Where an item's output lands: under the target folder (a disc adds its own name), or
    // without a target beside the source - a disc's root, a file's folder.
    static string TargetOf(Item it, string there) => there == null
        ? (it.Facts.Disc is { } r ? r.Root : Path.GetDirectoryName(it.Facts.Path) ?? ".")
        : it.Facts.Disc is { } d ? Path.Combine(there, it.RelDir, d.Name)
        : it.RelDir.Length > 0 ? Path.Combine(there, it.RelDir) : there;

    void Go_Click(object s, RoutedEventArgs e)
    {
        var list = ToAdd();
        if (list.Count == 0) return;
        // Not saving beside the source: a source on an optical drive needs the drive first.
        if (SaveThere.IsChecked != true &&
            list.Any(it => Optical.IsOn(it.Facts.Disc?.Root ?? it.Facts.Path)) &&
            !DriveOut()) return;
        if (!OutOk(true)) return;
        // Within one batch the shortest estimate goes first.
        var added = list
            .Select(it => new QItem(it, Batch.LaneOf(it.Facts, it.Doing), EstOf(it)))
            .OrderBy(q => q.Est)
            .ToList();
        foreach (var q in added)
        {
            // Re-adding an item replaces its old row, so an item is in the queue at most once.
            var prev = queue.FirstOrDefault(x => x.It == q.It);
            if (prev is not null) queue.Remove(prev);
            Paint(q);
            queue.Add(q);
            q.It.On = false; q.It.Editable = false;
            q.It.Status = Words.T("q.st.queued");
            q.It.StatusBrush = (Brush)FindResource("Accent"); // was the last file's final state
        }
        Refresh();
        // Items are only started straight away when the queue already runs. Otherwise they wait
        // for Start.
        if (qOn) { Logins(added); Pump(); }
        QRefresh();
        Toast.Show(Tone.Ok, added.Count == 1 ? Words.T("t.q.added1") : Words.T("t.q.added", added.Count),
            Words.T("t.q.work", TimeText(added.Sum(q => q.Est))),
            added.Count == 1 ? added[0].Name : null);
    }

    // A disc with a pick is priced by the titles it will write, not by all it holds.
    double EstOf(Item it)
    {
        var d = it.Facts.Disc;
        var titles = d is not null && it.Pick is not null
            ? d.Titles.Where(t => it.Pick.Titles.Contains(t.Id)) : null;
        return Batch.Estimate(it.Facts, it.Doing, titles);
    }

    void QStart_Click(object s, RoutedEventArgs e)
    {
        // While running, Start only does something after a stop-after. It then clears that stop
        // and picks the run up again.
        if (qOn && !qStopAfter) return;
        // Nothing waiting and nothing running: nothing to start.
        if (!queue.Any(q => q.State == QState.Waiting) && !queue.Any(q => q.State == QState.Running)) return;
        // Log in to the shares before the run starts, not in the middle of it.
        if (!OutOk(true)) return;
        Logins(queue.Where(q => q.State == QState.Waiting));
        // qFrom drives the advisor's early 40-second window. A resume keeps the old start, so the
        // shorter threshold does not apply a second time.
        if (!qOn) { qRun++; qFrom = DateTime.Now; Pause.Reset(); } // a fresh run only - resuming keeps its own
        restored = false;
        qOn = true; qStopAfter = false; qUserStopped = false; EndCancel(false);
        SumBox.Visibility = Visibility.Collapsed; // a fresh run hides the last run's summary
        Awake(true); // awake + running flat out for as long as the queue has work
        qTick.Start();
        Pump();
        int waiting = queue.Count(q => q.State is QState.Waiting or QState.Running);
        Toast.Show(Tone.Ok, Words.T("t.q.start"), Words.T("t.q.startx", waiting, TimeText((Plan(DateTime.Now, true) - DateTime.Now).TotalSeconds)));
    }

    void QPause_Click(object s, RoutedEventArgs e)
    {
        if (!qOn || Pause.On) return;
        Pause.Set(true);
        QRefresh();
        Toast.Show(Tone.Info, Words.T("t.q.pause"), Words.T("t.q.pausex"));
    }

    void QResume_Click(object s, RoutedEventArgs e)
    {
        if (!Pause.On) return;
        Pause.Set(false);
        // Running rows are repainted because RunLine reads the pause state.
        foreach (var q in queue.Where(q => q.State == QState.Running)) RunLine(q);
        Pump();
        Toast.Show(Tone.Ok, Words.T("t.q.resume"));
    }

    // The line of a running item, paused or running, on the queue row and the main list alike.
    void RunLine(QItem q)
    {
        bool paused = Pause.On;
        q.Line = Words.T(paused ? "st.paused" : "st.run", (int)q.Pct);
        q.StateBrush = (Brush)FindResource(paused ? "Warn" : "Accent");
        q.It.Status = q.Line; q.It.StatusBrush = q.StateBrush; // the main list reads the same way
    }

    void QAfter_Click(object s, RoutedEventArgs e)
    {
        if (!qOn) return;
        qStopAfter = true; qUserStopped = true; // the stop the user asked for: the list stays posted
        Pump();
        // Pump may have finished the run outright (nothing was left to start), in which
        // case Finished() already said all there is to say.
        if (qOn) Toast.Show(Tone.Info, Words.T("t.q.after"));
    }

    void QNow_Click(object s, RoutedEventArgs e)
    {
        if (!qOn) return;
        // Marking stop-after first keeps Pump from starting the next item as the cancelled ones
        // end.
        qStopAfter = true; qUserStopped = true;
        int n = 0;
        foreach (var q in queue.Where(q => q.State == QState.Running)) { q.Cts?.Cancel(); n++; }
        Pump();
        // The toast appears only if something was actually running to cancel.
        if (n > 0) Toast.Show(Tone.Warn, Words.T("t.q.now"), Words.T("t.q.nowx"));
    }

    // Connect every share the run writes to before it starts, once each - so a wrong
    // password is asked now, not an hour in.
    void Logins(IEnumerable<QItem> list)
    {
        string there = There();
        foreach (var dir in list.Select(q => TargetOf(q.It, there)).Distinct(StringComparer.OrdinalIgnoreCase))
        {
            string u = Connect.ShareOf(dir);
            // An empty share name means the folder is not on a share. Each share is asked at most
            // once, since askedShares only grows here.
            if (u.Length == 0 || askedShares.Contains(u)) continue;
            askedShares.Add(u);
            // Already writable: no log-in needed.
            if (!CanWrite(dir) && Connect.Ask(this, u, false))
                Toast.Show(Tone.Ok, Words.T("t.cn.ok"), null, u);
        }
    }

    // `dir` itself may not exist yet - its nearest existing ancestor is tested instead.
    static bool CanWrite(string dir)
    {
        try
        {
            string? d = dir;
            while (d is not null && !Directory.Exists(d)) d = Path.GetDirectoryName(d);
            if (d is null) return false;
            // The unique name avoids any clash with an existing file. Any error, including a
            // denied create, gives false.
            using var _ = File.Create(Path.Combine(d, ".miterex-write-" + Guid.NewGuid().ToString("N")),
                1, FileOptions.DeleteOnClose); // create + self-delete, in one system call
            return true;
        }
        catch { return false; }
    }

    // Start every waiting item the parallel mode allows - none after a stop or while paused.
    // When nothing runs and nothing is left to start, the run is finished.
    void Pump()
    {
        while (qOn && !qStopAfter && !Pause.On)
        {
            var lanes = queue.Where(q => q.State == QState.Running).Select(q => q.Lane).ToList();
            // The queue order decides which item goes next. The lanes are gathered afresh on each
            // pass, so every start narrows what may follow.
            var next = queue.FirstOrDefault(q => q.State == QState.Waiting && Batch.CanStart(q.Lane, lanes, ParMode));
            if (next is null) break;
            // RunItem marks the item Running before its first await, so the next pass already
            // counts it in the lanes and never picks it again. If that order changed, this loop
            // would keep starting the same item.
            _ = RunItem(next);
        }
        // The run finishes when nothing is running and either a stop was asked for or nothing
        // waits. A stop leaves waiting items in place.
        if (qOn && !queue.Any(q => q.State == QState.Running) && (qStopAfter || !queue.Any(q => q.State == QState.Waiting)))
            Finished();
        QRefresh();
    }

    async Task RunItem(QItem q)
    {
        var it = q.It;
        q.State = QState.Running;
        q.Cts = new CancellationTokenSource();
        q.Started = DateTime.Now;
        q.Pct = 0; q.BarVis = Visibility.Visible;
        q.Line = Words.T("st.run", 0);
        q.StateBrush = (Brush)FindResource("Accent");
        it.Editable = false; it.BarVis = Visibility.Visible; it.Pct = 0;
        it.Status = Words.T("st.run", 0); it.StatusBrush = (Brush)FindResource("Accent");
        QList.ScrollIntoView(q);

        Converter.Result r;
        string there = There();
        try
        {
            // The output folder goes in as a parameter; an empty one fails the item.
            r = there is not null && there.Length == 0
                ? new Converter.Result(false, "", "NO_OUT", new())
                : it.Facts.Disc is not null
                    ? await DoDisc(q, there) : await DoFilm(q, there);
        }
        catch (OperationCanceledException) { r = new(false, "", leaving ? "LEFT" : "CANCELLED", new()); }
        catch (Exception x) { r = new(false, "", "FFMPEG " + x.Message, new()); Log("error: " + it.Facts.Path + " - " + x); }

        // Asked to leave: the file stops where it is and is kept for next time, not failed.
        if (r.Error == "LEFT" || (leaving && r.Error == "CANCELLED"))
        {
            // A left item returns here, before the end time, Paint and Refresh. Its row keeps its
            // running look. Pump still runs, so the run finishes once nothing is left running.
            q.WasLeft = true;                     // its own colour and wording at the close
            q.Cts?.Dispose(); q.Cts = null;
            q.State = QState.Cancelled;
            Log("left for next time: " + it.Facts.Path + " (" + q.Leave.Parts.Count + " part(s))");
            Pump();
            return;
        }

        q.Ended = DateTime.Now; q.Took = Worked(q.Started, q.Ended);
        q.Cts.Dispose(); q.Cts = null;
        q.BarVis = it.BarVis = Visibility.Collapsed;
        q.Run = qRun;                 // this file's run, not the current one's
        if (r.Ok)
        {
            q.State = QState.Done; q.Made = r.NewPath;
            // Done: the switch goes off so a stray click cannot queue it again.
            it.Done = true; it.On = false;
            var bits = new List<string> { Words.T("st.ok") };
            // What the conversion reported, one line each
            var enc = r.Notes.FirstOrDefault(n => n.StartsWith("ENCODED:", StringComparison.Ordinal));
            // "ENCODED:" is 8 characters, so enc[8..] is the value after the colon.
            if (enc is not null) bits.Add(Words.T("note.enc", Words.T(Core.Encoder.WhoKey(enc[8..])), Core.Encoder.NameOf(Core.Encoder.CodecOf(enc[8..]))));
            var pgs = r.Notes.FirstOrDefault(n => n.StartsWith("PGS_SKIPPED", StringComparison.Ordinal));
            // "PGS_SKIPPED" is 11 characters and one separator follows. A note of 12 characters or
            // fewer carries no container and reads as MP4.
            if (pgs is not null) bits.Add(Words.T("note.pgs", pgs.Length > 12 ? pgs[12..] : "MP4"));
            var subs = r.Notes.FirstOrDefault(n => n.StartsWith("SUBS_SKIPPED:", StringComparison.Ordinal));
            // "SUBS_SKIPPED:" is 13 characters.
            if (subs is not null) bits.Add(Words.T("note.subs0", subs[13..]));
            if (r.Notes.Any(n => n.StartsWith("AUDIO_MADE:", StringComparison.Ordinal)))
                bits.Add(Words.T("note.audio", string.Join(", ", r.Notes.Where(n => n.StartsWith("AUDIO_MADE:", StringComparison.Ordinal))
                    .Select(n => n[11..] == "libopus" ? "Opus" : "Dolby Digital").Distinct())));
            var gif = r.Notes.FirstOrDefault(n => n.StartsWith("GIF:", StringComparison.Ordinal));
            // "GIF:" is 4 characters.
            if (gif is not null) bits.Add(Words.T("note.gif", gif[4..]));
            if (r.Notes.Contains("ORIG_DROPPED")) bits.Add(Words.T("note.orig"));
            int extras = r.Notes.Count(n => n == "EXTRA");
            if (extras > 0) bits.Add(Words.T("note.extras", extras));
            if (r.Notes.Contains("DISC_ASIDE")) bits.Add(Words.T("note.disc"));
            it.Status = string.Join("\n", bits); it.StatusBrush = (Brush)FindResource("Good");
            // Only the picked titles' bytes and seconds are counted, as in EstOf. That way the
            // lane learns from the same measure it estimated with.
            var took = it.Facts.Disc is not null && it.Pick is not null
                ? it.Facts.Disc.Titles.Where(t => it.Pick.Titles.Contains(t.Id)).ToList() : null;
            Batch.Seen(q.Lane, took is not null ? took.Sum(t => t.Bytes) : it.Facts.Size,
                took is not null ? took.Sum(t => t.Seconds) : it.Facts.Duration, q.Took);
            Log("queue done: " + it.Facts.Path + " in " + ((int)q.Took) + " s");
            Toast.Show(Tone.Ok, Words.T("t.q.done1"), null, it.Name);
        }
        else
        {
            bool gone = r.Error == "CANCELLED"; // by the user: not a failure
            q.State = gone ? QState.Cancelled : QState.Failed;
            q.Reason = gone ? "" : ReasonOf(r.Error);
            it.Editable = true;
            it.Status = gone ? Words.T("st.stopped") : Words.T("st.fail") + ": " + q.Reason;
            it.StatusBrush = (Brush)FindResource(gone ? "Warn" : "Bad");
            Log((gone ? "queue cancelled: " : "queue failed: ") + it.Facts.Path + " - " + r.Error);
            // The cancel toast is skipped for a silenced item and after a stop, because the
            // summary reports those.
            if (gone) { if (!q.Silent && !qStopAfter) // after a stop the summary speaks instead
                Toast.Show(Tone.Info, Words.T("t.q.cancel1"), Words.T("t.q.cancelx"), it.Name); }
            else Toast.Show(Tone.Error, Words.T("t.q.fail1"), q.Reason, it.Name);
        }
        q.Silent = false; // a silenced item's toast is one-shot
        Paint(q);
        Refresh();
        // The end of each item starts the next one or finishes the run.
        Pump();
    }

    /// <summary>
    /// NO_WRITE matches as a prefix, so errors that carry extra detail map to the same message.
    /// </summary>
    static string ReasonOf(string err) => err switch
    {
        _ when err.StartsWith("NO_WRITE") => Words.T("err.write"),
        "NO_SPACE" => Words.T("err.space"),
        "CHECK_FAILED" => Words.T("err.check"),
        "NO_OUT" => Words.T("noOut.t"),
        _ => Words.T("err.ffmpeg")  // details stay in the log
    };

    // State -> the readable line and its brush, one place
    void Paint(QItem q)
    {
        switch (q.State)
        {
            case QState.Waiting: q.Line = Words.T("st.wait"); q.StateBrush = (Brush)FindResource("Text2"); break;
            case QState.Done: q.Line = Words.T("st.ok"); q.StateBrush = (Brush)FindResource("Good"); break;
            case QState.Failed: q.Line = Words.T("st.fail") + ": " + q.Reason; q.StateBrush = (Brush)FindResource("Bad"); break;
            case QState.Cancelled: q.Line = Words.T("q.st.cancel"); q.StateBrush = (Brush)FindResource("Warn"); break;
        }
    }

    // Readable duration: under 2 min, whole minutes, or hours from 90 minutes on.
    static string TimeText(double secs)
    {
        // 60 s rounds up to 1 minute and reads as under 2, while 61 s reads as 2 minutes. 5400 s
        // is 90 minutes and reads as 1.5 hours, always with a dot.
        int min = (int)Math.Ceiling(secs / 60);
        if (min < 2) return Words.T("q.under2");
        if (min >= 90) return Words.T("q.hours", (secs / 3600).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture));
        return Words.T("q.mins", min);
    }

    // ---------- the watch + the advisor ----------

    // One tick of the watch: the meters, the video card, the disk room on every seventh pass,
    // then the advisor.
    void SysStep()
    {
        var s = SysLoad.Take();
        bool atWork = qOn && !Pause.On
            && queue.Any(q => q.State == QState.Running);
        Sys.Show(s, atWork);
        GpuStep(atWork);
        // The first tick (sysN 0) reads the disk, then every seventh one does.
        if (sysN++ % 7 == 0) DiskStep();
        Advisor(s, atWork);
    }

    // The video card's load from the encodes this program runs, read off the page thread,
    // one reading at a time.
    void GpuStep(bool atWork)
    {
        // Only one reading is in flight at a time. The flag is cleared on the page thread even
        // when the reading fails, and that failure shows as null.
        if (gpuAsking) return;
        gpuAsking = true;
        var mine = new HashSet<int>();
        foreach (var p in Pause.Live())
            try { mine.Add(p.Id); } catch { }   // it vanished meanwhile
        _ = Task.Run(() => GpuLoad.Take(mine))
            .ContinueWith(t => Dispatcher.BeginInvoke(() =>
            {
                gpuAsking = false;
                Sys.ShowGpu(t.IsCompletedSuccessfully ? t.Result : null, GpuLoad.Name, atWork);
            }));
    }

    // The room where the files land: the output folder when saving there, else the source
    // folder, else the system drive.
    void DiskStep()
    {
        if (roomAsking) return;
        string dir = SaveThere.IsChecked == true && OutBox.Text.Trim().Length > 0
            ? OutBox.Text.Trim() : FolderBox.Text.Trim();
        // A relative or empty path falls back to the system drive's root.
        if (dir.Length == 0 || !Path.IsPathRooted(dir))
            dir = Path.GetPathRoot(Environment.SystemDirectory) ?? @"C:\";
        // The name is worked out here on the page thread, before the task starts.
        string name = SysLoad.Where(dir); // the location's own name
        roomAsking = true;
        _ = Task.Run(() => SysLoad.Space(dir))
            .ContinueWith(t => Dispatcher.BeginInvoke(() =>
            { roomAsking = false; Sys.ShowDisk(name, t.IsCompletedSuccessfully ? t.Result : null); }));
    }

    // Counts hot and calm seconds: memory or commit pressure, or processor time the encodes do
    // not account for. Advice goes away after 40 calm seconds, and is given after 7 hot seconds
    // at the start of a run, 20 later on - never while paused, already advising or quieted.
    void Advisor(SysSample s, bool atWork)
    {
        // Commit counts only from 92 up. Mem 70 with Commit 95 gives 95, and Mem 70 with Commit 80
        // gives 70.
        double memPct = Math.Max(s.Mem, s.Commit >= 92 ? s.Commit : 0);
        bool mem = s.Mem >= 90 || s.Commit >= 92;
        // Cpu 80 with CpuWork 30 leaves 50 unexplained, which counts as hot.
        bool cpu = s.Cpu - s.CpuWork >= 45;
        // Each state resets the other's counter, so both count consecutive ticks.
        if (mem | cpu) { hotFor++; calmFor = 0; }
        else { calmFor++; hotFor = 0; }
        // This comes before the atWork check, so advice still clears after the queue stops.
        if (Sys.Advising && calmFor >= 40) Sys.Unadvise();
        if (!atWork || Sys.Advising || advising || DateTime.Now < adviceQuiet) return;
        int need = (DateTime.Now - qFrom).TotalSeconds < 40 ? 7 : 20;
        if (hotFor < need) return;
        advising = true;
        AdviseNow(mem, memPct, s.Cpu - s.CpuWork);
    }
}
