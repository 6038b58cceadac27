using System.IO;
using System.Windows;
using Microsoft.Win32;
using SolleBex.Core;
using SolleBex.Ui;

namespace SolleBex;

// The dev screenshot paths (ShotQueue and ShotToasts) paint a real window with
// fake rows. The end-to-end test (AutoRun, with --auto) runs a real folder with the real tools.
// After those come the window's words, the language chips, the settings and the
// folder pick.
public partial class MainWindow
{
    // The run list with five rows in different states. end: the queue after
    // the run has ended, with the summary up and the sleep countdown showing.
    private void ShotQueue(bool end)
    {
        var first = new Item(DevShots.Film("The Lantern Choir - Live at the Old Harbour.mkv", "dts", true), Need.DtsToDolby | Need.Vc1Encode);
        (Item it, QState st, double pct)[] rows =
        [
            (first, end ? QState.Done : QState.Running, 37),
            (new Item(DevShots.Film("Seven Lanterns West Part II.mkv"), Need.DtsToDolby), end ? QState.Done : QState.Running, 64),
            (new Item(DevShots.Film("Copper Moon Avenue.mkv", "truehd"), Need.TrueHdToDolby), end ? QState.Failed : QState.Waiting, 0),
            (new Item(DevShots.Film("Seven Lanterns West Part III.mkv"), Need.DtsToDolby), end ? QState.Cancelled : QState.Waiting, 0),
            (new Item(DevShots.Film("Glass Rivers.mkv", "truehd"), Need.TrueHdToDolby), QState.Done, 0),
        ];
        foreach (var (it, st, pct) in rows)
        {
            var q = new QItem(it, Batch.LaneOf(it.Facts, it.Need), Batch.Estimate(it.Facts, it.Need)) { State = st, Run = 1 };
            if (st == QState.Running)
            {
                q.Pct = pct;
                q.BarVis = Visibility.Visible;
                // Back-dates the start so elapsed time matches the bar. For example, an estimate
                // of 600 s at 37% gives a start 222 s ago.
                q.Started = DateTime.Now.AddSeconds(-q.Est * pct / 100);
            }
            if (st == QState.Failed)
            {
                q.Reason = Words.T("err.space");
            }
            if (st == QState.Done)
            {
                // Done rows get a fixed duration: 3540 s when a VC-1 encode is part of the job,
                // and 260 s otherwise.
                q.Took = it.Need.HasFlag(Need.Vc1Encode) ? 59 * 60 : 4 * 60 + 20;
                q.Started = DateTime.Now.AddMinutes(-90);
                // The end is derived from the start plus the duration, so the two always agree on
                // a done row.
                q.Ended = q.Started.AddSeconds(q.Took);
            }
            Paint(q);
            if (st == QState.Running)
            { // The conversion line and how far into the source the run is.
                RunLine(q);
                q.Src = it.Facts;
                // The position in the source follows the same share as the bar. For example, 64%
                // of a 5000 s film is 3200 s.
                q.SrcPos = it.Facts.Duration * pct / 100;
                // queue.Count is read before this row is added, so the first row gets frame 0, the
                // second frame 1, and so on.
                q.Frame = ShotFrame(queue.Count);
                q.FrameAt = Clock(q.SrcPos) + " / " + Clock(it.Facts.Duration);
            }
            queue.Add(q);
        }
        // This matches the Run = 1 given to every row above.
        qRun = 1;
        if (end)
        {
            qFrom = DateTime.Now.AddHours(-3);
            qReport = Path.Combine(Home, "queue-20261111-0412.txt");
            // The fixed time matches the one written into the report name just above.
            Summary(false, new DateTime(2026, 11, 11, 4, 12, 0));
            CountText.Text = Words.T("q.countSleep", 52);
            CountBox.Visibility = Visibility.Visible;
            EndSleep.IsChecked = true;
        }
        else
        {
            qOn = true;
            qFrom = DateTime.Now.AddMinutes(-40);
            EndOpen.IsChecked = true;
        }
        QRefresh();
    }

    // The toast strip at rest, so a screenshot has something to show: a scan's result,
    // a deletion with its Undo, a sleep warning with its Cancel, a conversion failure.
    private void ShotToasts()
    {
        Check.Mark(FolderBox, FolderMsg, Words.T("v.folder.missing"), false);
        SaveThere.IsChecked = true;
        OutBox.Text = FolderBox.Text; // so the warn colours the text, which is what shows
        OutOk(true);
        Toast.Show(Tone.Ok, Words.T("t.scan.done"), Words.T("found", 3, 214), null, null, null);
        Toast.Show(Tone.Info, Words.T("t.lang.removed", LangList.Of("rus").Name), null, null, Words.T("t.undo"), () => { });
        Toast.Show(Tone.Warn, Words.T("t.end.sleep"), null, null, Words.T("q.countNo"), () => { });
        Toast.Show(Tone.Error, Words.T("t.q.fail1"), Words.T("err.space"), "Copper Moon Avenue.mkv", null, null);
    }

