/*
 * Wraps the platform-admin and org-admin HTTP endpoints as typed async calls: org profile, revenue
 * and signup analytics, price tiers, the Stripe and marketplace syncs, feature flags, and user,
 * org and member lists. Every method sends through the shared _http client, then turns chosen
 * status codes into a null, an empty value or a bool. Any other non-success status throws. So each
 * method's status handling is part of its contract, and changing which codes fall through changes
 * whether callers see an exception or an empty result.
 */
using System.Net;
using System.Net.Http.Json;
using Microsoft.Extensions.Logging;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Services;

public sealed partial class CyvidexApiClient : ICyvidexApiClient
{
    public async Task<OrgProfileDto?> UpdateOrgProfileAsync(
        Guid orgId,
        OrgProfileUpdateDto dto,
        CancellationToken ct = default)
    {
        // PUT with the DTO serialised as JSON. The response is disposed when the method returns,
        // so the body is read before leaving.
        using var response = await _http
            .PutAsJsonAsync($"api/v1/admin/org/{orgId}/profile", dto, ct)
            .ConfigureAwait(false);
        // 403 / 404 — caller sees null; any other failure throws.
        if (response.StatusCode is HttpStatusCode.Forbidden or HttpStatusCode.NotFound)
        {
            return null;
        }
        // Statuses other than 403 and 404 reach this line. A 401 or 500, for example, throws
        // HttpRequestException here rather than returning null.
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<OrgProfileDto>(ct).ConfigureAwait(false);
    }

    public async Task<RevenueTrendDto> GetPlatformRevenueAsync(
        int weeks = 12,
        CancellationToken ct = default)
    {
        // The weeks value goes out as a query string, so weeks = 12 produces a weeks parameter
        // with the value "12".
        var query = BuildQueryString(("weeks", weeks.ToString()));
        var response = await _http
            .GetAsync($"api/v1/platform/analytics/revenue{query}", ct)
            .ConfigureAwait(false);

        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
        {
            // Only 401 and 403 are routed to LogEmptyOnError, and its result is returned as the
            // report. Other failures throw on the next line.
            return LogEmptyOnError<RevenueTrendDto>(response, "PlatformRevenue");
        }
        response.EnsureSuccessStatusCode();

        return await response.Content
            .ReadFromJsonAsync<RevenueTrendDto>(ct)
            .ConfigureAwait(false);
    }

    public async Task<GymSignupReportDto> GetPlatformGymSignupsAsync(
        int weeks = 12,
        CancellationToken ct = default)
    {
        var query = BuildQueryString(("weeks", weeks.ToString()));
        var response = await _http
            .GetAsync($"api/v1/platform/analytics/gym-signups{query}", ct)
            .ConfigureAwait(false);

        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
        {
            return LogEmptyOnError<GymSignupReportDto>(response, "PlatformGymSignups");
        }
        response.EnsureSuccessStatusCode();

        return await response.Content
            .ReadFromJsonAsync<GymSignupReportDto>(ct)
            .ConfigureAwait(false);
    }

    public async Task<PlanAdoptionReportDto> GetPlatformPlanAdoptionAsync(
        CancellationToken ct = default)
    {
        // Takes no parameters, so unlike the revenue and signup reports no query string is built.
        var response = await _http
            .GetAsync("api/v1/platform/analytics/plan-adoption", ct)
            .ConfigureAwait(false);

        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
        {
            return LogEmptyOnError<PlanAdoptionReportDto>(response, "PlatformPlanAdoption");
        }
        response.EnsureSuccessStatusCode();

        return await response.Content
            .ReadFromJsonAsync<PlanAdoptionReportDto>(ct)
            .ConfigureAwait(false);
    }

