using Cyvidex.Shared.Dtos;

namespace Cyvidex.HealthConnect;

/// <summary>
/// Platform-agnostic contract for the device health-data source. Consumers depend
/// only on this interface; the no-op registration supplies an implementation that
/// reports the source as unavailable.
/// </summary>
public interface IHealthConnectClient
{
    /// <summary>
    /// False means the source cannot be used; the no-op client always reports false, so callers
    /// should check this before requesting permissions or reading.
    /// </summary>
    bool IsAvailable { get; }
    /// <summary>
    /// Resolves to whether the main permission set was granted; cycle data is not included and has
    /// its own request.
    /// </summary>
    Task<bool> RequestPermissionsAsync(CancellationToken ct);
    /// <summary>
    /// Returns raw samples recorded since the given instant; the typed reads below use the same
    /// lower bound.
    /// </summary>
    Task<IReadOnlyList<HealthSampleDto>> ReadAsync(DateTimeOffset since, CancellationToken ct);

    /// <summary>Hourly totals/averages (steps, heart rate).</summary>
    Task<IReadOnlyList<HealthMetricHourDto>> ReadHourlyAsync(DateTimeOffset since, CancellationToken ct);

    /// <summary>Paired systolic/diastolic blood-pressure readings.</summary>
    Task<IReadOnlyList<BloodPressureReadingDto>> ReadBloodPressureAsync(DateTimeOffset since, CancellationToken ct);

    /// <summary>Workouts / exercise sessions, one row per session.</summary>
    Task<IReadOnlyList<HealthActivitySessionDto>> ReadActivitySessionsAsync(DateTimeOffset since, CancellationToken ct);

    /// <summary>Nutrition entries within a window (yields an empty list when the source has none).</summary>
    Task<IReadOnlyList<NutritionEntryDto>> ReadNutritionAsync(DateTimeOffset since, CancellationToken ct);

    /// <summary>Cycle / menstruation events within a window (yields an empty list when none).</summary>
    Task<IReadOnlyList<CycleEntryDto>> ReadCycleAsync(DateTimeOffset since, CancellationToken ct);

    /// <summary>Separately requests read permission for the optional cycle data type. Kept off
    /// the main permission set so cycle data is genuinely optional.</summary>
    Task<bool> RequestCyclePermissionsAsync(CancellationToken ct);
}
