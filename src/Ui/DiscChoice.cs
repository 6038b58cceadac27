namespace SolleBex.Ui;

/// <summary>
/// Which titles of a disc are chosen, and whether its chapters are kept.
/// </summary>
public sealed class DiscChoice
{
    public HashSet<string> Titles { get; set; } = new();
    public bool Chapters { get; set; } = true;

    /// <summary>
    /// A new set is made so that changing the copy's titles leaves this choice unchanged.
    /// </summary>
    public DiscChoice Copy() => new() { Titles = new(Titles), Chapters = Chapters };
}
