using Cyvidex.Shared.Dtos;

namespace Cyvidex.DeviceHealth;

/// <summary>
/// Thin port over a platform health store. Implementations live in
/// Cyvidex.Device.Android (Health Connect) and Cyvidex.Device.iOS
/// (HealthKit). The shared orchestrator calls these from a per-OS host
/// — on Android the Compose UI layer, on iOS the @MainActor background
/// gateway.
/// </summary>
public interface IDeviceHealthClient
{
    /// <summary>
    /// None marks the no-op client; HealthConnect and HealthKit name the two platform stores.
    /// </summary>
    HealthStoreKind Kind { get; }
    /// <summary>
    /// Lets callers skip the permission sheet and reads when no store is present.
    /// </summary>
    bool IsAvailable { get; }

    /// <summary>
    /// Surfaces the OS's authorization sheet. Returns true when the user
    /// has granted at least read access to the supported types.
    /// </summary>
    Task<bool> RequestPermissionsAsync(CancellationToken ct);

    /// <summary>Reads raw samples after <paramref name="since"/>.</summary>
    Task<IReadOnlyList<HealthSampleDto>> ReadAsync(DateTimeOffset since, CancellationToken ct);

    /// <summary>
    /// Reads per-hour rollups after <paramref name="since"/>. Distinct series
    /// (steps, HR avg/min/max, stress, sleep) are uploaded as separate rows;
    /// the server keeps the most recent row per (type, hour) on conflict.
    /// </summary>
    Task<IReadOnlyList<HealthMetricHourDto>> ReadHourlyAsync(DateTimeOffset since, CancellationToken ct);

    /// <summary>
    /// Reads blood-pressure readings (Health Connect: BloodPressureRecord;
    /// HealthKit: bloodPressure correlation) recorded after
    /// <paramref name="since"/>. Each side of an HK correlation emits as
    /// its own row, so callers must pair high/low by SourceId before
    /// reasoning about a single reading.
    /// </summary>
    Task<IReadOnlyList<BloodPressureReadingDto>> ReadBloodPressureAsync(DateTimeOffset since, CancellationToken ct);

    /// <summary>
    /// Reads activity sessions (Strava treadmill runs, Pixel Balance walks,
    /// Samsung multi-metric walks, manual workouts) recorded after
    /// <paramref name="since"/>. Implementations canonicalise the platform's
    /// native activity-type vocabulary into the server's whitelist; unknown
    /// types fold to "other" before crossing this boundary.
    /// </summary>
    Task<IReadOnlyList<HealthActivitySessionDto>> ReadActivitySessionsAsync(DateTimeOffset since, CancellationToken ct);

    /// <summary>
    /// Reads per-meal nutrition entries (kcal, carbs, protein, fat,
    /// caffeine) recorded after <paramref name="since"/>. The OS merges
    /// every contributing app — MacroFactor on HealthKit, Zepp/MacroFactor
    /// on Health Connect — into a single per-day series; the <c>source</c>
    /// tag on the row distinguishes provenance for analysis but doesn't
    /// need a per-app key at the call site.
    /// </summary>
    Task<IReadOnlyList<NutritionEntryDto>> ReadNutritionAsync(DateTimeOffset since, CancellationToken ct);

    /// <summary>
    /// Reads Oura-written menstrual-cycle data (daily cycle factors,
    /// imported period flow, and imported temperature deviations)
    /// recorded after <paramref name="since"/>. Callers that need to
    /// gate behind an existing grant call
    /// <see cref="RequestCyclePermissionsAsync"/> directly.
    /// </summary>
    Task<IReadOnlyList<CycleEntryDto>> ReadCycleAsync(DateTimeOffset since, CancellationToken ct);

    /// <summary>
    /// Requests read permission for the cycle / vitals types Oura
    /// writes (cycle factor, menstrual flow, basal body temperature,
    /// skin temperature). Health Connect on Android (Oct 2024+);
    /// HealthKit on iOS 18.4+. Returns false on systems that don't
    /// ship the types — those surface as Oura skips for the sync.
    /// </summary>
    Task<bool> RequestCyclePermissionsAsync(CancellationToken ct);
}
