namespace Cyvidex.Domain.Enums;

/// <summary>An ongoing health series type.</summary>
public enum HealthSeriesType
{
    /// <summary>
    /// The explicit numbers fix each member's integer value, so reordering members leaves them
    /// unchanged.
    /// </summary>
    Sleep = 0,
    HeartRate = 1,
    Hrv = 2,
    RestingHr = 3,
    Steps = 4,
    ActiveCalories = 5,
    BasalCalories = 6,
    ExerciseMinutes = 7,
    DistanceMeters = 8,
    FloorsClimbed = 9,
    Spo2 = 10,
    RespiratoryRate = 11,
    Vo2Max = 12,
    /// <summary>
    /// OtherBodyMeasure, and any type added later, falls to AggregationOf's default arm. A new
    /// cumulative count must join its Sum list or it will pass through unsummed. No type currently
    /// maps to Latest.
    /// </summary>
    OtherBodyMeasure = 13,
}

/// <summary>How a series' rows fold into one reading per time bucket.</summary>
public enum HealthSeriesAggregation
{
    /// <summary>Activity counts sum within a bucket (steps, distance, calories).</summary>
    Sum = 0,
    /// <summary>The most recent reading in a bucket.</summary>
    Latest = 1,
    /// <summary>Raw readings pass through unfolded.</summary>
    Series = 2
}

/// <summary>Static truth about every health series, so an ingest path picks the right fold by type — callers never name one.</summary>
public static class HealthSeries
{
    /// <summary>How a series' rows fold into one reading per bucket. A cumulative activity count sums; everything else
    /// has no folding at all — each row IS the reading.</summary>
    public static HealthSeriesAggregation AggregationOf(HealthSeriesType type) => type switch
    {
        HealthSeriesType.Steps or HealthSeriesType.ActiveCalories or HealthSeriesType.BasalCalories or HealthSeriesType.ExerciseMinutes or HealthSeriesType.DistanceMeters => HealthSeriesAggregation.Sum,
        _ => HealthSeriesAggregation.Series
    };
}
