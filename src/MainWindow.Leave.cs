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
using System.Windows.Threading;
using SolleBex.Core;
using SolleBex.Ui;

namespace SolleBex;

public partial class MainWindow
{
    // Move the ticked films to the top (or bottom) of the waiting ones
    void MovePicked(bool top)
    {
        var picked = queue.Where(q => q.Picked && q.State == QState.Waiting).ToList();
        if (picked.Count == 0) return;

        var waiting = queue.Where(q => q.State == QState.Waiting && !q.Picked).ToList();
        var order = new Queue<QItem>(top ? picked.Concat(waiting) : waiting.Concat(picked));

        // Each waiting slot takes the next item from the new order, and every other row stays
        // where it is. The order holds exactly as many items as there are waiting rows, so Dequeue
        // never runs dry. For example, [running, W1, W2 ticked, W3] moved to the top gives
        // [running, W2, W1, W3].
        var rows = queue.Select(q => q.State == QState.Waiting ? order.Dequeue() : q).ToList();
        for (var i = 0; i < rows.Count; i++)
        {
            // Earlier slots are already final, so the row sits at i or further down, and one Move
            // per slot is enough.
            var at = queue.IndexOf(rows[i]);
            if (at != i) queue.Move(at, i);
        }

        Toast.Show(Tone.Ok, Words.T(top ? "t.q.top" : "t.q.bottom", picked.Count));
        // While the queue runs, Pump can start whatever is now first.
        if (qOn) Pump(); else QRefresh();
    }

    void PickCancel_Click(object s, RoutedEventArgs e)
    {
        var picked = queue.Where(q => q.Picked).ToList();
        if (picked.Count == 0) return;

        // Confirmation is asked only when a running conversion would be cut short. Waiting ones
        // just go back to the list.
        var running = picked.Where(q => q.State == QState.Running).ToList();
        if (running.Count > 0 && !Ask.Show(this,
            running.Count == 1 ? Words.T("q.ask.run1") : Words.T("q.ask.run", running.Count),
            Words.T("q.ask.runx"), Words.T("q.cancelPicked"), Words.T("q.ask.back"), danger: true)) return;

        foreach (var q in picked.Where(q => q.State == QState.Waiting))
        {
            q.Picked = false;
            queue.Remove(q);
            q.It.Editable = true;
            Waiting(q.It);
        }
        // Silent makes a cancelled running film end without counting as a failure.
        foreach (var q in running) { q.Picked = false; q.Silent = true; q.Cts?.Cancel(); }

        Toast.Show(Tone.Info, picked.Count == 1 ? Words.T("t.q.picked1") : Words.T("t.q.picked", picked.Count));
        Refresh();
        if (qOn) Pump(); else QRefresh();
    }

    void OnClosingWin(object? s, System.ComponentModel.CancelEventArgs e)
    {
        // Unattended runs close without asking and without keeping the queue, unless a film was left for later.
        if (DevShots.On || (AutoIn.Length > 0 || AutoBack.Length > 0) && !queue.Any(q => q.WasLeft)) return;   // being shot, or acting unattended
        var busy = queue.Where(q => q.State == QState.Running).ToList();
        if (busy.Count == 0)
        {
            if (!leaving) SaveQueue();     // safe to go: what is waiting comes back next time
            return;
        }
        // The close is held back while anything runs. LeaveKeep closes the window itself once the
        // running work has stopped.
        e.Cancel = true;
        if (leaving) return;               // already going - the next close is for real
        if (!Ask.Show(this, Words.T("q.ask.leave"), Words.T("q.ask.leavex"), Words.T("q.leave"), Words.T("q.ask.back"))) return;
        // Not awaited: this handler must return now so the cancelled close takes effect, and
        // LeaveKeep carries on by itself.
        LeaveKeep();
    }

    // Leave anyway - what is waiting is kept for next time, the bit being worked on is
    // cut short and kept too. Then the window really closes.
    void QLeave_Click(object s, RoutedEventArgs e)
    {
        if (leaving) return;
        if (!Ask.Show(this, Words.T("q.ask.leave"), Words.T("q.ask.leavex"), Words.T("q.leave"), Words.T("q.ask.back"))) return;
        LeaveKeep();
    }

