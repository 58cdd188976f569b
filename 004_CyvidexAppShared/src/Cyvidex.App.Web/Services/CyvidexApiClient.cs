/*
 * Wraps the application's REST API for health data, health consent, Google Health and Withings
 * integrations, help content, achievements, leaderboards and the audit log. Each method builds a
 * relative path, sends it through the shared _http client, maps selected status codes to empty,
 * null or false results, and deserializes the JSON body into shared DTOs. Not every call fails the
 * same way: some list reads swallow any error, single-item reads turn expected 401/404 answers
 * into null and throw on the rest, and the GetFromJsonAsync calls throw on any non-success status.
 * Every await uses ConfigureAwait(false), so continuations do not return to a UI context.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using Microsoft.Extensions.Logging;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Services;

public sealed partial class CyvidexApiClient : ICyvidexApiClient
{
    /// <summary>
    /// Returns the user's activity sessions, optionally filtered by kind, and degrades to an empty
    /// list on any failure.
    /// </summary>
    public async Task<IReadOnlyList<HealthActivitySessionDto>> GetActivitySessionsAsync(
        HealthActivityKind? kind = null, int limit = 50, CancellationToken ct = default)
    {
        // limit goes into the query unchanged, so zero or negative values reach the server as
        // given.
        var path = $"api/v1/me/health/sessions?limit={limit}";
        // Interpolating the nullable enum writes its member name, not its numeric value; with no
        // kind the parameter is left off entirely.
        if (kind.HasValue) path += $"&kind={kind}";
        using var response = await _http.GetAsync(path, ct).ConfigureAwait(false);
        // Any non-success status, including 401 and 500, yields an empty list, so callers cannot
        // tell "no sessions" from a failed request.
        if (!response.IsSuccessStatusCode) return Array.Empty<HealthActivitySessionDto>();
        var data = await response.Content.ReadFromJsonAsync<IReadOnlyList<HealthActivitySessionDto>>(ct).ConfigureAwait(false);
        // A JSON null body also maps to the empty array, so the result is never null.
        return data ?? Array.Empty<HealthActivitySessionDto>();
    }

    /// <summary>
    /// A 401 or 404 becomes null so callers can treat "not signed in" or "no integration" as absent
    /// data; any other error status throws HttpRequestException.
    /// </summary>
    public async Task<HealthIntegrationStatusDto?> GetHealthStatusAsync(CancellationToken ct = default)
    {
        using var response = await _http.GetAsync("api/v1/me/integrations/health", ct).ConfigureAwait(false);
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.NotFound)
            return null;
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<HealthIntegrationStatusDto>(ct).ConfigureAwait(false);
    }

    public async Task<BodyMetricsLatestDto?> GetBodyMetricsLatestAsync(CancellationToken ct = default)
    {
        using var response = await _http.GetAsync("api/v1/me/body-metrics/latest", ct).ConfigureAwait(false);

        // 401 / 404 are graceful "no data / not signed in" cases. Signal via
        // logging so console clearly distinguishes them from real HTTP failures.
        if (response.StatusCode == HttpStatusCode.Unauthorized)
        {
            _logger.LogInformation("Dashboard.Api.BodyMetricsLatest: 401 -> null (bearer not accepted)");
            return null;
        }
        if (response.StatusCode == HttpStatusCode.NotFound)
        {
            _logger.LogDebug("Dashboard.Api.BodyMetricsLatest: 404 -> null");
            return null;
        }

        // The warning is logged just before EnsureSuccessStatusCode throws, so real failures like
        // 500 show their code and reason in the log and still reach the caller as an exception.
        if (!response.IsSuccessStatusCode)
        {
            _logger.LogWarning(
                "Dashboard.Api.BodyMetricsLatest: non-success status={Status} reason={Reason}",
                (int)response.StatusCode, response.ReasonPhrase ?? "(none)");
        }

        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<BodyMetricsLatestDto>(ct).ConfigureAwait(false);
    }

    /// <summary>
    /// The parameterless overload always asks about SensitiveCycleData consent.
    /// </summary>
    public Task<HealthDataConsentDto?> GetHealthConsentAsync(CancellationToken ct = default)
        => GetHealthConsentAsync(HealthDataConsentType.SensitiveCycleData, ct);

    public async Task<HealthDataConsentDto?> GetHealthConsentAsync(HealthDataConsentType consentType, CancellationToken ct = default)
    {
        // The consent type is sent as its enum name in the query string.
        using var response = await _http.GetAsync($"api/v1/me/health/consent?type={consentType}", ct).ConfigureAwait(false);
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.NotFound)
            return null;
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<HealthDataConsentDto>(ct).ConfigureAwait(false);
    }

    /// <summary>
    /// Posts an empty JSON object because the endpoint takes no payload; any non-success status
    /// throws.
    /// </summary>
    public async Task GrantHealthConsentAsync(CancellationToken ct = default)
    {
        using var response = await _http.PostAsJsonAsync(
            "api/v1/me/health/consent/grant",
            new { },
            ct).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
    }

    /// <summary>
    /// Mirrors the grant call against the revoke endpoint with the same empty body and throwing
    /// behaviour.
    /// </summary>
    public async Task RevokeHealthConsentAsync(CancellationToken ct = default)
    {
        using var response = await _http.PostAsJsonAsync(
            "api/v1/me/health/consent/revoke",
            new { },
            ct).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
    }

    public async Task<IReadOnlyList<CycleEntryDto>> GetCycleAsync(DateTimeOffset? from = null, DateTimeOffset? to = null, CancellationToken ct = default)
    {
        // Dates are formatted with the "O" round-trip pattern, so the offset and full precision
        // survive; a missing bound is passed as null to BuildQueryString.
        var query = BuildQueryString(
            ("from", from?.ToString("O")),
            ("to", to?.ToString("O")));
        using var response = await _http.GetAsync("api/v1/me/health/cycle" + query, ct).ConfigureAwait(false);
        // As with sessions, any failed status collapses to an empty list rather than an exception.
        if (!response.IsSuccessStatusCode) return Array.Empty<CycleEntryDto>();
        var data = await response.Content.ReadFromJsonAsync<IReadOnlyList<CycleEntryDto>>(ct).ConfigureAwait(false);
        return data ?? Array.Empty<CycleEntryDto>();
    }

    /// <summary>
    /// Starts the Google Health connection and returns the authorization URL from the response
    /// body, or null when the request fails or the body lacks it.
    /// </summary>
    public async Task<string?> ConnectGoogleHealthAsync(CancellationToken ct = default)
    {
        using var response = await _http.PostAsJsonAsync(
            "api/v1/me/integrations/google-health/connect",
            new { },
            ct).ConfigureAwait(false);
        if (!response.IsSuccessStatusCode) return null;
        var payload = await response.Content.ReadFromJsonAsync<GoogleHealthConnectResponse>(ct).ConfigureAwait(false);
        return payload?.AuthorizationUrl;
    }

    public async Task<GoogleHealthIntegrationStatusDto?> GetGoogleHealthStatusAsync(CancellationToken ct = default)
    {
        using var response = await _http.GetAsync("api/v1/me/integrations/google-health", ct).ConfigureAwait(false);
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.NotFound)
            return null;
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<GoogleHealthIntegrationStatusDto>(ct).ConfigureAwait(false);
    }

    public async Task DisconnectGoogleHealthAsync(CancellationToken ct = default)
    {
        using var response = await _http.PostAsJsonAsync(
            "api/v1/me/integrations/google-health/disconnect",
            new { },
            ct).ConfigureAwait(false);
        // 204 and 404 both end quietly; any other 2xx also passes EnsureSuccessStatusCode, and
        // every remaining error throws.
        if (response.StatusCode is HttpStatusCode.NoContent or HttpStatusCode.NotFound)
            return;
        response.EnsureSuccessStatusCode();
    }

    /// <summary>
    /// Same flow as the Google Health connect call, aimed at the Withings endpoint.
    /// </summary>
    public async Task<string?> ConnectWithingsAsync(CancellationToken ct = default)
    {
        using var response = await _http.PostAsJsonAsync(
            "api/v1/me/integrations/withings/connect",
            new { },
            ct).ConfigureAwait(false);
        if (!response.IsSuccessStatusCode) return null;
        var payload = await response.Content.ReadFromJsonAsync<WithingsConnectResponse>(ct).ConfigureAwait(false);
        return payload?.AuthorizationUrl;
    }

    public async Task<WithingsIntegrationStatusDto?> GetWithingsStatusAsync(CancellationToken ct = default)
    {
        using var response = await _http.GetAsync("api/v1/me/integrations/withings", ct).ConfigureAwait(false);
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.NotFound)
            return null;
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<WithingsIntegrationStatusDto>(ct).ConfigureAwait(false);
    }

    public async Task DisconnectWithingsAsync(CancellationToken ct = default)
    {
        using var response = await _http.PostAsJsonAsync(
            "api/v1/me/integrations/withings/disconnect",
            new { },
            ct).ConfigureAwait(false);
        if (response.StatusCode is HttpStatusCode.NoContent or HttpStatusCode.NotFound)
            return;
        response.EnsureSuccessStatusCode();
    }

    /// <summary>
    /// Help lists are read with a language and optional gym filter; failures go through
    /// LogEmptyOnError at Debug level with an empty array as the fallback.
    /// </summary>
    public async Task<IReadOnlyList<HelpContentDto>> GetHelpContentAsync(string lang, Guid? gymId, CancellationToken ct = default)
    {
        var qs = BuildQueryString(("lang", lang), ("gymId", gymId?.ToString()));
        var response = await _http.GetAsync("api/v1/help" + qs, ct).ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
            return LogEmptyOnError<IReadOnlyList<HelpContentDto>>(response, "HelpContent", Array.Empty<HelpContentDto>(), LogLevel.Debug);
        // Deserialized as List but returned through the read-only interface; a JSON null becomes a
        // new empty list.
        return await response.Content.ReadFromJsonAsync<List<HelpContentDto>>(ct).ConfigureAwait(false)
               ?? new List<HelpContentDto>();
    }

    public async Task<HelpContentDto?> GetHelpItemAsync(string slug, string lang, Guid? gymId, CancellationToken ct = default)
    {
        var qs = BuildQueryString(("lang", lang), ("gymId", gymId?.ToString()));
        // The slug is escaped as one path segment, so "a b/c" is sent as "a%20b%2Fc" and cannot
        // add extra path levels.
        using var response = await _http.GetAsync($"api/v1/help/{Uri.EscapeDataString(slug)}{qs}", ct).ConfigureAwait(false);
        // 403 is treated like 401 and 404 here, so a help item the caller may not view also comes
        // back as null.
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden or HttpStatusCode.NotFound)
            return null;
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<HelpContentDto>(ct).ConfigureAwait(false);
    }

    public async Task<IReadOnlyList<HelpContentDto>> GetHelpGuidesAsync(HelpAudience audience, string lang, Guid? gymId, CancellationToken ct = default)
    {
        // The audience enum is sent by name, joined with the same lang and gymId parameters used
        // for the other help reads.
        var qs = BuildQueryString(("audience", audience.ToString()), ("lang", lang), ("gymId", gymId?.ToString()));
        var response = await _http.GetAsync("api/v1/help/guides" + qs, ct).ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
            return LogEmptyOnError<IReadOnlyList<HelpContentDto>>(response, "HelpGuides", Array.Empty<HelpContentDto>(), LogLevel.Debug);
        return await response.Content.ReadFromJsonAsync<List<HelpContentDto>>(ct).ConfigureAwait(false)
               ?? new List<HelpContentDto>();
    }

    /// <summary>
    /// Admin list for one gym's help entries; any failure yields an empty list with no logging.
    /// </summary>
    public async Task<IReadOnlyList<HelpContentEditDto>> ListOrgHelpAsync(Guid gymId, CancellationToken ct = default)
    {
        var qs = BuildQueryString(("gymId", gymId.ToString()));
        var response = await _http.GetAsync("api/v1/admin/help" + qs, ct).ConfigureAwait(false);
        if (!response.IsSuccessStatusCode) return Array.Empty<HelpContentEditDto>();
        return await response.Content.ReadFromJsonAsync<List<HelpContentEditDto>>(ct).ConfigureAwait(false)
               ?? new List<HelpContentEditDto>();
    }

    public async Task<HelpContentEditDto?> CreateOrgHelpAsync(Guid gymId, HelpContentUpsertDto dto, CancellationToken ct = default)
    {
        var qs = BuildQueryString(("gymId", gymId.ToString()));
        using var response = await _http.PostAsJsonAsync(
            "api/v1/admin/help" + qs,
            dto,
            ct).ConfigureAwait(false);
        // Only 401 and 403 map to null on create; a 400 or 404 throws from
        // EnsureSuccessStatusCode.
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
            return null;
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<HelpContentEditDto>(ct).ConfigureAwait(false);
    }

    public async Task<HelpContentEditDto?> UpdateOrgHelpAsync(Guid gymId, Guid id, HelpContentUpsertDto dto, CancellationToken ct = default)
    {
        var qs = BuildQueryString(("gymId", gymId.ToString()));
        using var response = await _http.PutAsJsonAsync(
            $"api/v1/admin/help/{id}{qs}",
            dto,
            ct).ConfigureAwait(false);
        // Update also maps 404 to null, covering an id that no longer exists.
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.NotFound or HttpStatusCode.Forbidden)
            return null;
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<HelpContentEditDto>(ct).ConfigureAwait(false);
    }

    /// <summary>
    /// Returns true only for 204. For example, 403 returns false, a 200 passes
    /// EnsureSuccessStatusCode and still returns false, and a 500 throws.
    /// </summary>
    public async Task<bool> DeleteOrgHelpAsync(Guid gymId, Guid id, CancellationToken ct = default)
    {
        var qs = BuildQueryString(("gymId", gymId.ToString()));
        using var response = await _http.DeleteAsync($"api/v1/admin/help/{id}{qs}", ct).ConfigureAwait(false);
        if (response.StatusCode == HttpStatusCode.NoContent) return true;
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.NotFound or HttpStatusCode.Forbidden)
            return false;
        response.EnsureSuccessStatusCode();
        return false;
    }

    /// <summary>
    /// Platform-wide counterpart of the gym list: no gymId filter and the same empty-on-failure
    /// rule.
    /// </summary>
    public async Task<IReadOnlyList<HelpContentEditDto>> ListPlatformHelpAsync(CancellationToken ct = default)
    {
        var response = await _http.GetAsync("api/v1/platform/help", ct).ConfigureAwait(false);
        if (!response.IsSuccessStatusCode) return Array.Empty<HelpContentEditDto>();
        return await response.Content.ReadFromJsonAsync<List<HelpContentEditDto>>(ct).ConfigureAwait(false)
               ?? new List<HelpContentEditDto>();
    }

    /// <summary>
    /// Same status handling as the gym-scoped create, without the gymId query.
    /// </summary>
    public async Task<HelpContentEditDto?> CreatePlatformHelpAsync(HelpContentUpsertDto dto, CancellationToken ct = default)
    {
        using var response = await _http.PostAsJsonAsync(
            "api/v1/platform/help",
            dto,
            ct).ConfigureAwait(false);
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
            return null;
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<HelpContentEditDto>(ct).ConfigureAwait(false);
    }

    public async Task<HelpContentEditDto?> UpdatePlatformHelpAsync(Guid id, HelpContentUpsertDto dto, CancellationToken ct = default)
    {
        using var response = await _http.PutAsJsonAsync(
            $"api/v1/platform/help/{id}",
            dto,
            ct).ConfigureAwait(false);
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.NotFound or HttpStatusCode.Forbidden)
            return null;
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<HelpContentEditDto>(ct).ConfigureAwait(false);
    }

    /// <summary>
    /// Same true-only-on-204 rule as the gym-scoped delete.
    /// </summary>
    public async Task<bool> DeletePlatformHelpAsync(Guid id, CancellationToken ct = default)
    {
        using var response = await _http.DeleteAsync($"api/v1/platform/help/{id}", ct).ConfigureAwait(false);
        if (response.StatusCode == HttpStatusCode.NoContent) return true;
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.NotFound or HttpStatusCode.Forbidden)
            return false;
        response.EnsureSuccessStatusCode();
        return false;
    }

    public async Task<IReadOnlyList<AchievementDto>> GetAchievementsAsync(CancellationToken ct = default)
    {
        // Unlike the list reads above, GetFromJsonAsync throws HttpRequestException on any
        // non-success status; only a JSON null body becomes an empty list.
        var data = await _http.GetFromJsonAsync<List<AchievementDto>>("api/v1/achievements", ct).ConfigureAwait(false);
        return data ?? new List<AchievementDto>();
    }

    public async Task<IReadOnlyList<EarnedAchievementDto>> GetMyAchievementsAsync(CancellationToken ct = default)
    {
        var data = await _http.GetFromJsonAsync<List<EarnedAchievementDto>>("api/v1/me/achievements", ct).ConfigureAwait(false);
        return data ?? new List<EarnedAchievementDto>();
    }

    /// <summary>
    /// With the defaults the request carries days=30 and limit=10 after the gym id in the path.
    /// </summary>
    public async Task<IReadOnlyList<LeaderboardEntryDto>> GetGymLeaderboardAsync(Guid gymId, int days = 30, int limit = 10, CancellationToken ct = default)
    {
        var qs = BuildQueryString(("days", days.ToString()), ("limit", limit.ToString()));
        var data = await _http.GetFromJsonAsync<List<LeaderboardEntryDto>>($"api/v1/gyms/{gymId}/leaderboard{qs}", ct).ConfigureAwait(false);
        return data ?? new List<LeaderboardEntryDto>();
    }

    public async Task<IReadOnlyList<AuditLogEntryDto>> GetAuditLogAsync(Guid? gymId = null, int days = 30, int limit = 100, CancellationToken ct = default)
    {
        // A null gymId is handed to BuildQueryString alongside days and limit, defaults 30 and
        // 100.
        var qs = BuildQueryString(("gymId", gymId?.ToString()), ("days", days.ToString()), ("limit", limit.ToString()));
        var response = await _http.GetAsync($"api/v1/admin/audit-log{qs}", ct).ConfigureAwait(false);
        // Lacking access returns an empty log instead of throwing; other error statuses still
        // throw below.
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
            return Array.Empty<AuditLogEntryDto>();

        response.EnsureSuccessStatusCode();
        // The server answers with a paged wrapper, and only its Items are returned, so any paging
        // data in it is dropped.
        var paged = await response.Content.ReadFromJsonAsync<PagedResult<AuditLogEntryDto>>(ct).ConfigureAwait(false);
        return paged?.Items ?? Array.Empty<AuditLogEntryDto>();
    }
}