    public async Task<IReadOnlyList<PlatformPriceTierDto>> GetPlatformPricingAsync(
        OrganizationKind? kind = null,
        bool includeInactive = false,
        CancellationToken ct = default)
    {
        // A null kind and a false includeInactive are both passed as null values, so by default
        // neither carries a real value into the query.
        var query = BuildQueryString(
            ("kind", kind?.ToString()),
            ("includeInactive", includeInactive ? "true" : null));
        // GetFromJsonAsync has no status checks of its own here, so any non-success status,
        // including 401 and 403, surfaces as an exception rather than an empty list.
        var list = await _http
            .GetFromJsonAsync<List<PlatformPriceTierDto>>($"api/v1/platform/pricing{query}", ct)
            .ConfigureAwait(false);
        // A JSON null body becomes an empty list, so callers never get null.
        return list ?? new List<PlatformPriceTierDto>();
    }

    public async Task<PlatformPriceTierDto?> CreatePlatformPriceTierAsync(
        PlatformPriceTierCreateDto dto,
        CancellationToken ct = default)
    {
        using var response = await _http
            .PostAsJsonAsync("api/v1/platform/pricing", dto, ct)
            .ConfigureAwait(false);

        // Only 401 and 403 map to null here. A validation failure such as 400 throws through
        // EnsureSuccessStatusCode.
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
        {
            return null;
        }
        response.EnsureSuccessStatusCode();

        return await response.Content
            .ReadFromJsonAsync<PlatformPriceTierDto>(ct)
            .ConfigureAwait(false);
    }

    public async Task<PlatformPriceTierDto?> UpdatePlatformPriceTierAsync(
        Guid id,
        PlatformPriceTierUpdateDto dto,
        CancellationToken ct = default)
    {
        // The PATCH is built as an explicit request message with JSON content. Both the request
        // and the response are disposed at the end of the method.
        using var request = new HttpRequestMessage(HttpMethod.Patch, $"api/v1/platform/pricing/{id}")
        {
            Content = JsonContent.Create(dto),
        };
        using var response = await _http.SendAsync(request, ct).ConfigureAwait(false);

        // Unlike the create call, a 404 for an unknown tier id also returns null, so null can mean
        // either "not allowed" or "not found".
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden or HttpStatusCode.NotFound)
        {
            return null;
        }
        response.EnsureSuccessStatusCode();

