/*
 * Wraps the server's audit-log, support-ticket, analytics and notification endpoints as typed
 * async calls on the shared `_http` client. Each method builds a relative path, often with a query
 * string from `BuildQueryString`, and sends one request. It maps chosen status codes to a fallback
 * value (an empty list, an empty page, null or false) and lets `EnsureSuccessStatusCode` throw
 * `HttpRequestException` for other failures. All but the escalation call then deserialize the JSON
 * body. The handler methods choose between the `platform` and `admin` route prefixes with a
 * boolean; the methods keep no state of their own besides using `_http`.
 */
using System.Net;
using System.Net.Http.Json;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Services;

public sealed partial class CyvidexApiClient : ICyvidexApiClient
{
    /// <summary>
    /// Sends `days` (30 by default) and the optional gym id along with the request's page, page
    /// size, sort field, direction and search text, and returns one page of audit entries.
    /// </summary>
    public async Task<PagedResult<AuditLogEntryDto>> GetAuditLogPagedAsync(
        PagedRequest request,
        Guid? gymId = null,
        int days = 30,
        CancellationToken ct = default)
    {
        var q = BuildQueryString(
            ("gymId", gymId?.ToString()),
            ("days", days.ToString()),
            ("page", request.Page.ToString()),
            ("pageSize", request.PageSize.ToString()),
            ("sortBy", request.SortBy),
            ("direction", request.Direction.ToString()),
            ("search", request.Search));

        using var response = await _http.GetAsync("api/v1/admin/audit-log" + q, ct).ConfigureAwait(false);

        // A 401 or 403 yields an empty page carrying the requested page number and size, not an
        // exception.
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
        {
            return PagedResult<AuditLogEntryDto>.Empty(request.Page, request.PageSize);
        }

        response.EnsureSuccessStatusCode();
        // A body of JSON null deserializes to null and also falls back to the empty page; a body
        // that is not valid JSON throws instead.
        return await response.Content.ReadFromJsonAsync<PagedResult<AuditLogEntryDto>>(ct).ConfigureAwait(false)
               ?? PagedResult<AuditLogEntryDto>.Empty(request.Page, request.PageSize);
    }

    /// <summary>
    /// Admin listing of tickets, optionally filtered by gym and status, with `limit` sent as 100
    /// unless given.
    /// </summary>
    public async Task<IReadOnlyList<SupportTicketDto>> GetSupportTicketsAsync(
        Guid? gymId = null,
        SupportTicketStatus? status = null,
        int limit = 100,
        CancellationToken ct = default)
    {
        // The status enum goes out as its integer value, so a member whose value is 2 becomes
        // status=2; server and client must agree on the enum's numbering, not its names.
        var q = BuildQueryString(
            ("gymId", gymId?.ToString()),
            ("status", status.HasValue ? ((int)status.Value).ToString() : null),
            ("limit", limit.ToString()));

        using var response = await _http.GetAsync("api/v1/admin/support-tickets" + q, ct).ConfigureAwait(false);

        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
        {
            // An empty collection expression, so a denied caller sees no tickets rather than an
            // error.
            return [];
        }

        response.EnsureSuccessStatusCode();

        return await response.Content.ReadFromJsonAsync<List<SupportTicketDto>>(ct).ConfigureAwait(false)
               ?? new List<SupportTicketDto>();
    }

    public async Task<SupportTicketDto?> CreateSupportTicketAsync(
        SupportTicketCreateDto dto,
        CancellationToken ct = default)
    {
        using var response = await _http.PostAsJsonAsync("api/v1/me/support-tickets", dto, ct).ConfigureAwait(false);

        // Only 401 becomes null here; a 403 falls through to `EnsureSuccessStatusCode` and throws,
        // unlike most methods in this class.
        if (response.StatusCode == HttpStatusCode.Unauthorized)
        {
            return null;
        }

        response.EnsureSuccessStatusCode();

        // Returns the created ticket as the server sends it back, or null if the body is JSON
        // null.
        return await response.Content.ReadFromJsonAsync<SupportTicketDto>(ct).ConfigureAwait(false);
    }

