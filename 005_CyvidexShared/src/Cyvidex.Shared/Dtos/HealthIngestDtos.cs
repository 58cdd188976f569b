using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

// Health Connect-style sample batch pushed by the mobile app.
// `Source` tells the service where the batch came from.
public record HealthSampleDto(
    HealthMetricType Type,
    DateTimeOffset MeasuredAt,
    double Value,
    string? ExternalId
);

/// <summary>
/// Only Samples is required. The other lists default to null when the client omits them, so
/// consumers must handle null as well as empty. Source defaults to GoogleHealthConnect, so any
/// other source must set it explicitly.
/// </summary>
public record HealthSyncRequestDto(
    IReadOnlyList<HealthSampleDto> Samples,
    IReadOnlyList<HealthMetricHourDto>? HourlyMetrics = null,
    IReadOnlyList<BloodPressureReadingDto>? BloodPressure = null,
    IReadOnlyList<HealthActivitySessionDto>? Sessions = null,
    IReadOnlyList<NutritionEntryDto>? Nutrition = null,
    IReadOnlyList<CycleEntryDto>? Cycle = null,
    IReadOnlyList<AppleActivitySummaryDto>? AppleActivity = null,
    IReadOnlyList<ElectrocardiogramDto>? Ecg = null,
    BodyMetricSource Source = BodyMetricSource.GoogleHealthConnect
);

// Apple Watch daily Activity summary (Move/Exercise/Stand rings).
// Goals may be missing, so they are nullable.
public record AppleActivitySummaryDto(
    DateOnly Date,
    double ActiveEnergyKcal,
    double? ActiveEnergyGoalKcal,
    double ExerciseMinutes,
    double? ExerciseGoalMinutes,
    double StandHours,
    double? StandGoalHours,
    double? MoveTimeMinutes
);
