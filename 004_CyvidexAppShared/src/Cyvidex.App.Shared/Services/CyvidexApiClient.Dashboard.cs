/*
 * Wraps the HTTP endpoints for the caller's club events, an org's membership packages and their
 * entitlements, member package assignments, the caller's membership summary and persisted
 * dashboard layouts, all sent through the shared _httpClient field. Each method builds a relative
 * URL from its arguments, sends one request and maps the status code to a return value. Three
 * failure styles sit side by side. Most reads and creates turn any non-success into an empty list
 * or null. Calls with no result throw HttpRequestException through EnsureSuccessStatusCode. Some
 * calls absorb only chosen statuses such as 401/403 or 401/404 and throw on the rest, and the
 * dashboard methods log to _logger when they fall back.
 */
using System.Net;
using System.Net.Http.Json;
using Microsoft.Extensions.Logging;
using Cyvidex.Shared.Dtos;
using Cyvidex.Sites.Content;

namespace Cyvidex.App.Shared.Services;

/// <summary>
/// Partial - club events, membership packages, member packages, membership summary and dashboard layout.
/// </summary>
public sealed partial class CyvidexApiClient
{
    /// <summary>
    /// Returns the caller's club event registrations, optionally bounded by from and to. Both
    /// bounds are formatted with the round-trip "o" specifier, so the offset and fractional seconds
    /// reach the server unchanged. Any non-success status yields an empty array rather than an
    /// exception, so an error and a window with no events look the same to callers.
    /// </summary>
    public async Task<IReadOnlyList<MyEventRegistrationDto>> GetMyClubEventsAsync(
        DateTimeOffset? from = null,
        DateTimeOffset? to = null,
        CancellationToken ct = default)
    {
        var query = BuildQueryString(
            ("from", from?.ToString("o")),
            ("to", to?.ToString("o")));

        var r = await _httpClient.GetAsync($"api/v1/me/club-events{query}", ct).ConfigureAwait(false);
        if (!r.IsSuccessStatusCode)
            return Array.Empty<MyEventRegistrationDto>();

        // A 2xx whose JSON body is the literal null deserializes to null, which this fallback
        // turns into an empty list.
        return await r.Content.ReadFromJsonAsync<List<MyEventRegistrationDto>>(ct).ConfigureAwait(false)
               ?? new List<MyEventRegistrationDto>();
    }

    /// <summary>
    /// Lists the org's membership packages. A failure status gives an empty array and a null body
    /// gives an empty list, so callers never receive null.
    /// </summary>
    public async Task<IReadOnlyList<MembershipPackageDto>> GetMembershipPackagesAsync(
        Guid orgId,
        CancellationToken ct = default)
    {
        var r = await _httpClient.GetAsync($"api/v1/orgs/{orgId}/appointments/packages", ct).ConfigureAwait(false);
        if (!r.IsSuccessStatusCode)
            return Array.Empty<MembershipPackageDto>();

        return await r.Content.ReadFromJsonAsync<List<MembershipPackageDto>>(ct).ConfigureAwait(false)
               ?? new List<MembershipPackageDto>();
    }

    /// <summary>
    /// Posts the new package as JSON and returns the server's copy of it. Any non-success status
    /// returns null, so a rejected request and a server error both surface as null.
    /// </summary>
    public async Task<MembershipPackageDto?> CreateMembershipPackageAsync(
        Guid orgId,
        MembershipPackageCreateDto dto,
        CancellationToken ct = default)
    {
        var r = await _httpClient.PostAsJsonAsync($"api/v1/orgs/{orgId}/appointments/packages", dto, ct)
            .ConfigureAwait(false);
        if (!r.IsSuccessStatusCode)
            return null;

        return await r.Content.ReadFromJsonAsync<MembershipPackageDto>(ct).ConfigureAwait(false);
    }

    /// <summary>
    /// Sends a PATCH with the update DTO to the package's own URL. As with create, any non-success
    /// status returns null instead of throwing.
    /// </summary>
    public async Task<MembershipPackageDto?> UpdateMembershipPackageAsync(
        Guid orgId,
        Guid packageId,
        MembershipPackageUpdateDto dto,
        CancellationToken ct = default)
    {
        var r = await _httpClient.PatchAsJsonAsync(
                $"api/v1/orgs/{orgId}/appointments/packages/{packageId}", dto, ct)
            .ConfigureAwait(false);
        if (!r.IsSuccessStatusCode)
            return null;

        return await r.Content.ReadFromJsonAsync<MembershipPackageDto>(ct).ConfigureAwait(false);
    }

