/*
 * Wraps the organisation onboarding, billing, account-claim, security and profile endpoints, with
 * one HTTP request per method through the shared _http client. Each method turns the response
 * status into a value, an outcome or an exception. Most follow one of three shapes: post and call
 * EnsureSuccessStatusCode; read JSON and substitute an empty value for a null body; or map chosen
 * status codes to null, empty results or enum outcomes before throwing for the rest. Member, admin
 * and platform routes are relative and resolve under the client's base address. Public and profile
 * routes start with a slash and resolve from the host root. The methods share no state besides
 * _http.
 */
using System.Net.Http.Json;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Services;

/// <summary>
/// <see cref="HttpClient"/>-backed <see cref="ICyvidexApiClient"/>.
/// </summary>
public sealed partial class CyvidexApiClient : ICyvidexApiClient
{
    /// <summary>
    /// Asks the server for a billing portal link for the organisation. Only 404, 409 and 503 come
    /// back as null; any other non-success status throws from EnsureSuccessStatusCode, so callers
    /// must handle both a null result and an exception.
    /// </summary>
    public async Task<CheckoutUrlDto?> StartMemberBillingPortalAsync(Guid orgId, CancellationToken ct = default)
    {
        // The POST carries no body; the organisation id in the route is the only input.
        using var response = await _http.PostAsync($"api/v1/member/org/{orgId}/subscription/portal", content: null, ct).ConfigureAwait(false);
        if (response.StatusCode is System.Net.HttpStatusCode.NotFound
            or System.Net.HttpStatusCode.Conflict
            or System.Net.HttpStatusCode.ServiceUnavailable)
        {
            return null; // Nothing to manage / no customer / portal not configured — the UI explains.
        }
        response.EnsureSuccessStatusCode();
        // A 2xx response whose JSON body is the literal null also yields null here, the same as
        // the three mapped statuses.
        return await response.Content.ReadFromJsonAsync<CheckoutUrlDto>(ct).ConfigureAwait(false);
    }

    /// <summary>
    /// Marks onboarding complete for the organisation. It returns nothing, and any non-2xx status
    /// throws rather than reporting failure through a value.
    /// </summary>
    public async Task CompleteOrgOnboardingAsync(Guid orgId, CancellationToken ct = default)
    {
        using var response = await _http.PostAsync($"api/v1/member/org/{orgId}/onboarding/complete", content: null, ct).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
    }

    /// <summary>
    /// Awaiting before applying ?? lets a null JSON body fall back to an empty list, so callers can
    /// enumerate the result without a null check. A non-success status still throws, because
    /// GetFromJsonAsync checks the status itself.
    /// </summary>
    public async Task<IReadOnlyList<PracticeTherapistPickerDto>> GetPracticeTherapistsAsync(Guid orgId, CancellationToken ct = default) =>
        // Contract CHG-66: the practice's therapists for the picker; a null body yields an empty list.
        await _http.GetFromJsonAsync<List<PracticeTherapistPickerDto>>(
            $"api/v1/member/org/{orgId}/onboarding/practice/therapists", ct).ConfigureAwait(false)
        ?? new List<PracticeTherapistPickerDto>();

    /// <summary>
    /// Returns the GetFromJsonAsync task directly without awaiting, so a JSON null body reaches the
    /// caller as null. A non-success status surfaces as an HttpRequestException when the task is
    /// awaited.
    /// </summary>
    public Task<PracticeIntakeDto?> GetPracticeIntakeAsync(Guid orgId, CancellationToken ct = default) =>
        // Contract CHG-66: the practice's intake form.
        _http.GetFromJsonAsync<PracticeIntakeDto>(
            $"api/v1/member/org/{orgId}/onboarding/practice/intake", ct);

    /// <summary>
    /// Serialises the upsert DTO as the JSON body of a POST to the same route the matching Get
    /// reads. Only a 2xx status completes without throwing.
    /// </summary>
    public async Task SavePracticeIntakeAsync(Guid orgId, PracticeIntakeUpsertDto dto, CancellationToken ct = default)
    {
        using var response = await _http.PostAsJsonAsync($"api/v1/member/org/{orgId}/onboarding/practice/intake", dto, ct).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
    }

