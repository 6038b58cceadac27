using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SolleBex.Core;
using SolleBex.Ui;

namespace SolleBex;

public partial class MainWindow
{
    /// <summary>
    /// Runs off the UI thread's wait. The finally must clear advising, even after a failure, or no
    /// later advice could start. Failures are only logged.
    /// </summary>
    private async Task AdviseNow(bool memHot, double memPct, double others)
    {
        try
        {
            string line;
            if (memHot)
            {
                var top = await Task.Run(() => SysLoad.TopMemory(3));  // names, loaded only when the story wants them
                // Only programs holding at least 300 MB are named. The left-to-right marks keep
                // each number and "GB" in order inside right-to-left text.
                var names = string.Join(", ", top.Where(t => t.Bytes >= 300L * 1024 * 1024)
                    .Select(t => t.Name + " \u200E" + (t.Bytes / 1_073_741_824.0).ToString("0.0", CultureInfo.InvariantCulture) + " GB\u200E"));
                // A PC not restarted in a while is the likeliest cause of RAM answering much slower
                // than it should; restarting is the cheapest fix.
                var days = (int)SysLoad.UpDays;
                var pct = Math.Round(memPct);
                // Five or more days without a restart wins over naming programs. With no program
                // at or above the limit, the plain memory wording is used.
                line = days >= 5 ? Words.T("sys.busy.restart", days, pct)
                    : names.Length > 0 ? Words.T("sys.busy.mem", pct, names)
                    : Words.T("sys.busy.memNone", pct);
            }
            else
            {
                var top = await SysLoad.TopCpu(3);
                var names = string.Join(", ", top.Where(t => t.Pct >= 5)
                    .Select(t => t.Name + " " + t.Pct.ToString(CultureInfo.InvariantCulture) + "%"));
                var pct = Math.Round(others);
                line = names.Length > 0 ? Words.T("sys.busy.cpu", pct, names)
                    : Words.T("sys.busy.cpuNone", pct);
            }
            Log("busy computer: " + line);
            // The reason is always logged, but the notice is shown only while the queue runs and
            // is not paused.
            if (qOn && !Pause.On) Sys.Advise(Words.T("sys.busy.t"), line);
        }
        catch (Exception e) { Log("busy computer advice failed: " + e.Message); }
        finally { advising = false; }
    }

    private static string Clock(double secs)
    {
        // Negative input counts as zero. Hours are not wrapped at 24: 3725 s gives "1:02:05" and
        // 125 s gives "2:05".
        var t = TimeSpan.FromSeconds(Math.Max(0, secs));
        return t.TotalHours >= 1
            ? ((int)t.TotalHours).ToString(CultureInfo.InvariantCulture) + ":" + t.Minutes.ToString("00", CultureInfo.InvariantCulture) + ":" + t.Seconds.ToString("00", CultureInfo.InvariantCulture)
            : t.Minutes.ToString(CultureInfo.InvariantCulture) + ":" + t.Seconds.ToString("00", CultureInfo.InvariantCulture);
    }
    private static string Hm(DateTime d) => d.ToString("HH:mm", CultureInfo.InvariantCulture);

    /// <summary>
    /// Paused time inside the span is taken off. The result never goes below zero.
    /// </summary>
    private static double Worked(DateTime from, DateTime to) =>
        Math.Max(0, (to - from).TotalSeconds - Pause.Held(from, to));   // resting does not run the clock

    private static double LeftOf(QItem q, DateTime now)
    {
        // Past 2% done and 10 s of work, the remaining time comes from the observed rate. For
        // example, 60 s at 25% gives 60 × 0.75 / 0.25 = 180 s. Before that, the estimate is scaled
        // to what remains: Est 600 at 1% gives 594 s. The 2% floor also keeps the division away
        // from zero. A film going on from last time counts only the share done since then, as its
        // Est does.
        var d0 = Math.Min(.99, (q.Resume?.Pct ?? 0) / 100);
        var done = Math.Max(0, (q.Pct / 100 - d0) / (1 - d0));
        var worked = Worked(q.Started, now);
        return Math.Max(0,
            done > .02 && worked > 10 ? worked * (1 - done) / done : q.Est * (1 - done));
    }