    async Task LeaveKeep()
    {
        leaving = true;
        // The waiting films are saved straight away, before anything is cancelled. The cut-short
        // pieces are added by the second save when the window really closes.
        SaveQueue();
        qStopAfter = true;
        qUserStopped = true;            // what was cancelled is not taken away from the others
        Pause.Set(false);               // a held ffmpeg could not hear the stop that keeps its part
        foreach (var q in queue.Where(q => q.State == QState.Running))
        {
            q.Silent = true;            // cut short, but not as a failure
            q.Keep = true;              // and put aside where there is the room, not where it came from
            q.Cts?.Cancel();
        }
        if (qOn)
        {
            // The window goes away at once, and the loop polls every 300 ms until the running
            // conversions have wound down.
            Hide();
            while (qOn) await Task.Delay(300);
        }
        // With leaving cleared, the close handler runs SaveQueue again, now with the cut-short
        // films marked as left.
        leaving = false;
        Close();
    }

    void SaveQueue()
    {
        var kept = new SavedQueue { Saved = DateTime.Now, There = SaveThere.IsChecked == true, Out = OutBox.Text.Trim() };
        // Cut-short films come first and the waiting ones after them, and that is the order they
        // come back in.
        foreach (var q in queue.Where(q => q.WasLeft).Concat(queue.Where(q => q.State == QState.Waiting)).ToList())
        {
            var it = q.It;
            var f = new SavedFilm
            {
                Path = it.Facts.Disc?.Root ?? it.Facts.Path, Disc = it.Facts.Disc != null, RelDir = it.RelDir,
                Subs = it.Subs, Audio = it.Audio, Video = it.Video, Marks = it.Marks, Format = it.Format,
                Titles = it.Pick?.Titles.ToList(), Chapters = it.Pick?.Chapters ?? true
            };
            if (q.WasLeft)
            {
                f.Parts = q.Leave.Parts ?? new List<Part>();
                f.DoneTitles = q.DoneTitles.ToList();
                f.TitleAt = q.TitleAt;
            }
            else if (q.Resume != null)          // came back from last time and not started again
            {
                f.Parts = q.Resume.Parts;       // kept as it was
                f.DoneTitles = q.Resume.DoneTitles;
                f.TitleAt = q.Resume.TitleAt;
            }
            // The fraction is stored so the next start can scale down its time estimate.
            f.Pct = PctOf(q, f);
            kept.Films.Add(f);
        }

        // Pieces that no kept film needs any more are thrown away; a running film still goes on
        // from the ones it came back with.
        var held = kept.Films.SelectMany(x => x.Parts).Concat(queue.Where(q => q.State == QState.Running).SelectMany(q => q.Resume?.Parts ?? new List<Part>()))
            .Select(x => x.Path).ToHashSet(StringComparer.OrdinalIgnoreCase);
        // Pieces of films cut short in this session are recorded too, so the next save can delete
        // them once no film needs them.
        foreach (var p in queue.Where(q => q.WasLeft).SelectMany(q => q.Leave.Parts ?? new List<Part>())) knownParts.Add(p.Path);
        foreach (var p in knownParts.Where(x => !held.Contains(x)))
        {
            // A piece that can't be deleted is skipped. It stays in knownParts and is tried again
            // at the next save.
            try { if (File.Exists(p)) File.Delete(p); } catch { }
        }

        try
        {
            // With nothing to keep, the saved queue is removed so an old one doesn't come back.
            if (kept.Films.Count == 0) SavedQueue.Forget(Home);
            else { kept.Write(Home); Log("queue kept for next time: " + kept.Films.Count + " film(s), " + held.Count + " part(s)"); }
        }
        catch (Exception e) { Log("queue not kept: " + e.Message); }
    }

    static double PctOf(QItem q, SavedFilm f)
    {
        var it = q.It;
        var d = it.Facts.Duration;
        // A single file uses the pieces done against the whole duration: 1800 s of 3600 s gives
        // 50. A zero duration gives 0.
        var frac = d > 0 ? Math.Min(1, f.Parts.Sum(x => x.Upto) / d) : 0;
        if (it.Facts.Disc == null) return frac * 100;
        var n = Math.Max(1, it.Pick?.Titles.Count ?? 1);
        // A disc counts titles. With 4 picked, 1 done and the current one half through, that is (1
        // + 0.5) / 4 * 100 = 37.5. The fraction counts only while a title is in progress.
        return Math.Min(100, (f.DoneTitles.Count + (f.TitleAt.Length > 0 ? frac : 0)) / n * 100);
    }