    /// <summary>
    /// Same shape as the practice intake read: nullable result, with non-success statuses thrown by
    /// GetFromJsonAsync.
    /// </summary>
    public Task<GymIntakeDto?> GetGymIntakeAsync(Guid orgId, CancellationToken ct = default) =>
        // CHG-67 D9: the org's own gym intake form.
        _http.GetFromJsonAsync<GymIntakeDto>(
            $"api/v1/member/org/{orgId}/onboarding/gym/intake", ct);

    /// <summary>
    /// Posts the gym intake upsert as JSON; every non-2xx status throws.
    /// </summary>
    public async Task SaveGymIntakeAsync(Guid orgId, GymIntakeUpsertDto dto, CancellationToken ct = default)
    {
        using var response = await _http.PostAsJsonAsync($"api/v1/member/org/{orgId}/onboarding/gym/intake", dto, ct).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
    }

    // CHG-68 — step 2 GYM (PT) pickers + intake
    public async Task<IReadOnlyList<PtTrainerPickerDto>> GetPtOnboardingTrainersAsync(Guid orgId, CancellationToken ct = default) =>
        await _http.GetFromJsonAsync<List<PtTrainerPickerDto>>(
            $"api/v1/member/org/{orgId}/onboarding/pt/trainers", ct).ConfigureAwait(false)
        ?? new List<PtTrainerPickerDto>();

    /// <summary>
    /// Returns the personal-training intake or null for a JSON null body. Failures throw as in the
    /// other intake reads.
    /// </summary>
    public Task<PtIntakeDto?> GetPtIntakeAsync(Guid orgId, CancellationToken ct = default) =>
        _http.GetFromJsonAsync<PtIntakeDto>(
            $"api/v1/member/org/{orgId}/onboarding/pt/intake", ct);

    /// <summary>
    /// Posts the personal-training intake as JSON. The read and the write both use the
    /// onboarding/pt/intake route.
    /// </summary>
    public async Task SavePtIntakeAsync(Guid orgId, PtIntakeUpsertDto dto, CancellationToken ct = default)
    {
        using var response = await _http.PostAsJsonAsync($"api/v1/member/org/{orgId}/onboarding/pt/intake", dto, ct).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
    }

    // CHG-68 — step 2 HOLISTIC YOUTH CLUB pickers + intake
    public async Task<IReadOnlyList<ClubCoachPickerDto>> GetClubCoachesAsync(Guid orgId, CancellationToken ct = default) =>
        await _http.GetFromJsonAsync<List<ClubCoachPickerDto>>(
            $"api/v1/member/org/{orgId}/onboarding/club/coaches", ct).ConfigureAwait(false)
        ?? new List<ClubCoachPickerDto>();

    /// <summary>
    /// Reads the club intake form; a JSON null body gives null.
    /// </summary>
    public Task<ClubIntakeDto?> GetClubIntakeAsync(Guid orgId, CancellationToken ct = default) =>
        _http.GetFromJsonAsync<ClubIntakeDto>(
            $"api/v1/member/org/{orgId}/onboarding/club/intake", ct);

    /// <summary>
    /// Posts the club intake; every non-2xx status throws.
    /// </summary>
    public async Task SaveClubIntakeAsync(Guid orgId, ClubIntakeUpsertDto dto, CancellationToken ct = default)
    {
        using var response = await _http.PostAsJsonAsync($"api/v1/member/org/{orgId}/onboarding/club/intake", dto, ct).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
    }

    // CHG-68 — step 2 SPA / HAIR / BEAUTY (salon vertical, same generic spine)
    public async Task<IReadOnlyList<SalonStaffPickerDto>> GetSpaStaffAsync(Guid orgId, CancellationToken ct = default) =>
        await _http.GetFromJsonAsync<List<SalonStaffPickerDto>>(
            $"api/v1/member/org/{orgId}/onboarding/spa/staff", ct).ConfigureAwait(false)
        ?? new List<SalonStaffPickerDto>();

    /// <summary>
    /// Spa, hair and beauty each have their own route and DTO types, but all three use
    /// SalonStaffPickerDto for staff.
    /// </summary>
    public Task<SpaIntakeDto?> GetSpaIntakeAsync(Guid orgId, CancellationToken ct = default) =>
        _http.GetFromJsonAsync<SpaIntakeDto>(
            $"api/v1/member/org/{orgId}/onboarding/spa/intake", ct);