    private DateTime Plan(DateTime now, bool waitingToo)
    {
        // Each entry holds the seconds until that lane is free. Running films fill it first, and
        // the waiting ones are then laid out around them.
        var lanes = new List<(Lane Lane, double At)>();     // when each lane opens again (from now)
        double finish = 0;
        foreach (var q in queue.Where(q => q.State == QState.Running))
        {
            q.Left = LeftOf(q, now);
            q.EndAt = now.AddSeconds(q.Left);
            lanes.Add((q.Lane, q.Left));
            finish = Math.Max(finish, q.Left);
        }
        if (waitingToo)                                     // where does what is left finish, given the free lanes?
        {
            var wait = queue.Where(q => q.State == QState.Waiting).ToList();
            double at = 0;
            while (wait.Count > 0)
            {
                var busy = lanes.Select(l => l.Lane).ToList();
                // The earliest waiting film that may start next to the busy lanes takes the
                // current moment, so a later film can slip ahead of one that is blocked.
                var q = wait.FirstOrDefault(q => Batch.CanStart(q.Lane, busy, ParMode));
                if (q != null)
                {
                    wait.Remove(q);
                    q.StartAt = now.AddSeconds(at);          // this one's own slot — what is on its TIME column now
                    q.EndAt = now.AddSeconds(at + q.Est);
                    lanes.Add((q.Lane, at + q.Est));
                    finish = Math.Max(finish, at + q.Est);
                    continue;
                }
                // Nothing can start and no lane is left to free up, so the remaining films cannot
                // be placed. Without this break the loop would never end.
                if (lanes.Count == 0) break;
                // Time jumps to the earliest lane that frees up, and that lane leaves the busy
                // set.
                at = lanes.MinBy(l => l.At).At;                // the first ready to hold one takes the film up
                lanes.Remove(lanes.MinBy(l => l.At));
            }
        }
        // With nothing running or placed, this is simply now.
        return now.AddSeconds(finish);
    }

