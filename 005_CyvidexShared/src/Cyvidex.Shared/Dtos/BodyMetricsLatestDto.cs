/*
 * Pairs each body metric's latest value with its measurement time; each of the five metric slots
 * is nullable.
 */
namespace Cyvidex.Shared.Dtos;

public record BodyMetricLatestValueDto(
    decimal Value,
    DateTimeOffset MeasuredAt);

public record BodyMetricsLatestDto(
    BodyMetricLatestValueDto? Weight,
    BodyMetricLatestValueDto? BodyFatPct,
    BodyMetricLatestValueDto? RestingHeartRate,
    BodyMetricLatestValueDto? SleepHours,
    BodyMetricLatestValueDto? WaterLiters);
