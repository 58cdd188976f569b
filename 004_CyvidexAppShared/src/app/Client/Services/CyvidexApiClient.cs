/*
 * Wraps the back end's HTTP endpoints for the site editor, onboarding, org billing and pricing,
 * and member subscriptions in typed async calls on the shared `_http` client. Each call builds a
 * relative path from its ids, sends or reads JSON, and then handles failure in one of two ways: it
 * throws through `EnsureSuccessStatusCode`, or it turns chosen statuses into null, false or a
 * quiet return. Site media listing instead logs through `LogEmptyOnError` and returns an empty
 * list. That logger picks its level with `DegradeErrorLevel`, using the session view from
 * `ResolveSignedIn` and, as a backup, the request headers checked by `RequestCarriedCredentials`.
 */
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Logging;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;
using Cyvidex.Sites.Content;

namespace Cyvidex.App.Shared.Services;

public sealed partial class CyvidexApiClient : ICyvidexApiClient
{
    /// <summary>
    /// Only the new status goes in the body, wrapped in `UpdateSubmissionStatusRequest`. Any
    /// non-success status throws `HttpRequestException`, and no response body is read.
    /// </summary>
    public async Task UpdateSiteFormSubmissionStatusAsync(Guid websiteId, Guid submissionId, SiteFormSubmissionStatus status, CancellationToken ct = default)
    {
        using var resp = await this._http.PutAsJsonAsync($"api/v1/admin/sites/{websiteId}/form-submissions/{submissionId}/status", new UpdateSubmissionStatusRequest(status), ct).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
    }

    public async Task DeleteSiteFormSubmissionAsync(Guid websiteId, Guid submissionId, CancellationToken ct = default)
    {
        // Unlike the block and team-member deletes further down, a 404 here is not tolerated and
        // throws.
        using var resp = await this._http.DeleteAsync($"api/v1/admin/sites/{websiteId}/form-submissions/{submissionId}", ct).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
    }

    // 401/403/404 = no editor for this caller: a clean absence.
    public async Task<SiteEditorDto?> GetSiteEditorAsync(Guid websiteId, CancellationToken ct = default)
    {
        using var resp = await this._http.GetAsync($"api/v1/admin/sites/{websiteId}/editor", ct).ConfigureAwait(false);
        if (resp.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden or HttpStatusCode.NotFound) return null;
        // Any failure outside the three statuses handled above, such as a 500, still throws.
        resp.EnsureSuccessStatusCode();
        // A body holding JSON null gives null here as well, which callers cannot tell apart from
        // the absence cases above.
        return await resp.Content.ReadFromJsonAsync<SiteEditorDto>(ct).ConfigureAwait(false);
    }

    public async Task UpdateSitePageAsync(Guid websiteId, Guid pageId, UpdatePageRequest req, CancellationToken ct = default)
    {
        // The whole page update goes in a single PUT. Any non-success status throws.
        using var resp = await this._http.PutAsJsonAsync($"api/v1/admin/sites/{websiteId}/pages/{pageId}", req, ct).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
    }

    public async Task UpdateWebsiteSettingsAsync(Guid websiteId, UpdateWebsiteSettingsRequest req, CancellationToken ct = default)
    {
        // Same pattern as the page update, but scoped to the website as a whole.
        using var resp = await this._http.PutAsJsonAsync($"api/v1/admin/sites/{websiteId}/settings", req, ct).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
    }

    public async Task UpdateSiteBlockAsync(Guid websiteId, Guid blockId, UpdateBlockRequest req, CancellationToken ct = default)
    {
        // The block is addressed by website and block id only, with no page id in the path.
        using var resp = await this._http.PutAsJsonAsync($"api/v1/admin/sites/{websiteId}/blocks/{blockId}", req, ct).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
    }

