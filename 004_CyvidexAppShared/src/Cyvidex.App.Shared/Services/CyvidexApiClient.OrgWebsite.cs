/*
 * Wraps the org admin and site editing endpoints: headline stats, booking volume, active
 * subscriptions and the audit feed for an org, the org website lookup and provisioning, per-block
 * and per-page layouts, the site theme, edit tokens and the paged form-submission inbox. Each
 * method sends one request on _httpClient and turns the status code into a result, and each
 * response is disposed by its using declaration once the body is read. The four stats reads hand
 * any failure to LogEmptyOnError. The website and site reads map chosen statuses to null or to a
 * distinct OrgWebsiteResult. The writes, provisioning and the inbox throw HttpRequestException
 * through EnsureSuccessStatusCode on other failures.
 */
using System.Net;
using System.Net.Http.Json;
using Microsoft.Extensions.Logging;
using Cyvidex.Shared.Dtos;
using Cyvidex.Sites.Content;
using Cyvidex.Sites.Layout;
using Cyvidex.Sites.Theme;

namespace Cyvidex.App.Shared.Services;

/// <summary>
/// Partial — org/site admin side: headline stats, booking volume,
/// subscriptions, audit feed, and the org website / site methods.
/// </summary>
public sealed partial class CyvidexApiClient
{
    // ------------------------------------------------------------------
    // Org stats
    // ------------------------------------------------------------------

    public async Task<OrgStatsDto?> GetOrgStatsAsync(Guid orgId, CancellationToken ct = default)
    {
        // Any non-success status goes to LogEmptyOnError with the label OrgStats, a null argument
        // and Warning level, and its result is returned in place of a body.
        using var r = await _httpClient.GetAsync($"api/v1/admin/org/{orgId}/stats", ct).ConfigureAwait(false);
        if (!r.IsSuccessStatusCode)
            return LogEmptyOnError<OrgStatsDto>(r, "OrgStats", null, LogLevel.Warning);
        return await r.Content.ReadFromJsonAsync<OrgStatsDto>(ct).ConfigureAwait(false);
    }

    public async Task<BookingVolumeDto?> GetOrgBookingVolumeAsync(Guid orgId, CancellationToken ct = default)
    {
        // This follows the same failure path as the stats call, under the label OrgBookingVolume.
        using var r = await _httpClient.GetAsync($"api/v1/admin/org/{orgId}/bookings/volume", ct).ConfigureAwait(false);
        if (!r.IsSuccessStatusCode)
            return LogEmptyOnError<BookingVolumeDto>(r, "OrgBookingVolume", null, LogLevel.Warning);
        return await r.Content.ReadFromJsonAsync<BookingVolumeDto>(ct).ConfigureAwait(false);
    }

    public async Task<ActiveSubscriptionsDto?> GetActiveSubscriptionsAsync(Guid orgId, CancellationToken ct = default)
    {
        // This follows the same failure path as the stats call, under the label
        // OrgActiveSubscriptions.
        using var r = await _httpClient.GetAsync($"api/v1/admin/org/{orgId}/subscriptions/active", ct).ConfigureAwait(false);
        if (!r.IsSuccessStatusCode)
            return LogEmptyOnError<ActiveSubscriptionsDto>(r, "OrgActiveSubscriptions", null, LogLevel.Warning);
        return await r.Content.ReadFromJsonAsync<ActiveSubscriptionsDto>(ct).ConfigureAwait(false);
    }

    /// <summary>Recent audit-log rows for the org.</summary>
    public async Task<AuditFeedDto?> GetOrgAuditFeedAsync(Guid orgId, int take = 20, CancellationToken ct = default)
    {
        // take goes into the query unchanged and defaults to 20. It is not range-checked here, so
        // zero or negative values are sent as given.
        using var r = await _httpClient.GetAsync($"api/v1/admin/org/{orgId}/audit/feed?take={take}", ct).ConfigureAwait(false);
        if (!r.IsSuccessStatusCode)
            return LogEmptyOnError<AuditFeedDto>(r, "OrgAuditFeed", null, LogLevel.Warning);
        return await r.Content.ReadFromJsonAsync<AuditFeedDto>(ct).ConfigureAwait(false);
    }

