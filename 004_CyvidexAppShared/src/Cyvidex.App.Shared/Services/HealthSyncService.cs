using Microsoft.Extensions.Logging;
using Cyvidex.Domain.Enums;
using Cyvidex.DeviceHealth;

namespace Cyvidex.App.Shared.Services;

/// <summary>
/// Cross-platform health sync — used by both iOS and Android. HealthKit
/// (<see cref="IDeviceHealthClient.IsAvailable"/> = <see langword="true"/>)
/// emits live <see cref="Cyvidex.Shared.Dtos.HealthSampleDto"/>,
/// <see cref="Cyvidex.Shared.Dtos.HeartRateReadingDto"/>,
/// <see cref="Cyvidex.Shared.Dtos.SleepSessionDto"/>, blood pressure,
/// resting HR, walking HR avg, activity sessions (exercise + sleep +
/// sleep-debt), and hourly steps + HR rollups; there is no
/// stub-fabricated data — the server stays empty until real measurements
/// arrive.
/// </summary>
public sealed class HealthSyncService : IHealthSyncService
{
    private readonly IDeviceHealthClient _deviceHealth;
    private readonly ICyvidexApiClient _api;
    private readonly ILogger<HealthSyncService> _log;

    public HealthSyncService(
        IDeviceHealthClient deviceHealth,
        ICyvidexApiClient api,
        ILogger<HealthSyncService> log)
    {
        _deviceHealth = deviceHealth;
        _api = api;
        _log = log;
    }