    public async Task ReorderSiteBlocksAsync(Guid websiteId, Guid pageId, IReadOnlyList<Guid> blockIds, CancellationToken ct = default)
    {
        // The ids are serialized in the order given, and that list order is what the block-order
        // endpoint receives.
        using var resp = await this._http.PutAsJsonAsync($"api/v1/admin/sites/{websiteId}/pages/{pageId}/block-order", new ReorderBlocksRequest(blockIds), ct).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
    }

    public async Task<Guid> AddSiteBlockAsync(Guid websiteId, Guid pageId, string type, int? order = null, CancellationToken ct = default)
    {
        // When `order` is null it is still sent as null inside `AddBlockRequest`.
        using var resp = await this._http.PostAsJsonAsync($"api/v1/admin/sites/{websiteId}/pages/{pageId}/blocks", new AddBlockRequest(type, order), ct).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        var created = await resp.Content.ReadFromJsonAsync<AddBlockResponse>(ct).ConfigureAwait(false);
        // This expects every success body to hold an `AddBlockResponse`. A JSON null body would
        // fail here with `NullReferenceException` instead of returning an empty Guid.
        return created!.BlockId;
    }

    // Idempotent: 404 (already gone) resolves as a clean no-op.
    public async Task DeleteSiteBlockAsync(Guid websiteId, Guid blockId, CancellationToken ct = default)
    {
        using var resp = await this._http.DeleteAsync($"api/v1/admin/sites/{websiteId}/blocks/{blockId}", ct).ConfigureAwait(false);
        // A 204 returns before the check below. Any other 2xx still passes
        // `EnsureSuccessStatusCode`, and statuses such as 403 or 500 throw.
        if (resp.StatusCode is HttpStatusCode.NoContent or HttpStatusCode.NotFound) return;
        resp.EnsureSuccessStatusCode();
    }

    public async Task<Guid> CreateSiteTeamMemberAsync(Guid websiteId, UpsertTeamMemberRequest req, CancellationToken ct = default)
    {
        // The same `UpsertTeamMemberRequest` shape serves both create and update. Only the verb
        // and path differ.
        using var resp = await this._http.PostAsJsonAsync($"api/v1/admin/sites/{websiteId}/team", req, ct).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        var created = await resp.Content.ReadFromJsonAsync<CreateTeamMemberResponse>(ct).ConfigureAwait(false);
        // As with `AddSiteBlockAsync`, a missing body surfaces as `NullReferenceException` on the
        // null-forgiving access.
        return created!.Id;
    }

    public async Task UpdateSiteTeamMemberAsync(Guid websiteId, Guid memberId, UpsertTeamMemberRequest req, CancellationToken ct = default)
    {
        // A 404 for an unknown member throws here, while the delete below tolerates it.
        using var resp = await this._http.PutAsJsonAsync($"api/v1/admin/sites/{websiteId}/team/{memberId}", req, ct).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
    }

    // Idempotent: 404 (already gone) resolves as a clean no-op.
    public async Task DeleteSiteTeamMemberAsync(Guid websiteId, Guid memberId, CancellationToken ct = default)
    {
        using var resp = await this._http.DeleteAsync($"api/v1/admin/sites/{websiteId}/team/{memberId}", ct).ConfigureAwait(false);
        // Example: 204 or 404 returns, 200 passes the check below, and 403 throws
        // `HttpRequestException`.
        if (resp.StatusCode is HttpStatusCode.NoContent or HttpStatusCode.NotFound) return;
        resp.EnsureSuccessStatusCode();
    }

    public async Task<IReadOnlyList<SiteMediaItemDto>> GetSiteMediaAsync(Guid websiteId, CancellationToken ct = default)
    {
        // This is the one read in this part that does not throw on failure.
        using var resp = await this._http.GetAsync($"api/v1/admin/sites/{websiteId}/media", ct).ConfigureAwait(false);
        // Because `LogLevel.Debug` is passed as the fallback, `DegradeErrorLevel` yields Debug for
        // every status. Every failed media listing therefore logs at Debug and returns an empty
        // array.
        if (!resp.IsSuccessStatusCode)
            return LogEmptyOnError<IReadOnlyList<SiteMediaItemDto>>(resp, "SiteMedia", Array.Empty<SiteMediaItemDto>(), LogLevel.Debug);
        // A JSON null body also becomes an empty list, so callers never get null.
        return await resp.Content.ReadFromJsonAsync<List<SiteMediaItemDto>>(ct).ConfigureAwait(false)
               ?? [];
    }