    // End-to-end test (--auto): a real folder, the real tools, real copies.
    private async Task AutoRun()
    {
        FolderBox.Text = AutoIn;
        SaveThere.IsChecked = true;
        OutBox.Text = AutoOut;
        if (AutoPar == "1")
            Par1.IsChecked = true;
        else if (AutoPar == "2")
            Par2.IsChecked = true;
        // The scan is awaited so the rows exist before they are switched on below.
        await Scan(new[] { AutoIn }, false, false);
        foreach (var it in items)
            if (it.Work)
            {
                // Only rows with work are switched on. Rows with nothing to convert stay as the
                // scan left them.
                it.On = true;
                if (AutoEncode)
                    it.Video = new VideoEdit { Encode = true };
            }
        if (AutoLeave > 0)
        { // Once a running row passes the given share, pause and leave with the queue kept.
            var watch = new System.Windows.Threading.DispatcherTimer { Interval = TimeSpan.FromMilliseconds(300) };
            watch.Tick += (_, _) =>
            {
                // AutoLeave is a fraction and Pct is a percent, so 0.5 means a running row at 50%
                // or more. The timer checks every 300 ms.
                if (!queue.Any(q => q.State == QState.Running && q.Pct >= AutoLeave * 100))
                    return;
                // The timer is stopped first so a later tick cannot pause and leave a second time.
                watch.Stop();
                QPause_Click(this, new());
                // Invariant culture keeps a dot as the decimal mark whatever the UI language.
                Log("test: held and left at " + queue.First(q => q.State == QState.Running).Pct.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + "%");
                LeaveKeep();
            };
            // The watch starts before the run, so it is already checking when the first row
            // begins.
            watch.Start();
        }
        // Go puts the chosen rows in the queue, so it must come before the start.
        Go_Click(this, new());
        QStart_Click(this, new());
    }

    // --back: restore the saved queue and start it again.
    private async Task AutoGoOn()
    {
        await Restore();
        AutoOut = AutoBack;
        QStart_Click(this, new());
    }

