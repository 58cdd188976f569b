namespace Cyvidex.Domain.Enums;

/// <summary>
/// Health time-series measurement kinds, with 18 members implicitly numbered from HeartRate at zero
/// to HeartRateRecovery at seventeen. Inserting a member mid-list shifts every later value.
/// </summary>
public enum HealthSeriesType
{
    HeartRate,
    OxygenSaturation,
    RespiratoryRate,
    BodyTemperature,
    Steps,
    Distance,
    ActiveEnergyBurned,
    TotalCaloriesBurned,
    FloorsClimbed,
    WalkingSpeed,
    WalkingSteadiness,
    WalkingAsymmetry,
    WalkingDoubleSupport,
    WalkingStepLength,
    StairAscentSpeed,
    StairDescentSpeed,
    SixMinuteWalkDistance,
    HeartRateRecovery,
}