    // Non-success resolves as null: nothing was uploaded.
    public async Task<SiteMediaItemDto?> UploadSiteMediaAsync(Guid websiteId, Stream content, string fileName, string contentType, CancellationToken ct = default)
    {
        // Builds a multipart body with one part. Disposing `form` at the end also disposes the
        // parts added to it.
        using var form = new MultipartFormDataContent();
        var file = new StreamContent(content);
        // `MediaTypeHeaderValue` throws `FormatException` when `contentType` is not a valid media
        // type. That happens before any request is sent.
        file.Headers.ContentType = new MediaTypeHeaderValue(contentType);
        // The part is named "file" and carries the caller's `fileName` as its filename parameter.
        form.Add(file, "file", fileName);
        var resp = await this._http.PostAsync($"api/v1/admin/sites/{websiteId}/media", form, ct).ConfigureAwait(false);
        // Every non-success status returns null without reading the body. Only failures of the
        // send itself, such as cancellation, escape as exceptions.
        if (!resp.IsSuccessStatusCode) return null;
        return await resp.Content.ReadFromJsonAsync<SiteMediaItemDto>(ct).ConfigureAwait(false);
    }

    // Logs a failed response and hands back the caller's empty fallback. The level
    // comes from DegradeErrorLevel, judged against whether this process believes
    // itself signed in; when that cannot be read, whether the request itself
    // carried a credential stands in for it.
    private T LogEmptyOnError<T>(HttpResponseMessage resp, string resource, T fallback = default!,
        LogLevel level = LogLevel.Warning)
    {
        // Called with a success response, it logs nothing and simply returns the fallback.
        if (!resp.IsSuccessStatusCode)
        {
            // Checks only what this request's headers carried, which may differ from the session
            // state read on the next line.
            var requestAuthenticated = RequestCarriedCredentials(resp.RequestMessage);
            // Example: the auth store is disposed and the provider has not finished loading, so
            // `ResolveSignedIn` gives null. If the request carried an Authorization header, the
            // believed value becomes true, and a 401 then logs at the caller's level rather than
            // Debug.
            var believedAuthenticated = ResolveSignedIn(_authState, _authenticationStateProvider) ?? requestAuthenticated;
            // Both flags are logged, so a session that believes itself signed in but sent no
            // credential shows up in the output.
            _logger.Log(
                DegradeErrorLevel(resp.StatusCode, level, requestAuthenticated: believedAuthenticated),
                "ApiClient.{Resource}: non-success status={Status}; returning empty authenticated={Authenticated} credentialSent={CredentialSent}",
                resource, (int)resp.StatusCode, believedAuthenticated, requestAuthenticated);
        }
        // When no fallback is passed, this is `default(T)`, which is null for reference types.
        return fallback;
    }

    /// <summary>Level a failed client call logs at. A 403 always logs at Debug; a
    /// 401 logs at Debug when the request was not authenticated. Every other
    /// status logs at the caller's fallback.</summary>
    public static LogLevel DegradeErrorLevel(HttpStatusCode status, LogLevel fallback,
        bool requestAuthenticated = true)
        => status switch
        {
            HttpStatusCode.Forbidden => LogLevel.Debug,
            HttpStatusCode.Unauthorized when !requestAuthenticated => LogLevel.Debug,
            _ => fallback,
        };