    public async Task SyncNowAsync(DateTimeOffset? since = null, CancellationToken ct = default)
    {
        // Coverage windows — invariant d'intégrité : une valeur incohérente,
        // legacy ou interrompue est reconsommée plutôt que perdue. L'upsert
        // serveur est idempotent sur l'identité naturelle donc le renvoi est
        // sans coût côté données (un échec transitoire ne crée plus de trou).
        // Sampleé/discret → fenêtre complète ; haute fréquence agrégée →
        // fenêtre 7 j. L'appelant peut RESSERRER (since plus récent) mais
        // jamais remonter au-delà de la fenêtre.
        const int FullWindowDays = 30;
        const int HourlyWindowDays = 7;
        // The caller's since can only narrow the window, never widen it. With a 7-day window, a
        // since 3 days ago is used as given, while a since 10 days ago or a null since falls back
        // to now minus 7 days.
        static DateTimeOffset LowerIndex(DateTimeOffset now, TimeSpan window, DateTimeOffset? since)
            => since is { } s && s > now - window ? s : now - window;

        // Without a device health store there is no read, no consent call and no push, so the
        // server gets nothing from this sync.
        if (!_deviceHealth.IsAvailable)
            return;

        // One instant is taken for every read, so all lower bounds are measured from the same now.
        var now = DateTimeOffset.UtcNow;

        // Steps + HR are discrete samples at minute-ish cadence; pull
        // them with the full window so the InstantGraph on the user's
        // landing page has the same horizon as the device.
        var samples = await _deviceHealth.ReadAsync(LowerIndex(now, TimeSpan.FromDays(FullWindowDays), since), ct).ConfigureAwait(false);

        // HealthKit's HRSampleQuery on iOS returns only the most-recent
        // stored sample under any time-bounded predicate — useless for
        // a 30-day chart. ReadHourlyAsync uses HKStatisticsCollectionQuery
        // with .discreteAverage options, which the OS rolls up into
        // walking + resting HR per local-timezone bucket and returns ALL
        // of them. The web Rolling24Bar (Summary) reads these rows.
        var hours = await _deviceHealth.ReadHourlyAsync(LowerIndex(now, TimeSpan.FromDays(HourlyWindowDays), since), ct).ConfigureAwait(false);

        // Blood pressure is a discrete clinical reading, taken occasionally
        // (a home cuff), so its coverage is bounded by the full window like samples.
        var bloodPressure = await _deviceHealth.ReadBloodPressureAsync(LowerIndex(now, TimeSpan.FromDays(FullWindowDays), since), ct).ConfigureAwait(false);

        // Sessions (steady state, naps, HKWorkout exercise, two
        // synthetic sessions per night for sleep + sleep-debt
        // surfacing). Driven by the DateTimeRangeView session-swipe
        // strip; must be pushed to the server or that strip stays
        // empty/stale.
        var sessions = await _deviceHealth.ReadActivitySessionsAsync(LowerIndex(now, TimeSpan.FromDays(FullWindowDays), since), ct).ConfigureAwait(false);

        // Nutrition / macros — Apple Health dietary samples (summed per calendar
        // day on the device) or Health Connect NutritionRecord (already per-day).
        var nutrition = await _deviceHealth.ReadNutritionAsync(LowerIndex(now, TimeSpan.FromDays(FullWindowDays), since), ct).ConfigureAwait(false);

        // Cycle tracking — menstrual flow + ovulation + basal temp. This is a
        // HIGH-SENSITIVITY (gynae) track: we read it ONLY when the user has an
        // active Cycle consent on record, so a sync never gathers data the user
        // hasn't opted to share. No/failed consent → no cycle data this sync.
        IReadOnlyList<Cyvidex.Shared.Dtos.CycleEntryDto> cycle = Array.Empty<Cyvidex.Shared.Dtos.CycleEntryDto>();
        // A null consent result is logged and treated like a refusal: the sync goes on and cycle
        // stays empty.
        var cycleConsent = await _api.GetHealthConsentAsync(ct).ConfigureAwait(false);
        if (cycleConsent is null) _log.LogWarning("HealthSync.Consent: cycle consent check failed; proceeding without cycle data");
        if (cycleConsent?.Granted == true)
            cycle = await _deviceHealth.ReadCycleAsync(LowerIndex(now, TimeSpan.FromDays(FullWindowDays), since), ct).ConfigureAwait(false);

        // ── Apple-Watch data platform ── Workout-coupled MindfulSession (podcast-walk
        // auto-stamp, distinct from Health Connect/step-derived Mindfulness) + MobilityHourly
        // (step-cadence band mix) + Apple's own ActivitySummary (Move/Exercise/Stand rings).
        // Apple-Watch additions are NEVER fabricated — no active wear comes through as
        // an empty result; Apple exposes no readable VO2max and no native Mindful Minutes.
        IReadOnlyList<Cyvidex.Shared.Dtos.HealthActivitySessionDto> extraSessions = Array.Empty<Cyvidex.Shared.Dtos.HealthActivitySessionDto>();
        IReadOnlyList<Cyvidex.Shared.Dtos.HealthMetricHourDto> mobilityHourly = Array.Empty<Cyvidex.Shared.Dtos.HealthMetricHourDto>();
        IReadOnlyList<Cyvidex.Shared.Dtos.AppleActivitySummaryDto> appleActivity = Array.Empty<Cyvidex.Shared.Dtos.AppleActivitySummaryDto>();
        IReadOnlyList<Cyvidex.Shared.Dtos.ElectrocardiogramDto> ecg = Array.Empty<Cyvidex.Shared.Dtos.ElectrocardiogramDto>();
        // Only an Apple client reaches these reads. On any other client the four lists stay empty
        // and add nothing to the push.
        if (_deviceHealth is IAppleHealthClient apple)
        {
            extraSessions = await apple.ReadMindfulnessAsync(LowerIndex(now, TimeSpan.FromDays(FullWindowDays), since), ct).ConfigureAwait(false);
            mobilityHourly = await apple.ReadMobilityHourlyAsync(LowerIndex(now, TimeSpan.FromDays(HourlyWindowDays), since), ct).ConfigureAwait(false);
            appleActivity = await apple.ReadAppleActivityAsync(LowerIndex(now, TimeSpan.FromDays(FullWindowDays), since), ct).ConfigureAwait(false);

            // ECG readings are high-sensitivity biometric artifacts: read ONLY with
            // the explicit Cardiac-ECG consent granted (same privacy-first gate as
            // the cycle track).
            var ecgConsent = await _api.GetHealthConsentAsync(HealthDataConsentType.SensitiveCardiacData, ct).ConfigureAwait(false);
            if (ecgConsent?.Granted == true)
                ecg = await apple.ReadElectrocardiogramAsync(LowerIndex(now, TimeSpan.FromDays(FullWindowDays), since), ct).ConfigureAwait(false);
        }

        // Merge the Apple-only sessions in place.
        if (extraSessions.Count > 0)
        {
            // Device sessions come first and the Apple-only ones follow, in source order. For
            // example, 5 + 2 entries give an array of 7.
            var merged = new Cyvidex.Shared.Dtos.HealthActivitySessionDto[sessions.Count + extraSessions.Count];
            var k = 0;
            foreach (var s in sessions) merged[k++] = s;
            foreach (var s in extraSessions) merged[k++] = s;
            sessions = merged;
        }
        // Merge the Apple-only mobility-source hours (score-path only — never nutrition).
        if (mobilityHourly.Count > 0)
        {
            // Same merge as sessions, and the merged hours go to the server in the same list as
            // the device buckets.
            var merged = new Cyvidex.Shared.Dtos.HealthMetricHourDto[hours.Count + mobilityHourly.Count];
            var k = 0;
            foreach (var h in hours) merged[k++] = h;
            foreach (var h in mobilityHourly) merged[k++] = h;
            hours = merged;
        }

        // This check runs after the merges, so Apple-only sessions or hours alone still cause a
        // push. The API is called only when at least one of the eight lists is non-empty.
        if (samples.Count == 0 && hours.Count == 0 && bloodPressure.Count == 0
            && sessions.Count == 0 && nutrition.Count == 0 && cycle.Count == 0
            && appleActivity.Count == 0 && ecg.Count == 0)
        {
            _log.LogInformation("Health sync: nothing to push.");
            return;
        }

        // A failed push is logged with every count and rethrown, so the caller sees the failure
        // and the success log is never written for it.
        try
        {
            // Every list is sent with source Native, including the Apple-only additions.
            await _api.SyncHealthAsync(
                samples,
                hours,
                bloodPressure,
                sessions,
                nutrition,
                cycle,
                appleActivity,
                ecg,
                source: BodyMetricSource.Native,
                ct: ct).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            _log.LogError(
                ex,
                "HealthSync.Push: failed source={Source} samples={Samples} hours={Hours} bp={Bp} sessions={Sessions} nutrition={Nutrition} cycle={Cycle} appleActivity={AppleActivity} ecg={Ecg}",
                BodyMetricSource.Native,
                samples.Count,
                hours.Count,
                bloodPressure.Count,
                sessions.Count,
                nutrition.Count,
                cycle.Count,
                appleActivity.Count,
                ecg.Count);
            throw;
        }

        _log.LogInformation(
            "Health sync: pushed {Samples} sample(s) + {Hours} hourly bucket(s) + {Bp} blood-pressure reading(s) + {Sessions} session(s) + {Nutrition} nutrition entry(ies) + {Cycle} cycle entry(ies) + {AppleActivity} Apple-activity day(s) + {Ecg} ECG reading(s).",
            samples.Count,
            hours.Count,
            bloodPressure.Count,
            sessions.Count,
            nutrition.Count,
            cycle.Count,
            appleActivity.Count,
            ecg.Count);
    }
}
