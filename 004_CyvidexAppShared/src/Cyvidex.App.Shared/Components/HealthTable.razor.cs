namespace Cyvidex.App.Shared.Components;

/// <summary>
/// Labelling record: display name, unit, and icon for each dashboard metric series.
/// </summary>
public readonly record struct HealthSeriesDisplay(
    string Label,
    string Unit,
    string Icon,
    Cyvidex.Domain.Enums.HealthSeriesAggregation Aggregation);
