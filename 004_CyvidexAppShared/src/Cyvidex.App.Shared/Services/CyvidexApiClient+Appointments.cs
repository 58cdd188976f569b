/*
 * Wraps the server's HTTP API as typed async calls on the shared _http client, covering
 * organization invite links, the caller's own account-deletion and data-export requests, and the
 * org-scoped appointments engine (services, add-ons, resources, staff eligibility, working hours,
 * date exceptions and the signed-in staff dashboard). Each method builds one route, sends one
 * request and turns the JSON reply into DTOs, with no state kept between calls. Methods report
 * failure in different ways. Invite calls and privacy reads throw except on the listed not-found
 * cases, appointment reads fall back to empty lists or null, creates and updates return null,
 * deletes treat 404 as done, and full-replace PUTs throw. Several privacy methods hand back the
 * raw HttpResponseMessage, leaving status checks and disposal to the caller.
 */
using System.Net.Http.Json;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;
using Cyvidex.Shared.Dtos.Privacy;

namespace Cyvidex.App.Shared.Services;

/// <summary>
/// Org invite links, privacy self-service (account deletion, data export) and
/// org-scoped Appointments engine endpoints (sub-services, resources, staff,
/// working hours, exceptions, staff dashboard).
/// </summary>
public sealed partial class CyvidexApiClient
{
    // ── Invites ──────────────────────────────────────────────────────────

    /// <summary>Rotates the org's invite link with the given default role.</summary>
    public async Task<InviteLinkDto?> RotateOrgInviteAsync(
        Guid organizationId, OrgRole defaultRole, CancellationToken ct = default)
    {
        // The anonymous object is serialized as the JSON body, and System.Net.Http.Json's default
        // web settings camel-case its property name. Like the other invite and privacy routes,
        // this path starts with a slash, so it resolves from the host root of the client's base
        // address rather than under any path that address carries.
        var response = await _http.PostAsJsonAsync(
            $"/api/v1/orgs/{organizationId}/invite/rotate", new { DefaultRole = defaultRole }, ct).ConfigureAwait(false);
        // Any non-2xx status, including 404 for an unknown organization, throws
        // HttpRequestException here rather than returning null. The nullable result only arises
        // when the body itself is JSON null.
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<InviteLinkDto>(ct).ConfigureAwait(false);
    }

    /// <summary>Revokes the org's current invite link.</summary>
    public async Task RevokeOrgInviteAsync(
        Guid organizationId, CancellationToken ct = default)
    {
        // Sends no body at all; the org id in the route is the only input.
        var response = await _http.PostAsync(
            $"/api/v1/orgs/{organizationId}/invite/revoke", content: null, ct).ConfigureAwait(false);
        // A failure status throws; otherwise the method completes with nothing to return.
        response.EnsureSuccessStatusCode();
    }

    /// <summary>Previews an invite by token; null if the invite is not found.</summary>
    public async Task<InvitePreviewDto?> PreviewInviteAsync(
        string token, CancellationToken ct = default)
    {
        // Uri.EscapeDataString keeps the token to a single path segment. A token such as "a/b?c"
        // is sent as "a%2Fb%3Fc", so its slash and question mark cannot split the route or start a
        // query string.
        var response = await _http.GetAsync(
            "/api/v1/invites/preview/" + Uri.EscapeDataString(token), ct).ConfigureAwait(false);
        // 404 is the only status mapped to null, and it is checked before EnsureSuccessStatusCode.
        // An unknown token therefore yields null instead of an exception, while any other error
        // status still throws.
        if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
        {
            return null;
        }
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<InvitePreviewDto>(ct).ConfigureAwait(false);
    }