    /// <summary>
    /// Posts the spa intake as JSON; every non-2xx status throws.
    /// </summary>
    public async Task SaveSpaIntakeAsync(Guid orgId, SpaIntakeUpsertDto dto, CancellationToken ct = default)
    {
        using var response = await _http.PostAsJsonAsync($"api/v1/member/org/{orgId}/onboarding/spa/intake", dto, ct).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
    }

    /// <summary>
    /// Hair staff list; a null body falls back to an empty list, as in the other pickers.
    /// </summary>
    public async Task<IReadOnlyList<SalonStaffPickerDto>> GetHairStaffAsync(Guid orgId, CancellationToken ct = default) =>
        await _http.GetFromJsonAsync<List<SalonStaffPickerDto>>(
            $"api/v1/member/org/{orgId}/onboarding/hair/staff", ct).ConfigureAwait(false)
        ?? new List<SalonStaffPickerDto>();

    /// <summary>
    /// Reads the hair intake; a JSON null body gives null.
    /// </summary>
    public Task<HairIntakeDto?> GetHairIntakeAsync(Guid orgId, CancellationToken ct = default) =>
        _http.GetFromJsonAsync<HairIntakeDto>(
            $"api/v1/member/org/{orgId}/onboarding/hair/intake", ct);

    /// <summary>
    /// Posts the hair intake; every non-2xx status throws.
    /// </summary>
    public async Task SaveHairIntakeAsync(Guid orgId, HairIntakeUpsertDto dto, CancellationToken ct = default)
    {
        using var response = await _http.PostAsJsonAsync($"api/v1/member/org/{orgId}/onboarding/hair/intake", dto, ct).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
    }

    /// <summary>
    /// Beauty staff list, with the same empty-list fallback as the spa and hair pickers.
    /// </summary>
    public async Task<IReadOnlyList<SalonStaffPickerDto>> GetBeautyStaffAsync(Guid orgId, CancellationToken ct = default) =>
        await _http.GetFromJsonAsync<List<SalonStaffPickerDto>>(
            $"api/v1/member/org/{orgId}/onboarding/beauty/staff", ct).ConfigureAwait(false)
        ?? new List<SalonStaffPickerDto>();

    /// <summary>
    /// Reads the beauty intake; a JSON null body gives null.
    /// </summary>
    public Task<BeautyIntakeDto?> GetBeautyIntakeAsync(Guid orgId, CancellationToken ct = default) =>
        _http.GetFromJsonAsync<BeautyIntakeDto>(
            $"api/v1/member/org/{orgId}/onboarding/beauty/intake", ct);

    /// <summary>
    /// Posts the beauty intake; every non-2xx status throws.
    /// </summary>
    public async Task SaveBeautyIntakeAsync(Guid orgId, BeautyIntakeUpsertDto dto, CancellationToken ct = default)
    {
        using var response = await _http.PostAsJsonAsync($"api/v1/member/org/{orgId}/onboarding/beauty/intake", dto, ct).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
    }

    /// <summary>
    /// Although declared nullable, this never returns null. A JSON null body is replaced by a DTO
    /// holding an empty row array, while non-success statuses throw from GetFromJsonAsync.
    /// </summary>
    public async Task<OrgMembersBillingDto?> GetOrgMembersBillingAsync(Guid orgId, CancellationToken ct = default) =>
        await _http.GetFromJsonAsync<OrgMembersBillingDto>($"api/v1/admin/org/{orgId}/members/billing", ct).ConfigureAwait(false)
        ?? new OrgMembersBillingDto(Array.Empty<OrgMemberBillingRowDto>());

    /// <summary>
    /// Paged form of the members billing list, shaped by the caller's page, size, sort, direction
    /// and search.
    /// </summary>
    public async Task<PagedResult<OrgMemberBillingRowDto>> GetOrgMembersBillingPagedAsync(
        Guid orgId, PagedRequest request, CancellationToken ct = default)
    {
        // Direction is sent as its enum name via ToString. BuildQueryString's result is appended
        // straight after the path with no separator added here.
        var qs = BuildQueryString(
            ("page", request.Page.ToString()),
            ("pageSize", request.PageSize.ToString()),
            ("sortBy", request.SortBy),
            ("direction", request.Direction.ToString()),
            ("search", request.Search));
        using var response = await _http.GetAsync($"api/v1/admin/org/{orgId}/members/billing/paged{qs}", ct).ConfigureAwait(false);
        // A 401 or 403 gives an empty page rather than an exception, so a user without admin
        // rights sees no rows. Empty keeps the requested page and size; for page 3 of size 25 it
        // reports page 3, size 25.
        if (response.StatusCode is System.Net.HttpStatusCode.Unauthorized or System.Net.HttpStatusCode.Forbidden)
        {
            return PagedResult<OrgMemberBillingRowDto>.Empty(request.Page, request.PageSize);
        }
        response.EnsureSuccessStatusCode();
        // A null body gets the same empty page as the unauthorised case, so this method never
        // returns null.
        return await response.Content.ReadFromJsonAsync<PagedResult<OrgMemberBillingRowDto>>(ct).ConfigureAwait(false)
            ?? PagedResult<OrgMemberBillingRowDto>.Empty(request.Page, request.PageSize);
    }

