using System.Net.Http.Json;
using Microsoft.Extensions.Logging;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Services;

/// <summary>
/// Typed client for the server's non-auth APIs.
/// </summary>
public sealed partial class CyvidexApiClient : ICyvidexApiClient
{
    // ----------- Workouts (WH-W2 starter set — AddWorkoutSet / UpdateWorkoutSet) -----------

    public async Task<WorkoutSetDto?> AddWorkoutSetAsync(
        Guid sessionId, WorkoutSetCreateDto dto, CancellationToken ct = default)
    {
        // A null result can also come from a 2xx whose body is JSON null, not only from 403/404.
        using var response = await _http.PostAsJsonAsync(
            $"api/v1/workout-sessions/{sessionId}/sets", dto, ct).ConfigureAwait(false);

        // 403 and 404 on these per-workout writes are expected states, so
        // return null quietly instead of throwing.
        if (response.StatusCode is System.Net.HttpStatusCode.Forbidden
            or System.Net.HttpStatusCode.NotFound) return null;

        // This runs after the 403/404 check. Swapping the order would make those expected states
        // throw.
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<WorkoutSetDto>(ct).ConfigureAwait(false);
    }

    public async Task<WorkoutSetDto?> UpdateWorkoutSetAsync(
        Guid sessionId, Guid setId, WorkoutSetUpdateDto dto, CancellationToken ct = default)
    {
        using var response = await _http.PatchAsJsonAsync(
            $"api/v1/workout-sessions/{sessionId}/sets/{setId}", dto, ct).ConfigureAwait(false);

        // Same 403/404 handling as AddWorkoutSetAsync — see the comment there.
        if (response.StatusCode is System.Net.HttpStatusCode.Forbidden
            or System.Net.HttpStatusCode.NotFound) return null;

        // As in AddWorkoutSetAsync, this must stay after the 403/404 check.
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<WorkoutSetDto>(ct).ConfigureAwait(false);
    }

    // -------------------------------------------------------------------
    // Body metrics (weight + future series).
    // -------------------------------------------------------------------

    public async Task<IReadOnlyList<BodyMetricDto>> GetMyBodyMetricsAsync(
        DateTimeOffset? since = null, CancellationToken ct = default)
    {
        // The round-trip "O" format keeps the offset and fractional seconds, so the server gets
        // the exact instant.
        var qs = BuildQueryString(
            ("since", since?.ToString("O")));
        // GetFromJsonAsync throws on a non-2xx status, so the empty fallback only covers a 2xx
        // with a JSON null body.
        return await _http
            .GetFromJsonAsync<List<BodyMetricDto>>("api/v1/me/body-metrics" + qs, ct)
            .ConfigureAwait(false)
            ?? [];
    }

    public async Task<BodyMetricDto?> LogBodyMetricAsync(
        BodyMetricCreateDto dto, CancellationToken ct = default)
    {
        using var response = await _http.PostAsJsonAsync("api/v1/me/body-metrics", dto, ct)
            .ConfigureAwait(false);

        // 401 returns null; any other non-success status throws.
        if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized) return null;