    async Task Restore()
    {
        var saved = SavedQueue.Read(Home, Log);
        if (saved == null) return;
        SavedQueue.Forget(Home);                // gone the moment there: kept again only if needed
        if (saved.Films.Count == 0) return;
        // A saved "put it there" with no folder leaves the current choice as it is.
        if (saved.There && saved.Out.Length > 0) { SaveThere.IsChecked = true; OutBox.Text = saved.Out; }
        else if (!saved.There) SaveHere.IsChecked = true;
        // Pieces from last time become known, so the next save deletes those no film uses any
        // more.
        foreach (var p in saved.Films.SelectMany(x => x.Parts)) knownParts.Add(p.Path);

        Border? reading = null;
        // The "reading" toast shows only if reading the films takes longer than 1.5 s.
        var slow = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1.5) };
        slow.Tick += (_, _) => { slow.Stop(); reading = Toast.Show(Tone.Info, Words.T("t.q.reading")); };
        slow.Start();

        var lost = 0;
        var back = 0;
        foreach (var f in saved.Films)
        {
            FileFacts? facts;
            // A film that can't be read counts as lost, the same as one that is gone.
            try { facts = await Scanner.One(f.Path, f.Disc, CancellationToken.None); }
            catch { facts = null; }
            if (facts == null) { lost++; Log("kept film not found: " + f.Path); continue; }
            var it = new Item(facts, facts.Needs())
            {
                RelDir = f.RelDir, Subs = f.Subs, Audio = f.Audio, Video = f.Video, Marks = f.Marks, Format = f.Format
            };
            if (f.Disc && f.Titles != null)
                it.Pick = new DiscChoice { Titles = new HashSet<string>(f.Titles), Chapters = f.Chapters };
            // The estimate shrinks with the work already done, but never below 5%. At 80% done it
            // is 0.2 of the full estimate.
            var qi = new QItem(it, Batch.LaneOf(it.Facts, it.Doing),
                EstOf(it) * Math.Max(0.05, 1 - f.Pct / 100)) { Resume = f };
            Paint(qi);
            queue.Add(qi);
            // Queued films are switched off and locked in the list, the same as films queued by
            // hand.
            it.On = false;
            it.Editable = false;
            it.Status = Words.T("q.st.queued");
            it.StatusBrush = (Brush)FindResource("Accent");
            back++;
        }
        restored = back > 0;          // the next start leaves the lanes where a queue has them
        Log("queue back from last time: " + back + " film(s), " + lost + " not found");
        QRefresh();
        slow.Stop();
        Toast.Dismiss(reading);
        if (back > 0)
            Toast.Show(lost > 0 ? Tone.Warn : Tone.Ok, Words.T("t.q.back"),
                (back == 1 ? Words.T("t.q.back1x") : Words.T("t.q.backx", back)) +
                (lost > 0 ? "\n" + Words.T("t.q.lost", lost) : ""));
        else if (lost > 0)
            Toast.Show(Tone.Warn, Words.T("t.q.lost", lost));
    }

    // Everything still waiting goes - the folder tree, the choices and the sizes with
    // it. What is being worked on is cancelled instead, as it is with a single film
    void CancelAll_Click(object s, RoutedEventArgs e)
    {
        var waiting = queue.Where(q => q.State == QState.Waiting).ToList();
        var running = queue.Where(q => q.State == QState.Running).ToList();
        if (waiting.Count + running.Count == 0) return;
        if (!Ask.Show(this, Words.T("q.ask.all"), Words.T("q.ask.allx"), Words.T("q.cancelAll"), Words.T("q.ask.back"), danger: true)) return;

        // Only asked while running, so the run ends quietly once the cancelled ones stop.
        if (qOn) { qStopAfter = true; qUserStopped = true; }   // silent, like cancelling a single film
        foreach (var q in waiting)
        {
            q.Picked = false;
            queue.Remove(q);
            q.It.Editable = true;
            Waiting(q.It);
        }
        foreach (var q in running) { q.Silent = true; q.Cts?.Cancel(); }

        Toast.Show(Tone.Warn, Words.T("t.q.all"), Words.T("t.q.allx", waiting.Count + running.Count));
        Refresh();
        Pump();
    }

    void Par_Changed(object s, RoutedEventArgs e)
    {
        // Skips the events raised while the window is still setting its initial values.
        if (!IsLoaded) return;
        SavePrefs();
        if (qOn) Pump();   // a spare core lets a waiting conversion start straight away
        else QRefresh();
    }

    void Finished()
    {
        if (!qOn) return;
        TaskbarHandler.Progress = -1;      // the taskbar button stops showing the run
        if (leaving) { qOn = false; qTick.Stop(); Awake(false); return; }   // the window is closing: no what-next, no saving of the log
        qOn = false;
        qTick.Stop();
        Pause.Set(false);
        Awake(false);

        var at = DateTime.Now;
        // Names go down to the minute, so two runs ending in the same minute write over the same
        // report.
        qReport = Path.Combine(Home, "queue-" + at.ToString("yyyyMMdd-HHmm", System.Globalization.CultureInfo.InvariantCulture) + ".txt");
        Summary(qUserStopped, at);

        // The counts cover only this run. The report below still lists every row in the queue.
        var done = queue.Where(q => q.Run == qRun).ToList();
        var ok = done.Count(q => q.State == QState.Done);
        var bad = done.Count(q => q.State == QState.Failed);
        var no = done.Count(q => q.State == QState.Cancelled);

        // The full record: what went in, what came out, and why each one failed.
        try
        {
            Directory.CreateDirectory(Home);
            var txt = new StringBuilder();
            txt.AppendLine(Words.T("q.report") + " - " + qFrom.ToString("yyyy-MM-dd HH:mm", System.Globalization.CultureInfo.InvariantCulture) +
                " .. " + at.ToString("HH:mm", System.Globalization.CultureInfo.InvariantCulture));
            txt.AppendLine(SumText.Text);
            txt.AppendLine();
            foreach (var q in queue)
            {
                var state = q.State switch { QState.Done => "OK", QState.Failed => "FAILED", QState.Cancelled => "CANCELLED", QState.Waiting => "NOT STARTED", _ => q.State.ToString() };
                var took = q.Took > 0 ? q.Started.ToString("HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + "\t" + (int)Math.Round(q.Took) + " s" : "\t";
                txt.AppendLine(state + "\t" + took + "\t" + q.Lane + "\t" + (q.It.Facts.Disc?.Root ?? q.It.Facts.Path) + (q.Reason.Length > 0 ? "\t" + q.Reason : ""));
            }
            // Written with a byte-order mark.
            File.WriteAllText(qReport, txt.ToString(), new UTF8Encoding(true));
        }
        catch (Exception e) { Log("report not written: " + e.Message); }

        // In unattended input mode no toast is shown.
        if (ok + bad + no > 0 && AutoIn.Length == 0)
            Toast.Show(bad > 0 ? Tone.Warn : Tone.Ok, Words.T(qUserStopped ? "t.q.stopped" : "t.q.end"),
                Words.T("t.q.endx", ok, bad, no), null, Words.T("q.log"), () => Log_Click(this, new RoutedEventArgs()));

        // Leaving it running to nobody is the queue's own reason to exist - what the finished screen does after one is opened here too
        if (!qUserStopped && !queue.Any(q => q.State == QState.Waiting) &&
            (EndSleep.IsChecked == true || EndOff.IsChecked == true))
            EndStart(EndOff.IsChecked == true);

        // Outputs are opened only when the queue ran out by itself, never after a stop, and never
        // unattended.
        if (!qUserStopped && !queue.Any(q => q.State == QState.Waiting) &&
            EndOpen.IsChecked == true && AutoIn.Length == 0 && AutoBack.Length == 0)
            OpenMade(done.Where(q => q.State == QState.Done).ToList());

        QRefresh();

        if (AutoIn.Length > 0 || AutoBack.Length > 0)
        {
            // Unattended runs hand the report over and quit. A failed copy doesn't stop the
            // shutdown.
            try { File.Copy(qReport, Path.Combine(AutoOut, "queue-report.txt"), true); } catch { }
            Application.Current.Shutdown();
        }
    }

    // The short account of this run, with the first few failures
    void Summary(bool stopped, DateTime at)
    {
        var run = queue.Where(q => q.Run == qRun).ToList();
        var ok = run.Count(q => q.State == QState.Done);
        var bad = run.Count(q => q.State == QState.Failed);
        var no = run.Count(q => q.State == QState.Cancelled);
        SumText.Text = Words.T(stopped ? "q.sumStop" : "q.sum",
            at.ToString("HH:mm", System.Globalization.CultureInfo.InvariantCulture), ok, bad, no);
        SumFails.Text = string.Join(Environment.NewLine,
            run.Where(q => q.State == QState.Failed).Take(6).Select(q => q.Name + ": " + q.Reason));
        SumFails.Visibility = SumFails.Text.Length > 0 ? Visibility.Visible : Visibility.Collapsed;
        SumBox.Visibility = Visibility.Visible;
    }

    void Log_Click(object s, RoutedEventArgs e)
    {
        if (qReport.Length == 0 || !File.Exists(qReport))
        {
            Toast.Show(Tone.Error, Words.T("t.report.missing"));
            return;
        }
        try
        {
            // The path is quoted so spaces in it survive.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("notepad.exe", "\"" + qReport + "\"") { UseShellExecute = false });
        }
        catch { Toast.Show(Tone.Error, Words.T("t.report.fail")); }
    }

    // Opens the folders the finished outputs are in.
    void OpenMade(List<QItem> done)
    {
        var files = done.Select(q => q.Made).Where(p => p.Length > 0 && File.Exists(p)).ToList();
        if (files.Count == 0) return;
        try
        {
            // A single output is selected in its folder rather than just having the folder opened.
            if (files.Count == 1) { Explorer("/select,\"" + files[0] + "\""); return; }
            var dirs = files.Select(f => Path.GetDirectoryName(f) ?? "").Where(d => d.Length > 0).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
            // Shared gives null when there is no common folder or only a drive root. Then at most
            // four folders open, one window each.
            var one = Shared(dirs);
            // The folder they share, or else one window each for a handful at most
            foreach (var d in one != null ? new List<string> { one } : dirs.Take(4).ToList()) Explorer("\"" + d + "\"");
        }
        catch (Exception e) { Log("folder not opened: " + e.Message); Toast.Show(Tone.Error, Words.T("t.q.openFail")); }
    }

    static void Explorer(string args)
    {
        using var _ = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("explorer.exe", args) { UseShellExecute = false });
    }

    // The folder all of them are in (or nested within), when there is one
    static string? Shared(List<string> dirs)
    {
        if (dirs.Count == 0) return null;
        // A trailing backslash is trimmed first so it doesn't leave an empty last segment.
        var parts = dirs.Select(d => d.TrimEnd('\\').Split('\\')).ToList();
        var min = parts.Min(p => p.Length);
        var n = 0;
        while (n < min && parts.All(p => string.Equals(p[n], parts[0][n], StringComparison.OrdinalIgnoreCase))) n++;
        // Different drives share nothing.
        if (n == 0) return null;
        var root = string.Join("\\", parts[0].Take(n));
        if (root.EndsWith(':')) root += "\\";                        // a bare "C:" already means the drive
        // C:\a\b and C:\a\c give C:\a. C:\x and C:\y share only C:\, and a bare drive root returns
        // null.
        return string.Equals((Path.GetPathRoot(root) ?? "").TrimEnd('\\'), root.TrimEnd('\\'), StringComparison.OrdinalIgnoreCase) ? null : root;
    }

    // The same count-down as the finished screen, shared with the queue.
    void EndStart(bool off)
    {
        endOff = off;
        endLeft = 60;
        // Shutdown is handed to the system with its own 60-second delay. Sleep has no such command
        // and waits for this countdown to reach zero.
        if (off) Run("shutdown", "/s", "/t", "60", "/c", Words.T("q.countOff", 60));
        CountText.Text = Words.T(off ? "q.countOff" : "q.countSleep", endLeft);
        CountBox.Visibility = Visibility.Visible;
        endTick.Start();
        Toast.Show(Tone.Warn, Words.T(off ? "t.end.off" : "t.end.sleep"), null, null, Words.T("q.countNo"), () => EndCancel(true));
    }

    void EndStep()
    {
        endLeft--;
        // The text never shows a negative count.
        CountText.Text = Words.T(endOff ? "q.countOff" : "q.countSleep", Math.Max(0, endLeft));
        if (endLeft > 0) return;
        endTick.Stop();
        CountBox.Visibility = Visibility.Collapsed;
        if (!endOff) SetSuspendState(false, false, false);     // sleep, not hibernate
    }

    void CountNo_Click(object s, RoutedEventArgs e) => EndCancel(true);
}
