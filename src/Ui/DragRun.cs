namespace SolleBex.Ui;

// Shell: issue "The film editor" writes the class.
public sealed class DragRun
{
}
