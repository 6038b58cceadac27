using System.Windows;
using System.Windows.Shell;

namespace SolleBex;

/// <summary>The run's progress on the main window's taskbar button.</summary>
public static class TaskbarHandler
{
    /// <summary>Percent 0 to 100; below 0 shows no progress.</summary>
    public static double Progress
    {
        set
        {
            if (Application.Current?.MainWindow is not { } w) return;
            w.TaskbarItemInfo ??= new TaskbarItemInfo();
            w.TaskbarItemInfo.ProgressState = value < 0 ? TaskbarItemProgressState.None : TaskbarItemProgressState.Normal;
            w.TaskbarItemInfo.ProgressValue = Math.Clamp(value / 100, 0, 1);
        }
    }
}
