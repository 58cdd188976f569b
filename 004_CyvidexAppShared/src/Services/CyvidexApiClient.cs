/*
 * Exposes the server's access-control, day-pass and "my access" HTTP endpoints as typed async
 * methods, all sent through the class's shared `_http` client. Each method builds a relative URL,
 * sends the request and turns selected status codes into null, an empty list or false. It lets
 * `EnsureSuccessStatusCode` throw on every other failure, then reads the JSON body. The methods
 * share no state beyond `_http`, so they can be called in any order. Admin routes carry the
 * organization as an `organizationId` query value, member routes carry it as a path segment, and
 * "me" routes may carry no organization at all.
 */
using System.Net.Http.Json;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Services;

public sealed partial class CyvidexApiClient : ICyvidexApiClient
{
    // ---- Access control ----

    public async Task<AccessControlOverviewDto?> GetAccessControlOverviewAsync(Guid orgId, CancellationToken ct = default)
    {
        var response = await _http.GetAsync($"api/v1/access-control/overview?organizationId={orgId}", ct).ConfigureAwait(false);
        // Unauthorized, Forbidden and NotFound all become null, so a caller cannot tell "no
        // access" from "no such organization". Any other non-success status throws
        // `HttpRequestException`.
        if (response.StatusCode is System.Net.HttpStatusCode.Unauthorized or System.Net.HttpStatusCode.Forbidden or System.Net.HttpStatusCode.NotFound)
            return null;
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<AccessControlOverviewDto>(ct).ConfigureAwait(false);
    }

    /// <summary>
    /// Only 401 and 403 map to null here, so a 404 throws, unlike the overview read above.
    /// </summary>
    public async Task<ConnectorRegistrationDto?> RegisterAccessConnectorAsync(
        Guid orgId, RegisterConnectorRequest body, CancellationToken ct = default)
    {
        // `PostAsJsonAsync` serializes `body` as the JSON request body. The `using` disposes the
        // response once it has been read.
        using var response = await _http.PostAsJsonAsync($"api/v1/access-control/connectors?organizationId={orgId}", body, ct).ConfigureAwait(false);
        if (response.StatusCode is System.Net.HttpStatusCode.Unauthorized or System.Net.HttpStatusCode.Forbidden)
            return null;
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<ConnectorRegistrationDto>(ct).ConfigureAwait(false);
    }

    /// <summary>
    /// Sends an empty POST and returns nothing. Every non-success status, including 401 and 403,
    /// throws.
    /// </summary>
    public async Task RevokeAccessConnectorAsync(Guid orgId, Guid connectorId, CancellationToken ct = default)
    {
        using var response = await _http.PostAsync($"api/v1/access-control/connectors/{connectorId}/revoke?organizationId={orgId}", content: null, ct).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
    }

    public async Task<RecentCardsResultDto?> GetRecentCardsAsync(
        Guid orgId, Guid connectorId, string deviceId, CancellationToken ct = default)
    {
        // `deviceId` is escaped with `Uri.EscapeDataString` because it is free text. For example,
        // "door 1&x" becomes "door%201%26x", so it cannot add query parameters. Guids need no
        // escaping.
        var response = await _http.GetAsync(
            $"api/v1/access-control/connectors/{connectorId}/recent-cards?deviceId={Uri.EscapeDataString(deviceId)}&organizationId={orgId}", ct).ConfigureAwait(false);
        if (response.StatusCode is System.Net.HttpStatusCode.Unauthorized or System.Net.HttpStatusCode.Forbidden or System.Net.HttpStatusCode.NotFound)
            return null;
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<RecentCardsResultDto>(ct).ConfigureAwait(false);
    }

    public async Task<List<AccessMemberDto>?> GetAccessMembersAsync(Guid orgId, CancellationToken ct = default)
    {
        var response = await _http.GetAsync($"api/v1/access-control/members?organizationId={orgId}", ct).ConfigureAwait(false);
        if (response.StatusCode is System.Net.HttpStatusCode.Unauthorized or System.Net.HttpStatusCode.Forbidden)
            return null;
        response.EnsureSuccessStatusCode();
        // A success response whose body is the JSON literal null also yields null, the same result
        // a 401 or 403 gives.
        return await response.Content.ReadFromJsonAsync<List<AccessMemberDto>>(ct).ConfigureAwait(false);
    }

