/*
 * Wraps calls to a versioned REST API covering admin trainer detail, organization member
 * management, therapist patients, treatment plans and medical notes, and practice, club, PT and
 * wellness dashboard data. Each method builds a relative "api/v1/..." URL, sends it through the
 * shared _http client, and turns selected status codes into a fallback result: null, false, an
 * empty list, or a silent return. Any other non-success status reaches EnsureSuccessStatusCode and
 * throws HttpRequestException; successful responses are read as JSON into DTOs. Every await uses
 * ConfigureAwait(false), so continuations do not resume on a captured synchronization context.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.Extensions.Logging;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Services;

public sealed partial class CyvidexApiClient : ICyvidexApiClient
{
    /// <summary>
    /// Fetches one trainer's admin detail. 401, 403 and 404 all collapse to null, so a caller
    /// cannot tell "not found" from "not allowed"; any other failing status throws.
    /// </summary>
    public async Task<TrainerAdminDetailDto?> GetAdminTrainerDetailAsync(
        Guid userId,
        CancellationToken ct = default)
    {
        var response = await _http
            .GetAsync($"api/v1/admin/trainers/{userId}", ct)
            .ConfigureAwait(false);

        // The status is checked before EnsureSuccessStatusCode so these expected denials never
        // surface as exceptions.
        if (response.StatusCode is System.Net.HttpStatusCode.Unauthorized or
            System.Net.HttpStatusCode.Forbidden or System.Net.HttpStatusCode.NotFound)
            return null;

        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<TrainerAdminDetailDto>(ct).ConfigureAwait(false);
    }

    /// <summary>
    /// Reads one member's membership within an organization. It uses the same null-on-401/403/404
    /// mapping as the trainer lookup.
    /// </summary>
    public async Task<OrgMemberMembershipDto?> GetOrgMemberMembershipAsync(
        Guid orgId,
        Guid userId,
        CancellationToken ct = default)
    {
        var response = await _http
            .GetAsync($"api/v1/orgs/{orgId}/members/{userId}/membership", ct)
            .ConfigureAwait(false);

        if (response.StatusCode is System.Net.HttpStatusCode.Unauthorized or
            System.Net.HttpStatusCode.Forbidden or System.Net.HttpStatusCode.NotFound)
            return null;

        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<OrgMemberMembershipDto>(ct).ConfigureAwait(false);
    }

    /// <summary>
    /// The three member actions all delegate to PostMemberActionAsync with a fixed verb. For
    /// example, "suspend" becomes POST api/v1/orgs/{orgId}/members/{userId}/suspend.
    /// </summary>
    public Task<bool> SuspendOrgMemberAsync(Guid orgId, Guid userId, CancellationToken ct = default) =>
        PostMemberActionAsync(orgId, userId, "suspend", ct);

    public Task<bool> ReactivateOrgMemberAsync(Guid orgId, Guid userId, CancellationToken ct = default) =>
        PostMemberActionAsync(orgId, userId, "reactivate", ct);

    public Task<bool> RemoveOrgMemberAsync(Guid orgId, Guid userId, CancellationToken ct = default) =>
        PostMemberActionAsync(orgId, userId, "remove", ct);

    /// <summary>
    /// Changes a member's role with a PUT carrying a SetOrgMemberRoleRequest body. 400 and 409 mean
    /// the server refused the change and yield false. 401, 403 and 404 are not mapped here, so
    /// unlike the lookups above they throw via EnsureSuccessStatusCode.
    /// </summary>
    public async Task<bool> SetOrgMemberRoleAsync(Guid orgId, Guid userId, OrgRole role, CancellationToken ct = default)
    {
        var body = new SetOrgMemberRoleRequest(role);
        using var response = await _http
            .PutAsJsonAsync($"api/v1/orgs/{orgId}/members/{userId}/role", body, ct)
            .ConfigureAwait(false);
        // false is reserved for a rejected request; true is returned only after a 2xx status.
        if (response.StatusCode is HttpStatusCode.BadRequest or HttpStatusCode.Conflict)
            return false;
        response.EnsureSuccessStatusCode();
        return true;
    }

    /// <summary>
    /// Shared POST for member state changes. The action string is placed into the path without
    /// escaping; the callers shown pass only fixed literals.
    /// </summary>
    private async Task<bool> PostMemberActionAsync(Guid orgId, Guid userId, string action, CancellationToken ct)
    {
        // Null content sends the POST with no body; the verb in the URL carries the whole intent.
        using var response = await _http
            .PostAsync($"api/v1/orgs/{orgId}/members/{userId}/{action}", null, ct)
            .ConfigureAwait(false);
        // Same result contract as SetOrgMemberRoleAsync: 400/409 give false, other failures throw,
        // and success gives true.
        if (response.StatusCode is HttpStatusCode.BadRequest or HttpStatusCode.Conflict)
            return false;
        response.EnsureSuccessStatusCode();
        return true;
    }

    /// <summary>
    /// Lists the current therapist's patients. Only 401/403 map to an empty array, so a 404 here
    /// throws rather than returning empty.
    /// </summary>
    public async Task<IReadOnlyList<TherapistPatientSummaryDto>> GetTherapistPatientsAsync(CancellationToken ct = default)
    {
        var response = await _http.GetAsync("api/v1/therapist/patients", ct).ConfigureAwait(false);
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
            return Array.Empty<TherapistPatientSummaryDto>();

        response.EnsureSuccessStatusCode();
        var list = await response.Content.ReadFromJsonAsync<List<TherapistPatientSummaryDto>>(ct).ConfigureAwait(false);
        // A body of JSON null deserializes to null. The coalesce keeps the non-null list contract,
        // so callers never need a null check.
        return list ?? new List<TherapistPatientSummaryDto>();
    }

    /// <summary>
    /// Patient detail for a therapist; 401, 403 and 404 give null.
    /// </summary>
    public async Task<TherapistPatientDetailDto?> GetTherapistPatientDetailAsync(
        Guid userId,
        CancellationToken ct = default)
    {
        var response = await _http
            .GetAsync($"api/v1/therapist/patients/{userId}", ct)
            .ConfigureAwait(false);

        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden or HttpStatusCode.NotFound)
            return null;

        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<TherapistPatientDetailDto>(ct).ConfigureAwait(false);
    }

    /// <summary>
    /// Creates or replaces the patient profile with a PUT and returns the profile deserialized from
    /// the response body. Validation failures such as 400 are not mapped and throw.
    /// </summary>
    public async Task<PatientProfileDto?> UpsertPatientProfileAsync(
        Guid userId,
        PatientProfileUpsertDto dto,
        CancellationToken ct = default)
    {
        using var response = await _http
            .PutAsJsonAsync($"api/v1/therapist/patients/{userId}/profile", dto, ct)
            .ConfigureAwait(false);

        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden or HttpStatusCode.NotFound)
            return null;

        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<PatientProfileDto>(ct).ConfigureAwait(false);
    }

    /// <summary>
    /// Creates a treatment plan under a patient. Only 401/403 give null; a 404 for an unknown
    /// patient throws, unlike the plan update and session add below.
    /// </summary>
    public async Task<TreatmentPlanDto?> CreateTreatmentPlanAsync(
        Guid patientUserId,
        TreatmentPlanCreateDto dto,
        CancellationToken ct = default)
    {
        using var response = await _http
            .PostAsJsonAsync($"api/v1/therapist/patients/{patientUserId}/treatment-plans", dto, ct)
            .ConfigureAwait(false);

        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
            return null;

        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<TreatmentPlanDto>(ct).ConfigureAwait(false);
    }

    public async Task<TreatmentPlanDto?> UpdateTreatmentPlanAsync(
        Guid planId,
        TreatmentPlanUpdateDto dto,
        CancellationToken ct = default)
    {
        // The PATCH request is built by hand with JsonContent. The using disposes the request
        // together with its content once the call completes.
        using var request = new HttpRequestMessage(HttpMethod.Patch, $"api/v1/therapist/treatment-plans/{planId}")
        {
            Content = JsonContent.Create(dto)
        };
        using var response = await _http.SendAsync(request, ct).ConfigureAwait(false);

        // Denial or a missing plan gives null, the same as the other therapist reads.
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden or HttpStatusCode.NotFound)
            return null;

        // 409 is checked before EnsureSuccessStatusCode and raised as InvalidOperationException,
        // not HttpRequestException. A caller can therefore catch a concurrency conflict on its own
        // and offer a refresh.
        if (response.StatusCode == HttpStatusCode.Conflict)
            throw new InvalidOperationException("Concurrency conflict — refresh and retry.");

        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<TreatmentPlanDto>(ct).ConfigureAwait(false);
    }

    /// <summary>
    /// Deletes a plan. 404 returns silently, so deleting an already-removed plan succeeds from the
    /// caller's view, while 401/403 still throw.
    /// </summary>
    public async Task DeleteTreatmentPlanAsync(Guid planId, CancellationToken ct = default)
    {
        using var response = await _http
            .DeleteAsync($"api/v1/therapist/treatment-plans/{planId}", ct)
            .ConfigureAwait(false);
        if (response.StatusCode == HttpStatusCode.NotFound)
            return;
        response.EnsureSuccessStatusCode();
    }

    /// <summary>
    /// Adds a session to an existing plan. 401, 403 and 404 give null, so an unknown planId does
    /// not throw.
    /// </summary>
    public async Task<TreatmentPlanSessionDto?> AddTreatmentPlanSessionAsync(
        Guid planId,
        TreatmentPlanSessionCreateDto dto,
        CancellationToken ct = default)
    {
        using var response = await _http
            .PostAsJsonAsync($"api/v1/therapist/treatment-plans/{planId}/sessions", dto, ct)
            .ConfigureAwait(false);

        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden or HttpStatusCode.NotFound)
            return null;

        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<TreatmentPlanSessionDto>(ct).ConfigureAwait(false);
    }

    /// <summary>
    /// Lists a plan's sessions. Every denial and 404 yields an empty array, so an empty result can
    /// also mean "no access" or "no such plan".
    /// </summary>
    public async Task<IReadOnlyList<TreatmentPlanSessionDto>> GetTreatmentPlanSessionsAsync(
        Guid planId,
        CancellationToken ct = default)
    {
        var response = await _http
            .GetAsync($"api/v1/therapist/treatment-plans/{planId}/sessions", ct)
            .ConfigureAwait(false);

        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden or HttpStatusCode.NotFound)
            return Array.Empty<TreatmentPlanSessionDto>();

        response.EnsureSuccessStatusCode();
        // The null-coalesce guards against a JSON null body, as in GetTherapistPatientsAsync.
        var list = await response.Content.ReadFromJsonAsync<List<TreatmentPlanSessionDto>>(ct).ConfigureAwait(false);
        return list ?? new List<TreatmentPlanSessionDto>();
    }

    /// <summary>
    /// Creates a medical note for a patient. As with plan creation, only 401/403 map to null and a
    /// 404 throws.
    /// </summary>
    public async Task<MedicalNoteDto?> CreateMedicalNoteAsync(
        Guid patientUserId,
        MedicalNoteCreateDto dto,
        CancellationToken ct = default)
    {
        using var response = await _http
            .PostAsJsonAsync($"api/v1/therapist/patients/{patientUserId}/medical-notes", dto, ct)
            .ConfigureAwait(false);

        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
            return null;

        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<MedicalNoteDto>(ct).ConfigureAwait(false);
    }

    /// <summary>
    /// Updates a note with a hand-built PATCH. Unlike UpdateTreatmentPlanAsync there is no separate
    /// 409 branch, so a conflict here throws HttpRequestException.
    /// </summary>
    public async Task<MedicalNoteDto?> UpdateMedicalNoteAsync(
        Guid noteId,
        MedicalNoteUpdateDto dto,
        CancellationToken ct = default)
    {
        using var request = new HttpRequestMessage(HttpMethod.Patch, $"api/v1/therapist/medical-notes/{noteId}")
        {
            Content = JsonContent.Create(dto)
        };
        using var response = await _http.SendAsync(request, ct).ConfigureAwait(false);

        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden or HttpStatusCode.NotFound)
            return null;

        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<MedicalNoteDto>(ct).ConfigureAwait(false);
    }

    /// <summary>
    /// Same idempotent delete behaviour as DeleteTreatmentPlanAsync: 404 is ignored and other
    /// failures throw.
    /// </summary>
    public async Task DeleteMedicalNoteAsync(Guid noteId, CancellationToken ct = default)
    {
        using var response = await _http
            .DeleteAsync($"api/v1/therapist/medical-notes/{noteId}", ct)
            .ConfigureAwait(false);
        if (response.StatusCode == HttpStatusCode.NotFound)
            return;
        response.EnsureSuccessStatusCode();
    }

    /// <inheritdoc />
    public async Task<PracticeStatsDto?> GetPracticeStatsAsync(Guid? organizationId = null, CancellationToken ct = default)
    {
        // A null organizationId is passed as a null value. The returned string is appended
        // straight onto the path, with no separator added here.
        var query = BuildQueryString(("organizationId", organizationId?.ToString()));
        var response = await _http.GetAsync("api/v1/practice/stats" + query, ct).ConfigureAwait(false);
        // On 401/403 it passes the response, a label, the fallback value (null here) and Warning
        // level to LogEmptyOnError and returns that helper's result. Any other failing status
        // throws.
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
            return LogEmptyOnError<PracticeStatsDto>(response, "PracticeStats", null, LogLevel.Warning);
        response.EnsureSuccessStatusCode();
        // Unlike the list methods, a JSON null body is returned as null with no fallback, matching
        // the nullable return type.
        return await response.Content.ReadFromJsonAsync<PracticeStatsDto>(ct).ConfigureAwait(false);
    }

    /// <inheritdoc />
    public async Task<IReadOnlyList<PracticePatientDto>> GetPracticePatientsAsync(Guid? organizationId = null, CancellationToken ct = default)
    {
        var query = BuildQueryString(("organizationId", organizationId?.ToString()));
        var response = await _http.GetAsync("api/v1/practice/patients" + query, ct).ConfigureAwait(false);
        // The denial fallback for this list is an empty array handed through LogEmptyOnError.
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
            return LogEmptyOnError<IReadOnlyList<PracticePatientDto>>(response, "PracticePatients",
                Array.Empty<PracticePatientDto>(), LogLevel.Warning);
        response.EnsureSuccessStatusCode();
        // A null body becomes a new empty list, so the result is never null.
        return await response.Content.ReadFromJsonAsync<List<PracticePatientDto>>(ct).ConfigureAwait(false) ?? new List<PracticePatientDto>();
    }

    /// <inheritdoc />
    public async Task<IReadOnlyList<PracticeTreatmentPlanSummaryDto>> GetPracticePatientPlansAsync(
        Guid patientId,
        Guid? organizationId = null,
        CancellationToken ct = default)
    {
        // Plan summaries for one patient in a practice. Unlike its sibling practice calls, 401/403
        // return an empty array directly without going through LogEmptyOnError.
        var query = BuildQueryString(("organizationId", organizationId?.ToString()));
        // The query string is interpolated right after "plans", for example
        // ".../patients/{patientId}/plans" followed by whatever BuildQueryString produced.
        var response = await _http.GetAsync($"api/v1/practice/patients/{patientId}/plans{query}", ct).ConfigureAwait(false);
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
            return Array.Empty<PracticeTreatmentPlanSummaryDto>();
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<List<PracticeTreatmentPlanSummaryDto>>(ct).ConfigureAwait(false)
            ?? new List<PracticeTreatmentPlanSummaryDto>();
    }

    /// <inheritdoc />
    public async Task<ClubStatsDto?> GetClubStatsAsync(Guid? organizationId = null, CancellationToken ct = default)
    {
        // Club dashboard statistics. It follows the same pattern as GetPracticeStatsAsync, with a
        // null fallback on 401/403.
        var query = BuildQueryString(("organizationId", organizationId?.ToString()));
        var response = await _http.GetAsync("api/v1/club/stats" + query, ct).ConfigureAwait(false);
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
            return LogEmptyOnError<ClubStatsDto>(response, "ClubStats", null, LogLevel.Warning);
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<ClubStatsDto>(ct).ConfigureAwait(false);
    }

    /// <inheritdoc />
    public async Task<IReadOnlyList<RecentClubMemberDto>> GetClubMembersAsync(Guid? organizationId = null, CancellationToken ct = default)
    {
        // Club member list, with an empty-array fallback on denial and on a null body.
        var query = BuildQueryString(("organizationId", organizationId?.ToString()));
        var response = await _http.GetAsync("api/v1/club/members" + query, ct).ConfigureAwait(false);
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
            return LogEmptyOnError<IReadOnlyList<RecentClubMemberDto>>(response, "ClubMembers",
                Array.Empty<RecentClubMemberDto>(), LogLevel.Warning);
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<List<RecentClubMemberDto>>(ct).ConfigureAwait(false) ?? new List<RecentClubMemberDto>();
    }

    /// <inheritdoc />
    public async Task<PtStudioStatsDto?> GetPtStudioStatsAsync(Guid? organizationId = null, CancellationToken ct = default)
    {
        // PT studio statistics, with a null fallback on 401/403 and any other failure throwing.
        var query = BuildQueryString(("organizationId", organizationId?.ToString()));
        var response = await _http.GetAsync("api/v1/pt/stats" + query, ct).ConfigureAwait(false);
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
            return LogEmptyOnError<PtStudioStatsDto>(response, "PtStudioStats", null, LogLevel.Warning);
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<PtStudioStatsDto>(ct).ConfigureAwait(false);
    }

    /// <inheritdoc />
    public async Task<IReadOnlyList<WellnessWorkerDto>> GetWellnessWorkersAsync(string tier, CancellationToken ct = default)
    {
        // The tier value is the first path segment after api/v1, escaped with Uri.EscapeDataString
        // so that "a/b" becomes "a%2Fb" and stays one segment. No organization query is sent for
        // this call.
        var response = await _http.GetAsync($"api/v1/{Uri.EscapeDataString(tier)}/workers", ct).ConfigureAwait(false);
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
            return LogEmptyOnError<IReadOnlyList<WellnessWorkerDto>>(response, "WellnessWorkers",
                Array.Empty<WellnessWorkerDto>(), LogLevel.Warning);
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<List<WellnessWorkerDto>>(ct).ConfigureAwait(false) ?? new List<WellnessWorkerDto>();
    }

    /// <inheritdoc />
    public async Task<IReadOnlyList<WellnessClientDto>> GetWellnessClientsAsync(string tier, CancellationToken ct = default)
    {
        // Same tier-based routing as GetWellnessWorkersAsync, ending in "/clients".
        var response = await _http.GetAsync($"api/v1/{Uri.EscapeDataString(tier)}/clients", ct).ConfigureAwait(false);
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
            return LogEmptyOnError<IReadOnlyList<WellnessClientDto>>(response, "WellnessClients",
                Array.Empty<WellnessClientDto>(), LogLevel.Warning);
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<List<WellnessClientDto>>(ct).ConfigureAwait(false) ?? new List<WellnessClientDto>();
    }

    /// <inheritdoc />
    public async Task<IReadOnlyList<PtClientDto>> GetPtClientsAsync(Guid? organizationId = null, CancellationToken ct = default)
    {
        // PT client list, scoped by the optional organization query. 401/403 give an empty array
        // through LogEmptyOnError, and a null body becomes an empty list.
        var query = BuildQueryString(("organizationId", organizationId?.ToString()));
        var response = await _http.GetAsync("api/v1/pt/clients" + query, ct).ConfigureAwait(false);
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
            return LogEmptyOnError<IReadOnlyList<PtClientDto>>(response, "PtClients",
                Array.Empty<PtClientDto>(), LogLevel.Warning);
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<List<PtClientDto>>(ct).ConfigureAwait(false) ?? new List<PtClientDto>();
    }
}