        return await response.Content
            .ReadFromJsonAsync<PlatformPriceTierDto>(ct)
            .ConfigureAwait(false);
    }

    public async Task DeletePlatformPriceTierAsync(Guid id, CancellationToken ct = default)
    {
        using var response = await _http
            .DeleteAsync($"api/v1/platform/pricing/{id}", ct)
            .ConfigureAwait(false);

        // A 404 counts as already deleted and returns quietly, so deleting the same id twice does
        // not throw.
        if (response.StatusCode == HttpStatusCode.NotFound)
        {
            return;
        }
        // 403 and 409 become typed exceptions that callers can catch separately. A 401 is not
        // among them and falls through to EnsureSuccessStatusCode.
        if (response.StatusCode == HttpStatusCode.Forbidden)
        {
            throw new UnauthorizedAccessException("PlatformAdmin role required.");
        }
        if (response.StatusCode == HttpStatusCode.Conflict)
        {
            throw new InvalidOperationException("Tier is referenced by existing subscriptions.");
        }
        response.EnsureSuccessStatusCode();
    }

    // --- Stripe pricing sync ----------------------------------------------

    public async Task<StripeSyncResultDto?> SyncStripePricingAsync(
        CancellationToken ct = default)
    {
        // Posts an empty JSON object as the body, since the sync takes no input.
        using var response = await _http
            .PostAsJsonAsync("api/v1/platform/pricing/sync-stripe", new { }, ct)
            .ConfigureAwait(false);

        // 503 — treat as "no sync happened" rather than as an error.
        if (response.StatusCode == HttpStatusCode.ServiceUnavailable)
        {
            return null;
        }
        // Only 503 is turned into null. Every other failure status throws, so callers must handle
        // both outcomes.
        response.EnsureSuccessStatusCode();

        return await response.Content
            .ReadFromJsonAsync<StripeSyncResultDto>(ct)
            .ConfigureAwait(false);
    }

    // --- Marketplace catalogue --------------------------------------------

    public async Task<IReadOnlyList<MarketplaceProductDto>> GetMarketplaceCatalogueAsync(
        CancellationToken ct = default)
    {
        // The response is disposed at the end, after the list has been read.
        using var response = await _http
            .GetAsync("api/v1/platform/marketplace/catalogue", ct)
            .ConfigureAwait(false);

        // 401 / 403 / 404: log and fall back rather than surfacing an
        // unhandled exception.
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden or HttpStatusCode.NotFound)
        {
            return LogEmptyOnError<IReadOnlyList<MarketplaceProductDto>>(
                response,
                "MarketplaceCatalogue");
        }
        response.EnsureSuccessStatusCode();

        var list = await response.Content
            .ReadFromJsonAsync<List<MarketplaceProductDto>>(ct)
            .ConfigureAwait(false);
        // A JSON null body becomes an empty list, matching the fallback used for error statuses.
        return list ?? new List<MarketplaceProductDto>();
    }

    /// <summary>
    /// Never throws for an HTTP status. Every outcome is wrapped in MarketplaceSyncOutcomeDto, with
    /// either Result set on success or FailureReason set on failure.
    /// </summary>
    public async Task<MarketplaceSyncOutcomeDto> SyncMarketplaceCatalogueAsync(
        CancellationToken ct = default)
    {
        using var response = await _http
            .PostAsJsonAsync("api/v1/platform/marketplace/catalogue/sync", new { }, ct)
            .ConfigureAwait(false);

        if (!response.IsSuccessStatusCode)
        {
            // The return value is discarded. The call is made only for its handling of the failed
            // response, and it runs before the status-specific branches below.
            LogEmptyOnError<object?>(response, "MarketplaceSync");

            // 503: the sync is not configured in this environment.
            if (response.StatusCode == HttpStatusCode.ServiceUnavailable)
            {
                return new MarketplaceSyncOutcomeDto(
                    Result: null,
                    FailureReason: MarketplaceSyncFailureReason.Unconfigured);
            }

            // 502: the body carries a reason code. Unknown or missing
            // reasons map to Unreachable.
            if (response.StatusCode == HttpStatusCode.BadGateway)
            {
                // Only the 502 branch reads the response body, to get the reason code.
                var failure = await ReadFailureReasonAsync(response, ct).ConfigureAwait(false);
                return new MarketplaceSyncOutcomeDto(
                    Result: null,
                    FailureReason: failure);
            }

            // Any other failure status, for example 401 or 500, maps to Unknown.
            return new MarketplaceSyncOutcomeDto(
                Result: null,
                FailureReason: MarketplaceSyncFailureReason.Unknown);
        }

        // On success the body becomes Result and FailureReason stays null.
        var body = await response.Content
            .ReadFromJsonAsync<MarketplaceSyncResultDto>(ct)
            .ConfigureAwait(false);
        return new MarketplaceSyncOutcomeDto(body, FailureReason: null);
    }

    /// <summary>
    /// Deserialises the 502 body and maps its reason string. "credential-rejected" maps to
    /// CredentialRejected and "entitlement-rejected" to EntitlementRejected. A null body, a null
    /// reason or any other string maps to Unknown.
    /// </summary>
    private static async Task<MarketplaceSyncFailureReason> ReadFailureReasonAsync(
        HttpResponseMessage response,
        CancellationToken ct)
    {
        var problem = await response.Content
            .ReadFromJsonAsync<MarketplaceSyncProblemBody>(ct)
            .ConfigureAwait(false);
        // The match is an exact, case-sensitive string comparison, so "Credential-Rejected" would
        // map to Unknown.
        return problem?.reason switch
        {
            "credential-rejected"
                => MarketplaceSyncFailureReason.CredentialRejected,
            "entitlement-rejected"
                => MarketplaceSyncFailureReason.EntitlementRejected,
            _ => MarketplaceSyncFailureReason.Unknown,
        };
    }

    /// <summary>
    /// Reports the outcome as a bool instead of throwing. Any non-2xx status returns false after a
    /// warning.
    /// </summary>
    public async Task<bool> UpdateMarketplaceProductAsync(
        Guid productId,
        UpdateMarketplaceProductRequest body,
        CancellationToken ct = default)
    {
        using var response = await _http
            .PutAsJsonAsync(
                $"api/v1/platform/marketplace/catalogue/{productId}",
                body,
                ct)
            .ConfigureAwait(false);

        if (response.IsSuccessStatusCode)
        {
            return true;
        }

        // The status is logged as its numeric code, for example 404, together with the product id
        // so the failing item can be identified.
        _logger.LogWarning(
            "ApiClient.UpdateMarketplaceProduct: non-success status={Status} for productId={ProductId}",
            (int)response.StatusCode, productId);
        return false;
    }

    // --- Feature flag client methods ----------------------------------------

    public async Task<IReadOnlyList<FeatureFlagDto>> GetFeatureFlagsAsync(
        CancellationToken ct = default)
    {
        // Any non-success status, not just 401 or 403, takes the fallback path below.
        var response = await _http
            .GetAsync("api/v1/platform/feature-flags", ct)
            .ConfigureAwait(false);

        if (!response.IsSuccessStatusCode)
        {
            // Uses the overload that receives an explicit fallback, an empty array cast to the
            // interface type, instead of letting the generic overload choose the value.
            return LogEmptyOnError(response, "FeatureFlags", (IReadOnlyList<FeatureFlagDto>)Array.Empty<FeatureFlagDto>());
        }

        var list = await response.Content
            .ReadFromJsonAsync<List<FeatureFlagDto>>(ct)
            .ConfigureAwait(false);
        return list ?? new List<FeatureFlagDto>();
    }

    /// <summary>
    /// The key and flag state are sent together in one request body. Success gives true, and any
    /// non-2xx status gives false with a logged warning carrying the status code and key.
    /// </summary>
    public async Task<bool> SetFeatureFlagAsync(
        string key,
        bool enabled,
        CancellationToken ct = default)
    {
        var body = new SetFeatureFlagRequest(key, enabled);
        using var response = await _http
            .PutAsJsonAsync("api/v1/platform/feature-flags", body, ct)
            .ConfigureAwait(false);

        if (response.IsSuccessStatusCode)
        {
            return true;
        }

        _logger.LogWarning(
            "ApiClient.SetFeatureFlag: non-success status={Status} for key={Key}",
            (int)response.StatusCode, key);
        return false;
    }

    public async Task<IReadOnlyList<PlatformUserDto>> GetPlatformUsersAsync(
        UserRole? role = null,
        string? search = null,
        int limit = 100,
        CancellationToken ct = default)
    {
        // A null, empty or whitespace-only search is passed as null for q, so "  " is treated the
        // same as no search. The limit is always sent, defaulting to 100.
        var query = BuildQueryString(
            ("role", role?.ToString()),
            ("q", string.IsNullOrWhiteSpace(search) ? null : search),
            ("limit", limit.ToString()));
        var response = await _http.GetAsync($"api/v1/platform/users{query}", ct)
            .ConfigureAwait(false);
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
        {
            // Returns an empty collection on 401 or 403. Other failures throw.
            return [];
        }
        response.EnsureSuccessStatusCode();

        var paged = await response.Content
            .ReadFromJsonAsync<PagedResult<PlatformUserDto>>(ct)
            .ConfigureAwait(false);

        // Unwraps only the Items of the paged response. Paging metadata is dropped, and a null
        // body or null Items yields an empty collection.
        return paged?.Items ?? [];
    }

    // --- Paged admin lists (orgs / users / members) ---

    public async Task<PagedResult<OrgMemberRowDto>> GetOrgMembersPagedAsync(
        Guid orgId,
        PagedRequest request,
        OrgRole? role = null,
        CancellationToken ct = default)
    {
        // The member list sends its sort field as "sort". The platform users list sends "sortBy"
        // and its search as "q". The query keys differ per endpoint, so they cannot be copied
        // between methods unchanged.
        var query = BuildQueryString(
            ("role", role?.ToString()),
            ("page", request.Page.ToString()),
            ("pageSize", request.PageSize.ToString()),
            ("sort", request.SortBy),
            ("direction", request.Direction.ToString()),
            ("search", request.Search));
        var response = await _http
            .GetAsync($"api/v1/orgs/{orgId}/members{query}", ct)
            .ConfigureAwait(false);
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
        {
            // The empty result carries the requested page and page size. A 401 or 403 on page 3
            // with size 25, for example, returns an empty page 3 of size 25.
            return PagedResult<OrgMemberRowDto>.Empty(request.Page, request.PageSize);
        }
        response.EnsureSuccessStatusCode();
        // A JSON null body also falls back to an empty page with the requested page and size.
        return await response.Content
                   .ReadFromJsonAsync<PagedResult<OrgMemberRowDto>>(ct)
                   .ConfigureAwait(false)
               ?? PagedResult<OrgMemberRowDto>.Empty(request.Page, request.PageSize);
    }

    public async Task<PagedResult<GymDto>> GetPlatformOrgsPagedAsync(
        PagedRequest request,
        OrganizationKind? kind = null,
        CancellationToken ct = default)
    {
        // Builds the same paging keys as the member list, plus an optional kind filter appended
        // last.
        var query = BuildQueryString(
            ("page", request.Page.ToString()),
            ("pageSize", request.PageSize.ToString()),
            ("sort", request.SortBy),
            ("direction", request.Direction.ToString()),
            ("search", request.Search),
            ("kind", kind?.ToString()));
        var response = await _http
            .GetAsync($"api/v1/platform/organisations{query}", ct)
            .ConfigureAwait(false);
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
        {
            return PagedResult<GymDto>.Empty(request.Page, request.PageSize);
        }
        response.EnsureSuccessStatusCode();
        return await response.Content
                   .ReadFromJsonAsync<PagedResult<GymDto>>(ct)
                   .ConfigureAwait(false)
               ?? PagedResult<GymDto>.Empty(request.Page, request.PageSize);
    }

    /// <summary>
    /// Paged counterpart of <see cref="GetPlatformUsersAsync"/>.
    /// </summary>
    public async Task<PagedResult<PlatformUserDto>> GetPlatformUsersPagedAsync(
        PagedRequest request,
        UserRole? role = null,
        CancellationToken ct = default)
    {
        // Calls the same users endpoint as GetPlatformUsersAsync, but sends page, pageSize, sortBy
        // and direction instead of limit. The search is passed through as given, without the
        // whitespace check the unpaged call applies.
        var query = BuildQueryString(
            ("role", role?.ToString()),
            ("page", request.Page.ToString()),
            ("pageSize", request.PageSize.ToString()),
            ("sortBy", request.SortBy),
            ("direction", request.Direction.ToString()),
            ("q", request.Search));
        var response = await _http
            .GetAsync($"api/v1/platform/users{query}", ct)
            .ConfigureAwait(false);
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
        {
            return PagedResult<PlatformUserDto>.Empty(request.Page, request.PageSize);
        }
        response.EnsureSuccessStatusCode();
        return await response.Content
                   .ReadFromJsonAsync<PagedResult<PlatformUserDto>>(ct)
                   .ConfigureAwait(false)
               ?? PagedResult<PlatformUserDto>.Empty(request.Page, request.PageSize);
    }

    public async Task<MemberAdminDetailDto?> GetAdminMemberDetailAsync(Guid userId, CancellationToken ct = default)
    {
        var response = await _http
            .GetAsync($"api/v1/admin/members/{userId}", ct)
            .ConfigureAwait(false);

        // 401, 403 and 404 all return null, so callers cannot tell a missing member from a denied
        // request. Other failures throw on the next step.
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden or HttpStatusCode.NotFound)
        {
            return null;
        }

        response.EnsureSuccessStatusCode();

        return await response.Content
            .ReadFromJsonAsync<MemberAdminDetailDto>(ct)
            .ConfigureAwait(false);
    }
}
