namespace SolleBex.Ui;

// Shell: issue "The film editor" writes the class.
public static class Preview
{
    public sealed class Shot
    {
    }
}