    /// <summary>Redeems an invite by token; null if not found or unauthorized.</summary>
    public async Task<InviteClaimResultDto?> RedeemInviteAsync(
        string token, CancellationToken ct = default)
    {
        // Redeem is a POST with an empty body; the token, escaped the same way as in preview,
        // travels in the path.
        var response = await _http.PostAsync(
            "/api/v1/invites/redeem/" + Uri.EscapeDataString(token), content: null, ct).ConfigureAwait(false);
        // Both 404 and 401 collapse to null, so the result alone cannot tell an unknown token from
        // a missing or rejected sign-in. Any other error status throws below.
        if (response.StatusCode == System.Net.HttpStatusCode.NotFound
            || response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
        {
            return null;
        }
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<InviteClaimResultDto>(ct).ConfigureAwait(false);
    }

    // ── Privacy ──────────────────────────────────────────────────────────

    /// <summary>Gets the caller's pending deletion request, or null if none.</summary>
    public async System.Threading.Tasks.Task<AccountDeletionRequestDto?> GetMyDeletionAsync(
        System.Threading.CancellationToken ct = default)
    {
        // Unlike the appointment reads further down, a failing status throws here instead of
        // producing null. Null from this method means a successful reply with no pending request
        // or a JSON null body.
        var response = await _http.GetAsync("/api/v1/me/account/deletion", ct).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
        // The reply is a GetDeletionResponse wrapper, and only its PendingRequest member is
        // surfaced. The null-conditional access turns a JSON null body into a null result instead
        // of a NullReferenceException.
        var wrapper = await response.Content.ReadFromJsonAsync<GetDeletionResponse>(ct).ConfigureAwait(false);
        return wrapper?.PendingRequest;
    }

    /// <summary>
    /// Initiates an account-deletion request with the typed
    /// <c>confirmationPhrase</c>. Returns the raw response.
    /// </summary>
    public System.Threading.Tasks.Task<System.Net.Http.HttpResponseMessage> RequestMyDeletionAsync(
        string confirmationPhrase,
        System.Threading.CancellationToken ct = default)
    {
        // The Task from PostAsJsonAsync is returned without awaiting it. Transport exceptions
        // therefore surface when the caller awaits, no status check happens here, and the caller
        // owns disposing the returned response. The phrase travels in the JSON body, and any check
        // of its wording happens on the server.
        return _http.PostAsJsonAsync("/api/v1/me/account/deletion",
            new { ConfirmationPhrase = confirmationPhrase },
            ct);
    }

    /// <summary>Cancels the caller's pending deletion.</summary>
    public System.Threading.Tasks.Task<System.Net.Http.HttpResponseMessage> CancelMyDeletionAsync(
        System.Threading.CancellationToken ct = default)
    {
        // Same raw-response contract as the deletion request: a DELETE on the same route, with no
        // status check and no disposal here.
        return _http.DeleteAsync("/api/v1/me/account/deletion", ct);
    }

    /// <summary>Lists the caller's data-export requests.</summary>
    public async System.Threading.Tasks.Task<IReadOnlyList<DataExportRequestDto>> ListMyExportsAsync(
        System.Threading.CancellationToken ct = default)
    {
        // GetFromJsonAsync throws on any non-success status, so a failed listing raises
        // HttpRequestException rather than returning an empty list. The ?? fallback only covers a
        // successful reply whose body is JSON null.
        return await _http.GetFromJsonAsync<List<DataExportRequestDto>>(
            "/api/v1/me/exports", ct).ConfigureAwait(false)
            ?? new List<DataExportRequestDto>();
    }

    /// <summary>
    /// Requests a fresh data export. Returns the response so the caller can
    /// inspect the status code.
    /// </summary>
    public System.Threading.Tasks.Task<System.Net.Http.HttpResponseMessage> RequestMyExportAsync(
        System.Threading.CancellationToken ct = default)
    {
        // Sends an empty-body POST and returns the unchecked response, so any refusal by the
        // server reaches the caller as a status code rather than an exception.
        return _http.PostAsync("/api/v1/me/exports", content: null, ct);
    }

    // ── Services + add-ons ────────────────────────────────────────────────

    /// <summary>Lists bookable services in org scope.</summary>
    public async Task<IReadOnlyList<BookableServiceDto>> GetAppointmentServicesAsync(
        Guid orgId, CancellationToken ct = default)
    {
        // This path, like every appointments route below, has no leading slash. It resolves
        // against the base address's own path (kept when that path ends with a slash), whereas the
        // invite and privacy routes above start at the host root.
        var response = await _http.GetAsync($"api/v1/orgs/{orgId}/appointments/services", ct).ConfigureAwait(false);
        // Any failure status, including 401 or 403, yields an empty list here. Callers of this
        // method therefore see "no services" and "request refused" as the same result.
        if (!response.IsSuccessStatusCode)
        {
            // A shared empty array serves as the failure result; the list below is allocated only
            // when a successful body is JSON null.
            return Array.Empty<BookableServiceDto>();
        }
        return await response.Content.ReadFromJsonAsync<List<BookableServiceDto>>(ct).ConfigureAwait(false)
            ?? new List<BookableServiceDto>();
    }

    /// <summary>Creates a bookable service; returns the created DTO or null on failure.</summary>
    public async Task<BookableServiceDto?> CreateAppointmentServiceAsync(
        Guid orgId, BookableServiceCreateDto dto, CancellationToken ct = default)
    {
        // The create DTO is posted as JSON. Any non-success status, such as a validation
        // rejection, becomes null, and the response body with whatever detail the server sent is
        // never read.
        var response = await _http.PostAsJsonAsync($"api/v1/orgs/{orgId}/appointments/services", dto, ct).ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
        {
            return null;
        }
        return await response.Content.ReadFromJsonAsync<BookableServiceDto>(ct).ConfigureAwait(false);
    }

    /// <summary>Updates a bookable service; returns updated DTO or null on failure.</summary>
    public async Task<BookableServiceDto?> UpdateAppointmentServiceAsync(
        Guid orgId, Guid serviceId, BookableServiceUpdateDto dto, CancellationToken ct = default)
    {
        // PATCH sends the update DTO as it stands, so which fields change depends on how the
        // server treats its members. A non-success status, including 404 for an unknown service
        // id, becomes null.
        var response = await _http.PatchAsJsonAsync($"api/v1/orgs/{orgId}/appointments/services/{serviceId}", dto, ct).ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
        {
            return null;
        }
        return await response.Content.ReadFromJsonAsync<BookableServiceDto>(ct).ConfigureAwait(false);
    }

    /// <summary>Deletes a bookable service (404 treated as already-deleted).</summary>
    public async Task DeleteAppointmentServiceAsync(
        Guid orgId, Guid serviceId, CancellationToken ct = default)
    {
        // The response is disposed at method end because nothing is read from it.
        using var response = await _http.DeleteAsync($"api/v1/orgs/{orgId}/appointments/services/{serviceId}", ct).ConfigureAwait(false);
        // 404 returns quietly, so deleting twice, or deleting a service already removed elsewhere,
        // completes without error. Any other failure status throws via EnsureSuccessStatusCode.
        if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
        {
            return;
        }
        response.EnsureSuccessStatusCode();
    }

    /// <summary>Creates an add-on under a service; returns the created add-on or null.</summary>
    public async Task<ServiceAddOnDto?> CreateAppointmentAddOnAsync(
        Guid orgId, Guid serviceId, ServiceAddOnCreateDto dto, CancellationToken ct = default)
    {
        // The add-on is created under the service id in the route; failures map to null as with
        // service creation.
        var response = await _http.PostAsJsonAsync($"api/v1/orgs/{orgId}/appointments/services/{serviceId}/addons", dto, ct).ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
        {
            return null;
        }
        return await response.Content.ReadFromJsonAsync<ServiceAddOnDto>(ct).ConfigureAwait(false);
    }

    /// <summary>Updates an add-on under a service; returns updated add-on or null.</summary>
    public async Task<ServiceAddOnDto?> UpdateAppointmentAddOnAsync(
        Guid orgId, Guid serviceId, Guid addOnId, ServiceAddOnUpdateDto dto, CancellationToken ct = default)
    {
        // Same null-on-failure contract as UpdateAppointmentServiceAsync, with the add-on
        // addressed through its parent service.
        var response = await _http.PatchAsJsonAsync(
            $"api/v1/orgs/{orgId}/appointments/services/{serviceId}/addons/{addOnId}", dto, ct).ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
        {
            return null;
        }
        return await response.Content.ReadFromJsonAsync<ServiceAddOnDto>(ct).ConfigureAwait(false);
    }

    /// <summary>Deletes an add-on (404 treated as already-deleted).</summary>
    public async Task DeleteAppointmentAddOnAsync(
        Guid orgId, Guid serviceId, Guid addOnId, CancellationToken ct = default)
    {
        using var response = await _http.DeleteAsync(
            $"api/v1/orgs/{orgId}/appointments/services/{serviceId}/addons/{addOnId}", ct).ConfigureAwait(false);
        // Same 404-as-done rule as service deletion; other failure statuses throw.
        if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
        {
            return;
        }
        response.EnsureSuccessStatusCode();
    }

    // ── Resources + requirements ──────────────────────────────────────────

    /// <summary>Lists bookable resources in org scope.</summary>
    public async Task<IReadOnlyList<BookableResourceDto>> GetAppointmentResourcesAsync(
        Guid orgId, CancellationToken ct = default)
    {
        // Resources follow the same read contract as services: any failure status gives an empty
        // array.
        var response = await _http.GetAsync($"api/v1/orgs/{orgId}/appointments/resources", ct).ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
        {
            return Array.Empty<BookableResourceDto>();
        }
        return await response.Content.ReadFromJsonAsync<List<BookableResourceDto>>(ct).ConfigureAwait(false)
            ?? new List<BookableResourceDto>();
    }

    /// <summary>Creates a bookable resource; returns the created DTO or null.</summary>
    public async Task<BookableResourceDto?> CreateAppointmentResourceAsync(
        Guid orgId, BookableResourceCreateDto dto, CancellationToken ct = default)
    {
        var response = await _http.PostAsJsonAsync($"api/v1/orgs/{orgId}/appointments/resources", dto, ct).ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
        {
            return null;
        }
        return await response.Content.ReadFromJsonAsync<BookableResourceDto>(ct).ConfigureAwait(false);
    }

    /// <summary>Updates a bookable resource; returns updated DTO or null on failure.</summary>
    public async Task<BookableResourceDto?> UpdateAppointmentResourceAsync(
        Guid orgId, Guid resourceId, BookableResourceUpdateDto dto, CancellationToken ct = default)
    {
        var response = await _http.PatchAsJsonAsync($"api/v1/orgs/{orgId}/appointments/resources/{resourceId}", dto, ct).ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
        {
            return null;
        }
        return await response.Content.ReadFromJsonAsync<BookableResourceDto>(ct).ConfigureAwait(false);
    }

    /// <summary>Deletes a bookable resource (404 treated as already-deleted).</summary>
    public async Task DeleteAppointmentResourceAsync(
        Guid orgId, Guid resourceId, CancellationToken ct = default)
    {
        using var response = await _http.DeleteAsync($"api/v1/orgs/{orgId}/appointments/resources/{resourceId}", ct).ConfigureAwait(false);
        // Deleting a resource that is already gone is treated as success.
        if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
        {
            return;
        }
        response.EnsureSuccessStatusCode();
    }

    /// <summary>Lists the resource requirements for a service.</summary>
    public async Task<IReadOnlyList<ServiceResourceRequirementDto>> GetAppointmentRequirementsAsync(
        Guid orgId, Guid serviceId, CancellationToken ct = default)
    {
        // Requirements are read per service. A failure status gives an empty list, which looks the
        // same as a service with no requirements.
        var response = await _http.GetAsync(
            $"api/v1/orgs/{orgId}/appointments/services/{serviceId}/resource-requirements", ct).ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
        {
            return Array.Empty<ServiceResourceRequirementDto>();
        }
        return await response.Content.ReadFromJsonAsync<List<ServiceResourceRequirementDto>>(ct).ConfigureAwait(false)
            ?? new List<ServiceResourceRequirementDto>();
    }

    /// <summary>Replaces the service's resource requirements.</summary>
    public async Task SetAppointmentRequirementsAsync(
        Guid orgId, Guid serviceId,
        IReadOnlyList<ServiceResourceRequirementDto> reqs, CancellationToken ct = default)
    {
        // PUT sends the whole list, so the server receives the complete set in one request, and an
        // empty list still goes out as an empty JSON array. Unlike the matching read, a failure
        // status throws here.
        using var response = await _http.PutAsJsonAsync(
            $"api/v1/orgs/{orgId}/appointments/services/{serviceId}/resource-requirements", reqs, ct).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
    }

    // ── Staff eligibility ────────────────────────────────────────────────

    /// <summary>Lists the staff eligible to perform a service.</summary>
    public async Task<IReadOnlyList<StaffEligibilityDto>> GetAppointmentEligibilityAsync(
        Guid orgId, Guid serviceId, CancellationToken ct = default)
    {
        // Eligible staff live at the service's staff sub-route; a failure status gives an empty
        // list, and the alias below issues this same request.
        var response = await _http.GetAsync(
            $"api/v1/orgs/{orgId}/appointments/services/{serviceId}/staff", ct).ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
        {
            return Array.Empty<StaffEligibilityDto>();
        }
        return await response.Content.ReadFromJsonAsync<List<StaffEligibilityDto>>(ct).ConfigureAwait(false)
            ?? new List<StaffEligibilityDto>();
    }

    /// <summary>Alias of <see cref="GetAppointmentEligibilityAsync"/>.</summary>
    public Task<IReadOnlyList<StaffEligibilityDto>> GetEligibleStaffForServiceAsync(
        Guid orgId, Guid serviceId, CancellationToken ct = default)
        => GetAppointmentEligibilityAsync(orgId, serviceId, ct);

    /// <summary>Replaces the set of staff eligible to perform a service.</summary>
    public async Task SetAppointmentEligibilityAsync(
        Guid orgId, Guid serviceId, IReadOnlyList<Guid> staffUserIds, CancellationToken ct = default)
    {
        // Only the staff user ids are sent, as a plain JSON array of GUIDs, and the whole set goes
        // in one PUT. A failure status throws rather than being swallowed as in the read.
        using var response = await _http.PutAsJsonAsync(
            $"api/v1/orgs/{orgId}/appointments/services/{serviceId}/staff", staffUserIds, ct).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
    }

    // ── Staff + members ──────────────────────────────────────────────────

    /// <summary>Lists the org's appointment staff.</summary>
    public async Task<IReadOnlyList<AppointmentStaffMemberDto>> GetAppointmentStaffAsync(
        Guid orgId, CancellationToken ct = default)
    {
        // Staff and members are two separate routes returning different DTOs; both reads turn
        // failure statuses into empty arrays.
        var response = await _http.GetAsync($"api/v1/orgs/{orgId}/appointments/staff", ct).ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
        {
            return Array.Empty<AppointmentStaffMemberDto>();
        }
        return await response.Content.ReadFromJsonAsync<List<AppointmentStaffMemberDto>>(ct).ConfigureAwait(false)
            ?? new List<AppointmentStaffMemberDto>();
    }

    /// <summary>Lists the org's appointment members.</summary>
    public async Task<IReadOnlyList<AppointmentMemberDto>> GetAppointmentMembersAsync(
        Guid orgId, CancellationToken ct = default)
    {
        var response = await _http.GetAsync($"api/v1/orgs/{orgId}/appointments/members", ct).ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
        {
            return Array.Empty<AppointmentMemberDto>();
        }
        return await response.Content.ReadFromJsonAsync<List<AppointmentMemberDto>>(ct).ConfigureAwait(false)
            ?? new List<AppointmentMemberDto>();
    }

    /// <summary>Returns the per-staff weekly schedule for the staff editor.</summary>
    public async Task<IReadOnlyList<StaffWorkingHoursDto>> GetStaffWorkingHoursAsync(
        Guid orgId, Guid staffUserId, CancellationToken ct = default)
    {
        // Addresses a staff member by id for the staff editor. The caller-scoped
        // staff/me/working-hours route near the end reads the signed-in user's own schedule
        // instead.
        var response = await _http.GetAsync(
            $"api/v1/orgs/{orgId}/appointments/staff/{staffUserId}/working-hours", ct).ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
        {
            return Array.Empty<StaffWorkingHoursDto>();
        }
        return await response.Content.ReadFromJsonAsync<List<StaffWorkingHoursDto>>(ct).ConfigureAwait(false)
            ?? new List<StaffWorkingHoursDto>();
    }

    /// <summary>Replaces the staff's weekly working-hours blocks.</summary>
    public async Task SetStaffWorkingHoursAsync(
        Guid orgId, Guid staffUserId,
        IReadOnlyList<StaffWorkingHoursDto> windows, CancellationToken ct = default)
    {
        // The PUT carries the whole list, so every window to keep must be included; a failure
        // status throws.
        using var response = await _http.PutAsJsonAsync(
            $"api/v1/orgs/{orgId}/appointments/staff/{staffUserId}/working-hours", windows, ct).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
    }

    /// <summary>Lists per-staff date-overrides.</summary>
    public async Task<IReadOnlyList<StaffScheduleExceptionDto>> GetStaffExceptionsAsync(
        Guid orgId, Guid staffUserId, CancellationToken ct = default)
    {
        // Date exceptions are listed separately from the weekly hours; a failure status gives an
        // empty list.
        var response = await _http.GetAsync(
            $"api/v1/orgs/{orgId}/appointments/staff/{staffUserId}/exceptions", ct).ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
        {
            return Array.Empty<StaffScheduleExceptionDto>();
        }
        return await response.Content.ReadFromJsonAsync<List<StaffScheduleExceptionDto>>(ct).ConfigureAwait(false)
            ?? new List<StaffScheduleExceptionDto>();
    }

    /// <summary>Adds a per-staff date-override; returns the created row or null.</summary>
    public async Task<StaffScheduleExceptionDto?> AddStaffExceptionAsync(
        Guid orgId, Guid staffUserId, StaffScheduleExceptionCreateDto dto, CancellationToken ct = default)
    {
        // Returns the server's representation of the created row; a failure status becomes null.
        var response = await _http.PostAsJsonAsync(
            $"api/v1/orgs/{orgId}/appointments/staff/{staffUserId}/exceptions", dto, ct).ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
        {
            return null;
        }
        return await response.Content.ReadFromJsonAsync<StaffScheduleExceptionDto>(ct).ConfigureAwait(false);
    }

    /// <summary>Deletes a per-staff date-override (404 treated as already-deleted).</summary>
    public async Task DeleteStaffExceptionAsync(
        Guid orgId, Guid staffUserId, Guid exceptionId, CancellationToken ct = default)
    {
        using var response = await _http.DeleteAsync(
            $"api/v1/orgs/{orgId}/appointments/staff/{staffUserId}/exceptions/{exceptionId}", ct).ConfigureAwait(false);
        // Same 404-as-done rule as the other deletes.
        if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
        {
            return;
        }
        response.EnsureSuccessStatusCode();
    }

    // ── Staff dashboard ──────────────────────────────────────────────────

    /// <summary>
    /// Caller-scoped staff dashboard. Returns the aggregate for the signed-in
    /// staff member over the given range.
    /// </summary>
    public async Task<StaffDashboardDto?> GetStaffDashboardAsync(
        Guid orgId, DateTimeOffset from, DateTimeOffset to,
        CancellationToken ct = default)
    {
        // Both bounds go out in the round-trip "o" format, which keeps fractional seconds and the
        // UTC offset (for example "+02:00"), so the exact instants are sent rather than local-time
        // text. The BuildQueryString result is appended straight after the path with no separator
        // added here.
        var qs = BuildQueryString(("from", from.ToString("o")), ("to", to.ToString("o")));
        var response = await _http.GetAsync(
            $"api/v1/orgs/{orgId}/appointments/staff/me/dashboard{qs}", ct).ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
        {
            // On failure the method returns whatever LogEmptyOnError gives back for the
            // "StaffDashboard" label and a null fallback. A failed call and a successful JSON null
            // reply can therefore both surface as null.
            return LogEmptyOnError<StaffDashboardDto?>(response, "StaffDashboard", null);
        }
        return await response.Content.ReadFromJsonAsync<StaffDashboardDto>(ct).ConfigureAwait(false);
    }

    /// <summary>
    /// Caller-scoped staff schedule (week/day).
    /// </summary>
    public async Task<IReadOnlyList<AppointmentDto>> GetStaffScheduleAsync(
        Guid orgId, DateTimeOffset from, DateTimeOffset to,
        CancellationToken ct = default)
    {
        // Same from/to encoding as the dashboard. No staff id is passed; the me segment in the
        // route stands in its place.
        var qs = BuildQueryString(("from", from.ToString("o")), ("to", to.ToString("o")));
        var response = await _http.GetAsync(
            $"api/v1/orgs/{orgId}/appointments/staff/me/schedule{qs}", ct).ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
        {
            // The fallback passed through LogEmptyOnError is a shared empty array under the
            // "StaffSchedule" label.
            return LogEmptyOnError<IReadOnlyList<AppointmentDto>>(response, "StaffSchedule", Array.Empty<AppointmentDto>());
        }
        return await response.Content.ReadFromJsonAsync<List<AppointmentDto>>(ct).ConfigureAwait(false)
            ?? new List<AppointmentDto>();
    }

    /// <summary>
    /// Caller-scoped staff client roster.
    /// </summary>
    public async Task<IReadOnlyList<StaffClientSummaryDto>> GetStaffClientsAsync(
        Guid orgId, CancellationToken ct = default)
    {
        // Roster for the signed-in staff member; no range or paging parameters are sent.
        var response = await _http.GetAsync(
            $"api/v1/orgs/{orgId}/appointments/staff/me/clients", ct).ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
        {
            return LogEmptyOnError<IReadOnlyList<StaffClientSummaryDto>>(response, "StaffClients", Array.Empty<StaffClientSummaryDto>());
        }
        return await response.Content.ReadFromJsonAsync<List<StaffClientSummaryDto>>(ct).ConfigureAwait(false)
            ?? new List<StaffClientSummaryDto>();
    }

    /// <summary>
    /// Per-client detail panel for staff.
    /// </summary>
    public async Task<StaffClientDetailDto?> GetStaffClientAsync(
        Guid orgId, Guid clientUserId, CancellationToken ct = default)
    {
        var response = await _http.GetAsync(
            $"api/v1/orgs/{orgId}/appointments/staff/me/clients/{clientUserId}", ct).ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
        {
            // Any failure status for this client goes through LogEmptyOnError with a null
            // fallback, so a refused or unknown client id looks the same to the caller.
            return LogEmptyOnError<StaffClientDetailDto?>(response, "StaffClientDetail", null);
        }
        return await response.Content.ReadFromJsonAsync<StaffClientDetailDto>(ct).ConfigureAwait(false);
    }

    /// <summary>
    /// Own working-hours list (caller-scoped).
    /// </summary>
    public async Task<IReadOnlyList<StaffWorkingHoursDto>> GetMyStaffWorkingHoursAsync(
        Guid orgId, CancellationToken ct = default)
    {
        // Caller-scoped counterpart of GetStaffWorkingHoursAsync, with the same DTO and full list.
        // Failures go through LogEmptyOnError instead of returning an empty array directly.
        var response = await _http.GetAsync(
            $"api/v1/orgs/{orgId}/appointments/staff/me/working-hours", ct).ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
        {
            return LogEmptyOnError<IReadOnlyList<StaffWorkingHoursDto>>(response, "MyStaffWorkingHours", Array.Empty<StaffWorkingHoursDto>());
        }
        return await response.Content.ReadFromJsonAsync<List<StaffWorkingHoursDto>>(ct).ConfigureAwait(false)
            ?? new List<StaffWorkingHoursDto>();
    }

    /// <summary>
    /// Replace own working-hours (full-replace PUT).
    /// </summary>
    public async Task SetMyStaffWorkingHoursAsync(
        Guid orgId, IReadOnlyList<StaffWorkingHoursDto> windows,
        CancellationToken ct = default)
    {
        // Full-replace PUT of the caller's own windows. A failure status throws, unlike the
        // caller-scoped reads above, which fall back through LogEmptyOnError.
        using var response = await _http.PutAsJsonAsync(
            $"api/v1/orgs/{orgId}/appointments/staff/me/working-hours", windows, ct).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
    }
}