    /// <summary>How this process's own session currently reads. The auth state is
    /// consulted first; when it does not say signed in, the provider is read if its
    /// state is already available. Null when neither can tell (including a store
    /// disposed mid-read).</summary>
    internal static bool? ResolveSignedIn(Auth.IAuthState? authState,
        AuthenticationStateProvider? provider)
    {
        // Null means "unknown" and stays so unless one of the sources below gives an answer.
        bool? signedIn = null;
        try
        {
            // Reading `IsLoggedIn` can throw `ObjectDisposedException` when the store is disposed.
            // The catch below swallows it and `signedIn` stays null.
            signedIn = authState?.IsLoggedIn;
        }
        catch (ObjectDisposedException)
        {
        }
        // Only a definite true short-circuits. A false from the auth state still lets the provider
        // report a signed-in user.
        if (signedIn is true) return true;
        // Without a provider, the auth-state result stands: true, false, or null when the state
        // was missing or disposed.
        if (provider is null) return signedIn;
        try
        {
            // The task is inspected rather than awaited, which keeps this method synchronous.
            var read = provider.GetAuthenticationStateAsync();
            // `.Result` is read only for a task that has already completed successfully, so it
            // never blocks. A pending or faulted read gives null, and an anonymous user gives
            // false.
            return read.IsCompletedSuccessfully
                ? read.Result.User.Identity?.IsAuthenticated == true
                : null;
        }
        catch (Exception e) when (e is ObjectDisposedException or InvalidOperationException)
        {
            // Covers a provider that is disposed or not ready and throws straight from
            // `GetAuthenticationStateAsync`.
            return null;
        }
    }

    /// <summary>Whether the outbound request carried a credential: an Authorization
    /// header, or one of the X-Dev-User-Id / X-E2E-Test-User identity headers. A
    /// missing request reads false.</summary>
    internal static bool RequestCarriedCredentials(HttpRequestMessage? request)
        => request is not null
            && (request.Headers.Authorization is not null
                || request.Headers.Contains("X-Dev-User-Id")
                || request.Headers.Contains("X-E2E-Test-User"));

    public async Task<bool> SignupAsync(OnboardingSignupDto dto, CancellationToken ct = default)
    {
        using var resp = await this._http.PostAsJsonAsync("api/v1/onboarding/signup", dto, ct).ConfigureAwait(false);
        // A 409 means the signup was refused as a conflict and returns false. Other failures
        // throw, and any success returns true without reading a body.
        if (resp.StatusCode == HttpStatusCode.Conflict) return false;
        resp.EnsureSuccessStatusCode();
        return true;
    }

    public async Task<OnboardingOrgDto?> CreateOnboardingOrgAsync(OnboardingOrgCreateDto dto, CancellationToken ct = default)
    {
        // Every non-success status throws. A JSON null body on success returns null.
        using var resp = await this._http.PostAsJsonAsync("api/v1/onboarding/org", dto, ct).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<OnboardingOrgDto>(ct).ConfigureAwait(false);
    }

    public async Task<string?> StartCheckoutAsync(OnboardingCheckoutDto dto, CancellationToken ct = default)
    {
        using var resp = await this._http.PostAsJsonAsync("api/v1/onboarding/checkout", dto, ct).ConfigureAwait(false);
        // A 503 returns null, and so does a success whose session or `Url` is null. Both look the
        // same to the caller.
        if (resp.StatusCode == HttpStatusCode.ServiceUnavailable) return null;
        resp.EnsureSuccessStatusCode();
        var session = await resp.Content.ReadFromJsonAsync<OnboardingCheckoutSessionDto>(ct).ConfigureAwait(false);
        return session?.Url;
    }

    public async Task<OrgBillingDto?> GetOrgBillingAsync(Guid orgId, CancellationToken ct = default)
        => await this._http.GetFromJsonAsync<OrgBillingDto>($"api/v1/admin/org/{orgId}/billing", ct).ConfigureAwait(false);