    public async Task<AccessCredentialDto?> EnrollAccessCredentialAsync(
        Guid orgId, EnrollCredentialRequest body, CancellationToken ct = default)
    {
        // Same pattern as connector registration: 401 or 403 gives null, any other failure throws.
        using var response = await _http.PostAsJsonAsync($"api/v1/access-control/credentials?organizationId={orgId}", body, ct).ConfigureAwait(false);
        if (response.StatusCode is System.Net.HttpStatusCode.Unauthorized or System.Net.HttpStatusCode.Forbidden)
            return null;
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<AccessCredentialDto>(ct).ConfigureAwait(false);
    }

    public async Task RevokeAccessCredentialAsync(Guid orgId, Guid credentialId, CancellationToken ct = default)
    {
        // Revoking and marking lost use separate endpoints. Both return nothing on success and
        // throw on any failure.
        using var response = await _http.PostAsync($"api/v1/access-control/credentials/{credentialId}/revoke?organizationId={orgId}", content: null, ct).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
    }

    public async Task MarkAccessCredentialLostAsync(Guid orgId, Guid credentialId, CancellationToken ct = default)
    {
        using var response = await _http.PostAsync($"api/v1/access-control/credentials/{credentialId}/mark-lost?organizationId={orgId}", content: null, ct).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
    }

    public async Task<List<AccessEventLogDto>?> GetAccessEventsAsync(
        Guid orgId,
        Cyvidex.Domain.Enums.AccessResult? result = null,
        int take = 100,
        CancellationToken ct = default)
    {
        // The query is built step by step. `result` is added only when given, as the enum member's
        // name, since interpolation formats enums by name.
        var url = $"api/v1/access-control/events?organizationId={orgId}";
        if (result is not null) url += $"&result={result}";
        // `take` is always sent, 100 by default. It is not range-checked here, so zero or negative
        // values go to the server as they are.
        url += $"&take={take}";

        var response = await _http.GetAsync(url, ct).ConfigureAwait(false);
        if (response.StatusCode is System.Net.HttpStatusCode.Unauthorized or System.Net.HttpStatusCode.Forbidden)
            return null;
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<List<AccessEventLogDto>>(ct).ConfigureAwait(false);
    }

    // ---- Day passes ----

    public async Task<IReadOnlyList<DayPassOptionDto>> GetDayPassOptionsAsync(Guid orgId, CancellationToken ct = default)
    {
        var response = await _http
            .GetAsync($"api/v1/access-control/day-pass-options?organizationId={orgId}", ct)
            .ConfigureAwait(false);
        // This method returns an empty array instead of null on 401, 403 or 404, so callers can
        // enumerate the result without a null check.
        if (response.StatusCode is System.Net.HttpStatusCode.Unauthorized or System.Net.HttpStatusCode.Forbidden or System.Net.HttpStatusCode.NotFound)
            return Array.Empty<DayPassOptionDto>();
        response.EnsureSuccessStatusCode();
        // A JSON null body also falls back to the empty array, so the method never returns null.
        return await response.Content.ReadFromJsonAsync<IReadOnlyList<DayPassOptionDto>>(ct).ConfigureAwait(false)
               ?? (IReadOnlyList<DayPassOptionDto>)Array.Empty<DayPassOptionDto>();
    }

    public async Task<DayPassOptionDto?> CreateDayPassOptionAsync(
        Guid orgId, UpsertDayPassOptionDto body, CancellationToken ct = default)
    {
        using var response = await _http.PostAsJsonAsync(
                $"api/v1/access-control/day-pass-options?organizationId={orgId}", body, ct)
            .ConfigureAwait(false);
        // Any non-success status, not just auth errors, gives null without throwing. A validation
        // failure and a permission failure therefore look the same to the caller.
        if (!response.IsSuccessStatusCode) return null;
        return await response.Content.ReadFromJsonAsync<DayPassOptionDto>(ct).ConfigureAwait(false);
    }

