using System.IO;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using SolleBex.Core;
using SolleBex.Ui;
using W = System.Windows;
using Wc = System.Windows.Controls;

namespace SolleBex;

public partial class MainWindow : Window
{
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
    static string AutoIn = "", AutoOut = "", AutoPar = "", AutoBack = "";
}