    private void QRefresh()
    {
        var now = DateTime.Now;
        var wait = queue.Where(q => q.State == QState.Waiting).ToList();
        var run = queue.Where(q => q.State == QState.Running).ToList();
        int done = queue.Count(q => q.State == QState.Done), failed = queue.Count(q => q.State == QState.Failed),
            cancelled = queue.Count(q => q.State == QState.Cancelled);
        Visibility Vis(bool on) => on ? Visibility.Visible : Visibility.Collapsed;

        QEmpty.Visibility = queue.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        QCard.Visibility = queue.Count == 0 ? Visibility.Collapsed : Visibility.Visible;

        bool left = qOn && (wait.Count > 0 || run.Count > 0);
        bool resting = qOn && Pause.On;
        // While the queue runs with stop-after set, the waiting films will not start, so they stay
        // out of the finish time. When the queue is off, they give the total.
        var end = Plan(now, !qOn || !qStopAfter);
        int i = 0;
        foreach (var q in queue)
        {
            if (q.State == QState.Running)
            {
                if (resting) RunLine(q);
                q.TimeLine = Words.T("q.t.run", Clock(Worked(q.Started, now)), TimeText(q.Left), Hm(q.EndAt));
                continue;
            }
            if (q.State == QState.Waiting)
            {
                // Positions count only waiting rows, from 1.
                i++;
                var rs = q.Resume;
                // The resume point is shown only from 1% on.
                q.Line = rs != null && rs.Pct >= 1
                    ? Words.T("q.pos.from", i, (int)rs.Pct)
                    : Words.T("q.pos", i);
                // here it tells why it is still waiting, and how long
                q.TimeLine = !qOn ? Words.T("q.t.idle", TimeText(q.Est))
                    : qStopAfter ? Words.T("q.t.held", TimeText(q.Est))
                    : Words.T("q.t.wait", TimeText(q.Est), Hm(q.StartAt));
            }
            else if (q.State == QState.Done)
                q.TimeLine = q.Took > 0 ? Words.T("q.t.done", TimeText(q.Took), Hm(q.Ended)) : "";
            else
                q.TimeLine = "";
        }

        if (left)                         // the bar only where a run-through is on — otherwise its text stands alone
        {
            // Whichever is still counted for — still waiting, still running, or of this run-through
            // (a failure, which sits under its estimate, keeps its value)
            var live = queue.Where(q => q.State == QState.Waiting || q.State == QState.Running
                                     || q.Run == qRun).ToList();
            // Ended films count their whole estimate and running ones count their done share. For
            // example, three films of 100 s each, one done and one at 50%, give 150 / 300 = 50%.
            double sum = live.Sum(q => q.Est),
                   gone = live.Where(q => q.State == QState.Done || q.State == QState.Failed ||
                                          q.State == QState.Cancelled).Sum(q => q.Est)
                        + run.Sum(q => q.Est * q.Pct / 100);
            // Capped at 100 because a share can run past its estimate.
            double barv = sum > 0 ? Math.Min(100, gone / sum * 100) : 0;
            QPct.FontSize = 26;
            // A number belongs in the one direction everywhere
            QPct.FlowDirection = FlowDirection.LeftToRight;
            // Right-aligned when Words.He is set, while the number itself stays left-to-right.
            QPct.TextAlignment = Words.He ? TextAlignment.Right : TextAlignment.Left;
            QPct.Text = ((int)barv).ToString(CultureInfo.InvariantCulture) + "%";
            QEndAt.Text = resting ? Words.T("q.pausedTag") : Words.T("q.endAt", Hm(end));
            QEndAt.Foreground = (Brush)FindResource(resting ? "Warn" : "Text2");   // it says so in the same place the finish time stood
            QBar.Value = barv;
            QBar.Visibility = Visibility.Visible;
            QHead.Text = Words.T("q.left", TimeText((end - now).TotalSeconds)) + "  ·  " + Words.T("q.ran", Clock(Worked(qFrom, now))) + Environment.NewLine +
                (resting ? Words.T("q.paused", Hm(Pause.Since))
                 : Words.T(qStopAfter ? "q.stopping" : "q.awake"));
        }
        else
        {
            QPct.FontSize = 18;                  // as it was before a run-through — the head line alone again
            // Clearing the forced left-to-right lets the text inherit the window's direction
            // again.
            QPct.ClearValue(FrameworkElement.FlowDirectionProperty);
            QPct.TextAlignment = TextAlignment.Left;
            QPct.Text = Words.T(wait.Count > 0 ? "q.ready" : "q.idle");
            QEndAt.Text = "";
            QBar.Visibility = Visibility.Collapsed;
            QHead.Text = wait.Count > 0 ? Words.T("q.total", TimeText((end - now).TotalSeconds)) : "";
        }
        QHead.Visibility = QHead.Text.Length > 0 ? Visibility.Visible : Visibility.Collapsed;

        CountChip("wait", "Text2", wait.Count, Words.T("q.c.wait", wait.Count));
        CountChip("run", "Accent", run.Count, Words.T("q.c.run", run.Count));
        CountChip("done", "Good", done, Words.T("q.c.done", done));
        CountChip("fail", "Bad", failed, Words.T("q.c.fail", failed));
        CountChip("stop", "Warn", cancelled, Words.T("q.c.stop", cancelled));

        bool running = qOn && run.Count > 0;
        QResumeBtn.Visibility = Vis(resting);
        // Start also shows while stop-after is set, so the run can be carried on. It is enabled
        // only when something waits and the queue is off or stopping.
        QStartBtn.Visibility = Vis(!resting && (!running || qStopAfter));
        QStartBtn.IsEnabled = (!qOn || qStopAfter) && wait.Count > 0;
        QPauseBtn.Visibility = Vis(running && !resting);
        QAfterBtn.Visibility = Vis(running && !resting && !qStopAfter);
        QNowBtn.Visibility = Vis(running || resting);
        QLeaveBtn.Visibility = Vis(resting && !leaving);
        QStartBtn.Content = Words.T(restored && !qOn ? "q.goOn" : "q.start");
        // Only the visible buttons are counted, so hidden ones leave no gap.
        bool first = true;                            // the visible buttons breathe only between them, not at the
        foreach (FrameworkElement c in QBtns.Children)  // left edge of the row
        {
            if (c.Visibility != Visibility.Visible) continue;
            c.Margin = new Thickness(first ? 0 : 10, 0, 0, 0);
            first = false;
        }
        ClearDoneBtn.IsEnabled = queue.Any(q => q.State is QState.Done or QState.Failed or QState.Cancelled);
        CancelAllBtn.IsEnabled = wait.Count > 0 || run.Count > 0;
        PickRefresh();
    }

