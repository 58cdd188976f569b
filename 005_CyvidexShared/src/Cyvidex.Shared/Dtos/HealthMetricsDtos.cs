/*
 * Describes health series as per-type lists of hourly buckets with nullable sum, minimum, average
 * and maximum plus a count, and a nullable single-value snapshot.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record HealthMetricHourDto(
    HealthSeriesType Type,
    DateTimeOffset HourStartUtc,
    double? Sum,
    double? Min,
    double? Avg,
    double? Max,
    int Count);

public record HealthMetricSeriesDto(
    HealthSeriesType Type,
    IReadOnlyList<HealthMetricHourDto> Hours);

public record HealthMetricTodayDto(
    HealthSeriesType Type,
    double? Value,
    DateTimeOffset? AsOf);