    /// <summary>
    /// Sets the organisation's application fee percent. The value is sent unchanged and no range
    /// check happens here.
    /// </summary>
    public async Task SetOrgApplicationFeeAsync(Guid orgId, decimal applicationFeePercent, CancellationToken ct = default)
    {
        // The PATCH is built as an HttpRequestMessage with a JsonContent body. Both the request
        // and the response are disposed by their using declarations.
        using var request = new HttpRequestMessage(HttpMethod.Patch, $"api/v1/platform/orgs/{orgId}/app-fee")
        {
            Content = JsonContent.Create(new SetAppFeeDto(applicationFeePercent)),
        };
        using var response = await _http.SendAsync(request, ct).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
    }

    /// <summary>
    /// Claims an invited account with a one-time token. HTTP failures come back as a
    /// ClaimAccountResult instead of an exception, but transport errors still throw.
    /// </summary>
    public async Task<ClaimAccountResult> ClaimAccountAsync(string token, ClaimAccountDto dto, CancellationToken ct = default)
    {
        // CHG-70 (P-202) LOCK: a password shorter than 8 characters is rejected client-side (bad request) —
        // never surfaced as an error (the claim form already validates inline).
        if (string.IsNullOrEmpty(dto.Password) || dto.Password.Length < 8)
        {
            // Returned before any request is sent. For example, a seven-character password
            // "abc1234" fails the Length < 8 test, and a null or empty password fails
            // IsNullOrEmpty.
            return ClaimAccountResult.InvalidInput;
        }

        // EscapeDataString keeps the token inside one path segment; a "/" in the token becomes
        // "%2F".
        using var response = await _http.PostAsJsonAsync($"/api/v1/public/claim/{Uri.EscapeDataString(token)}", dto, ct).ConfigureAwait(false);
        // Map every non-success to a DISTINCT result so the page can show the right message: missing/consumed-others →
        // NotFound ("not found or already used"); expired (or past retention) → Expired; email taken → EmailExists.
        return response.StatusCode switch
        {
            System.Net.HttpStatusCode.OK => ClaimAccountResult.Success,
            System.Net.HttpStatusCode.NotFound => ClaimAccountResult.BadToken,
            System.Net.HttpStatusCode.Gone => ClaimAccountResult.Expired,
            System.Net.HttpStatusCode.Conflict => ClaimAccountResult.EmailExists,
            System.Net.HttpStatusCode.BadRequest => ClaimAccountResult.InvalidInput,
            _ => ClaimAccountResult.BadToken,
        };
    }

    /// <summary>
    /// Returns the server's reported version string, or null if it cannot be read.
    /// </summary>
    public async Task<string?> GetServerVersionAsync(CancellationToken ct = default)
    {
        // The catch takes every exception from the request and the JSON parse, cancellation
        // included, so this method never throws.
        try
        {
            var dto = await _http.GetFromJsonAsync<PublicVersionDto>("/api/v1/public/version", ct).ConfigureAwait(false);
            return dto?.Version;
        }
        catch
        {
            return null; // unreachable / unexpected shape → treated as match upstream (never fake certainty)
        }
    }

    public async Task<MfaStatusDto?> GetMfaStatusAsync(CancellationToken ct = default)
    {
        // Only 401 is turned into null; 403 and other failures throw.
        using var response = await _http.GetAsync("/api/v1/profile/security/mfa", ct).ConfigureAwait(false);
        if (response.StatusCode is System.Net.HttpStatusCode.Unauthorized)
        {
            return null; // session gone → the panel shows its own restoring / sign-in state
        }
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<MfaStatusDto>(ct).ConfigureAwait(false);
    }

