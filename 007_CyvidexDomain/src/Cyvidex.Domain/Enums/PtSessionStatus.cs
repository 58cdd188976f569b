namespace Cyvidex.Domain.Enums;

/// <summary>
/// PtSession states, from Scheduled at zero to NoShow at three.
/// </summary>
public enum PtSessionStatus
{
    Scheduled,
    Completed,
    Cancelled,
    NoShow,
}
