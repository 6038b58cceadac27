using System.IO;
using System.Windows;
using System.Windows.Media;
using SolleBex.Core;
using SolleBex.Ui;

namespace SolleBex;

/// <summary>
/// One film or disc in the list: what the scan found, what the user chose for it, and the texts its row shows.
/// </summary>
public sealed class Item : Row
{
    public Item(FileFacts facts, Need need)
    {
        Facts = facts;
        Need = need;
        Relabel();
    }

    /// <summary>The source; Disc is set for a disc row.</summary>
    public FileFacts Facts { get; }

    /// <summary>What the scan found.</summary>
    public Need Need { get; }

    /// <summary>
    /// What will really be done: the scan's need, with a picture the editor asked to make again counted as an encode.
    /// </summary>
    public Need Doing => Video?.Encodes == true ? Need | Need.Vc1Encode : Need;

    public string Name => Facts.Disc?.Name ?? Path.GetFileName(Facts.Path);

    /// <summary>The folder under the scanned root, rebuilt under the output folder.</summary>
    public string RelDir { get; set; } = "";

    string status = "";
    public string Status { get => status; set => Set(ref status, value); }

    Brush? statusBrush;
    public Brush? StatusBrush { get => statusBrush; set => Set(ref statusBrush, value); }

    double pct;
    public double Pct { get => pct; set => Set(ref pct, value); }

    Visibility barVis = Visibility.Collapsed;
    public Visibility BarVis { get => barVis; set => Set(ref barVis, value); }

    bool editable = true;
    /// <summary>False while queued or running.</summary>
    public bool Editable { get => editable; set => Set(ref editable, value); }

    bool on;
    /// <summary>Chosen for the next Go.</summary>
    public bool On { get => on; set => Set(ref on, value); }

    bool done;
    /// <summary>Converted in this session.</summary>
    public bool Done { get => done; set => Set(ref done, value); }

    /// <summary>
    /// Something to do: a need, or an edit that changes the output (picture, box, tracks or chapters).
    /// A locked disc has none: it is not opened or read.
    /// </summary>
    public bool Work => Facts.Disc?.Locked != true && (Doing != Need.None || Video?.Changed == true
        || Format is not null && !Box.Same("." + Format, Path.GetExtension(Facts.Path))
        || Audio is not null && !Audio.Select(Sig).SequenceEqual(Facts.AudioNow().Select(Sig))
        || Subs is not null && !Subs.Select(Sig).SequenceEqual(Facts.SubsNow().Select(Sig))
        || Marks is not null && !ChapterMark.Same(Marks, Facts.Marks));

    static string Sig(AudioEdit x) => $"{x.Source}|{x.Lang}|{x.Title}|{x.Default}|{x.Forced}|{x.Remove}|{x.To}|{x.ToCh}|{x.NoAdd}|{x.AddAfter}";
    static string Sig(SubEdit x) => $"{x.Source}|{x.AddPath}|{x.Lang}|{x.Title}|{x.Default}|{x.Forced}|{x.Remove}";

    // A choice changes what the row says, so each one relabels it.
    DiscChoice? pick;
    List<AudioEdit>? audio;
    List<SubEdit>? subs;
    VideoEdit? video;
    List<ChapterMark>? marks;
    string? format;

    /// <summary>The disc's chosen titles and chapters; null for a file.</summary>
    public DiscChoice? Pick { get => pick; set { pick = value; Relabel(); } }

    /// <summary>Null means as the file is.</summary>
    public List<AudioEdit>? Audio { get => audio; set { audio = value; Relabel(); } }
    public List<SubEdit>? Subs { get => subs; set { subs = value; Relabel(); } }
    public VideoEdit? Video { get => video; set { video = value; Relabel(); } }
    public List<ChapterMark>? Marks { get => marks; set { marks = value; Relabel(); } }

    /// <summary>One of Box.Kinds; null keeps the film's own box (or the forced one).</summary>
    public string? Format { get => format; set { format = value; Relabel(); } }

    /// <summary>Sets the box the film is saved in; null keeps its own.</summary>
    public void Choose(string? fmt) => Format = fmt;

    // ---------- what the row shows, rebuilt by Relabel ----------

    /// <summary>What will be done to the film, one line each.</summary>
    public string NeedText { get; private set; } = "";

    /// <summary>The user's edits, each as a short chip.</summary>
    public List<string> Chips { get; private set; } = new();
    public Visibility ChipsVis => Chips.Count > 0 ? Visibility.Visible : Visibility.Collapsed;

    /// <summary>The format buttons: the boxes offered, then "More".</summary>
    public List<FmtOpt> Fmts { get; private set; } = new();
    public Visibility FmtVis => Fmts.Count > 0 ? Visibility.Visible : Visibility.Collapsed;

    public string EditText { get; private set; } = "";
    public string EditTip { get; private set; } = "";
    /// <summary>A locked disc is not read, so it has nothing to edit.</summary>
    public Visibility EditVis => Facts.Disc?.Locked == true ? Visibility.Collapsed : Visibility.Visible;

    public string DiscText { get; private set; } = "";
    public string DiscTip { get; private set; } = "";
    public Visibility DiscVis => Facts.Disc is { Locked: false } ? Visibility.Visible : Visibility.Collapsed;

    public string PickTip { get; private set; } = "";
    public string RemoveTip { get; private set; } = "";