    public async Task<SupportTicketDto?> UpdateSupportTicketAsync(
        Guid id,
        SupportTicketUpdateDto dto,
        CancellationToken ct = default)
    {
        var q = $"api/v1/admin/support-tickets/{id}";
        // The PATCH request is built by hand with the dto serialized as JSON content; both this
        // message and the response are disposed when the method ends.
        using var request = new HttpRequestMessage(HttpMethod.Patch, q)
        {
            Content = JsonContent.Create(dto)
        };

        using var response = await _http.SendAsync(request, ct).ConfigureAwait(false);

        // 404 is not in this list, so a missing ticket throws from `EnsureSuccessStatusCode`,
        // whereas `UpdateHandlerTicketAsync` returns null for it.
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
        {
            return null;
        }

        // The 409 check must come before `EnsureSuccessStatusCode`, which would otherwise raise a
        // generic `HttpRequestException`. Throwing `InvalidOperationException` gives callers a
        // distinct type for a concurrency conflict.
        if (response.StatusCode == HttpStatusCode.Conflict)
        {
            throw new InvalidOperationException("Concurrency conflict — refresh and retry.");
        }

        response.EnsureSuccessStatusCode();

        return await response.Content.ReadFromJsonAsync<SupportTicketDto>(ct).ConfigureAwait(false);
    }

    /// <summary>The signed-in member's own tickets.</summary>
    public async Task<IReadOnlyList<SupportTicketDto>> GetMySupportTicketsAsync(CancellationToken ct = default)
    {
        using var response = await _http.GetAsync("api/v1/me/support-tickets", ct).ConfigureAwait(false);

        // Any non-success status, 5xx included, yields an empty list; no HTTP error status reaches
        // the caller as an exception.
        if (!response.IsSuccessStatusCode)
        {
            return [];
        }

        return await response.Content.ReadFromJsonAsync<List<SupportTicketDto>>(ct).ConfigureAwait(false)
               ?? new List<SupportTicketDto>();
    }

    /// <summary>One of the caller's own tickets with its thread.</summary>
    public async Task<SupportTicketDetailDto?> GetMyTicketDetailAsync(Guid id,
        CancellationToken ct = default)
    {
        using var response = await _http.GetAsync($"api/v1/me/support-tickets/{id}", ct).ConfigureAwait(false);

        // 404 is grouped with 401 and 403, so a missing ticket and a denied one both come back as
        // null.
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden or HttpStatusCode.NotFound)
        {
            return null;
        }

        response.EnsureSuccessStatusCode();

