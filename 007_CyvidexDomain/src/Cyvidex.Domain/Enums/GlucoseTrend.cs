namespace Cyvidex.Domain.Enums;

/// <summary>
/// Glucose trend directions, with Unknown at zero, followed by falling through rising.
/// </summary>
public enum GlucoseTrend
{
    Unknown,
    FallingQuickly,
    Falling,
    Stable,
    Rising,
    RisingQuickly,
}
