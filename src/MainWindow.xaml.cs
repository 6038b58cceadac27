using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;
using Microsoft.Win32;
using SolleBex.Core;
using SolleBex.Ui;

namespace SolleBex;

public partial class MainWindow : Window
{
    private const int DWMWA_USE_IMMERSIVE_DARK_MODE = 20;
    private const int DWMWA_BORDER_COLOR = 34;
    private const int DWMWA_CAPTION_COLOR = 35;
    private const int DWMWA_TEXT_COLOR = 36;

    [DllImport("dwmapi.dll", PreserveSig = true)]
    private static extern int DwmSetWindowAttribute(IntPtr hwnd, int attr, ref int value, int size);

    /// 0x00BBGGRR as Windows wants the colours
    private static int ColorRef(string hex)
    {
        int c = Convert.ToInt32(hex.TrimStart('#'), 16);
        // Swaps the red and blue bytes, so "#F5F5FA" (0xF5F5FA) becomes 0xFAF5F5. Green stays put.
        // The '#' is optional, and a string that isn't hex throws, which TitleBar's catch absorbs.
        return ((c & 0xFF) << 16) | (c & 0x00FF00) | ((c >> 16) & 0xFF);
    }

    /// the real window’s title bar follows the app - else clashing grey bar above the banner
    private void TitleBar()
    {
        // With PreserveSig the DWM calls return an HRESULT instead of throwing, and it is not
        // checked. A Windows build without one of these attributes keeps its default bar, and the
        // other calls still go ahead.
        try
        {
            // The handle exists only once the window source is made, which is why this runs from
            // SourceInitialized. Earlier it would be zero.
            IntPtr h = new WindowInteropHelper(this).Handle;
            int dark = App.Light ? 0 : 1;
            // 4 is the byte size of the int passed by ref, which is what each of these attributes
            // expects.
            DwmSetWindowAttribute(h, DWMWA_USE_IMMERSIVE_DARK_MODE, ref dark, 4);
            int bg = ColorRef(App.Light ? "#F5F5FA" : "#0B0B17");
            int fg = ColorRef(App.Light ? "#15142E" : "#F1F0FF");
            int line = ColorRef(App.Light ? "#D9D8EA" : "#2B2B52");
            DwmSetWindowAttribute(h, DWMWA_CAPTION_COLOR, ref bg, 4);
            DwmSetWindowAttribute(h, DWMWA_TEXT_COLOR, ref fg, 4);
            DwmSetWindowAttribute(h, DWMWA_BORDER_COLOR, ref line, 4);
        }
        catch { }
    }

    private readonly ObservableCollection<Item> items = new();
    private readonly ObservableCollection<QItem> queue = new();
    private CancellationTokenSource? job;
    private int scanned, total;
    /// the languages to keep
    private string[] myLangs = { "heb", "eng" };
    /// the taken over folder, when FILES is on
    private string filesDir = "";
    private bool checking;
    private bool qOn;
    private bool qStopAfter;
    private bool qUserStopped;
    /// the language chips on screen, kept so the ones in use can be lit
    private readonly Dictionary<string, (Border Border, TextBlock Text)> qChips = new();
    private readonly HashSet<string> askedShares = new(StringComparer.OrdinalIgnoreCase);
    private int qRun;               // id of the queue run, so its timers do not run on
    /// one line per file - what the report button opens
    private string qReport = "";
    private DateTime qFrom;         // the run began - its length
    private readonly DispatcherTimer qTick = new() { Interval = TimeSpan.FromSeconds(2) };
    private readonly DispatcherTimer endTick = new() { Interval = TimeSpan.FromSeconds(1) };
    private readonly DispatcherTimer liveTick = new() { Interval = TimeSpan.FromSeconds(2.5) };
    private readonly DispatcherTimer sysTick = new() { Interval = TimeSpan.FromSeconds(1.5) };
    private readonly HashSet<string> knownParts = new(StringComparer.OrdinalIgnoreCase);
    private int sysN;                 // every few ticks the slow checks run
    private int hotFor;
    private int calmFor;
    private bool leaving;
    private bool restored;
    private bool roomAsking;          // a window is open - no two at once
    private bool advising;            // showing a tip now - no second try meanwhile
    private bool gpuAsking;
    private DateTime adviceQuiet;     // closed in one go - off for an hour
    private int endLeft;               // the turn off countdown
    private bool endOff;
    private bool prefsSaid;
    /// <summary>
    /// An unset or empty SOLLEBEX_HOME falls back to SolleBex under
    /// LocalApplicationData.
    /// </summary>
    static readonly string Home = Environment.GetEnvironmentVariable("SOLLEBEX_HOME") is { Length: > 0 } h
        ? h : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SolleBex");
    /// <summary>
    /// The log and preferences both sit directly in Home, so overriding it moves both.
    /// </summary>
    static readonly string LogFile = Path.Combine(Home, "log.txt");
    static readonly string PrefFile = Path.Combine(Home, "prefs.txt");

