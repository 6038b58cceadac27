using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SolleBex.Core;
using SolleBex.Ui;

namespace SolleBex;

/// <summary>
/// One row of the queue: a film from the list, its lane and estimate, where its run stands, and its live picture.
/// </summary>
public sealed class QItem : Row
{
    public QItem(Item it, Lane lane, double est)
    {
        It = it;
        Lane = lane;
        Est = est;
        Relabel();
    }

    /// <summary>The live-picture switch, one for the whole queue.</summary>
    public static bool LiveOn { get; set; } = true;

    public Item It { get; }
    public string Name => It.Name;

    public Lane Lane { get; set; }

    /// <summary>Seconds, what is left to do.</summary>
    public double Est { get; set; }

    QState state;
    public QState State
    {
        get => state;
        set
        {
            if (state == value) return;
            state = value;
            Say(nameof(State)); Say(nameof(CanMove)); Say(nameof(DiscVis)); Say(nameof(LiveVis));
            Relabel();
        }
    }

    /// <summary>Up, Down and Edit act on a waiting row only.</summary>
    public bool CanMove => State == QState.Waiting;
    /// <summary>The disc button, for a waiting disc row.</summary>
    public Visibility DiscVis => State == QState.Waiting && It.Facts.Disc is not null ? Visibility.Visible : Visibility.Collapsed;

    /// <summary>The id of the run it belonged to.</summary>
    public int Run { get; set; }

    /// <summary>The point it goes on from, kept from last time.</summary>
    public SavedFilm? Resume { get; set; }

    bool picked;
    public bool Picked { get => picked; set => Set(ref picked, value); }

    double pct;
    public double Pct { get => pct; set => Set(ref pct, value); }

    Visibility barVis = Visibility.Collapsed;
    public Visibility BarVis { get => barVis; set => Set(ref barVis, value); }

    string line = "";
    public string Line { get => line; set => Set(ref line, value); }

    Brush? stateBrush;
    public Brush? StateBrush { get => stateBrush; set => Set(ref stateBrush, value); }

    string timeLine = "";
    public string TimeLine { get => timeLine; set => Set(ref timeLine, value); }

    public DateTime Started { get; set; }
    public DateTime Ended { get; set; }
    /// <summary>Seconds worked, pauses left out.</summary>
    public double Took { get; set; }
    /// <summary>Seconds left, and the planned slot.</summary>
    public double Left { get; set; }
    public DateTime StartAt { get; set; }
    public DateTime EndAt { get; set; }

    public string Reason { get; set; } = "";
    /// <summary>The output's path.</summary>
    public string Made { get; set; } = "";

    public CancellationTokenSource? Cts { get; set; }
    /// <summary>A cancel that is not announced.</summary>
    public bool Silent { get; set; }
    /// <summary>Cut short by Leave, and kept for next time.</summary>
    public bool WasLeft { get; set; }

    /// <summary>Hands the parts made so far back from the converter when the run is cut short.</summary>
    public Leaving Leave { get; } = new();
    /// <summary>The cut-short parts are kept, not thrown away.</summary>
    public bool Keep { set => Leave.Keep = value; }

    /// <summary>The disc titles finished, and the one in progress.</summary>
    public List<string> DoneTitles { get; } = new();
    public string TitleAt { get; set; } = "";

    /// <summary>The source being converted now (a disc title can change it) and how far into it the run is, in seconds.</summary>
    public FileFacts? Src { get; set; }
    public double SrcPos { get; set; }
    /// <summary>The parts are being joined.</summary>
    public bool Joining { get; set; }

    /// <summary>One picture fetch at a time.</summary>
    public bool Fetching { get; set; }

    BitmapSource? frame;
    public BitmapSource? Frame { get => frame; set { Set(ref frame, value); Say(nameof(LiveVis)); } }

    string frameAt = "";
    public string FrameAt { get => frameAt; set => Set(ref frameAt, value); }

    public Visibility LiveVis => LiveOn && State == QState.Running && Frame is not null ? Visibility.Visible : Visibility.Collapsed;

    /// <summary>The live switch changed: the picture shows or hides.</summary>
    public void LiveChanged() => Say(nameof(LiveVis));

    public string UpText { get; private set; } = "";
    public string DownText { get; private set; } = "";
    public string RemoveText { get; private set; } = "";
    public string PickText { get; private set; } = "";
    public string UpTip { get; private set; } = "";
    public string DownTip { get; private set; } = "";
    public string RemoveTip { get; private set; } = "";
    public string PickTip { get; private set; } = "";

    /// <summary>The row's words in the current language. A running row's remove button cancels it.</summary>
    public void Relabel()
    {
        bool run = State == QState.Running;
        UpText = Words.T("q.up");
        DownText = Words.T("q.down");
        RemoveText = Words.T(run ? "q.cancel" : "q.remove");
        PickText = Words.T("q.pick");
        UpTip = Words.T("tip.q.up");
        DownTip = Words.T("tip.q.down");
        RemoveTip = Words.T(run ? "tip.q.cancel" : "tip.q.remove");
        PickTip = Words.T("tip.q.pick");
        foreach (var n in new[] { nameof(UpText), nameof(DownText), nameof(RemoveText), nameof(PickText),
                     nameof(UpTip), nameof(DownTip), nameof(RemoveTip), nameof(PickTip) }) Say(n);
    }
}