    // Puts the current language's words on every control, tooltip and row.
    private void ApplyWords()
    {
        // Setting this on the window flips the layout of every control it holds.
        FlowDirection = Words.He ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
        Title = Words.T("title");
        TitleText.Text = Words.T("title");
        SubText.Text = Words.T("sub");
        SetText.Text = Words.T("set.btn");
        HelpText.Text = Words.T("help.btn");
        AboutText.Text = Words.T("about.btn");
        FolderLabel.Text = Words.T("folder");
        PickBtn.Content = Words.T("pick");
        FilesBtn.Content = Words.T("pickFiles");
        DriveText.Text = Words.T("drive.btn");
        ScanBtn.Content = Words.T("scan");
        AllBtn.Content = Words.T("all");
        NoneBtn.Content = Words.T("noneSel");
        StopBtn.Content = Words.T("stop");
        // The note depends on the save choice, so it is set again whenever the words change.
        NoteText.Text = Words.T(SaveThere.IsChecked == true ? "note.there" : "note");
        SaveLabel.Text = Words.T("save");
        SaveHere.Content = Words.T("save.here");
        FmtLabel.Text = Words.T("fmt");
        FmtBar.ToolTip = FmtLabel.ToolTip = Words.T("fmt.allTip");
        FmtSame.Content = Words.T("fmt.same");
        // Container names stay the same in every language.
        FmtMkv.Content = "MKV";
        FmtMp4.Content = "MP4";
        FmtMov.Content = "MOV";
        FmtAvi.Content = "AVI";
        FmtWebm.Content = "WebM";
        SaveThere.Content = Words.T("save.there");
        OutBtn.Content = Words.T("save.pick");
        LangsLabel.Text = Words.T("langs");
        LangsBtn.Content = Words.T("langs.pick");
        DrawLangs();
        EmptyText.Text = Words.T("empty");
        AllFilms.Content = Words.T("showAll");
        QTitle.Text = Words.T("q.title");
        QEmpty.Text = Words.T("q.empty");
        CancelAllBtn.Content = Words.T("q.cancelAll");
        PickTopBtn.Content = Words.T("q.top");
        PickEndBtn.Content = Words.T("q.bottom");
        PickCancelBtn.Content = Words.T("q.cancelPicked");
        ParLabel.Text = Words.T("q.par");
        Par1.Content = Words.T("q.par1");
        Par2.Content = Words.T("q.par2");
        ParAuto.Content = Words.T("q.parAuto");
        EndLabel.Text = Words.T("q.end");
        EndNone.Content = Words.T("q.endNone");
        EndOpen.Content = Words.T("q.endOpen");
        EndSleep.Content = Words.T("q.endSleep");
        EndOff.Content = Words.T("q.endOff");
        // The button reads "go on" only for a restored queue that has not started yet.
        QStartBtn.Content = Words.T(restored && !qOn ? "q.goOn" : "q.start");
        QLeaveBtn.Content = Words.T("q.leave");
        QAfterBtn.Content = Words.T("q.after");
        QNowBtn.Content = Words.T("q.now");
        QPauseBtn.Content = Words.T("q.pause");
        QResumeBtn.Content = Words.T("q.resume");
        LogBtn.Content = Words.T("q.log");
        ClearDoneBtn.Content = Words.T("q.clear");
        CountNo.Content = Words.T("q.countNo");
        LiveLabel.Text = Words.T("q.live");
        Sys.Unadvise();
        Sys.Relabel();
        LiveWord.Text = Words.T(LiveSw.IsChecked == true ? "ed.n.on" : "ed.n.off");
        foreach (var (t, k) in new (FrameworkElement, string)[]
        {
            (SetBtn, "tip.set"), (HelpBtn, "tip.help"), (AboutBtn, "tip.about"),
            (FolderBox, "tip.folder"), (PickBtn, "tip.pick"), (FilesBtn, "tip.pickFiles"), (DriveBtn, "tip.drive"),
            (ScanBtn, "tip.scan"), (SaveHere, "tip.saveHere"), (SaveThere, "tip.saveThere"),
            (OutBox, "tip.out"), (OutBtn, "tip.outPick"), (LangsBtn, "tip.langs"), (AllFilms, "tip.showAll"),
            (AllBtn, "tip.all"), (NoneBtn, "tip.noneSel"), (StopBtn, "tip.stop"), (GoBtn, "tip.qadd"),
            (CancelAllBtn, "tip.q.cancelAll"), (Par1, "tip.q.par1"),
            (Par2, "tip.q.par2"), (ParAuto, "tip.q.parAuto"), (EndNone, "tip.q.endNone"), (EndOpen, "tip.q.endOpen"),
            (EndSleep, "tip.q.endSleep"), (EndOff, "tip.q.endOff"),
            (UnpickBtn, "tip.q.unpick"), (PickTopBtn, "tip.q.top"), (PickEndBtn, "tip.q.bottom"),
            (PickCancelBtn, "tip.q.cancelPicked"), (CountNo, "tip.q.countNo"), (LogBtn, "tip.q.log"),
            (ClearDoneBtn, "tip.q.clear"), (QStartBtn, "tip.q.start"),
            (QPauseBtn, "tip.q.pause"), (QResumeBtn, "tip.q.resume"), (QAfterBtn, "tip.q.after"),
            (QNowBtn, "tip.q.now"), (LiveSw, "tip.q.live"), (QLeaveBtn, "tip.q.leave"),
        })
        {
            Tip.Set(t, k);
        }
        foreach (var it in items)
        {
            it.Relabel();
        }
        foreach (var q in queue)
        {
            q.Relabel();
            Paint(q);
        }
        // A folder message left from before is cleared, except while a check is running.
        if (FolderMsg.Visibility == Visibility.Visible && !checking)
        {
            Check.Clear(FolderBox, FolderMsg);
        }
        OutOk(false);
        Refresh();
        QRefresh();
    }

    // Pick the languages to keep; a changed choice is saved and confirmed.
    private void Langs_Click(object s, RoutedEventArgs e)
    {
        var was = myLangs;
        var picked = LangPicker.Show(this, myLangs);
        if (picked is null) // Cancel: nothing was asked for
        {
            return;
        }
        // The comparison is made before myLangs changes. SequenceEqual is ordered, so a reordered
        // pick counts as a change.
        var same = picked.SequenceEqual(was);
        myLangs = picked;
        SavePrefs();
        DrawLangs();
        if (!same)
        {
            // An empty pick shows the "none" text. A code with no known name shows the code
            // itself.
            Toast.Show(Tone.Ok, Words.T("t.langs.saved"), picked.Length == 0
                ? Words.T("langs.none") : string.Join(", ", picked.Select(c => LangList.Of(c)?.Name ?? c)), null, null, null);
        }
    }