    /// <summary>
    /// Unlike the package reads and writes above, deletion throws HttpRequestException from
    /// EnsureSuccessStatusCode on any non-success status, and returns nothing on success.
    /// </summary>
    public async Task DeleteMembershipPackageAsync(Guid orgId, Guid packageId, CancellationToken ct = default)
    {
        using var r = await _httpClient.DeleteAsync(
                $"api/v1/orgs/{orgId}/appointments/packages/{packageId}", ct)
            .ConfigureAwait(false);
        r.EnsureSuccessStatusCode();
    }

    /// <summary>
    /// Reads the entitlements attached to one package. A failure status gives an empty array and a
    /// null body an empty list.
    /// </summary>
    public async Task<IReadOnlyList<PackageEntitlementDto>> GetPackageEntitlementsAsync(
        Guid orgId,
        Guid packageId,
        CancellationToken ct = default)
    {
        var r = await _httpClient.GetAsync(
            $"api/v1/orgs/{orgId}/appointments/packages/{packageId}/entitlements", ct).ConfigureAwait(false);
        return r.IsSuccessStatusCode
            ? await r.Content.ReadFromJsonAsync<List<PackageEntitlementDto>>(ct).ConfigureAwait(false)
                  ?? new List<PackageEntitlementDto>()
            : Array.Empty<PackageEntitlementDto>();
    }

    /// <summary>
    /// Sends the whole entitlement list as a single PUT body, and an empty list is sent as-is. Any
    /// non-success status throws.
    /// </summary>
    public async Task SetPackageEntitlementsAsync(
        Guid orgId,
        Guid packageId,
        IReadOnlyList<PackageEntitlementDto> entitlements,
        CancellationToken ct = default)
    {
        using var r = await _httpClient.PutAsJsonAsync(
            $"api/v1/orgs/{orgId}/appointments/packages/{packageId}/entitlements", entitlements, ct)
            .ConfigureAwait(false);
        r.EnsureSuccessStatusCode();
    }

    public async Task<PagedResult<MemberPackageDto>> GetMemberPackagesPagedAsync(
        Guid orgId,
        PagedRequest request,
        Guid? userId = null,
        CancellationToken ct = default)
    {
        // Every field of request goes into the query string, with Direction sent in its ToString
        // form. Page and PageSize are also used to build the empty result below, so callers always
        // get a page object rather than null.
        var qs = BuildQueryString(
            ("userId", userId?.ToString()),
            ("page", request.Page.ToString()),
            ("pageSize", request.PageSize.ToString()),
            ("sortBy", request.SortBy),
            ("direction", request.Direction.ToString()),
            ("search", request.Search));

        var response = await _httpClient
            .GetAsync($"api/v1/orgs/{orgId}/appointments/member-packages{qs}", ct)
            .ConfigureAwait(false);

        // Only 401 and 403 become an empty page. Any other failure status reaches
        // EnsureSuccessStatusCode and throws.
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
            return PagedResult<MemberPackageDto>.Empty(request.Page, request.PageSize);

        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<PagedResult<MemberPackageDto>>(ct)
                   .ConfigureAwait(false)
               ?? PagedResult<MemberPackageDto>.Empty(request.Page, request.PageSize);
    }

    /// <summary>
    /// Assigns a package to a member by POSTing the DTO. Any non-success status returns null.
    /// </summary>
    public async Task<MemberPackageDto?> AssignMemberPackageAsync(
        Guid orgId,
        AssignMemberPackageDto dto,
        CancellationToken ct = default)
    {
        var r = await _httpClient.PostAsJsonAsync(
                $"api/v1/orgs/{orgId}/appointments/member-packages", dto, ct)
            .ConfigureAwait(false);
        if (!r.IsSuccessStatusCode)
            return null;

        return await r.Content.ReadFromJsonAsync<MemberPackageDto>(ct).ConfigureAwait(false);
    }

    public async Task CancelMemberPackageAsync(
        Guid orgId,
        Guid memberPackageId,
        CancellationToken ct = default)
    {
        // Cancellation is a POST with no body to the cancel sub-resource rather than a DELETE. Any
        // non-success status throws.
        using var r = await _httpClient
            .PostAsync($"api/v1/orgs/{orgId}/appointments/member-packages/{memberPackageId}/cancel", null, ct)
            .ConfigureAwait(false);
        r.EnsureSuccessStatusCode();
    }

