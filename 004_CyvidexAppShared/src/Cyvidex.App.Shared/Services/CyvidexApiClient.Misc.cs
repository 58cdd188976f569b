/*
 * A partial of the app's HTTP API client that wraps REST endpoints for organisation settings,
 * practice therapists and insurance claims, user and organisation search, and the caller's own
 * medication plan with its entries, categories, shares and scans. Each public method sends one
 * request through the shared _http client, maps selected status codes to null, an empty list or a
 * silent return, and otherwise deserializes the JSON body. Methods in the org, practice and search
 * groups throw on unmapped failures via EnsureSuccessStatusCode. Most of the medication-plan
 * methods turn any non-success status into null or an empty list instead. Optional filters become
 * a query string through BuildQueryString, which drops null values.
 */
using System.Net;
using System.Net.Http.Json;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Services;

public sealed partial class CyvidexApiClient
{
    // ---------------- Setup / Admin config bootstrap ----------------

    public async Task<OrgDto?> GetOrgAsync(Guid orgId, CancellationToken ct = default)
    {
        // Access denied (401/403) and a missing org (404) all come back as null, so callers cannot
        // tell them apart.
        var response = await _http.GetAsync($"api/v1/orgs/{orgId}", ct).ConfigureAwait(false);
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden or HttpStatusCode.NotFound)
        {
            return null;
        }
        // Any other non-2xx status, for example 500, throws HttpRequestException here instead of
        // returning null.
        response.EnsureSuccessStatusCode();
        // May still return null if the body is the JSON literal null.
        return await response.Content.ReadFromJsonAsync<OrgDto>(ct).ConfigureAwait(false);
    }

    public async Task<OrgDto?> UpdateOrgAsync(Guid orgId, OrgUpdateDto dto, CancellationToken ct = default)
    {
        var response = await _http.PatchAsJsonAsync($"api/v1/orgs/{orgId}", dto, ct).ConfigureAwait(false);
        // The 409 check runs before the access check and before EnsureSuccessStatusCode. This lets
        // callers catch a concurrency conflict as InvalidOperationException rather than a generic
        // HttpRequestException.
        if (response.StatusCode == HttpStatusCode.Conflict)
        {
            throw new InvalidOperationException("Concurrency conflict — refresh and retry.");
        }
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden or HttpStatusCode.NotFound)
        {
            return null;
        }
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<OrgDto>(ct).ConfigureAwait(false);
    }

    // ---------------- Practice mode ----------------

    public async Task<IReadOnlyList<PracticeTherapistDto>> GetPracticeTherapistsAsync(
        Guid? organizationId = null,
        CancellationToken ct = default)
    {
        // With organizationId null the query is an empty string, so the URL is just
        // api/v1/practice/therapists. With a value it becomes "?organizationId=" followed by the
        // Guid's default string form.
        var query = BuildQueryString(
            ("organizationId", organizationId?.ToString()));
        var response = await _http.GetAsync($"api/v1/practice/therapists{query}", ct).ConfigureAwait(false);
        // Only 401/403 yield an empty list; a 404 falls through to EnsureSuccessStatusCode and
        // throws.
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
        {
            return Array.Empty<PracticeTherapistDto>();
        }
        response.EnsureSuccessStatusCode();
        // A JSON null body is replaced by an empty list, so callers never receive null from this
        // method.
        return await response.Content.ReadFromJsonAsync<List<PracticeTherapistDto>>(ct).ConfigureAwait(false)
               ?? new List<PracticeTherapistDto>();
    }

    public async Task<IReadOnlyList<InsuranceClaimDto>> GetPracticeClaimsAsync(
        Guid? organizationId = null,
        InsuranceClaimStatus? status = null,
        CancellationToken ct = default)
    {
        // The enum's ToString sends the member name. If both filters are set the result is
        // "?organizationId=…&status=Name"; if both are null no query is appended.
        var query = BuildQueryString(
            ("organizationId", organizationId?.ToString()),
            ("status", status?.ToString()));
        var response = await _http.GetAsync($"api/v1/practice/claims{query}", ct).ConfigureAwait(false);
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
        {
            return Array.Empty<InsuranceClaimDto>();
        }
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<List<InsuranceClaimDto>>(ct).ConfigureAwait(false)
               ?? new List<InsuranceClaimDto>();
    }

    public async Task<InsuranceClaimDto?> CreateInsuranceClaimAsync(
        Guid? organizationId,
        InsuranceClaimCreateDto dto,
        CancellationToken ct = default)
    {
        var query = BuildQueryString(
            ("organizationId", organizationId?.ToString()));
        // The using declaration disposes the response when the method returns, after the body has
        // been read.
        using var response = await _http.PostAsJsonAsync($"api/v1/practice/claims{query}", dto, ct).ConfigureAwait(false);
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
        {
            return null;
        }
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<InsuranceClaimDto>(ct).ConfigureAwait(false);
    }

    public async Task<InsuranceClaimDto?> UpdateInsuranceClaimAsync(
        Guid claimId,
        InsuranceClaimUpdateDto dto,
        CancellationToken ct = default)
    {
        // JsonContent.Create serializes dto as JSON. The request message, and with it that
        // content, is disposed at the end of the method.
        using var request = new HttpRequestMessage(HttpMethod.Patch, $"api/v1/practice/claims/{claimId}")
        {
            Content = JsonContent.Create(dto)
        };
        using var response = await _http.SendAsync(request, ct).ConfigureAwait(false);
        // Unlike create, a 404 here also maps to null, covering a claim id that does not exist.
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden or HttpStatusCode.NotFound)
        {
            return null;
        }
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<InsuranceClaimDto>(ct).ConfigureAwait(false);
    }

    public async Task DeleteInsuranceClaimAsync(Guid claimId, CancellationToken ct = default)
    {
        using var response = await _http.DeleteAsync($"api/v1/practice/claims/{claimId}", ct).ConfigureAwait(false);
        // A 404 counts as already deleted, so deleting the same claim twice does not throw; other
        // failures do.
        if (response.StatusCode == HttpStatusCode.NotFound)
        {
            return;
        }
        response.EnsureSuccessStatusCode();
    }

    // ---------------- Cross-app user / org search ----------------

    public async Task<IReadOnlyList<UserSearchResultDto>> SearchUsersAsync(
        string? q = null,
        int? limit = null,
        OrganizationKind? kind = null,
        CancellationToken ct = default)
    {
        // Example: q "a b" and limit 20 give "?q=a%20b&limit=20", because EscapeDataString encodes
        // the space as %20. A null parameter is omitted entirely.
        var query = BuildQueryString(
            ("q", q),
            ("limit", limit?.ToString()),
            ("kind", kind?.ToString()));
        var response = await _http.GetAsync($"api/v1/search/users{query}", ct).ConfigureAwait(false);
        // Access failures give an empty result list; any other error status throws.
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
        {
            return Array.Empty<UserSearchResultDto>();
        }
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<List<UserSearchResultDto>>(ct).ConfigureAwait(false)
               ?? new List<UserSearchResultDto>();
    }

    public async Task<IReadOnlyList<OrgSearchResultDto>> SearchOrgsAsync(
        string? q = null,
        int? limit = null,
        OrganizationKind? kind = null,
        CancellationToken ct = default)
    {
        var query = BuildQueryString(
            ("q", q),
            ("limit", limit?.ToString()),
            ("kind", kind?.ToString()));
        // Same query shape and status handling as the user search, against the organisation search
        // endpoint.
        var response = await _http.GetAsync($"api/v1/search/orgs{query}", ct).ConfigureAwait(false);
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
        {
            return Array.Empty<OrgSearchResultDto>();
        }
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<List<OrgSearchResultDto>>(ct).ConfigureAwait(false)
               ?? new List<OrgSearchResultDto>();
    }

    // ---------------- My medication plan (BMP-style) ----------------

    public async Task<MedicationPlanDto?> GetMyMedicationPlanAsync(CancellationToken ct = default)
    {
        // 401/403 give null, but a 404 is not mapped and throws through EnsureSuccessStatusCode.
        var response = await _http.GetAsync("api/v1/me/medication-plan", ct).ConfigureAwait(false);
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
        {
            return null;
        }
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<MedicationPlanDto>(ct).ConfigureAwait(false);
    }

    public async Task<MedicationPlanDto?> UpdateMyMedicationPlanAsync(
        MedicationPlanHeaderUpdateDto dto,
        CancellationToken ct = default)
    {
        var response = await _http.PatchAsJsonAsync("api/v1/me/medication-plan", dto, ct).ConfigureAwait(false);
        // From here on, most medication-plan calls return null for every non-success status, 4xx
        // and 5xx alike, so the cause of a failure is not visible to callers. Network errors and
        // cancellation still propagate as exceptions from HttpClient.
        if (!response.IsSuccessStatusCode)
        {
            return null;
        }
        return await response.Content.ReadFromJsonAsync<MedicationPlanDto>(ct).ConfigureAwait(false);
    }

    public async Task<MedicationPlanEntryDto?> AddMedicationEntryAsync(
        MedicationPlanEntryCreateDto dto,
        CancellationToken ct = default)
    {
        // Returns the created entry as the server serialized it, or null on any error status.
        var response = await _http.PostAsJsonAsync("api/v1/me/medication-plan/entries", dto, ct).ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
        {
            return null;
        }
        return await response.Content.ReadFromJsonAsync<MedicationPlanEntryDto>(ct).ConfigureAwait(false);
    }

    public async Task<MedicationPlanEntryDto?> UpdateMedicationEntryAsync(
        Guid entryId,
        MedicationPlanEntryUpdateDto dto,
        CancellationToken ct = default)
    {
        // The entry id goes into the path; any non-success status, including a missing entry,
        // yields null.
        var response = await _http.PatchAsJsonAsync($"api/v1/me/medication-plan/entries/{entryId}", dto, ct).ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
        {
            return null;
        }
        return await response.Content.ReadFromJsonAsync<MedicationPlanEntryDto>(ct).ConfigureAwait(false);
    }

    public async Task DeleteMedicationEntryAsync(Guid entryId, CancellationToken ct = default)
    {
        // A missing entry is treated as already removed; other error statuses throw, unlike the
        // add and update calls above.
        using var response = await _http.DeleteAsync($"api/v1/me/medication-plan/entries/{entryId}", ct).ConfigureAwait(false);
        if (response.StatusCode == HttpStatusCode.NotFound)
        {
            return;
        }
        response.EnsureSuccessStatusCode();
    }

    public async Task<IReadOnlyList<MedicationCategoryDto>> GetMedicationCategoriesAsync(CancellationToken ct = default)
    {
        var response = await _http.GetAsync("api/v1/me/medication-plan/categories", ct).ConfigureAwait(false);
        // Every failure status yields an empty list, the same result as a user with no categories.
        if (!response.IsSuccessStatusCode)
        {
            return Array.Empty<MedicationCategoryDto>();
        }
        return await response.Content
            .ReadFromJsonAsync<List<MedicationCategoryDto>>(ct)
            .ConfigureAwait(false) ?? new List<MedicationCategoryDto>();
    }

    public async Task<MedicationCategoryDto?> CreateMedicationCategoryAsync(
        MedicationCategoryCreateDto dto,
        CancellationToken ct = default)
    {
        // Returns the created category, or null on any non-success status.
        var response = await _http.PostAsJsonAsync(
            "api/v1/me/medication-plan/categories", dto, ct).ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
        {
            return null;
        }
        return await response.Content
            .ReadFromJsonAsync<MedicationCategoryDto>(ct).ConfigureAwait(false);
    }

    public async Task<MedicationCategoryDto?> UpdateMedicationCategoryAsync(
        Guid id,
        MedicationCategoryUpdateDto dto,
        CancellationToken ct = default)
    {
        // The category id is in the path; returns null on any error status.
        var response = await _http.PatchAsJsonAsync(
            $"api/v1/me/medication-plan/categories/{id}", dto, ct).ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
        {
            return null;
        }
        return await response.Content
            .ReadFromJsonAsync<MedicationCategoryDto>(ct).ConfigureAwait(false);
    }

    public async Task DeleteMedicationCategoryAsync(Guid id, CancellationToken ct = default)
    {
        // Same delete pattern: 404 is ignored, other failures throw.
        using var response = await _http.DeleteAsync(
            $"api/v1/me/medication-plan/categories/{id}", ct).ConfigureAwait(false);
        if (response.StatusCode == HttpStatusCode.NotFound)
        {
            return;
        }
        response.EnsureSuccessStatusCode();
    }

    // ---------------- Medication plan sharing ----------------

    public async Task<IReadOnlyList<MedicationPlanShareDto>> GetMedicationPlanSharesAsync(CancellationToken ct = default)
    {
        // Lists the current user's outgoing shares; every failure status yields an empty list.
        var response = await _http.GetAsync("api/v1/me/medication-plan/shares", ct).ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
        {
            return Array.Empty<MedicationPlanShareDto>();
        }
        return await response.Content
            .ReadFromJsonAsync<List<MedicationPlanShareDto>>(ct)
            .ConfigureAwait(false) ?? new List<MedicationPlanShareDto>();
    }

    public async Task<MedicationPlanShareDto?> CreateMedicationPlanShareAsync(
        MedicationPlanShareCreateDto dto,
        CancellationToken ct = default)
    {
        // Returns the created share, or null if the server rejects the request for any reason.
        var response = await _http.PostAsJsonAsync(
            "api/v1/me/medication-plan/shares", dto, ct).ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
        {
            return null;
        }
        return await response.Content
            .ReadFromJsonAsync<MedicationPlanShareDto>(ct).ConfigureAwait(false);
    }

    public async Task DeleteMedicationPlanShareAsync(Guid shareId, CancellationToken ct = default)
    {
        // Deleting a share that no longer exists returns quietly; other error statuses throw.
        using var response = await _http.DeleteAsync(
            $"api/v1/me/medication-plan/shares/{shareId}", ct).ConfigureAwait(false);
        if (response.StatusCode == HttpStatusCode.NotFound)
        {
            return;
        }
        response.EnsureSuccessStatusCode();
    }

    public async Task<IReadOnlyList<SharedMedicationPlanSummaryDto>> GetSharedMedicationPlansAsync(
        CancellationToken ct = default)
    {
        // Lists plan summaries reachable through shares; every failure status yields an empty
        // list.
        var response = await _http.GetAsync(
            "api/v1/me/shared-medication-plans", ct).ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
        {
            return Array.Empty<SharedMedicationPlanSummaryDto>();
        }
        return await response.Content
                   .ReadFromJsonAsync<List<SharedMedicationPlanSummaryDto>>(ct)
                   .ConfigureAwait(false)
               ?? new List<SharedMedicationPlanSummaryDto>();
    }

    public async Task<MedicationPlanDto?> GetMedicationPlanAsync(Guid planId, CancellationToken ct = default)
    {
        // Reads a plan by id from outside the /me path. Like GetOrgAsync, 401/403/404 all become
        // null and other failures throw.
        var response = await _http.GetAsync(
            $"api/v1/medication-plans/{planId}", ct).ConfigureAwait(false);
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden or HttpStatusCode.NotFound)
        {
            return null;
        }
        response.EnsureSuccessStatusCode();
        return await response.Content
            .ReadFromJsonAsync<MedicationPlanDto>(ct).ConfigureAwait(false);
    }

    public async Task<BmpScanPreviewDto?> PreviewMedicationPlanScanAsync(
        BmpScanRequestDto dto,
        CancellationToken ct = default)
    {
        // Returns the preview payload for a scan request, or null on any error status.
        var response = await _http.PostAsJsonAsync(
            "api/v1/me/medication-plan/scan-preview", dto, ct).ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
        {
            return null;
        }
        return await response.Content
            .ReadFromJsonAsync<BmpScanPreviewDto>(ct).ConfigureAwait(false);
    }

    public async Task<MedicationPlanDto?> ApplyMedicationPlanScanAsync(
        BmpScanApplyRequestDto dto,
        CancellationToken ct = default)
    {
        // Returns the updated plan after the scan is applied, or null on any error status.
        var response = await _http.PostAsJsonAsync(
            "api/v1/me/medication-plan/scan-apply", dto, ct).ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
        {
            return null;
        }
        return await response.Content
            .ReadFromJsonAsync<MedicationPlanDto>(ct).ConfigureAwait(false);
    }

    /// <summary>
    /// Uploads a plan photo / PDF page as a multipart form file and returns the scan result,
    /// or <c>null</c> when the request fails.
    /// </summary>
    public async Task<BmpScanUploadResponseDto?> UploadMedicationPlanScanAsync(
        Stream fileContent,
        string fileName,
        string contentType,
        CancellationToken ct = default)
    {
        // Disposing the form at the end also disposes the StreamContent added to it, and with it
        // the caller's fileContent stream.
        using var form = new MultipartFormDataContent();
        var streamContent = new StreamContent(fileContent);
        // An invalid contentType makes the MediaTypeHeaderValue constructor throw FormatException
        // before any request is sent.
        streamContent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(contentType);
        // The part is sent under form field name "file", and fileName becomes the filename in its
        // Content-Disposition header.
        form.Add(streamContent, "file", fileName);

        var response = await _http.PostAsync(
            "api/v1/me/medication-plan/scan-upload", form, ct).ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
        {
            return null;
        }
        return await response.Content
            .ReadFromJsonAsync<BmpScanUploadResponseDto>(ct).ConfigureAwait(false);
    }

    /// <summary>
    /// Builds a simple <c>?key=value&amp;key=value</c> query string from non-null pairs.
    /// </summary>
    private static string BuildQueryString(params (string Key, string? Value)[] pairs)
    {
        // Example: pairs ("q", "x y"), ("limit", null), ("kind", "Clinic") produce
        // "?q=x%20y&kind=Clinic".
        var builder = new System.Text.StringBuilder();
        foreach (var (key, value) in pairs)
        {
            // Only null is skipped. An empty string is kept and produces "key=" with no value.
            if (value is null)
            {
                continue;
            }
            // The first pair kept gets '?' and later ones get '&'. The builder's length is zero
            // only until the first pair is appended.
            builder.Append(builder.Length == 0 ? '?' : '&');
            // Both key and value are percent-encoded, so characters such as '&' or '=' in a value
            // cannot split the query.
            builder.Append(Uri.EscapeDataString(key));
            builder.Append('=');
            builder.Append(Uri.EscapeDataString(value));
        }
        // Returns an empty string when no pairs survive, so callers can always append the result
        // to a path.
        return builder.ToString();
    }

    public async Task<InviteLinkDto?> GetOrgInviteAsync(Guid organizationId, CancellationToken ct = default)
    {
        // The leading slash makes this path absolute against the client's BaseAddress host, so any
        // path segment in BaseAddress is replaced. The other methods use relative paths, which are
        // resolved against BaseAddress.
        var response = await _http.GetAsync($"/api/v1/orgs/{organizationId}/invite", ct).ConfigureAwait(false);
        // Only 404 and 403 map to null here; a 401 falls through to EnsureSuccessStatusCode and
        // throws.
        if (response.StatusCode == System.Net.HttpStatusCode.NotFound
            || response.StatusCode == System.Net.HttpStatusCode.Forbidden)
        {
            return null;
        }
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<InviteLinkDto>(cancellationToken: ct).ConfigureAwait(false);
    }
}