    /// a file to run the same as pressing go - for testing in the app
    public static string AutoIn = "", AutoOut = "", AutoPar = "";
    public static double AutoLeave;
    private string fmtAll;

    /// go back to where a run left off
    public static string AutoBack = "";
    public static bool AutoEncode;
    /// <summary>
    /// ES_CONTINUOUS keeps the requested state until the next call changes it. ES_SYSTEM_REQUIRED
    /// alone would only reset the idle timer once.
    /// </summary>
    private const uint ES_CONTINUOUS = 0x80000000;
    private const uint ES_SYSTEM_REQUIRED = 0x00000001;

    [DllImport("kernel32.dll")]
    private static extern uint SetThreadExecutionState(uint flags);
    [DllImport("powrprof.dll", SetLastError = true)]
    private static extern bool SetSuspendState(bool hibernate, bool forceCritical, bool disableWakeEvent);

    /// a test, a walk-through or a resumed run - no saved settings are used
    private static bool Quiet => DevShots.On || AutoIn.Length > 0 || AutoBack.Length > 0;

    /// 1 or 2 files at a time, 0 = automatic
    private int ParMode => Par1.IsChecked == true ? 1 : Par2.IsChecked == true ? 2 : 0;

    public MainWindow()
    {
        InitializeComponent();
        // on a tall enough screen the window grows, up to 1100 high
        var wa = SystemParameters.WorkArea;
        // It grows only when the work area is more than 80 taller than the designed height,
        // leaving a 60 margin. A 1920×1400 work area gives 1500 wide and 1100 high; one 1366
        // wide caps the width at 1306.
        if (!DevShots.On && wa.Height > Height + 80)
        {
            Height = Math.Min(wa.Height - 60, 1100);
            Width = Math.Min(wa.Width - 60, Math.Max(Width, 1500));
        }
        Toast.Init(ToastHost);
        Toast.NoMotion = DevShots.On;
        // Tests, walk-throughs and resumed runs start from fresh defaults instead of the saved file.
        Settings.Now = Quiet ? new Settings() : Settings.Load();
        List.ItemsSource = items;
        QList.ItemsSource = queue;
        // Every add, remove or clear redraws the summary, so a bulk fill calls Refresh once per
        // item.
        items.CollectionChanged += (_, _) => Refresh();
        queue.CollectionChanged += (_, _) => QRefresh();
        Drop += OnDrop;
        Closing += OnClosingWin;
        Closed += (_, _) => Pause.EndAll();
        SourceInitialized += (_, _) => TitleBar();
        LoadPrefs();
        ApplyWords();
        qTick.Tick += (_, _) => QRefresh();
        endTick.Tick += (_, _) => EndStep();
        liveTick.Tick += (_, _) => LiveStep();
        // In a walk-through neither timer runs, so the screen stays still for Shots.
        if (!DevShots.On) liveTick.Start();
        sysTick.Tick += (_, _) => SysStep();
        // closing the advice keeps it quiet for an hour
        Sys.AdviceClosed += () => adviceQuiet = DateTime.Now.AddHours(1);
        // Runs once on Loaded so the first reading does not wait a full tick.
        if (!DevShots.On) { sysTick.Start(); Loaded += (_, _) => SysStep(); }
        StateChanged += (_, _) =>
        {
            if (DevShots.On) return;
            // Minimised, the system checks stop. On restore they run once at once, rather than
            // showing stale values until the next 1.5 s tick.
            if (WindowState == WindowState.Minimized) { sysTick.Stop(); }
            else if (!sysTick.IsEnabled) { sysTick.Start(); SysStep(); }
        };
        Loaded += (_, _) =>
        {
            // ContextIdle lets layout and rendering finish before Shots runs, so it sees the
            // window as drawn.
            if (DevShots.On) { Dispatcher.BeginInvoke(new Action(Shots), DispatcherPriority.ContextIdle); return; }
            // AutoRun and AutoGoOn return before the Probe.Ready check and before Restore. Only a
            // normal start is stopped by the notice.
            if (AutoIn.Length > 0) { AutoRun(); return; }
            if (AutoBack.Length > 0) { AutoGoOn(); return; }
            if (!Probe.Ready)
            {
                Ask.Show(this, Words.T("noff.t"), Words.T("noff.x"), Words.T("ok"),
                         null, danger: false);
                // When Probe.Ready is false, Restore never runs for this window.
                return;
            }
            Restore();
        };
    }
}