    // ------------------------------------------------------------------
    // Org website / site provisioning
    // ------------------------------------------------------------------

    /// <summary>GET /api/v1/admin/orgs/{orgId}/website — read-only org website summary, with outcome distinct from not-found.</summary>
    public async Task<OrgWebsiteResult> GetOrgWebsiteOutcomeAsync(Guid orgId, CancellationToken ct = default)
    {
        using var response = await _httpClient.GetAsync($"api/v1/admin/orgs/{orgId}/website", ct).ConfigureAwait(false);
        // Maps statuses to distinct outcomes: 402 to NotEntitled, 404 to NoWebsite, and 401 or 403
        // to Forbidden. For example, a 500 falls through the switch and throws at
        // EnsureSuccessStatusCode.
        switch (response.StatusCode)
        {
            case HttpStatusCode.PaymentRequired:
                return OrgWebsiteResult.NotEntitled;
            case HttpStatusCode.NotFound:
                return OrgWebsiteResult.NoWebsite;
            case HttpStatusCode.Unauthorized:
            case HttpStatusCode.Forbidden:
                return OrgWebsiteResult.Forbidden;
        }
        response.EnsureSuccessStatusCode();
        var w = await response.Content.ReadFromJsonAsync<WebsiteRefDto>(ct).ConfigureAwait(false);
        // An OK response with a null body collapses to NoWebsite rather than Found(null).
        return w == null ? OrgWebsiteResult.NoWebsite : OrgWebsiteResult.Found(w.WebsiteId);
    }

