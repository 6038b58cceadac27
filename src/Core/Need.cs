namespace SolleBex.Core;

// What a disc needs out of these tools.
[Flags]
public enum Need
{
    /// <summary>
    /// Each need is its own bit, so a disc's needs combine with |.
    /// </summary>
    None = 0,
    DtsToDolby = 1,
    TrueHdToDolby = 2,
    Vc1Encode = 4,
    DiscToFile = 8,
    DolbyToOther = 16,
    FromDrive = 32,
    Repack = 64,
}

public enum Lane
{
    Io = 0,
    Gpu = 1,
}
