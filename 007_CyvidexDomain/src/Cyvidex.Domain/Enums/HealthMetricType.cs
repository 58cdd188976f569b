namespace Cyvidex.Domain.Enums;

/// <summary>
/// Health metric kinds, from Weight at zero to Hydration at four.
/// </summary>
public enum HealthMetricType
{
    Weight,
    BodyFat,
    RestingHeartRate,
    Sleep,
    Hydration,
}
