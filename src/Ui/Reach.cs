/*
 * Reach's four results and Tone's four levels, from ok to error, each with fixed numbers.
 */
namespace SolleBex.Ui;

public enum Reach
{
    Ok = 0,
    Missing = 1,
    Denied = 2,
    NoAnswer = 3,
}

public enum Tone
{
    Ok = 0,
    Info = 1,
    Warn = 2,
    Error = 3,
}