    // The chips draw whatever is in myLangs now.
    private void DrawLangs()
    {
        LangChips.Children.Clear();
        foreach (var c in myLangs)
        {
            LangChips.Children.Add(LangList.Chip(c, () => RemoveLang(c)));
        }
        LangsTip.Text = myLangs.Length == 0 ? Words.T("langs.none") : Words.T("langs.tip");
    }

    // Removing a chip drops the language at once; the toast's Undo puts it back
    // where it was.
    private void RemoveLang(string c)
    {
        // The position is kept for Undo. A code not in the list does nothing.
        var at = Array.IndexOf(myLangs, c);
        if (at < 0)
        {
            return;
        }
        // Every copy of the code is removed, not just the first.
        myLangs = myLangs.Where(x => x != c).ToArray();
        SavePrefs();
        DrawLangs();
        Toast.Show(Tone.Info, Words.T("t.lang.removed", LangList.Of(c)?.Name ?? c), null, null, Words.T("t.undo"), () =>
        {
            if (myLangs.Contains(c)) // changed its mind again meanwhile
            {
                return;
            }
            var back = myLangs.ToList();
            // The list may have shrunk since the removal, so the old position is clamped. For
            // example, if it was removed at 3 and the list now holds 2, it goes back at the end.
            back.Insert(Math.Min(at, back.Count), c);
            myLangs = back.ToArray();
            SavePrefs();
            DrawLangs();
        });
    }

    private void Help_Click(object s, RoutedEventArgs e) => HelpWindow.Show(this, false);

    private void About_Click(object s, RoutedEventArgs e) => AboutWindow.Show(this);

    // Settings: saved when changed, and a change that affects the scan offers a rescan.
    private void Settings_Click(object s, RoutedEventArgs e)
    {
        var before = Settings.Now;
        // Changing the language redraws this window at once.
        SettingsWindow.LangChanged = () => { SavePrefs(); ApplyWords(); };
        var saved = SettingsWindow.Show(this, before);
        if (saved is null)
        {
            return;
        }
        Settings.Now = saved;
        // Rows are relabelled before saving, so they show the new settings even if writing them
        // fails.
        foreach (var it in items)
        {
            it.Relabel();
        }
        // With Quiet on, nothing is written. A failed write shows its error and stops before the
        // "saved" toast.
        if (!Quiet && !saved.Save())
        {
            Toast.Show(Tone.Error, Words.T("t.set.fail"), null, null, null, null);
            return;
        }
        if (saved.Same(before))
        {
            return;
        }
        // A rescan is offered only when a TV-related setting changed, there are rows to redo, no
        // scan or check is running, and a folder is given.
        var rescan = !saved.SameTv(before) && items.Count > 0 && job == null && FolderBox.Text.Trim().Length > 0;
        Toast.Show(Tone.Ok, Words.T("t.set.saved"), rescan ? Words.T("t.set.again") : null,
            saved.TrackName(6) + "  ·  " + saved.RateFor(6) + " kb/s", rescan ? Words.T("t.set.scan") : null,
            rescan ? () => Scan_Click(this, new()) : null);
    }

    // The rows Go would add: chosen, with work, and not already waiting or running.
    private List<Item> ToAdd() => items.Where(i =>
        i.On && !i.Done && i.Editable && i.Work
        && !queue.Any(q => q.It == i && (q.State == QState.Waiting || q.State == QState.Running))).ToList();

    private void Refresh()
    {
        var n = ToAdd().Count;
        GoBtn.Content = Count.Make(Words.T("q.add"), n, true);
        // Go is disabled while a scan or check runs, even if rows are waiting to be added.
        GoBtn.IsEnabled = n > 0 && job == null;
        // The empty note shows only while the list has no rows.
        EmptyText.Visibility = items.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        // This counts the rows that need any conversion at all.
        var needing = items.Count(i => i.Need != Need.None);
        // Only while no scan or check runs.
        if (job == null && !checking)
        {
            // With nothing scanned yet, the line stays blank. A scan that found no rows says so.
            SummaryText.Text = total > 0
                ? items.Count == 0 ? Words.T("none") : Words.T("found", needing, total)
                : "";
        }
    }

    // Pick a folder and scan it at once.
    private void Pick_Click(object s, RoutedEventArgs e)
    {
        var dlg = new OpenFolderDialog { Multiselect = false };
        if (Directory.Exists(FolderBox.Text))
        {
            dlg.InitialDirectory = FolderBox.Text; // where the last scan was
        }
        if (dlg.ShowDialog(this) != true)
        {
            return;
        }
        FolderBox.Text = dlg.FolderName;
        Check.Clear(FolderBox, FolderMsg);
        SavePrefs();
        // The scan is started without waiting for it, so this handler returns at once.
        _ = Scan([dlg.FolderName], false, false);
    }
}
