using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace SolleBex.Ui;

/// <summary>
/// One card being dragged in the film editor: the list it reorders, where it started and where it
/// would land, and the cards measured when the drag began. A class, not a struct, so the editor's
/// drag field can be null between drags.
/// </summary>
public sealed class DragRun
{
    public IList List = null!;
    public int From, To;
    public Border Card = null!, Grip = null!;
    public Border[] Cards = [];
    // Null for the mouse; otherwise only this finger moves and drops the card.
    public TouchDevice? Touch;
    // The pointer's position relative to the rows, read again while auto-scrolling.
    public Func<Point> Where = null!;
    public double StartY, Gap;
    public double[] Tops = [], Heights = [], Shift = [];
    // Live once the card has lifted; Ending from the moment it is dropped or cancelled.
    public bool Live, Ending;
    // Made with the run, so lifting and dropping animate the same two transforms.
    public ScaleTransform Scale { get; } = new();
    public TranslateTransform Move { get; } = new();
}