    public async Task<DayPassOptionDto?> UpdateDayPassOptionAsync(
        Guid orgId, Guid id, UpsertDayPassOptionDto body, CancellationToken ct = default)
    {
        // This is the same contract as create, but it is a PUT addressed by the option's `id`.
        using var response = await _http.PutAsJsonAsync(
                $"api/v1/access-control/day-pass-options/{id}?organizationId={orgId}", body, ct)
            .ConfigureAwait(false);
        if (!response.IsSuccessStatusCode) return null;
        return await response.Content.ReadFromJsonAsync<DayPassOptionDto>(ct).ConfigureAwait(false);
    }

    public async Task DeactivateDayPassOptionAsync(Guid orgId, Guid id, CancellationToken ct = default)
    {
        // Deactivation is a POST to a sub-route rather than a DELETE. Any failure throws.
        using var response = await _http.PostAsync(
                $"api/v1/access-control/day-pass-options/{id}/deactivate?organizationId={orgId}",
                content: null, ct)
            .ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
    }

    /// <summary>
    /// `GetFromJsonAsync` throws on any non-success status. Only a JSON null body maps to the empty
    /// array.
    /// </summary>
    public async Task<IReadOnlyList<DayPassOptionDto>> GetMemberDayPassOptionsAsync(
        Guid orgId, CancellationToken ct = default)
        => await _http
               .GetFromJsonAsync<IReadOnlyList<DayPassOptionDto>>(
                   $"api/v1/member/org/{orgId}/day-pass/options", ct)
               .ConfigureAwait(false)
               ?? (IReadOnlyList<DayPassOptionDto>)Array.Empty<DayPassOptionDto>();

    public async Task<CheckoutUrlDto?> StartDayPassCheckoutAsync(
        Guid orgId, StartDayPassCheckoutDto body, CancellationToken ct = default)
    {
        using var response = await _http.PostAsJsonAsync(
                $"api/v1/member/org/{orgId}/day-pass/checkout", body, ct)
            .ConfigureAwait(false);

        // 404, 409 and 503 carry no success payload. Don't EnsureSuccessStatusCode on any of
        // those — surface "no checkout" so the caller can fall back to the neutral retry copy.
        if (response.StatusCode is System.Net.HttpStatusCode.NotFound
            or System.Net.HttpStatusCode.Conflict
            or System.Net.HttpStatusCode.ServiceUnavailable)
            return null;
        // Statuses other than the three mapped above, such as 401 or 500, still throw here.
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<CheckoutUrlDto>(ct).ConfigureAwait(false);
    }

    /// <summary>
    /// This follows the member-route pattern of the day-pass options read: failures throw, and a
    /// null body becomes an empty array.
    /// </summary>
    public async Task<IReadOnlyList<MyDayPassDto>> GetMyDayPassesAsync(Guid orgId, CancellationToken ct = default)
        => await _http
               .GetFromJsonAsync<IReadOnlyList<MyDayPassDto>>(
                   $"api/v1/member/org/{orgId}/day-passes", ct)
               .ConfigureAwait(false)
               ?? (IReadOnlyList<MyDayPassDto>)Array.Empty<MyDayPassDto>();

    public async Task<IReadOnlyList<AdminDayPassDto>> GetSoldDayPassesAsync(
        Guid orgId,
        Cyvidex.Domain.Enums.DayPassStatus? status = null,
        CancellationToken ct = default)
    {
        var url = $"api/v1/access-control/day-passes?organizationId={orgId}";
        // The `status` filter is added only when given and is formatted by enum name. Without it
        // the request carries only the organization.
        if (status is not null) url += $"&status={status}";

        var response = await _http.GetAsync(url, ct).ConfigureAwait(false);
        // Every failure returns an empty array, so a server error and "no passes sold" look the
        // same to the caller.
        if (!response.IsSuccessStatusCode)
            return Array.Empty<AdminDayPassDto>();
        return await response.Content.ReadFromJsonAsync<IReadOnlyList<AdminDayPassDto>>(ct).ConfigureAwait(false)
               ?? (IReadOnlyList<AdminDayPassDto>)Array.Empty<AdminDayPassDto>();
    }

