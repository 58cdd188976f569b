namespace Cyvidex.Dashboard;

/// <summary>A body metric's latest reading and where it sits against its earlier readings.</summary>
public sealed record HealthMetricRange(double? Latest, double? Min, double? Max, double? Delta);
