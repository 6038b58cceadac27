/*
 * Five states with fixed numbers: waiting, running, done, failed and cancelled.
 */
namespace SolleBex;

public enum QState
{
    Waiting = 0,
    Running = 1,
    Done = 2,
    Failed = 3,
    Cancelled = 4,
}