    /// <summary>
    /// Requests an enrolment ticket for the named factor. The factor string is wrapped in
    /// EnrollTicketRequestDto and is not checked here.
    /// </summary>
    public async Task<EnrollTicketDto?> CreateEnrollTicketAsync(string factor, CancellationToken ct = default)
    {
        using var response = await _http.PostAsJsonAsync(
            "/api/v1/profile/security/mfa/enroll-ticket", new EnrollTicketRequestDto(factor), ct).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<EnrollTicketDto>(ct).ConfigureAwait(false);
    }

    public async Task DeleteMfaFactorAsync(string methodId, CancellationToken ct = default)
    {
        // EscapeDataString keeps the method id to a single trailing segment.
        using var response = await _http.DeleteAsync(
            "/api/v1/profile/security/mfa/" + Uri.EscapeDataString(methodId), ct).ConfigureAwait(false);
        response.EnsureSuccessStatusCode(); // 400 last_active_method | 404 method_not_found surface as guards
    }

    /// <summary>
    /// Posts with no body to regenerate the recovery code and returns the new code from the
    /// response. Any non-success status throws.
    /// </summary>
    public async Task<RecoveryCodeDto?> RegenerateRecoveryCodeAsync(CancellationToken ct = default)
    {
        using var response = await _http.PostAsync("/api/v1/profile/security/mfa/recovery-codes/regenerate", content: null, ct).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<RecoveryCodeDto>(ct).ConfigureAwait(false);
    }

    /// <summary>
    /// Sends only the new password. Failures throw from EnsureSuccessStatusCode as
    /// HttpRequestException.
    /// </summary>
    public async Task ChangePasswordAsync(string newPassword, CancellationToken ct = default)
    {
        using var response = await _http.PostAsJsonAsync(
            "/api/v1/profile/security/password", new ChangePasswordDto(newPassword), ct).ConfigureAwait(false);
        response.EnsureSuccessStatusCode(); // 400 password_mismatch | 403 password_login_disabled surface as guards
    }

    /// <summary>
    /// Sends only the new address; non-2xx statuses throw for the caller to handle.
    /// </summary>
    public async Task ChangeEmailAsync(string newEmail, CancellationToken ct = default)
    {
        using var response = await _http.PostAsJsonAsync(
            "/api/v1/profile/security/email", new ChangeEmailDto(newEmail), ct).ConfigureAwait(false);
        response.EnsureSuccessStatusCode(); // 400 no_breakglass_admin | 409 email_taken|stripe_customer_conflict …
    }

    // ── My-profile DETAILS + NOTIFICATIONS (CHG-61 E.1) ──────────────────────

    public async Task<ProfileDetailsDto?> GetProfileDetailsAsync(CancellationToken ct = default)
    {
        // Shares the MFA status pattern: 401 becomes null, and other failures throw.
        using var response = await _http.GetAsync("/api/v1/profile/details", ct).ConfigureAwait(false);
        if (response.StatusCode is System.Net.HttpStatusCode.Unauthorized)
        {
            return null; // session gone → the panel shows its own restoring / sign-in state
        }
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<ProfileDetailsDto>(ct).ConfigureAwait(false);
    }

    /// <summary>
    /// Uses PUT, so the DTO is sent as the full set of details.
    /// </summary>
    public async Task UpdateProfileDetailsAsync(UpdateProfileDetailsDto details, CancellationToken ct = default)
    {
        using var response = await _http.PutAsJsonAsync("/api/v1/profile/details", details, ct).ConfigureAwait(false);
        response.EnsureSuccessStatusCode(); // 400 phone_invalid|…country_unknown | 404 user_not_found surface as guards
    }

    public async Task<NotificationPreferencesDto?> GetNotificationPreferencesAsync(CancellationToken ct = default)
    {
        // Same 401-to-null handling as the details read.
        using var response = await _http.GetAsync("/api/v1/profile/notifications", ct).ConfigureAwait(false);
        if (response.StatusCode is System.Net.HttpStatusCode.Unauthorized)
        {
            return null; // session gone → the panel shows its own restoring / sign-in state
        }
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<NotificationPreferencesDto>(ct).ConfigureAwait(false);
    }

    /// <summary>
    /// The same DTO type is read by the getter and written back here with PUT.
    /// </summary>
    public async Task UpdateNotificationPreferencesAsync(NotificationPreferencesDto prefs, CancellationToken ct = default)
    {
        using var response = await _http.PutAsJsonAsync("/api/v1/profile/notifications", prefs, ct).ConfigureAwait(false);
        response.EnsureSuccessStatusCode(); // 400 invalid categories | 404 user_not_found surface as guards
    }