    public async Task VoidDayPassAsync(Guid orgId, Guid id, CancellationToken ct = default)
    {
        using var response = await _http
            .PostAsync($"api/v1/access-control/day-passes/{id}/void?organizationId={orgId}", content: null, ct)
            .ConfigureAwait(false);
        // Unlike refund, a void has no soft-failure status. Any non-success throws.
        response.EnsureSuccessStatusCode();
    }

    public async Task<bool> RefundDayPassAsync(Guid orgId, Guid id, CancellationToken ct = default)
    {
        using var response = await _http
            .PostAsync($"api/v1/access-control/day-passes/{id}/refund?organizationId={orgId}", content: null, ct)
            .ConfigureAwait(false);

        // 409 and 503 both mean "no refund issued".
        if (response.StatusCode is System.Net.HttpStatusCode.Conflict
            or System.Net.HttpStatusCode.ServiceUnavailable)
            return false;
        // The result is true only on a success status. 409 and 503 give false, and any other
        // failure throws instead of returning false.
        response.EnsureSuccessStatusCode();
        return true;
    }

    public async Task SwapDayPassCredentialAsync(
        Guid orgId, Guid id, SwapCredentialDto body, CancellationToken ct = default)
    {
        // Posts the swap `body` as JSON to the pass's credential sub-route. Any failure throws.
        using var response = await _http
            .PostAsJsonAsync($"api/v1/access-control/day-passes/{id}/credential?organizationId={orgId}", body, ct)
            .ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
    }

    // ---- "My access" ----

    public async Task<List<MyAccessDto>?> GetMyAccessAsync(Guid? orgId = null, CancellationToken ct = default)
    {
        // When `orgId` is null, no organization query is sent and the server decides which
        // memberships to return.
        var url = orgId is null ? "api/v1/access-control/me" : $"api/v1/access-control/me?organizationId={orgId}";
        var response = await _http.GetAsync(url, ct).ConfigureAwait(false);
        // Only 401 maps to null here. A 403 or 404 throws, unlike the reveal call below.
        if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized) return null;
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<List<MyAccessDto>>(ct).ConfigureAwait(false);
    }

    public async Task<RevealCredentialDto?> RevealMyCredentialAsync(Guid credentialId, CancellationToken ct = default)
    {
        var response = await _http.GetAsync($"api/v1/access-control/me/credentials/{credentialId}/reveal", ct).ConfigureAwait(false);
        // 401, 403 and 404 collapse to null, so an unknown credential and a credential the caller
        // may not see give the same result.
        if (response.StatusCode is System.Net.HttpStatusCode.Unauthorized or System.Net.HttpStatusCode.Forbidden or System.Net.HttpStatusCode.NotFound) return null;
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<RevealCredentialDto>(ct).ConfigureAwait(false);
    }

    public async Task ReportMyCredentialLostAsync(Guid credentialId, CancellationToken ct = default)
    {
        // No organization is sent. The credential id alone identifies what the current user
        // reports lost.
        using var response = await _http.PostAsync($"api/v1/access-control/me/credentials/{credentialId}/report-lost", content: null, ct).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
    }

    /// <summary>
    /// Private response shape holding only an authorization URL. System.Text.Json binds it through
    /// the positional constructor.
    /// </summary>
    private sealed record GoogleHealthConnectResponse(string AuthorizationUrl);

    private sealed record WithingsConnectResponse(string AuthorizationUrl);

    /// <summary>
    /// The positional parameter is lowercase, so the generated property is named `reason` rather
    /// than `Reason`.
    /// </summary>
    private sealed record MarketplaceSyncProblemBody(string reason);

    private sealed partial record CreateTeamMemberResponse(Guid Id);
}
