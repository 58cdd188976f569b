/*
 * Wraps the Cyvidex HTTP API as typed async methods. Each one builds a route, adding query values
 * where needed, and sends one request through the injected HttpClient. It then maps chosen status
 * codes to null, an empty result or a specific exception; EnsureSuccessStatusCode throws on any
 * other failure, and otherwise the JSON body is deserialized. The methods share no mutable state,
 * only the HttpClient and logger, so they can be called in any order. Updates turn 409 into
 * InvalidOperationException, deletes treat 404 as already done, and the dev-user methods drive an
 * impersonation session held by the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Logging;
using Cyvidex.App.Shared.Auth;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Services;

/// <summary>
/// Typed Cyvidex.Api client. <see cref="GetMeAsync"/> reports 401 as "not signed in" to the caller.
/// </summary>
public sealed partial class CyvidexApiClient : ICyvidexApiClient
{
    /// <summary>
    /// Every request goes through this client, and its BaseAddress decides where routes land. A
    /// rooted route such as "/api/v1/me" replaces any path on the base address. An unrooted route
    /// such as "api/v1/gyms" is appended to the base path when that path ends in a slash. The two
    /// styles reach the same URL only when the base address has no path beyond the root.
    /// </summary>
    private readonly HttpClient _http;
    private readonly ILogger<CyvidexApiClient> _logger;
    /// <summary>
    /// These are nullable because the constructor takes them as optional parameters that default to
    /// null, so any code that reads them must handle their absence.
    /// </summary>
    private readonly IAuthState? _authState;
    private readonly AuthenticationStateProvider? _authenticationStateProvider;

    // Other parts of this class name the same two fields so.
    private HttpClient _httpClient => _http;
    private ILogger<CyvidexApiClient> _log => _logger;

    public CyvidexApiClient(
        HttpClient http,
        ILogger<CyvidexApiClient> logger,
        IAuthState? authState = null,
        AuthenticationStateProvider? authenticationStateProvider = null)
    {
        _http = http;
        _logger = logger;
        _authState = authState;
        _authenticationStateProvider = authenticationStateProvider;
    }

    public async Task<MeDto?> GetMeAsync(CancellationToken ct = default)
    {
        // Unauthorized is checked first so that a signed-out caller gets null rather than an
        // exception.
        var response = await _http.GetAsync("/api/v1/me", ct).ConfigureAwait(false);
        if (response.StatusCode == HttpStatusCode.Unauthorized)
        {
            _logger.LogDebug("AuthFlow.Web.ApiClient.GetMe: 401");
            return null;
        }

        // The failure is logged before EnsureSuccessStatusCode throws, so the status code and
        // reason phrase reach the log even though the caller only sees the HttpRequestException.
        if (!response.IsSuccessStatusCode)
        {
            _logger.LogWarning(
                "AuthFlow.Web.ApiClient.GetMe: non-success status={Status} reason={Reason}",
                (int)response.StatusCode,
                response.ReasonPhrase ?? "(none)");
        }

        response.EnsureSuccessStatusCode();
        // This is reached only on a success status. A JSON body of null also yields null, the same
        // result as a 401.
        return await response.Content.ReadFromJsonAsync<MeDto>(ct).ConfigureAwait(false);
    }

    public async Task CompleteOnboardingAsync(CancellationToken ct = default)
    {
        // The POST has no body; the server identifies the user from the request's credentials. Any
        // non-success status throws.
        using var response = await _http.PostAsync("/api/v1/me/complete-onboarding", content: null, ct).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
    }

    public async Task<IReadOnlyList<GymDto>> GetGymsAsync(CancellationToken ct = default)
    {
        // GetFromJsonAsync throws HttpRequestException on a non-success status, so the null check
        // below covers only a literal JSON null body, which becomes an empty list. The two plan
        // list methods below follow the same pattern.
        var data = await _http.GetFromJsonAsync<List<GymDto>>("/api/v1/gyms", ct).ConfigureAwait(false);
        return data ?? new List<GymDto>();
    }

    /// <summary>Lists training plans visible to the caller (GET /api/v1/training-plans).</summary>
    public async Task<IReadOnlyList<TrainingPlanDto>> GetTrainingPlansAsync(CancellationToken ct = default)
    {
        var data = await _http.GetFromJsonAsync<List<TrainingPlanDto>>("/api/v1/training-plans", ct).ConfigureAwait(false);
        return data ?? new List<TrainingPlanDto>();
    }

    /// <summary>Lists nutrition plans visible to the caller (GET /api/v1/nutrition-plans).</summary>
    public async Task<IReadOnlyList<NutritionPlanDto>> GetNutritionPlansAsync(CancellationToken ct = default)
    {
        var data = await _http.GetFromJsonAsync<List<NutritionPlanDto>>("/api/v1/nutrition-plans", ct).ConfigureAwait(false);
        return data ?? new List<NutritionPlanDto>();
    }

    /// <summary>
    /// Returns the users list from the server.
    /// </summary>
    public async Task<IReadOnlyList<DevUserDto>> GetDevUsersAsync(CancellationToken ct = default)
    {
        // This fetches a single page of at most 100 users with no search or role filter. Users
        // beyond the first 100 are not returned, so use GetDevUsersPagedAsync for larger lists.
        var page = await GetDevUsersPagedAsync(null, null, 0, 100, ct).ConfigureAwait(false);
        return page.Items;
    }

    public async Task<DevUsersPageDto> GetDevUsersPagedAsync(
        string? search = null,
        UserRole? role = null,
        int skip = 0,
        int take = 30,
        CancellationToken ct = default)
    {
        var qs = new StringBuilder("/api/v1/dev/users?");
        // skip and take are always sent, even at their defaults, and are not range-checked here.
        // Negative or oversized values go to the server as given.
        qs.Append($"skip={skip}&take={take}");
        if (!string.IsNullOrWhiteSpace(search))
        {
            // The search text is trimmed and escaped, so "  ann lee " becomes "&search=ann%20lee".
            // Whitespace-only or null search adds nothing.
            qs.Append($"&search={Uri.EscapeDataString(search.Trim())}");
        }

        // A null role and UserRole.None both mean no role filter. Any other role is sent as its
        // numeric value, not its name.
        if (role.HasValue && role.Value != UserRole.None)
        {
            qs.Append($"&role={(int)role.Value}");
        }

        var data = await _http.GetFromJsonAsync<DevUsersPageDto>(qs.ToString(), ct).ConfigureAwait(false);
        // A JSON null body becomes a page with an empty item list and 0. Non-success statuses
        // throw before this point.
        return data ?? new DevUsersPageDto([], 0);
    }

    /// <summary>
    /// Switches impersonation to a different user (caller should forceLoad).
    /// </summary>
    public async Task SwitchDevUserAsync(Guid userId, CancellationToken ct = default)
    {
        // The Guid is written in its default hyphenated form. The POST changes the server-side
        // session, which is why the summary tells callers to force a full reload afterwards.
        var response = await _http.PostAsync(
            $"/api/v1/dev/switch?userId={userId}",
            content: null,
            ct).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
    }

    /// <summary>Dev impersonation only: ends the session (backend <c>POST /api/v1/dev/sign-out</c>).</summary>
    public async Task DevSignOutAsync(CancellationToken ct = default)
    {
        // Any non-success status throws, so a caller that treats sign-out as best-effort must
        // catch HttpRequestException.
        var response = await _http.PostAsync("/api/v1/dev/sign-out", content: null, ct).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
    }

    /// <summary>Probes <c>GET /api/v1/dev/whoami</c> to check whether a dev session is already active.</summary>
    public async Task<DevWhoAmIDto?> GetDevWhoAmIAsync(CancellationToken ct = default)
    {
        using var response = await _http.GetAsync("/api/v1/dev/whoami", ct).ConfigureAwait(false);
        // Every non-success status, not only 401 or 404, is logged and turned into null. Callers
        // therefore cannot tell "no dev session" apart from a server error.
        if (!response.IsSuccessStatusCode)
        {
            _logger.LogWarning("Auth.Dev.WhoAmI: failed status={Status}; dev mode unavailable", (int)response.StatusCode);
            return null;
        }

        return await response.Content.ReadFromJsonAsync<DevWhoAmIDto>(ct).ConfigureAwait(false);
    }

    public async Task<AdminStatsDto?> GetAdminStatsAsync(Guid? gymId, CancellationToken ct = default)
    {
        // With a gym id the route becomes, for example, "api/v1/admin/stats?gymId=" followed by
        // the 36-character Guid. Without one, the server returns stats that are not scoped to a
        // single gym.
        var url = gymId is null ? "api/v1/admin/stats" : $"api/v1/admin/stats?gymId={gymId}";
        using var response = await _http.GetAsync(url, ct).ConfigureAwait(false);
        // Only 401 and 403 are passed to LogEmptyOnError, and its result is returned as is. Every
        // other failure reaches EnsureSuccessStatusCode and throws.
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
        {
            return this.LogEmptyOnError<AdminStatsDto>(response, "AdminStats", level: LogLevel.Warning);
        }

        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<AdminStatsDto>(ct).ConfigureAwait(false);
    }

    public async Task<PlatformStatsDto?> GetPlatformStatsAsync(CancellationToken ct = default)
    {
        using var response = await _http.GetAsync("api/v1/platform/stats", ct).ConfigureAwait(false);
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
        {
            return this.LogEmptyOnError<PlatformStatsDto>(response, "PlatformStats", level: LogLevel.Warning);
        }

        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<PlatformStatsDto>(ct).ConfigureAwait(false);
    }

    public async Task<IReadOnlyList<PlatformWebsiteDto>> GetPlatformWebsitesAsync(CancellationToken ct = default)
    {
        using var response = await _http.GetAsync("api/v1/platform/websites", ct).ConfigureAwait(false);
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
        {
            // Unlike the single-object stats calls, this passes an empty array as the fallback
            // value, so a denied list request has an explicit empty collection to fall back on.
            return this.LogEmptyOnError<IReadOnlyList<PlatformWebsiteDto>>(
                response,
                "PlatformWebsites",
                Array.Empty<PlatformWebsiteDto>(),
                LogLevel.Warning);
        }

        response.EnsureSuccessStatusCode();
        var data = await response.Content.ReadFromJsonAsync<List<PlatformWebsiteDto>>(ct).ConfigureAwait(false);
        // A JSON null body on success becomes an empty list.
        return data ?? new List<PlatformWebsiteDto>();
    }

    public async Task<PlatformWebsiteDetailDto?> GetPlatformWebsiteAsync(Guid websiteId, CancellationToken ct = default)
    {
        using var response = await _http.GetAsync($"api/v1/platform/websites/{websiteId}", ct).ConfigureAwait(false);
        // 404 joins 401 and 403 here, so a missing website id is reported the same way as a denied
        // request.
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden or HttpStatusCode.NotFound)
        {
            return this.LogEmptyOnError<PlatformWebsiteDetailDto>(response, "PlatformWebsite", level: LogLevel.Warning);
        }

        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<PlatformWebsiteDetailDto>(ct).ConfigureAwait(false);
    }

    public async Task<WebsiteAnalyticsDto?> GetWebsiteAnalyticsAsync(
        Guid websiteId,
        int days,
        CancellationToken ct = default)
    {
        // days is inserted without validation; days = 30 produces "...?days=30". Any range limit
        // is up to the server.
        using var response = await _http
            .GetAsync($"api/v1/platform/analytics/website/{websiteId}?days={days}", ct)
            .ConfigureAwait(false);
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden or HttpStatusCode.NotFound)
        {
            return this.LogEmptyOnError<WebsiteAnalyticsDto>(
                response,
                "WebsiteAnalytics",
                level: LogLevel.Warning);
        }

        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<WebsiteAnalyticsDto>(ct).ConfigureAwait(false);
    }

    public async Task<TrainingPlanDto?> CreateTrainingPlanAsync(TrainingPlanCreateDto dto, CancellationToken ct = default)
    {
        using var response = await _http.PostAsJsonAsync("api/v1/training-plans", dto, ct).ConfigureAwait(false);
        // A 403 becomes null, so null means the caller lacks rights to create. Validation errors
        // such as 400 throw through EnsureSuccessStatusCode. The nutrition plan and gym create
        // methods follow the same pattern.
        if (response.StatusCode == HttpStatusCode.Forbidden)
        {
            return null;
        }

        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<TrainingPlanDto>(ct).ConfigureAwait(false);
    }

    public async Task<TrainingPlanDto?> UpdateTrainingPlanAsync(Guid id, TrainingPlanUpdateDto dto, CancellationToken ct = default)
    {
        // This is a PATCH, so the DTO carries only the fields to change, and its JSON shape
        // decides what the server updates.
        using var response = await _http
            .PatchAsJsonAsync($"api/v1/training-plans/{id}", dto, ct)
            .ConfigureAwait(false);
        // A missing plan and a forbidden one both return null, so callers cannot tell them apart.
        if (response.StatusCode is HttpStatusCode.NotFound or HttpStatusCode.Forbidden)
        {
            return null;
        }

        // 409 is raised as InvalidOperationException with a retry message, so the UI can prompt a
        // refresh instead of showing a generic HTTP error. The other update methods do the same.
        if (response.StatusCode == HttpStatusCode.Conflict)
        {
            throw new InvalidOperationException("Concurrency conflict — refresh and retry.");
        }

        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<TrainingPlanDto>(ct).ConfigureAwait(false);
    }

    public async Task DeleteTrainingPlanAsync(Guid id, CancellationToken ct = default)
    {
        using var response = await _http.DeleteAsync($"api/v1/training-plans/{id}", ct).ConfigureAwait(false);
        // 204 and 404 both count as success, so deleting an already-deleted plan does not throw.
        if (response.StatusCode is HttpStatusCode.NoContent or HttpStatusCode.NotFound)
        {
            return;
        }

        // A 403 is raised as UnauthorizedAccessException rather than HttpRequestException, so
        // callers can catch a permission failure separately.
        if (response.StatusCode == HttpStatusCode.Forbidden)
        {
            throw new UnauthorizedAccessException("You do not have permission to delete this training plan.");
        }

        // Any other 2xx status, such as 200, also passes here; remaining statuses throw.
        response.EnsureSuccessStatusCode();
    }

    public async Task<NutritionPlanDto?> CreateNutritionPlanAsync(NutritionPlanCreateDto dto, CancellationToken ct = default)
    {
        using var response = await _http.PostAsJsonAsync("api/v1/nutrition-plans", dto, ct).ConfigureAwait(false);
        if (response.StatusCode == HttpStatusCode.Forbidden)
        {
            return null;
        }

        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<NutritionPlanDto>(ct).ConfigureAwait(false);
    }

    public async Task<NutritionPlanDto?> UpdateNutritionPlanAsync(Guid id, NutritionPlanUpdateDto dto, CancellationToken ct = default)
    {
        using var response = await _http
            .PatchAsJsonAsync($"api/v1/nutrition-plans/{id}", dto, ct)
            .ConfigureAwait(false);
        if (response.StatusCode is HttpStatusCode.NotFound or HttpStatusCode.Forbidden)
        {
            return null;
        }

        if (response.StatusCode == HttpStatusCode.Conflict)
        {
            throw new InvalidOperationException("Concurrency conflict — refresh and retry.");
        }

        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<NutritionPlanDto>(ct).ConfigureAwait(false);
    }

    public async Task DeleteNutritionPlanAsync(Guid id, CancellationToken ct = default)
    {
        // As with training plans, 404 is treated as already deleted and 403 becomes
        // UnauthorizedAccessException.
        using var response = await _http.DeleteAsync($"api/v1/nutrition-plans/{id}", ct).ConfigureAwait(false);
        if (response.StatusCode is HttpStatusCode.NoContent or HttpStatusCode.NotFound)
        {
            return;
        }

        if (response.StatusCode == HttpStatusCode.Forbidden)
        {
            throw new UnauthorizedAccessException("You do not have permission to delete this nutrition plan.");
        }

        response.EnsureSuccessStatusCode();
    }

    public async Task<GymDto?> CreateGymAsync(GymCreateDto dto, CancellationToken ct = default)
    {
        using var response = await _http.PostAsJsonAsync("api/v1/gyms", dto, ct).ConfigureAwait(false);
        if (response.StatusCode == HttpStatusCode.Forbidden)
        {
            return null;
        }

        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<GymDto>(ct).ConfigureAwait(false);
    }

    public async Task<GymDto?> UpdateGymAsync(Guid id, GymUpdateDto dto, CancellationToken ct = default)
    {
        using var response = await _http
            .PatchAsJsonAsync($"api/v1/gyms/{id}", dto, ct)
            .ConfigureAwait(false);
        // A 404 or 403 gives null and a 409 throws InvalidOperationException, mirroring the plan
        // updates.
        if (response.StatusCode is HttpStatusCode.NotFound or HttpStatusCode.Forbidden)
        {
            return null;
        }

        if (response.StatusCode == HttpStatusCode.Conflict)
        {
            throw new InvalidOperationException("Concurrency conflict — refresh and retry.");
        }

        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<GymDto>(ct).ConfigureAwait(false);
    }

    // =========================================================================
    // Exercise Catalog Implementation
    // =========================================================================

    /// <summary>Lists exercises visible to the caller (GET /api/v1/exercises).</summary>
    public async Task<IReadOnlyList<ExerciseCatalogItemDto>> GetExerciseCatalogAsync(
        ExerciseCategory? category = null,
        MuscleGroup? muscle = null,
        EquipmentKind? equipment = null,
        CancellationToken ct = default)
    {
        // Filters are sent as enum member names via ToString, unlike the numeric role value in the
        // dev user query. Renaming an enum member therefore changes the value the server receives.
        var query = BuildQueryString(
            ("category", category?.ToString()),
            ("muscle", muscle?.ToString()),
            ("equipment", equipment?.ToString()));

        // The query text is appended straight after the route, so it must carry its own leading
        // separator when non-empty. Non-success statuses throw inside GetFromJsonAsync.
        var data = await _http.GetFromJsonAsync<List<ExerciseCatalogItemDto>>(
            $"api/v1/exercises{query}", ct).ConfigureAwait(false);

        return data ?? new List<ExerciseCatalogItemDto>();
    }

    /// <summary>Gets a single exercise by ID (GET /api/v1/exercises/{id}).</summary>
    public async Task<ExerciseCatalogItemDto?> GetExerciseAsync(Guid id, CancellationToken ct = default)
    {
        using var response = await _http.GetAsync($"api/v1/exercises/{id}", ct).ConfigureAwait(false);
        // 401, 403 and 404 all become null, so null here does not say which one occurred. Other
        // failures throw.
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden or HttpStatusCode.NotFound)
        {
            return null;
        }

        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<ExerciseCatalogItemDto>(ct).ConfigureAwait(false);
    }

    // =========================================================================
    // Workout Session Implementation
    // =========================================================================

    /// <summary>Lists workout sessions for the current user (GET /api/v1/me/workout-sessions).</summary>
    public async Task<IReadOnlyList<WorkoutSessionDto>> GetMyWorkoutSessionsAsync(
        WorkoutStatus? status = null,
        int limit = 30,
        CancellationToken ct = default)
    {
        // limit is always included, 30 by default, while status is converted with ToString only
        // when it has a value.
        var query = BuildQueryString(
            ("status", status?.ToString()),
            ("limit", limit.ToString()));

        var data = await _http.GetFromJsonAsync<List<WorkoutSessionDto>>(
            $"api/v1/me/workout-sessions{query}", ct).ConfigureAwait(false);

        return data ?? new List<WorkoutSessionDto>();
    }

    /// <summary>Gets a single workout session by ID (GET /api/v1/workout-sessions/{id}).</summary>
    public async Task<WorkoutSessionDto?> GetWorkoutSessionAsync(Guid id, CancellationToken ct = default)
    {
        // This follows the same null mapping as GetExerciseAsync: unauthorized, forbidden and not
        // found all yield null.
        using var response = await _http.GetAsync($"api/v1/workout-sessions/{id}", ct).ConfigureAwait(false);
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden or HttpStatusCode.NotFound)
        {
            return null;
        }

        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<WorkoutSessionDto>(ct).ConfigureAwait(false);
    }

    /// <summary>Creates a new workout session (POST /api/v1/workout-sessions).</summary>
    public async Task<WorkoutSessionDto?> CreateWorkoutSessionAsync(WorkoutSessionCreateDto dto, CancellationToken ct = default)
    {
        using var response = await _http.PostAsJsonAsync("api/v1/workout-sessions", dto, ct).ConfigureAwait(false);
        // Only 401 is mapped to null here. A 403, which the other create methods turn into null,
        // throws HttpRequestException from this method.
        if (response.StatusCode == HttpStatusCode.Unauthorized)
        {
            return null;
        }

        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<WorkoutSessionDto>(ct).ConfigureAwait(false);
    }

    /// <summary>Updates an existing workout session (PATCH /api/v1/workout-sessions/{id}).</summary>
    public async Task<WorkoutSessionDto?> UpdateWorkoutSessionAsync(Guid id, WorkoutSessionUpdateDto dto, CancellationToken ct = default)
    {
        using var response = await _http
            .PatchAsJsonAsync($"api/v1/workout-sessions/{id}", dto, ct)
            .ConfigureAwait(false);

        // Not found and forbidden give null, and the Conflict check below reports concurrency
        // failures as InvalidOperationException.
        if (response.StatusCode is HttpStatusCode.NotFound or HttpStatusCode.Forbidden)
        {
            return null;
        }

        if (response.StatusCode == HttpStatusCode.Conflict)
        {
            throw new InvalidOperationException("Concurrency conflict — refresh and retry.");
        }

        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<WorkoutSessionDto>(ct).ConfigureAwait(false);
    }

    /// <summary>Deletes a workout session (DELETE /api/v1/workout-sessions/{id}).</summary>
    public async Task DeleteWorkoutSessionAsync(Guid id, CancellationToken ct = default)
    {
        // 204 and 404 both end quietly, so repeated deletes are harmless to the caller. A 403
        // becomes UnauthorizedAccessException, and other failures throw HttpRequestException.
        using var response = await _http.DeleteAsync($"api/v1/workout-sessions/{id}", ct).ConfigureAwait(false);
        if (response.StatusCode is HttpStatusCode.NoContent or HttpStatusCode.NotFound)
        {
            return;
        }

        if (response.StatusCode == HttpStatusCode.Forbidden)
        {
            throw new UnauthorizedAccessException("You do not have permission to delete this workout session.");
        }

        response.EnsureSuccessStatusCode();
    }
}