    // ── Profile BILLING + MEMBERSHIPS + leaving (CHG-61 E.2) ─────────────────

    public async Task<IReadOnlyList<ProfileBillingRowDto>> GetBillingAsync(CancellationToken ct = default)
    {
        // Unlike the details read, 401 gives an empty list rather than null, so callers of the
        // list reads never receive null.
        using var response = await _http.GetAsync("/api/v1/profile/billing", ct).ConfigureAwait(false);
        if (response.StatusCode is System.Net.HttpStatusCode.Unauthorized)
        {
            return Array.Empty<ProfileBillingRowDto>();
        }
        response.EnsureSuccessStatusCode();
        // The body is read as IReadOnlyList; a JSON null body falls back to the shared empty
        // array.
        var rows = await response.Content.ReadFromJsonAsync<IReadOnlyList<ProfileBillingRowDto>>(ct).ConfigureAwait(false);
        return rows ?? Array.Empty<ProfileBillingRowDto>();
    }

    public async Task<IReadOnlyList<ProfileMembershipDto>> GetMembershipsAsync(CancellationToken ct = default)
    {
        // Memberships follow the billing pattern: 401 or a null body gives an empty array, and
        // other failures throw.
        using var response = await _http.GetAsync("/api/v1/profile/memberships", ct).ConfigureAwait(false);
        if (response.StatusCode is System.Net.HttpStatusCode.Unauthorized)
        {
            return Array.Empty<ProfileMembershipDto>();
        }
        response.EnsureSuccessStatusCode();
        var rows = await response.Content.ReadFromJsonAsync<IReadOnlyList<ProfileMembershipDto>>(ct).ConfigureAwait(false);
        return rows ?? Array.Empty<ProfileMembershipDto>();
    }

    /// <summary>
    /// Only 204 is treated as a direct success; 404 and 409 map to outcomes, and the 409 body picks
    /// which outcome is returned.
    /// </summary>
    public async Task<LeaveOrgOutcome> LeaveOrganizationAsync(Guid organizationId, CancellationToken ct = default)
    {
        using var response = await _http.PostAsync($"/api/v1/profile/memberships/{organizationId}/leave", content: null, ct).ConfigureAwait(false);
        if (response.StatusCode == System.Net.HttpStatusCode.NoContent)
        {
            return LeaveOrgOutcome.Success;
        }
        if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
        {
            return LeaveOrgOutcome.NotMember;
        }
        if (response.StatusCode == System.Net.HttpStatusCode.Conflict)
        {
            // 409 reason = body "code". last_admin is a hard server refusal → LastAdmin; every
            // other 409 is a soft "schedule instead".
            var conflict = await response.Content.ReadAsStringAsync(ct).ConfigureAwait(false);
            // Ordinal substring test on the raw body. A body of {"code":"last_admin"} gives
            // LastAdmin, while a 409 with any other body, empty included, gives
            // ActiveSubscription.
            return conflict.Contains("last_admin", StringComparison.Ordinal)
                ? LeaveOrgOutcome.LastAdmin
                : LeaveOrgOutcome.ActiveSubscription;
        }
        response.EnsureSuccessStatusCode(); // any other non-2xx surfaces for the caller's catch to label
        // Reached only for 2xx codes other than 204, such as 200, which count as success too.
        return LeaveOrgOutcome.Success;
    }

    /// <summary>
    /// Returns false for any non-2xx status instead of throwing. Transport failures still throw
    /// from PostAsync.
    /// </summary>
    public async Task<bool> ScheduleLeaveAsync(Guid organizationId, CancellationToken ct = default)
    {
        using var response = await _http.PostAsync($"/api/v1/profile/memberships/{organizationId}/schedule-leave", content: null, ct).ConfigureAwait(false);
        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Mirror of ScheduleLeaveAsync on the cancel route, with the same boolean result and the same
    /// exception behaviour.
    /// </summary>
    public async Task<bool> CancelScheduledLeaveAsync(Guid organizationId, CancellationToken ct = default)
    {
        using var response = await _http.PostAsync($"/api/v1/profile/memberships/{organizationId}/cancel-scheduled-leave", content: null, ct).ConfigureAwait(false);
        return response.IsSuccessStatusCode;
    }
}