    /// <summary>Rebuilds every worded piece of the row from Words and the settings, and tells the row.</summary>
    public void Relabel()
    {
        var s = Settings.Now;
        var d = Facts.Disc;
        var need = Doing;
        var lines = new List<string>();
        if (d is { Locked: true }) lines.Add(Words.T("disc.locked"));
        else if (d is not null)
        {
            lines.Add(Words.T(d.Kind == "dvd" ? "need.dvd" : need.HasFlag(Need.Vc1Encode) ? "need.bdts" : "need.bd"));
            var extras = Pick is null ? 0 : d.Titles.Count(t => !t.Main && Pick.Titles.Contains(t.Id));
            if (extras > 0) lines.Add(Words.T("need.extras", extras));
        }
        else if (need.HasFlag(Need.FromDrive)) lines.Add(Words.T("need.drive"));
        if (d is not { Locked: true })
        {
            var heavy = Facts.HeavySound;
            bool swap = !s.KeepOriginal;
            // Every heavy track the editor left without a new one: nothing is added.
            bool noAdd = Audio is not null && Audio.Any(a => a.Heavy) && Audio.Where(a => a.Heavy).All(a => a.NoAdd || a.Remove);
            if (heavy is not null && (need & (Need.DtsToDolby | Need.TrueHdToDolby | Need.DolbyToOther)) != 0)
            {
                if (noAdd) lines.Add(Words.T("need.noAdd"));
                else
                {
                    string name = s.TrackName(Math.Min(6, Math.Max(2, heavy.Channels)));
                    lines.Add(need.HasFlag(Need.DtsToDolby) ? Words.T(swap ? "need.dtsSwap" : "need.dts", name)
                        : need.HasFlag(Need.TrueHdToDolby) ? Words.T(swap ? "need.truehdSwap" : "need.truehd", name)
                        : Words.T(swap ? "need.ddSwap" : "need.dd", name, AudioEdit.NameOf(heavy.Codec, heavy.Channels)));
                    if (Facts.HeavyAtmos) lines.Add(Words.T(swap ? "need.atmosLost" : "need.atmosKeep"));
                }
            }
            if (need.HasFlag(Need.Vc1Encode) && Facts.Vc1 && d is null) lines.Add(Words.T("need.vc1"));
        }
        if (lines.Count == 0) lines.Add(Words.T("ok.film"));
        NeedText = string.Join("\n", lines);

        var chips = new List<string>();
        if (Video is { Changed: true } v)
        {
            // The size, the shape and a coding other than HEVC are named; a plain encode says HEVC.
            var bits = new[] { v.Height > 0 ? v.Height + "p" : "", v.Aspect,
                v.Codec is "" or "hevc" ? "" : Core.Encoder.NameOf(v.Codec) }.Where(x => x.Length > 0).ToList();
            if (bits.Count > 0) chips.Add(Words.T("ed.chip.v", string.Join(" ", bits)));
            else if (v.Encodes) chips.Add(Words.T("ed.chip.hevc"));
        }
        int conv = Audio?.Count(a => !a.Remove && a.To.Length > 0) ?? 0;
        if (conv > 0) chips.Add(Words.T("ed.chip.a", conv));
        if (Audio is not null && !Audio.Select(Sig).SequenceEqual(Facts.AudioNow().Select(Sig)) && conv == 0
            || Subs is not null && !Subs.Select(Sig).SequenceEqual(Facts.SubsNow().Select(Sig)))
            chips.Add(Words.T("subs.chip"));
        if (Marks is not null && !ChapterMark.Same(Marks, Facts.Marks))
            chips.Add(Marks.Count == 0 ? Words.T("ed.chip.c0") : Words.T("ed.chip.c", Marks.Count));
        if (Format is not null) chips.Add(Words.T("fmt.chip", Box.Name(Format)));
        Chips = chips;

        // The box the film lands in now, and the ones offered beside it.
        var fmts = new List<FmtOpt>();
        if (d is not { Locked: true })
        {
            string now = Box.KindOf(Box.ExtOf(Facts, need, Video!, Format!));
            foreach (var k in new[] { "mkv", "mp4" }.Concat(now is "mov" or "avi" or "webm" or "gif" ? new[] { now } : []))
            {
                var tip = new List<string> { Words.T("fmt.tip") };
                var kept = Subs ?? Facts.SubsNow();
                if (!Box.HoldsSubs(k) && kept.Any(x => !x.Remove)) tip.Add(Words.T("fmt.loss0", Box.Name(k)));
                else if (kept.Any(x => !x.Remove && !Box.HoldsSub(k, x))) tip.Add(Words.T("fmt.loss", Box.Name(k)));
                if (Box.VideoTo(Facts, need, Video, "." + k) is { } to) tip.Add(Words.T("fmt.enc", to == "gif" ? "GIF" : Core.Encoder.NameOf(to)));
                fmts.Add(new FmtOpt(this, "." + k, false, Box.Name(k), k == now, string.Join("\n", tip)));
            }
            fmts.Add(new FmtOpt(this, "", true, Words.T("fmt.more"), false, Words.T("fmt.moreTip")));
        }
        Fmts = fmts;

        EditText = Words.T("subs.btn");
        EditTip = Words.T("tip.edit");
        DiscText = Words.T("disc.btn");
        DiscTip = Words.T("tip.disc");
        PickTip = Words.T("tip.film.pick");
        RemoveTip = Words.T("tip.film.remove");
        // Everything derived may have changed, so the whole row is told.
        Say("");
    }
}

/// <summary>One format button in a film's row: a box, or "More" that opens the editor's Format page.</summary>
public sealed class FmtOpt
{
    public FmtOpt(Item it, string ext, bool more, string label, bool now, string tip)
    {
        It = it; Ext = ext; More = more; Label = label; Now = now; Tip = tip;
    }

    public Item It { get; }
    /// <summary>".mkv" and so on; empty for "More".</summary>
    public string Ext { get; }
    public bool More { get; }
    public string Label { get; }
    /// <summary>The box the film is saved in now.</summary>
    public bool Now { get; }
    public string Tip { get; }
}