        // Only 401 maps to null. A 403 or 404 here throws, unlike the workout-set writes.
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<BodyMetricDto>(ct).ConfigureAwait(false);
    }

    // -------------------------------------------------------------------
    // CGM integration. Glucose readings are written by the server side,
    // not by the client.
    // -------------------------------------------------------------------

    public async Task<GlucoseIntegrationStatusDto?> GetGlucoseStatusAsync(
        CancellationToken ct = default)
    {
        using var response = await _http.GetAsync("api/v1/me/integrations/glucose", ct)
            .ConfigureAwait(false);
        // Only 401 maps to null. A 404 here throws, unlike GetGlucoseLiveAsync, where 404 also
        // means null.
        if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized) return null;
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<GlucoseIntegrationStatusDto>(ct)
            .ConfigureAwait(false);
    }

    /// <remarks>
    /// Returns the raw <see cref="HttpResponseMessage"/> so the connect wizard
    /// can map server failures to inline messages. The caller owns disposal.
    /// </remarks>
    public Task<HttpResponseMessage> ConnectGlucoseAsync(
        ConnectGlucoseRequest dto, CancellationToken ct = default)
        => _http.PostAsJsonAsync("api/v1/me/integrations/glucose/connect", dto, ct);

    public async Task DisconnectGlucoseAsync(CancellationToken ct = default)
    {
        using var response = await _http.DeleteAsync("api/v1/me/integrations/glucose", ct)
            .ConfigureAwait(false);
        // A 404 counts as already disconnected, so calling this twice doesn't throw. Any other 2xx
        // also passes the check below.
        if (response.StatusCode is System.Net.HttpStatusCode.NoContent
            or System.Net.HttpStatusCode.NotFound) return;
        response.EnsureSuccessStatusCode();
    }

    public async Task<IReadOnlyList<GlucoseReadingDto>> GetMyGlucoseAsync(
        DateTimeOffset? since = null, DateTimeOffset? until = null, CancellationToken ct = default)
    {
        // A null bound gives a null value for that key, so either end of the range can be left
        // open.
        var qs = BuildQueryString(
            ("since", since?.ToString("O")),
            ("until", until?.ToString("O")));
        // As with body metrics, a non-2xx throws here, and only a null body becomes an empty list.
        return await _http.GetFromJsonAsync<List<GlucoseReadingDto>>("api/v1/me/glucose" + qs, ct)
            .ConfigureAwait(false) ?? [];
    }

    public async Task<GlucoseLatestDto?> GetGlucoseLatestAsync(CancellationToken ct = default)
    {
        using var response = await _http.GetAsync("api/v1/me/glucose/latest", ct)
            .ConfigureAwait(false);
        // Only 401 maps to null. Every other non-2xx throws.
        if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized) return null;
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<GlucoseLatestDto>(ct).ConfigureAwait(false);
    }

    /// <remarks>
    /// Returns null on 401 (bearer not accepted) and 404 (feature off / no
    /// integration). Other non-success statuses and a 200 without a reading
    /// are logged.
    /// </remarks>
    public async Task<GlucoseLatestDto?> GetGlucoseLiveAsync(CancellationToken ct = default)
    {
        using var response = await _http.GetAsync("api/v1/me/glucose/live", ct).ConfigureAwait(false);
        if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
        {
            _log.LogInformation("Dashboard.Api.GlucoseLive: 401 -> null (bearer not accepted)");
            return null;
        }
        // This is checked before the generic non-success branch, so a 404 returns without a
        // warning and without throwing.
        if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
        {
            _log.LogDebug("Dashboard.Api.GlucoseLive: 404 -> null (feature off / no integration)");
            return null;
        }
        if (!response.IsSuccessStatusCode)
            _log.LogWarning("Dashboard.Api.GlucoseLive: non-success status={Status} reason={Reason}",
                (int)response.StatusCode, response.ReasonPhrase ?? "(none)");
        // The warning is written before this call so the status and reason are in the log before
        // the throw. Any 2xx passes here, and only a non-2xx throws.
        response.EnsureSuccessStatusCode();
        var dto = await response.Content.ReadFromJsonAsync<GlucoseLatestDto>(ct).ConfigureAwait(false);
        // A 200 can still give a null dto (body is JSON null) or a dto whose Latest is null. Both
        // are returned as they are, so the caller must handle a null dto and a null Latest
        // separately from the 401/404 nulls.
        if (dto?.Latest is null) _log.LogDebug("Dashboard.Api.GlucoseLive: 200 but no reading");
        return dto;
    }

    /// <summary>
    /// Sets the user's preferred glucose unit (T-a58c962f).
    /// Re-throws on non-2xx; caller wraps in try/catch.
    /// </summary>
    public async Task SetGlucoseUnitAsync(GlucoseUnit unit, CancellationToken ct = default)
    {
        // The unit is wrapped in a DTO so the server receives a JSON object rather than a bare
        // enum value.
        var dto = new GlucoseUnitPreferenceDto(unit);
        using var response = await _http.PostAsJsonAsync(
            "api/v1/me/preferences/glucose-unit", dto, ct).ConfigureAwait(false);
        // The response body is never read. Success is judged only by the status code.
        response.EnsureSuccessStatusCode();
    }

    // -------------------------------------------------------------------
    // Glucose sharing (nursery-d877caf3). Owner side: list (graceful
    // empty), create (null return = failed), delete.
    // -------------------------------------------------------------------

    public async Task<IReadOnlyList<GlucoseShareDto>> GetGlucoseSharesAsync(
        CancellationToken ct = default)
    {
        // Any non-2xx, including 401, becomes an empty list, so an auth failure looks the same as
        // having no shares.
        var response = await _http.GetAsync("api/v1/me/glucose/shares", ct)
            .ConfigureAwait(false);
        if (!response.IsSuccessStatusCode) return Array.Empty<GlucoseShareDto>();
        return await response.Content.ReadFromJsonAsync<List<GlucoseShareDto>>(ct)
            .ConfigureAwait(false) ?? [];
    }

    public async Task<GlucoseShareDto?> CreateGlucoseShareAsync(
        GlucoseShareCreateDto dto, CancellationToken ct = default)
    {
        using var response = await _http.PostAsJsonAsync("api/v1/me/glucose/shares", dto, ct)
            .ConfigureAwait(false);
        // Every non-2xx collapses to null, so the caller can't tell a validation failure from an
        // auth failure.
        if (!response.IsSuccessStatusCode) return null;
        return await response.Content.ReadFromJsonAsync<GlucoseShareDto>(ct).ConfigureAwait(false);
    }

    public async Task DeleteGlucoseShareAsync(Guid shareId, CancellationToken ct = default)
    {
        using var response = await _http.DeleteAsync($"api/v1/me/glucose/shares/{shareId}", ct)
            .ConfigureAwait(false);
        // A 404 counts as already deleted, so a repeat delete is a no-op instead of an error.
        if (response.StatusCode == System.Net.HttpStatusCode.NotFound) return;
        response.EnsureSuccessStatusCode();
    }

    // -------------------------------------------------------------------
    // Shared-glucose consumption (nursery-64b6f247). Viewer side:
    // owners list (graceful empty) + cross-user reads.
    // -------------------------------------------------------------------

    public async Task<IReadOnlyList<SharedGlucoseSummaryDto>> GetSharedGlucoseAsync(
        CancellationToken ct = default)
    {
        var response = await _http.GetAsync("api/v1/me/shared-glucose", ct)
            .ConfigureAwait(false);
        // As with the owner-side list, any non-2xx reads as having no shared owners.
        if (!response.IsSuccessStatusCode) return Array.Empty<SharedGlucoseSummaryDto>();
        return await response.Content.ReadFromJsonAsync<List<SharedGlucoseSummaryDto>>(ct)
            .ConfigureAwait(false) ?? [];
    }

    /// <remarks>
    /// Returns empty on 401/403; any other non-success status throws.
    /// </remarks>
    public async Task<IReadOnlyList<GlucoseReadingDto>> GetGlucoseForOwnerAsync(
        Guid ownerUserId, DateTimeOffset? since = null, DateTimeOffset? until = null,
        CancellationToken ct = default)
    {
        var qs = BuildQueryString(
            ("since", since?.ToString("O")),
            ("until", until?.ToString("O")));
        var response = await _http
            .GetAsync($"api/v1/glucose/{ownerUserId}{qs}", ct)
            .ConfigureAwait(false);
        // Only 401 and 403 become an empty list. A 404 or a server error still throws, so callers
        // must catch those.
        if (response.StatusCode is System.Net.HttpStatusCode.Unauthorized
            or System.Net.HttpStatusCode.Forbidden)
            return Array.Empty<GlucoseReadingDto>();
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<List<GlucoseReadingDto>>(ct)
            .ConfigureAwait(false) ?? [];
    }

    // -------------------------------------------------------------------
    // Health integration.
    // -------------------------------------------------------------------

    public async Task ConnectHealthAsync(CancellationToken ct = default)
    {
        // An empty object is sent so the POST carries a JSON "{}" body rather than no content.
        using var response = await _http.PostAsJsonAsync(
            "api/v1/me/integrations/health/connect", new { }, ct).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
    }

    public async Task DisconnectHealthAsync(CancellationToken ct = default)
    {
        using var response = await _http.PostAsJsonAsync(
            "api/v1/me/integrations/health/disconnect", new { }, ct).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
    }

    /// <summary>
    /// Every other series is sent as an empty array rather than null, so the sync body always
    /// carries each collection. The source is Native.
    /// </summary>
    public Task SyncHealthAsync(IReadOnlyList<HealthSampleDto> samples, CancellationToken ct = default)
        => SyncHealthAsync(samples, Array.Empty<HealthMetricHourDto>(),
            Array.Empty<BloodPressureReadingDto>(), Array.Empty<HealthActivitySessionDto>(),
            Array.Empty<NutritionEntryDto>(), Array.Empty<CycleEntryDto>(),
            Array.Empty<AppleActivitySummaryDto>(), Array.Empty<ElectrocardiogramDto>(),
            BodyMetricSource.Native, ct);

    public async Task SyncHealthAsync(
        IReadOnlyList<HealthSampleDto> samples,
        IReadOnlyList<HealthMetricHourDto> hourly,
        IReadOnlyList<BloodPressureReadingDto> bp,
        IReadOnlyList<HealthActivitySessionDto> sessions,
        IReadOnlyList<NutritionEntryDto> nutrition,
        IReadOnlyList<CycleEntryDto> cycle,
        IReadOnlyList<AppleActivitySummaryDto> appleActivity,
        IReadOnlyList<ElectrocardiogramDto> ecg,
        BodyMetricSource source = BodyMetricSource.Native,
        CancellationToken ct = default)
    {
        // All series go up in one POST, so a non-2xx rejects the whole batch and throws.
        using var response = await _http.PostAsJsonAsync(
            "api/v1/me/integrations/health/sync",
            new HealthSyncRequestDto(samples, hourly, bp, sessions, nutrition,
                cycle, appleActivity, ecg, source),
            ct).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
    }

    // -------------------------------------------------------------------
    // J1 — Web-mode Health reads. Non-2xx responses are graceful
    // (null/empty): the feature is non-essential to the rest of the page.
    // -------------------------------------------------------------------

    public async Task<HealthMetricSeriesDto?> GetHealthSeriesAsync(
        HealthSeriesType type, DateTimeOffset from, DateTimeOffset to, CancellationToken ct = default)
    {
        // The timestamps are escaped because the round-trip format has colons and, for positive
        // offsets, a '+', which a query string would otherwise read as a space. The enum goes in
        // as its member name.
        var path = $"api/v1/me/health/series?type={type}" +
                   $"&from={Uri.EscapeDataString(from.ToString("o"))}" +
                   $"&to={Uri.EscapeDataString(to.ToString("o"))}";
        using var response = await _http.GetAsync(path, ct).ConfigureAwait(false);
        // Any non-2xx, including 401 and 404, gives null, so the caller can't tell a failure from
        // a missing series.
        if (!response.IsSuccessStatusCode) return null;
        return await response.Content.ReadFromJsonAsync<HealthMetricSeriesDto>(ct).ConfigureAwait(false);
    }

    /// <summary>
    /// Per-day dashboard headline ("Steps: today 5,230") for the dashboard's
    /// health tile. Returns an empty list rather than null on any non-2xx
    /// (including 404 when the per-type flags are off and 401 when bearer
    /// auth is not accepted), so the caller can render an empty/cold-start
    /// tile state without branching on null vs empty.
    ///
    /// Non-success statuses are logged, and a 200 that yields no metrics
    /// logs once per call so a wire-shape regression lands in the app's log
    /// rather than rendering silently empty.
    /// </summary>
    public async Task<IReadOnlyList<HealthMetricTodayDto>> GetHealthTodayAsync(
        CancellationToken ct = default)
    {
        using var response = await _http.GetAsync("api/v1/me/health/today", ct).ConfigureAwait(false);
        // Every non-2xx returns an empty list. The branches below only choose the log level: 401
        // at Information, 404 at Debug, anything else at Warning.
        if (!response.IsSuccessStatusCode)
        {
            if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                _log.LogInformation("Dashboard.Api.HealthToday: 401 -> [] (bearer not accepted)");
            else if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
                _log.LogDebug("Dashboard.Api.HealthToday: 404 -> []");
            else
                _log.LogWarning("Dashboard.Api.HealthToday: non-success status={Status} reason={Reason}",
                    (int)response.StatusCode, response.ReasonPhrase ?? "(none)");
            return Array.Empty<HealthMetricTodayDto>();
        }
        var dto = await response.Content.ReadFromJsonAsync<IReadOnlyList<HealthMetricTodayDto>>(ct)
            .ConfigureAwait(false);
        // Null or empty on a 200 isn't an error (caller renders the cold-start
        // state anyway), but it may signal wire/shape drift, so it is logged.
        var rows = dto ?? Array.Empty<HealthMetricTodayDto>();
        // This covers both a JSON null body and an empty array, since null was already turned into
        // an empty list.
        if (rows.Count == 0)
            _log.LogDebug("Dashboard.Api.HealthToday: 200 but no metrics");
        return rows;
    }

    /// <summary>
    /// The user's recent blood-pressure readings
    /// (<c>/api/v1/me/health/blood-pressure</c>) for the dashboard's BP trend
    /// card. Returns an empty list rather than null on any non-2xx, mirroring
    /// <see cref="GetHealthTodayAsync"/>'s graceful-empty pattern.
    /// </summary>
    public async Task<IReadOnlyList<BloodPressureReadingDto>> GetBloodPressureAsync(
        DateTimeOffset? since = null, DateTimeOffset? until = null, CancellationToken ct = default)
    {
        var qs = BuildQueryString(
            ("since", since?.ToString("O")),
            ("until", until?.ToString("O")));
        using var response = await _http.GetAsync(
            "api/v1/me/health/blood-pressure" + qs, ct).ConfigureAwait(false);
        // Any non-2xx becomes an empty list here without being logged, unlike GetEcgAsync.
        if (!response.IsSuccessStatusCode) return Array.Empty<BloodPressureReadingDto>();
        var dto = await response.Content
            .ReadFromJsonAsync<IReadOnlyList<BloodPressureReadingDto>>(ct).ConfigureAwait(false);
        return dto ?? Array.Empty<BloodPressureReadingDto>();
    }

    /// <summary>
    /// The user's recent stored ECG recordings for the dashboard's ECG card.
    /// Any non-2xx is logged and maps to <c>[]</c> so the read surfaces an
    /// empty / cold-start state, never an error (mirrors
    /// <see cref="GetHealthTodayAsync"/>'s graceful-empty pattern).
    /// </summary>
    public async Task<IReadOnlyList<ElectrocardiogramDto>> GetEcgAsync(
        DateTimeOffset? since = null, DateTimeOffset? until = null, CancellationToken ct = default)
    {
        var qs = BuildQueryString(
            ("since", since?.ToString("O")),
            ("until", until?.ToString("O")));
        using var response = await _http.GetAsync("api/v1/me/health/ecg" + qs, ct).ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
        {
            // A non-2xx means the bearer is unaccepted, the flag is off, or the
            // server read failed — all read as an empty “no recordings” state.
            // Logged so the status is observable.
            _log.LogInformation("Dashboard.Api.Ecg: {Status} -> []",
                (int)response.StatusCode);
            return Array.Empty<ElectrocardiogramDto>();
        }
        var dto = await response.Content
            .ReadFromJsonAsync<IReadOnlyList<ElectrocardiogramDto>>(ct).ConfigureAwait(false);
        return dto ?? Array.Empty<ElectrocardiogramDto>();
    }

    /// <summary>
    /// The user's logged nutrition entries for one calendar day
    /// (<c>/api/v1/me/health/nutrition?day=</c>). Graceful-empty: any non-2xx
    /// maps to an empty list.
    /// </summary>
    public async Task<IReadOnlyList<NutritionEntryDto>> GetNutritionAsync(
        DateOnly day, CancellationToken ct = default)
    {
        // The server reads a yyyy-MM-dd DateOnly.
        var path = $"api/v1/me/health/nutrition?day={day:yyyy-MM-dd}";
        using var response = await _http.GetAsync(path, ct).ConfigureAwait(false);
        // Any non-2xx, including a day the server rejects, gives the same empty list as a day with
        // no entries.
        if (!response.IsSuccessStatusCode) return Array.Empty<NutritionEntryDto>();
        var dto = await response.Content
            .ReadFromJsonAsync<IReadOnlyList<NutritionEntryDto>>(ct).ConfigureAwait(false);
        return dto ?? Array.Empty<NutritionEntryDto>();
    }
}
