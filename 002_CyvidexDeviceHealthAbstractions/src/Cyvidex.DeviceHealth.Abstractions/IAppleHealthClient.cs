using Cyvidex.Shared.Dtos;

namespace Cyvidex.DeviceHealth;

/// <summary>
/// Apple-specific optional capability surface — mindfulness ingestion,
/// circadian mobility series, per-day activity rings, ECG, and
/// observer-query background delivery. Platforms that don't implement
/// these return empty lists and a <c>false</c> from the permission
/// request; the orchestrator's per-type probe (<c>probed</c>) still
/// ticks so the UI can distinguish "feature unavailable" from "no new
/// rows in window."
/// </summary>
public interface IAppleHealthClient : IDeviceHealthClient
{
    /// <summary>
    /// Mindfulness reuses the activity-session shape, so no Apple-only session DTO is needed.
    /// </summary>
    Task<IReadOnlyList<HealthActivitySessionDto>> ReadMindfulnessAsync(DateTimeOffset since, CancellationToken ct);
    /// <summary>
    /// Mobility series reuse the hourly rollup DTO that ReadHourlyAsync returns.
    /// </summary>
    Task<IReadOnlyList<HealthMetricHourDto>> ReadMobilityHourlyAsync(DateTimeOffset since, CancellationToken ct);
    Task<IReadOnlyList<AppleActivitySummaryDto>> ReadAppleActivityAsync(DateTimeOffset since, CancellationToken ct);
    Task<IReadOnlyList<ElectrocardiogramDto>> ReadElectrocardiogramAsync(DateTimeOffset since, CancellationToken ct);
    /// <summary>
    /// Cardiac access is requested apart from RequestPermissionsAsync, so a base grant does not
    /// imply ECG reads.
    /// </summary>
    Task<bool> RequestCardiacPermissionsAsync(CancellationToken ct);

    /// <summary>Registers a background observer query per supported
    /// HealthKit object type so the OS wakes the app on new samples.
    /// Idempotent — re-registering on an already-enabled type is a
    /// no-op against HealthKit's own bookkeeping.</summary>
    Task EnableBackgroundDeliveryAsync(Func<Task> onNewData, CancellationToken ct);
}