        return await response.Content.ReadFromJsonAsync<SupportTicketDetailDto>(ct).ConfigureAwait(false);
    }

    /// <summary>Reply on the caller's own ticket.</summary>
    public async Task<SupportTicketMessageDto?> PostMyTicketMessageAsync(Guid id,
        TicketMessageCreateDto dto,
        CancellationToken ct = default)
    {
        // Posts the reply to the ticket's messages sub-route and returns the stored message as the
        // server sends it.
        using var response = await _http.PostAsJsonAsync($"api/v1/me/support-tickets/{id}/messages", dto, ct).ConfigureAwait(false);

        // Same null mapping as `GetMyTicketDetailAsync`; other failures throw.
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden or HttpStatusCode.NotFound)
        {
            return null;
        }

        response.EnsureSuccessStatusCode();

        return await response.Content.ReadFromJsonAsync<SupportTicketMessageDto>(ct).ConfigureAwait(false);
    }

    /// <summary>
    /// Hits the same admin endpoint as `GetSupportTicketsAsync`, but the gym id is required and no
    /// limit is sent.
    /// </summary>
    public async Task<IReadOnlyList<SupportTicketDto>> GetOrgSupportTicketsAsync(Guid gymId,
        SupportTicketStatus? status = null, CancellationToken ct = default)
    {
        var q = BuildQueryString(
            ("gymId", gymId.ToString()),
            ("status", status.HasValue ? ((int)status.Value).ToString() : null));

        using var response = await _http.GetAsync("api/v1/admin/support-tickets" + q, ct).ConfigureAwait(false);

        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
        {
            return [];
        }

        response.EnsureSuccessStatusCode();

        return await response.Content.ReadFromJsonAsync<List<SupportTicketDto>>(ct).ConfigureAwait(false)
               ?? new List<SupportTicketDto>();
    }

    /// <summary>
    /// The platform route answers with a paged envelope even here, and only its items are handed
    /// back.
    /// </summary>
    public async Task<IReadOnlyList<SupportTicketDto>> GetPlatformSupportTicketsAsync(
        SupportTicketStatus? status = null, CancellationToken ct = default)
    {
        // No page or pageSize is sent, so the list holds just the single page the server returns;
        // `GetPlatformSupportTicketsPagedAsync` reaches further pages.
        var q = BuildQueryString(("status", status.HasValue ? ((int)status.Value).ToString() : null));

        using var response = await _http.GetAsync("api/v1/platform/support-tickets" + q, ct).ConfigureAwait(false);

        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
        {
            return [];
        }

        response.EnsureSuccessStatusCode();

        // Platform list is paged; only its items are returned.
        var page = await response.Content.ReadFromJsonAsync<PagedResult<SupportTicketDto>>(ct).ConfigureAwait(false);
        // A null page and null `Items` both collapse to an empty list.
        return page?.Items ?? [];
    }

    /// <summary>
    /// Paged platform listing; takes the same parameters as the audit-log call except the gym id
    /// and `days`.
    /// </summary>
    public async Task<PagedResult<SupportTicketDto>> GetPlatformSupportTicketsPagedAsync(
        PagedRequest request,
        SupportTicketStatus? status = null,
        CancellationToken ct = default)
    {
        var q = BuildQueryString(
            ("status", status.HasValue ? ((int)status.Value).ToString() : null),
            ("page", request.Page.ToString()),
            ("pageSize", request.PageSize.ToString()),
            ("sortBy", request.SortBy),
            ("direction", request.Direction.ToString()),
            ("search", request.Search));

        using var response = await _http.GetAsync("api/v1/platform/support-tickets" + q, ct).ConfigureAwait(false);

        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
        {
            return PagedResult<SupportTicketDto>.Empty(request.Page, request.PageSize);
        }

        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<PagedResult<SupportTicketDto>>(ct).ConfigureAwait(false)
               ?? PagedResult<SupportTicketDto>.Empty(request.Page, request.PageSize);
    }

    /// <summary>
    /// Reads a ticket with the handler (platform/admin) detail projection.
    /// </summary>
    public async Task<SupportTicketDetailDto?> GetHandlerTicketDetailAsync(bool platform, Guid id,
        CancellationToken ct = default)
    {
        // The flag picks the route prefix: with `platform` true and id x the path is
        // api/v1/platform/support-tickets/x; with false it is api/v1/admin/support-tickets/x.
        var area = platform ? "platform" : "admin";
        using var response = await _http.GetAsync($"api/v1/{area}/support-tickets/{id}", ct)
            .ConfigureAwait(false);

        // Denied, forbidden and unknown tickets all read as null; anything else that fails throws.
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden or HttpStatusCode.NotFound)
        {
            return null;
        }

        response.EnsureSuccessStatusCode();

        return await response.Content.ReadFromJsonAsync<SupportTicketDetailDto>(ct).ConfigureAwait(false);
    }

    /// <summary>Append a message as the platform/admin handler.</summary>
    public async Task<SupportTicketMessageDto?> PostHandlerTicketMessageAsync(bool platform, Guid id,
        TicketMessageCreateDto dto, CancellationToken ct = default)
    {
        // Same prefix choice as `GetHandlerTicketDetailAsync`, then posts to the ticket's messages
        // sub-route.
        var area = platform ? "platform" : "admin";
        using var response = await _http.PostAsJsonAsync($"api/v1/{area}/support-tickets/{id}/messages", dto, ct)
            .ConfigureAwait(false);

        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden or HttpStatusCode.NotFound)
        {
            return null;
        }

        response.EnsureSuccessStatusCode();

        return await response.Content.ReadFromJsonAsync<SupportTicketMessageDto>(ct).ConfigureAwait(false);
    }

    /// <summary>Assign / triage a ticket on the platform/admin surface (concurrency-guarded).</summary>
    public async Task<SupportTicketDto?> UpdateHandlerTicketAsync(bool platform, Guid id,
        SupportTicketUpdateDto dto, CancellationToken ct = default)
    {
        // Same prefix choice; unlike `UpdateSupportTicketAsync`, a 404 here returns null rather
        // than throwing.
        var area = platform ? "platform" : "admin";
        using var request = new HttpRequestMessage(HttpMethod.Patch, $"api/v1/{area}/support-tickets/{id}")
        {
            Content = JsonContent.Create(dto)
        };

        using var response = await _http.SendAsync(request, ct).ConfigureAwait(false);

        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden or HttpStatusCode.NotFound)
        {
            return null;
        }

        // Checked after the null mapping and before `EnsureSuccessStatusCode`, so a 409 always
        // surfaces as `InvalidOperationException`.
        if (response.StatusCode == HttpStatusCode.Conflict)
        {
            throw new InvalidOperationException("Concurrency conflict — refresh and retry.");
        }

        response.EnsureSuccessStatusCode();

        return await response.Content.ReadFromJsonAsync<SupportTicketDto>(ct).ConfigureAwait(false);
    }

    // ===== Analytics =====

    public async Task<RevenueTrendDto?> GetAdminRevenueAsync(
        Guid? gymId = null,
        int weeks = 12,
        CancellationToken ct = default)
    {
        // `weeks` defaults to 12 and is sent as given; `gymId` is passed as null when not
        // supplied.
        var q = BuildQueryString(
            ("gymId", gymId?.ToString()),
            ("weeks", weeks.ToString()));

        using var response = await _http.GetAsync("api/v1/admin/analytics/revenue" + q, ct).ConfigureAwait(false);

        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
        {
            // `LogEmptyOnError` receives the response and a label for the report; whatever it
            // returns stands in for the report on 401 and 403.
            return LogEmptyOnError<RevenueTrendDto>(response, "AdminRevenue");
        }

        response.EnsureSuccessStatusCode();
        // Other failures throw; a JSON null body returns null.
        return await response.Content.ReadFromJsonAsync<RevenueTrendDto>(ct).ConfigureAwait(false);
    }

    public async Task<RetentionReportDto?> GetAdminRetentionAsync(
        Guid? gymId = null,
        int weeks = 12,
        CancellationToken ct = default)
    {
        // Same query shape as the revenue call, aimed at the member-retention report.
        var q = BuildQueryString(
            ("gymId", gymId?.ToString()),
            ("weeks", weeks.ToString()));

        using var response = await _http.GetAsync("api/v1/admin/analytics/member-retention" + q, ct).ConfigureAwait(false);

        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
        {
            // Same 401/403 handling as the revenue call, with its own label.
            return LogEmptyOnError<RetentionReportDto>(response, "AdminRetention");
        }

        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<RetentionReportDto>(ct).ConfigureAwait(false);
    }

    public async Task<PlanAdoptionReportDto?> GetAdminPlanAdoptionAsync(
        Guid? gymId = null,
        CancellationToken ct = default)
    {
        // Only the optional gym id is sent for plan adoption.
        var q = BuildQueryString(
            ("gymId", gymId?.ToString()));

        using var response = await _http.GetAsync("api/v1/admin/analytics/plan-adoption" + q, ct).ConfigureAwait(false);

        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
        {
            return LogEmptyOnError<PlanAdoptionReportDto>(response, "AdminPlanAdoption");
        }

        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<PlanAdoptionReportDto>(ct).ConfigureAwait(false);
    }

    public async Task<AdminOrgsSummaryDto?> GetAdminOrgsSummaryAsync(CancellationToken ct = default)
    {
        // No query parameters; the summary route takes none here.
        using var response = await _http.GetAsync("api/v1/admin/orgs/summary", ct).ConfigureAwait(false);

        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
        {
            // Same 401/403 handling through `LogEmptyOnError`, labelled for the summary.
            return LogEmptyOnError<AdminOrgsSummaryDto>(response, "AdminOrgsSummary");
        }

        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<AdminOrgsSummaryDto>(ct).ConfigureAwait(false);
    }

    public async Task<OrgProfileDto?> GetOrgProfileAsync(Guid orgId, CancellationToken ct = default)
    {
        // The path uses the singular org segment with the org id embedded.
        using var response = await _http.GetAsync($"api/v1/admin/org/{orgId}/profile", ct).ConfigureAwait(false);
        // Unlike the analytics calls, this returns plain null on 401, 403 and 404 without going
        // through `LogEmptyOnError`.
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden or HttpStatusCode.NotFound)
        {
            return null;
        }

        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<OrgProfileDto>(ct).ConfigureAwait(false);
    }

    // ===== Notifications =====

    public async Task<IReadOnlyList<NotificationDto>> GetNotificationsAsync(CancellationToken ct = default)
    {
        // Reads the caller's notifications; 401 and 403 give an empty list, and other failures
        // throw.
        using var response = await _http.GetAsync("api/v1/me/notifications", ct).ConfigureAwait(false);

        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
        {
            return [];
        }

        response.EnsureSuccessStatusCode();

        return await response.Content.ReadFromJsonAsync<List<NotificationDto>>(ct).ConfigureAwait(false)
               ?? new List<NotificationDto>();
    }

    /// <summary>
    /// Escalates a ticket through the admin surface; true when the server accepts it.
    /// </summary>
    public async Task<bool> EscalateSupportTicketAsync(Guid id,
        TicketEscalateDto dto, CancellationToken ct = default)
    {
        // Base path of the ticket, extended with /escalate for the post below.
        var q = $"api/v1/admin/support-tickets/{id}";

        using var response = await _http.PostAsJsonAsync($"{q}/escalate", dto, ct).ConfigureAwait(false);

        // Only 204 counts as accepted.
        if (response.StatusCode == HttpStatusCode.NoContent)
        {
            return true;
        }

        // These four statuses mean the escalation was refused and return false without throwing.
        if (response.StatusCode is HttpStatusCode.BadRequest or HttpStatusCode.Unauthorized
            or HttpStatusCode.Forbidden or HttpStatusCode.NotFound)
        {
            return false;
        }

        // Other non-success statuses throw here; any other 2xx status, such as 200, passes the
        // check and still returns false.
        response.EnsureSuccessStatusCode();
        return false;
    }
}
