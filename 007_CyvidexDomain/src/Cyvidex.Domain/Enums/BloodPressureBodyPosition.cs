namespace Cyvidex.Domain.Enums;

/// <summary>
/// Body position during a blood pressure reading, with Unknown at zero.
/// </summary>
public enum BloodPressureBodyPosition
{
    Unknown,
    Standing,
    SittingDown,
    LyingDown,
    RecliningDown,
}
