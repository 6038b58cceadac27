namespace SolleBex.Core;

/// <summary>
/// Shown falls back to "LG" plus the model when the given name can't be used.
/// </summary>
public sealed record TvFound(string Id, string Name, string Model, int Year, bool Oled)
{
    // the name a TV gave itself, unless it is empty, repeats the model or is the stock webOS TV name
    public string Shown => Name.Length != 0 && !Name.Contains(Model, StringComparison.OrdinalIgnoreCase) && !TvFind.IsDefaultName(Name) ? Name : $"LG {Model}";
    public bool Known => Year > 0;
    public string Series => TvFind.SeriesOf(Model);
}
