namespace Cyvidex.Domain.Enums;

/// <summary>
/// Series aggregation modes: Sum is zero and Series is one.
/// </summary>
public enum HealthSeriesAggregation
{
    Sum,
    Series,
}