    public async Task<string?> StartBillingPortalAsync(Guid orgId, CancellationToken ct = default)
    {
        using var resp = await this._http.PostAsync($"api/v1/admin/org/{orgId}/billing/portal", null, ct).ConfigureAwait(false);
        // 409 and 503 both resolve as a clean absence.
        if (resp.StatusCode is HttpStatusCode.Conflict or HttpStatusCode.ServiceUnavailable) return null;
        // Statuses other than the two handled above, such as 401 or 404, throw.
        resp.EnsureSuccessStatusCode();
        var portal = await resp.Content.ReadFromJsonAsync<OrgBillingPortalDto>(ct).ConfigureAwait(false);
        // A body without a URL also yields null, the same as a 409 or 503.
        return portal?.Url;
    }

    public async Task<OrgConnectStatusDto?> GetOrgConnectStatusAsync(Guid orgId, CancellationToken ct = default)
        => await this._http.GetFromJsonAsync<OrgConnectStatusDto>($"api/v1/admin/org/{orgId}/connect", ct).ConfigureAwait(false);

    public async Task<string?> StartOrgConnectOnboardingAsync(Guid orgId, CancellationToken ct = default)
    {
        using var resp = await this._http.PostAsync($"api/v1/admin/org/{orgId}/connect/onboarding", null, ct).ConfigureAwait(false);
        // Uses the same null mapping as the billing portal, and the same caveat applies to a
        // missing `Url`.
        if (resp.StatusCode is HttpStatusCode.Conflict or HttpStatusCode.ServiceUnavailable) return null;
        resp.EnsureSuccessStatusCode();
        var dto = await resp.Content.ReadFromJsonAsync<OrgConnectOnboardingDto>(ct).ConfigureAwait(false);
        return dto?.Url;
    }

    public async Task<IReadOnlyList<OrgPricingPlanDto>> GetOrgPricingPlansAsync(Guid orgId, CancellationToken ct = default)
        => await this._http.GetFromJsonAsync<List<OrgPricingPlanDto>>($"api/v1/admin/org/{orgId}/pricing", ct).ConfigureAwait(false)
           ?? [];

    public async Task<OrgPricingPlanDto?> CreateOrgPricingPlanAsync(Guid orgId, OrgPricingPlanCreateDto dto, CancellationToken ct = default)
    {
        using var resp = await this._http.PostAsJsonAsync($"api/v1/admin/org/{orgId}/pricing", dto, ct).ConfigureAwait(false);
        // 401/403 = caller lacks org-admin role — surface as nothing-saved rather than throw
        // (null = not created).
        if (resp.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden) return null;
        // A 404 or 409 here still throws. Only the two role statuses above are turned into null.
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<OrgPricingPlanDto>(ct).ConfigureAwait(false);
    }

    // PATCH is org-scoped; 401/403/404 resolve as nothing saved.
    public async Task<OrgPricingPlanDto?> UpdateOrgPricingPlanAsync(
        Guid orgId, Guid planId, OrgPricingPlanUpdateDto dto, CancellationToken ct = default)
    {
        // The PATCH request is built by hand with a `JsonContent` body. The `using` disposes the
        // request once the call completes.
        using var request = new HttpRequestMessage(HttpMethod.Patch, $"api/v1/admin/org/{orgId}/pricing/{planId}")
        {
            Content = JsonContent.Create(dto),
        };
        using var resp = await this._http.SendAsync(request, ct).ConfigureAwait(false);
        if (resp.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden or HttpStatusCode.NotFound) return null;
        // Statuses outside the three handled above, such as 409, throw.
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<OrgPricingPlanDto>(ct).ConfigureAwait(false);
    }

    // Idempotent: 404 (already gone / never existed / cross-org) resolves as a clean no-op.
    public async Task DeleteOrgPricingPlanAsync(Guid orgId, Guid planId, CancellationToken ct = default)
    {
        using var resp = await this._http.DeleteAsync($"api/v1/admin/org/{orgId}/pricing/{planId}", ct).ConfigureAwait(false);
        if (resp.StatusCode == HttpStatusCode.NotFound) return;
        // Unlike create, surface the org-admin gate as a typed exception.
        if (resp.StatusCode == HttpStatusCode.Forbidden) throw new UnauthorizedAccessException("Org-admin role required.");
        // Example: a 404 returns, a 403 throws `UnauthorizedAccessException`, a 401 falls through
        // to `HttpRequestException` here, and a 200 or 204 passes.
        resp.EnsureSuccessStatusCode();
    }

