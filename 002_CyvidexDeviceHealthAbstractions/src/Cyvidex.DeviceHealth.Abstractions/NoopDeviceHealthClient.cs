/*
 * Stands in for a health client where no platform store exists: it reports kind None, reports
 * itself unavailable, refuses both permission requests, and answers every read with an empty list,
 * so callers can run their normal sync path and simply find nothing to upload.
 */
using Cyvidex.Shared.Dtos;

namespace Cyvidex.DeviceHealth;

public sealed class NoopDeviceHealthClient : IDeviceHealthClient
{
    public HealthStoreKind Kind => HealthStoreKind.None;
    /// <summary>
    /// When this is false, callers can tell the store is absent before they prompt for permissions
    /// or read.
    /// </summary>
    public bool IsAvailable => false;
    public Task<bool> RequestPermissionsAsync(CancellationToken ct) => Task.FromResult(false);
    /// <summary>
    /// Each read returns an already-completed task that wraps an empty array, so awaiting it never
    /// waits and the since window is ignored.
    /// </summary>
    public Task<IReadOnlyList<HealthSampleDto>> ReadAsync(DateTimeOffset since, CancellationToken ct)
        => Task.FromResult<IReadOnlyList<HealthSampleDto>>(Array.Empty<HealthSampleDto>());
    public Task<IReadOnlyList<HealthMetricHourDto>> ReadHourlyAsync(DateTimeOffset since, CancellationToken ct)
        => Task.FromResult<IReadOnlyList<HealthMetricHourDto>>(Array.Empty<HealthMetricHourDto>());
    public Task<IReadOnlyList<BloodPressureReadingDto>> ReadBloodPressureAsync(DateTimeOffset since, CancellationToken ct)
        => Task.FromResult<IReadOnlyList<BloodPressureReadingDto>>(Array.Empty<BloodPressureReadingDto>());
    public Task<IReadOnlyList<HealthActivitySessionDto>> ReadActivitySessionsAsync(DateTimeOffset since, CancellationToken ct)
        => Task.FromResult<IReadOnlyList<HealthActivitySessionDto>>(Array.Empty<HealthActivitySessionDto>());
    public Task<IReadOnlyList<NutritionEntryDto>> ReadNutritionAsync(DateTimeOffset since, CancellationToken ct)
        => Task.FromResult<IReadOnlyList<NutritionEntryDto>>(Array.Empty<NutritionEntryDto>());
    public Task<IReadOnlyList<CycleEntryDto>> ReadCycleAsync(DateTimeOffset since, CancellationToken ct)
        => Task.FromResult<IReadOnlyList<CycleEntryDto>>(Array.Empty<CycleEntryDto>());
    public Task<bool> RequestCyclePermissionsAsync(CancellationToken ct) => Task.FromResult(false);
}
