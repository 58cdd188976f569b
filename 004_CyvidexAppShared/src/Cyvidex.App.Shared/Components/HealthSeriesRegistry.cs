/*
 * Maps each health series type to the label, unit and Material icon the UI shows for it, and pairs
 * them with the aggregation that HealthSeries reports for that type.
 */
using Cyvidex.Domain.Enums;
using MudBlazor;

namespace Cyvidex.App.Shared.Components;

/// <summary>Display facts (label, unit, icon, aggregation) for every <see cref="HealthSeriesType"/>.</summary>
public static class HealthSeriesRegistry
{
    /// <summary>
    /// Any type not named in the switch falls to the last arm: label "Body measure", an empty unit
    /// and the same Straighten icon as Distance.
    /// </summary>
    public static HealthSeriesDisplay For(HealthSeriesType type)
    {
        // Spo2 and RespiratoryRate share the Air icon, so only the label and unit tell them apart.
        var (label, unit, icon) = type switch
        {
            HealthSeriesType.Sleep => ("Sleep", "h", Icons.Material.Filled.Bedtime),
            HealthSeriesType.HeartRate => ("Heart rate", "bpm", Icons.Material.Filled.Favorite),
            HealthSeriesType.Hrv => ("Heart rate variability", "ms", Icons.Material.Filled.MonitorHeart),
            HealthSeriesType.RestingHr => ("Resting heart rate", "bpm", Icons.Material.Filled.FavoriteBorder),
            HealthSeriesType.Steps => ("Steps", "steps", Icons.Material.Filled.DirectionsWalk),
            HealthSeriesType.ActiveCalories => ("Active calories", "kcal", Icons.Material.Filled.LocalFireDepartment),
            HealthSeriesType.BasalCalories => ("Basal calories", "kcal", Icons.Material.Filled.Whatshot),
            HealthSeriesType.ExerciseMinutes => ("Exercise minutes", "min", Icons.Material.Filled.Timer),
            HealthSeriesType.DistanceMeters => ("Distance", "m", Icons.Material.Filled.Straighten),
            HealthSeriesType.FloorsClimbed => ("Floors climbed", "floors", Icons.Material.Filled.Stairs),
            HealthSeriesType.Spo2 => ("Blood oxygen", "%", Icons.Material.Filled.Air),
            HealthSeriesType.RespiratoryRate => ("Respiratory rate", "br/min", Icons.Material.Filled.Air),
            HealthSeriesType.Vo2Max => ("VO2 max", "ml/kg/min", Icons.Material.Filled.Speed),
            _ => ("Body measure", "", Icons.Material.Filled.Straighten),
        };
        // The aggregation comes from HealthSeries.AggregationOf, not from this switch, so editing
        // the switch leaves it unchanged.
        return new HealthSeriesDisplay(label, unit, icon, HealthSeries.AggregationOf(type));
    }
}