    /// <summary>GET /api/v1/admin/orgs/{orgId}/website — null on 401 / 403 / 404.</summary>
    public async Task<WebsiteRefDto?> GetOrgWebsiteAsync(Guid orgId, CancellationToken ct = default)
    {
        using var response = await _httpClient.GetAsync($"api/v1/admin/orgs/{orgId}/website", ct).ConfigureAwait(false);
        // This hits the same endpoint as the outcome method but collapses the result to null. A
        // 402 is not in this list, so here it throws from EnsureSuccessStatusCode instead of being
        // reported as not entitled.
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.NotFound
            or HttpStatusCode.Forbidden)
        {
            return null;
        }

        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<WebsiteRefDto>(ct).ConfigureAwait(false);
    }

    // ------------------------------------------------------------------
    // Inline editing from the public page (block-layout / site-theme
    // endpoints + edit token)
    // ------------------------------------------------------------------

    public async Task UpdateSiteBlockLayoutAsync(
        Guid websiteId, Guid blockId, BlockLayout layout, CancellationToken ct = default)
    {
        // Layout and theme writes PUT the whole object and throw on any non-success status,
        // including 401 and 403. The matching reads below return null for those statuses instead.
        using var response = await _httpClient.PutAsJsonAsync(
            $"api/v1/admin/sites/{websiteId}/blocks/{blockId}/layout", layout, ct).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
    }

    public async Task UpdateSiteThemeAsync(
        Guid websiteId, SiteTheme theme, CancellationToken ct = default)
    {
        // The whole theme object is sent, and every failure status throws, as with the block
        // layout write.
        using var response = await _httpClient.PutAsJsonAsync(
            $"api/v1/admin/sites/{websiteId}/theme", theme, ct).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
    }

    /// <summary>GET /api/v1/admin/sites/{websiteId}/blocks/{blockId}/layout — null on 401/403/404.</summary>
    public async Task<BlockLayoutResponse?> GetSiteBlockLayoutAsync(
        Guid websiteId, Guid blockId, CancellationToken ct = default)
    {
        using var response = await _httpClient.GetAsync(
            $"api/v1/admin/sites/{websiteId}/blocks/{blockId}/layout", ct).ConfigureAwait(false);
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden or HttpStatusCode.NotFound)
            return null;
        response.EnsureSuccessStatusCode();
        // A 2xx whose body is JSON null also returns null, so a null result does not by itself
        // mean 401, 403 or 404.
        return await response.Content.ReadFromJsonAsync<BlockLayoutResponse>(ct).ConfigureAwait(false);
    }

    /// <summary>GET /api/v1/admin/sites/{websiteId}/pages/{pageId}/layouts — null on 401/403/404.</summary>
    public async Task<PageBlockLayoutsResponse?> GetSitePageLayoutsAsync(
        Guid websiteId, Guid pageId, CancellationToken ct = default)
    {
        using var response = await _httpClient.GetAsync(
            $"api/v1/admin/sites/{websiteId}/pages/{pageId}/layouts", ct).ConfigureAwait(false);
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden or HttpStatusCode.NotFound)
            return null;
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<PageBlockLayoutsResponse>(ct).ConfigureAwait(false);
    }

    /// <summary>GET /api/v1/admin/sites/{websiteId}/theme — null on 401/403/404.</summary>
    public async Task<SiteThemeResponse?> GetSiteThemeAsync(
        Guid websiteId, CancellationToken ct = default)
    {
        using var response = await _httpClient.GetAsync(
            $"api/v1/admin/sites/{websiteId}/theme", ct).ConfigureAwait(false);
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden or HttpStatusCode.NotFound)
            return null;
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<SiteThemeResponse>(ct).ConfigureAwait(false);
    }

    /// <summary>POST /api/v1/admin/sites/{websiteId}/edit-token — returns null on 401/403/404.</summary>
    public async Task<EditTokenResponse?> CreateSiteEditTokenAsync(
        Guid websiteId, CancellationToken ct = default)
    {
        // The token is requested with an empty POST, so the website id in the path is the only
        // input sent.
        using var response = await _httpClient.PostAsync(
            $"api/v1/admin/sites/{websiteId}/edit-token", content: null, ct).ConfigureAwait(false);
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden or HttpStatusCode.NotFound)
            return null;
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<EditTokenResponse>(ct).ConfigureAwait(false);
    }

    /// <summary>POST /api/v1/admin/orgs/{orgId}/website — null on 409 (org already has a website).</summary>
    public async Task<ProvisionSiteResponse?> ProvisionOrgWebsiteAsync(
        Guid orgId, ProvisionSiteRequest req, CancellationToken ct = default)
    {
        using var response = await _httpClient.PostAsJsonAsync(
            $"api/v1/admin/orgs/{orgId}/website", req, ct).ConfigureAwait(false);
        // Only 409 becomes null. A 401, 403 or any other failure throws, unlike the site reads
        // above.
        if (response.StatusCode is HttpStatusCode.Conflict)
            return null;
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<ProvisionSiteResponse>(ct).ConfigureAwait(false);
    }

    /// <summary>Paged form-submission inbox for a site (optional status filter).</summary>
    public async Task<PagedResult<SiteFormSubmissionDto>> GetSiteFormSubmissionsAsync(
        Guid websiteId,
        Cyvidex.Domain.Enums.SiteFormSubmissionStatus? status = null,
        int page = 0,
        int pageSize = 25,
        CancellationToken ct = default)
    {
        // With the defaults and no status, the URL ends ?page=0&pageSize=25. page and pageSize are
        // inserted without checks.
        var url = $"api/v1/admin/sites/{websiteId}/form-submissions?page={page}&pageSize={pageSize}";
        if (status.HasValue)
            url += $"&status={status.Value}";

        using var response = await _httpClient.GetAsync(url, ct).ConfigureAwait(false);
        // No status is turned into an empty page here, so 401, 403 and 404 throw like any other
        // failure. Only a null body falls back to Empty(page, pageSize).
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<PagedResult<SiteFormSubmissionDto>>(ct)
                   .ConfigureAwait(false)
               ?? PagedResult<SiteFormSubmissionDto>.Empty(page, pageSize);
    }
}