    public async Task<MembershipSummaryDto?> GetMyMembershipAsync(
        Guid orgId,
        CancellationToken ct = default)
    {
        // The org is picked by the orgId query parameter on the caller's own me route. Any
        // non-success status returns null.
        var r = await _httpClient.GetAsync(
                $"api/v1/me/membership?orgId={orgId}", ct)
            .ConfigureAwait(false);
        if (!r.IsSuccessStatusCode)
            return null;

        return await r.Content.ReadFromJsonAsync<MembershipSummaryDto>(ct).ConfigureAwait(false);
    }

    // ------------------------------------------------------------------
    // Dashboards — persisted member/org dash layout
    // ------------------------------------------------------------------

    public async Task<DashboardLayoutDto?> GetDashboardLayoutAsync(
        string scope = "member",
        string breakpoint = "lg",
        CancellationToken ct = default)
    {
        // The breakpoint travels upstream so the API serves the layout
        // stored for the viewer's width class.
        using var r = await _httpClient.GetAsync(
            $"api/v1/me/dashboard?scope={Uri.EscapeDataString(scope)}&breakpoint={Uri.EscapeDataString(breakpoint)}",
            ct).ConfigureAwait(false);
        // Only 401 and 404 become null, logged at Information with the numeric status. For
        // example, a 500 skips this branch, and EnsureSuccessStatusCode then throws.
        if (r.StatusCode == HttpStatusCode.Unauthorized || r.StatusCode == HttpStatusCode.NotFound)
        {
            _logger.LogInformation("Dashboard.Api.Load: {Status} -> null", (int)r.StatusCode);
            return null;
        }
        r.EnsureSuccessStatusCode();
        return await r.Content.ReadFromJsonAsync<DashboardLayoutDto>(ct).ConfigureAwait(false);
    }

    /// <summary>PUT - replaces the persisted layout; returns null on 401/404 for graceful local fallback.</summary>
    public async Task<DashboardLayoutDto?> SaveDashboardLayoutAsync(
        string scope,
        IReadOnlyList<DashboardItemDto> items,
        string breakpoint = "lg",
        CancellationToken ct = default)
    {
        // The anonymous body serializes with the properties scope, breakpointKey and items. The
        // breakpoint is therefore named breakpointKey here, while the load call passes it as the
        // breakpoint query parameter.
        using var r = await _httpClient.PutAsJsonAsync(
            "api/v1/me/dashboard",
            new
            {
                scope,
                breakpointKey = breakpoint,
                items
            }, ct).ConfigureAwait(false);
        // This fallback logs at Warning, whereas load logs at Information. Statuses other than 401
        // and 404 still throw below.
        if (r.StatusCode == HttpStatusCode.Unauthorized || r.StatusCode == HttpStatusCode.NotFound)
        {
            _logger.LogWarning("Dashboard.Api.Save: {Status}", (int)r.StatusCode);
            return null;
        }
        r.EnsureSuccessStatusCode();
        return await r.Content.ReadFromJsonAsync<DashboardLayoutDto>(ct).ConfigureAwait(false);
    }

    public async Task ResetDashboardLayoutAsync(string scope = "member", CancellationToken ct = default)
    {
        using var r = await _httpClient.PostAsync(
            $"api/v1/me/dashboard/reset?scope={Uri.EscapeDataString(scope)}", content: null, ct).ConfigureAwait(false);
        // Treats 204, 401 and 404 as done. For any other status EnsureSuccessStatusCode decides,
        // so a 200 also passes quietly while a 500, for example, throws.
        if (r.StatusCode != HttpStatusCode.NoContent && r.StatusCode != HttpStatusCode.Unauthorized
            && r.StatusCode != HttpStatusCode.NotFound)
            r.EnsureSuccessStatusCode();
    }

    /// <summary>Customise catalog for the scope.</summary>
    public async Task<IReadOnlyList<WidgetCatalogEntryDto>> GetDashboardCatalogAsync(
        string scope = "member",
        CancellationToken ct = default)
    {
        using var r = await _httpClient.GetAsync(
            $"api/v1/me/dashboard/catalog?scope={Uri.EscapeDataString(scope)}", ct).ConfigureAwait(false);
        // Unlike layout load, every non-success status here falls back to an empty catalog after
        // an Information log, so no status code causes a throw.
        if (!r.IsSuccessStatusCode)
        {
            _logger.LogInformation("Dashboard.Api.Catalog: {Status} -> []", (int)r.StatusCode);
            return Array.Empty<WidgetCatalogEntryDto>();
        }
        // The body is read straight into IReadOnlyList, and a null body falls back to the same
        // empty array.
        return await r.Content.ReadFromJsonAsync<IReadOnlyList<WidgetCatalogEntryDto>>(ct).ConfigureAwait(false)
               ?? Array.Empty<WidgetCatalogEntryDto>();
    }
}