    public async Task<OrgPaymentSettingsDto?> GetOrgPaymentSettingsAsync(Guid orgId, CancellationToken ct = default)
    {
        using var resp = await this._http.GetAsync($"api/v1/admin/org/{orgId}/pricing/payment-settings", ct).ConfigureAwait(false);
        // Read failures caused by role, 401 or 403, give null. Any other non-success status
        // throws.
        if (resp.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden) return null;
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<OrgPaymentSettingsDto>(ct).ConfigureAwait(false);
    }

    public async Task SetOrgPaymentSettingsAsync(Guid orgId, OrgPaymentSettingsDto dto, CancellationToken ct = default)
    {
        using var resp = await this._http.PutAsJsonAsync($"api/v1/admin/org/{orgId}/pricing/payment-settings", dto, ct).ConfigureAwait(false);
        // Unlike the read above, a 401 or 403 on this write throws.
        resp.EnsureSuccessStatusCode();
    }

    public async Task<StripeSyncResultDto?> SyncOrgPricingAsync(Guid orgId, CancellationToken ct = default)
    {
        using var resp = await this._http.PostAsync($"api/v1/admin/org/{orgId}/pricing/sync", null, ct).ConfigureAwait(false);
        // Uses the same 409/503-to-null mapping as the billing and connect calls.
        if (resp.StatusCode is HttpStatusCode.Conflict or HttpStatusCode.ServiceUnavailable) return null;
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<StripeSyncResultDto>(ct).ConfigureAwait(false);
    }

    // Org-scoped member read: the offerable method set + the configured renewal lead.
    public async Task<OrgPaymentSettingsDto?> GetMemberPaymentOptionsAsync(Guid orgId, CancellationToken ct = default)
        => await this._http.GetFromJsonAsync<OrgPaymentSettingsDto>($"api/v1/member/org/{orgId}/payment-options", ct).ConfigureAwait(false)
           ?? new OrgPaymentSettingsDto([PaymentMethod.PayAtOffice], 30);

    public async Task<IReadOnlyList<OrgMemberPlanDto>> GetMemberOrgPlansAsync(Guid orgId, CancellationToken ct = default)
        => await this._http.GetFromJsonAsync<List<OrgMemberPlanDto>>($"api/v1/member/org/{orgId}/plans", ct).ConfigureAwait(false)
           ?? [];

    // 204 = no subscription on file: a clean absence, not an error.
    public async Task<OrgMemberSubscriptionDto?> GetMemberSubscriptionAsync(Guid orgId, CancellationToken ct = default)
    {
        using var resp = await this._http.GetAsync($"api/v1/member/org/{orgId}/subscription", ct).ConfigureAwait(false);
        if (resp.StatusCode == HttpStatusCode.NoContent) return null;
        // Any other non-success status throws, including a 404 for an unknown org.
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<OrgMemberSubscriptionDto>(ct).ConfigureAwait(false);
    }
    // 409 and 503 both resolve as null so the caller shows its generic error.
    public async Task<CheckoutUrlDto?> StartMemberCheckoutAsync(Guid orgId, StartMemberCheckoutDto body, CancellationToken ct = default)
    {
        using var resp = await this._http.PostAsJsonAsync($"api/v1/member/org/{orgId}/subscription/checkout", body, ct).ConfigureAwait(false);
        if (resp.StatusCode is HttpStatusCode.Conflict or HttpStatusCode.ServiceUnavailable) return null;
        // Other failures, such as 400 or 403, throw instead of returning null.
        resp.EnsureSuccessStatusCode();
        // On success this returns the whole `CheckoutUrlDto` rather than a bare URL, unlike the
        // other checkout and portal calls here.
        return await resp.Content.ReadFromJsonAsync<CheckoutUrlDto>(ct).ConfigureAwait(false);
    }
}