    /// <summary>
    /// One chip per key is made on first use and kept in qChips. Later calls only change its text
    /// and visibility. Chips stay in the order they were first made, and a count of zero hides one.
    /// </summary>
    private void CountChip(string key, string tint, int n, string words)
    {
        if (!qChips.TryGetValue(key, out var chip))
        {
            var dot = new System.Windows.Shapes.Ellipse { Width = 8, Height = 8, Fill = (Brush)FindResource(tint),
                VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 8, 0) };
            var txt = new TextBlock { FontSize = 12.5, FontWeight = FontWeights.SemiBold,
                VerticalAlignment = VerticalAlignment.Center, Foreground = (Brush)FindResource("Text") };
            var content = new StackPanel { Orientation = Orientation.Horizontal };
            content.Children.Add(dot); content.Children.Add(txt);
            var border = new Border { Background = (Brush)FindResource("Panel"), CornerRadius = new CornerRadius(12),
                Padding = new Thickness(10, 4, 12, 5), Margin = new Thickness(0, 0, 8, 6), Child = content };
            QChips.Children.Add(border);
            qChips[key] = chip = (border, txt);
        }
        chip.Text.Text = words;
        chip.Border.Visibility = n > 0 ? Visibility.Visible : Visibility.Collapsed;
    }

    private static QItem? RowOf(object s) => (s as FrameworkElement)?.DataContext as QItem;

    private void QUp_Click(object s, RoutedEventArgs e) { Shift(RowOf(s), -1); }
    private void QDown_Click(object s, RoutedEventArgs e) { Shift(RowOf(s), 1); }

    // One place among the waiting ones — the others are skipped rather than crossed into, so the waiting
    // order is the starting order
    private void Shift(QItem? q, int d)
    {
        if (q == null || q.State != QState.Waiting) return;
        // If no waiting row lies in that direction, nothing moves.
        int i = queue.IndexOf(q), j = i + d;
        while (j >= 0 && j < queue.Count && queue[j].State != QState.Waiting) j += d;
        if (j < 0 || j >= queue.Count) return;
        queue.Move(i, j);
        QList.SelectedItem = q;
    }

    private void QEdit_Click(object s, RoutedEventArgs e)
    {
        var q = RowOf(s);
        if (q == null || q.State != QState.Waiting) return;
        var f = q.It;
        var was = Layout(f);
        // Kept so a declined edit can be put back as it was.
        var v = f.Video; var au = f.Audio; var su = f.Subs; var mk = f.Marks;
        if (!EditTracks(f)) return;
        if (q.Resume is { Parts.Count: > 0 } rs && Layout(f) != was)  // parts of the old look cannot be joined
        {

            if (!Ask.Show(this, Words.T("q.ask.fresh"), Words.T("q.ask.freshx"), Words.T("q.fresh"), Words.T("q.ask.back")))
            {
                f.Video = v; f.Audio = au; f.Subs = su; f.Marks = mk; f.Relabel();
                return;
            }
            foreach (var pt in rs.Parts)
            {
                // A part that cannot be deleted is left behind without stopping the edit.
                try { File.Delete(pt.Path); } catch { }
            }
            rs.Parts = new();
            // The resume record is dropped only when no finished titles remain in it either.
            if (rs.DoneTitles.Count == 0) q.Resume = null;
            Log("parts let go after an edit: " + f.Facts.Path);
        }
        // The part already made is taken off, but never below 5% of the full estimate. A film 80%
        // done gets 0.2 × EstOf, and one 99% done gets 0.05 × EstOf.
        q.Est = EstOf(f) * (q.Resume is { Pct: > 0 } u ? Math.Max(.05, 1 - u.Pct / 100) : 1);  // what remains, as an estimate too
        q.Lane = Batch.LaneOf(f.Facts, f.Doing);
        Paint(q);
        QRefresh();
    }

    // the shape of a run's outputs — what an edit changes, to know whether the parts already made can still be joined
    private static string Layout(Item it)
    {
        var v = it.Video;
        // With no chosen audio, the file's current tracks stand in.
        var aud = string.Join(",", (it.Audio ?? it.Facts.AudioNow()).Where(x => !x.Remove)
                .Select(x => x.Source + ":" + x.To + ":" + x.ToCh + ":" + x.NoAdd + ":" + x.AddAfter));
        var sub = string.Join(",", (it.Subs ?? new()).Where(x => !x.Remove)
                .Select(x => x.Source < 0 ? x.AddPath : x.Source.ToString(CultureInfo.InvariantCulture)));
        var chp = string.Join(",", (it.Marks ?? new()).Select(
                x => x.Start.ToString("0.###", CultureInfo.InvariantCulture) + "=" + x.Title));
        // "*" marks subtitles or chapters never set, apart from a set but empty list.
        return (v == null ? "" : v.Encode + "," + v.Height + "," + v.Aspect) + "|" + aud + "|"
             + (it.Subs == null ? "*" : sub) + "|" + (it.Marks == null ? "*" : chp);
    }

    private void QDisc_Click(object s, RoutedEventArgs e)
    {
        var q = RowOf(s);
        if (q == null || q.State != QState.Waiting || q.It.Facts.Disc == null) return;
        if (EditDisc(q.It))
        {
            q.Est = EstOf(q.It);
            Paint(q);
            QRefresh();
        }
    }

    private void QRemove_Click(object s, RoutedEventArgs e)
    {
        var q = RowOf(s);
        if (q == null) return;
        // A running film is only asked to stop. It stays on the list.
        if (q.State == QState.Running) { q.Cts?.Cancel(); return; }
        int at = queue.IndexOf(q);
        bool wasWait = q.State == QState.Waiting;
        queue.Remove(q);
        // A film that is not done becomes editable again. Only a waiting one is handed back to the
        // waiting side.
        if (wasWait || !q.It.Done)
        {
            q.It.Editable = true;
            if (wasWait) Waiting(q.It);
        }
        Refresh();
        if (qOn) Pump();
        // Undo is offered only for a waiting film.
        if (wasWait) Toast.Show(Tone.Info, Words.T("t.q.removed"), null, q.Name, Words.T("t.undo"), () => Back(q, at));
    }

    // The removed film goes back where it stood — unless a re-added copy is there now, or it is done
    private void Back(QItem q, int at)
    {
        if (queue.Any(x => x.It == q.It) || q.It.Done) return;
        // The list may have shrunk since the removal, so the old index is clamped.
        queue.Insert(Math.Min(at, queue.Count), q);
        q.It.On = false;                         // it waits now — the row's own flag agrees
        q.It.Editable = false;
        q.It.Status = Words.T("q.st.queued");
        q.It.StatusBrush = (Brush)FindResource("Accent");
        Paint(q);
        Refresh();
        if (qOn) Pump();          // back into a running list the way any other film is — it may start at once
        else QRefresh();
    }

    // Clear the finished ones off the list without touching files

    private void ClearDone_Click(object s, RoutedEventArgs e)
    {
        var ended = queue.Where(q => q.State is QState.Done or QState.Failed or QState.Cancelled).ToList();
        foreach (var q in ended) queue.Remove(q);
        SumBox.Visibility = Visibility.Collapsed;
        if (ended.Count > 0) Toast.Show(Tone.Info, Words.T("t.q.cleared"));
    }

    private void QPick_Click(object s, RoutedEventArgs e) { PickRefresh(); }

    private void PickRefresh()
    {
        var picked = queue.Where(q => q.Picked).ToList();
        PickBar.Visibility = picked.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        if (picked.Count == 0) return;
        PickText.Text = picked.Count == 1 ? Words.T("q.picked1") : Words.T("q.picked", picked.Count);
        // Moving picked rows makes sense only if at least one of them is waiting.
        PickTopBtn.IsEnabled = PickEndBtn.IsEnabled = picked.Any(q => q.State == QState.Waiting);
    }

    private void Unpick_Click(object s, RoutedEventArgs e)
    {
        foreach (var q in queue) q.Picked = false;
        PickRefresh();
    }

    private void PickTop_Click(object s, RoutedEventArgs e) => MovePicked(true);
    private void PickEnd_Click(object s, RoutedEventArgs e) => MovePicked(false);
}
