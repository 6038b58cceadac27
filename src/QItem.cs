namespace SolleBex;

// Shell: issue "The main window's rows and queue" writes the class.
public sealed class QItem
{
}
