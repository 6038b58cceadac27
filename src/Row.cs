using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SolleBex;

/// <summary>
/// A row of the film list or the queue: it tells the view when a value it shows changes.
/// </summary>
public abstract class Row : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    protected void Say(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

    protected void Set<T>(ref T field, T value, [CallerMemberName] string name = "")
    {
        if (EqualityComparer<T>.Default.Equals(field, value)) return;
        field = value;
        Say(name);
    }
}
