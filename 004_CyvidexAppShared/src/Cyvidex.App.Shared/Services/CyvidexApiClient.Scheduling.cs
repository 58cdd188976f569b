/*
 * Client-side wrappers for the scheduling endpoints of the API: staff availability exceptions,
 * appointments, personal-trainer sessions and club events, all sent through the shared _http
 * client of the partial CyvidexApiClient class. Each method builds a relative route from its Guid
 * arguments, sends one request with the caller's cancellation token, and turns the HTTP status
 * into a return value. Some list reads pass an empty array through LogEmptyOnError, while others
 * return Array.Empty directly. Single-object writes give null and a few commands give a bool.
 * DeleteMyStaffExceptionAsync instead throws on failures other than 404, and transport or
 * cancellation failures propagate from HttpClient in every method. Date-range reads share one
 * pattern: optional bounds are formatted with the round-trip "o" specifier into name/value tuples
 * and turned into a route suffix by BuildQueryString.
 */
#region ScheduleExceptions
using System.Net;
using System.Net.Http.Json;
using Microsoft.Extensions.Logging;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Services;

partial class CyvidexApiClient
{
    /// <summary>
    /// Eccezioni di disponibilita' dello staff corrente. Lato server (endpoint
    /// <c>GET /api/v1/orgs/{orgId}/appointments/staff/me/exceptions</c>)
    /// l'identita' e' risolta dalla membership: niente <c>StaffId</c> nei
    /// query param.
    /// </summary>
    public async Task<IReadOnlyList<StaffScheduleExceptionDto>> GetMyStaffExceptionsAsync(
        Guid orgId,
        CancellationToken ct = default)
    {
        // ConfigureAwait(false) lets the continuation resume on any thread; no code after the
        // awaits in this file touches UI state, so every method can use it.
        var response = await _http
            .GetAsync($"api/v1/orgs/{orgId}/appointments/staff/me/exceptions", ct)
            .ConfigureAwait(false);

        // Only the status is checked here; a network failure or cancellation still throws out of
        // GetAsync above, so the empty-list path covers HTTP error responses such as 401 or 500,
        // not transport errors.
        if (!response.IsSuccessStatusCode)
        {
            // WARNING (no rethrow): il chiamante continua con una lista vuota.
            return LogEmptyOnError(response, "MyStaffExceptions", Array.Empty<StaffScheduleExceptionDto>(), LogLevel.Warning);
        }

        // A body that is the JSON literal null deserializes to null, so the ?? keeps the non-null
        // list contract; an empty JSON array already yields an empty List.
        return await response.Content
                   .ReadFromJsonAsync<List<StaffScheduleExceptionDto>>(ct)
                   .ConfigureAwait(false)
               ?? new List<StaffScheduleExceptionDto>();
    }

    /// <summary>
    /// Aggiunge un'eccezione personale alla disponibilita' dello staff
    /// corrente. Lo staff-id viene derivato dalla membership lato server,
    /// quindi non presente in questo endpoint slim.
    /// </summary>
    public async Task<StaffScheduleExceptionDto?> AddMyStaffExceptionAsync(
        Guid orgId,
        StaffScheduleExceptionCreateDto dto,
        CancellationToken ct = default)
    {
        var response = await _http
            .PostAsJsonAsync($"api/v1/orgs/{orgId}/appointments/staff/me/exceptions", dto, ct)
            .ConfigureAwait(false);

        // Unlike the read above, a failed POST is not passed to LogEmptyOnError: the caller only
        // sees null, and neither the status code nor the error body is read.
        return response.IsSuccessStatusCode
            ? await response.Content.ReadFromJsonAsync<StaffScheduleExceptionDto>(ct).ConfigureAwait(false)
            : null;
    }

    /// <summary>
    /// Cancella un'eccezione personale. Idempotente: tratta <c>404</c> come
    /// successo.
    /// </summary>
    public async Task DeleteMyStaffExceptionAsync(
        Guid orgId,
        Guid exceptionId,
        CancellationToken ct = default)
    {
        // The using declaration disposes the response on every exit path, including the early
        // return for 404 and the exception thrown by EnsureSuccessStatusCode.
        using var response = await _http
            .DeleteAsync($"api/v1/orgs/{orgId}/appointments/staff/me/exceptions/{exceptionId}", ct)
            .ConfigureAwait(false);

        // Checked before EnsureSuccessStatusCode because 404 is itself a non-success status and
        // would otherwise throw; deleting the same exception twice therefore completes normally
        // both times.
        if (response.StatusCode == HttpStatusCode.NotFound)
        {
            return;
        }

        // Any other non-success status, such as 400 or 500, throws HttpRequestException here, so a
        // failed delete is not silent the way the list reads in this file are.
        response.EnsureSuccessStatusCode();
    }
}
#endregion ScheduleExceptions

#region AppointmentsFacade
partial class CyvidexApiClient
{
    /// <summary>Servizi prenotabili per la membership staff corrente.</summary>
    public async Task<IReadOnlyList<BookableServiceDto>> GetMyStaffServicesAsync(
        Guid orgId,
        CancellationToken ct = default)
    {
        var response = await _http
            .GetAsync($"api/v1/orgs/{orgId}/appointments/staff/me/services", ct)
            .ConfigureAwait(false);

        // Same outcome as GetMyStaffExceptionsAsync written as one conditional: the ?? binds only
        // inside the true branch, so a null body becomes an empty List while error statuses go
        // through LogEmptyOnError.
        return response.IsSuccessStatusCode
            ? await response.Content.ReadFromJsonAsync<List<BookableServiceDto>>(ct).ConfigureAwait(false)
              ?? new List<BookableServiceDto>()
            : LogEmptyOnError(response, "StaffServices", Array.Empty<BookableServiceDto>(), LogLevel.Warning);
    }

    /// <summary>
    /// A non-success status returns an empty array directly, without LogEmptyOnError, so a rejected
    /// request and a reply with no open times look the same to the caller.
    /// </summary>
    public async Task<IReadOnlyList<OpenTimeDto>> GetAvailabilityAsync(
        Guid orgId,
        AvailabilityRequestDto dto,
        CancellationToken ct = default)
    {
        var response = await _http
            .PostAsJsonAsync($"api/v1/orgs/{orgId}/appointments/availability", dto, ct)
            .ConfigureAwait(false);

        return response.IsSuccessStatusCode
            ? await response.Content.ReadFromJsonAsync<List<OpenTimeDto>>(ct).ConfigureAwait(false) ?? new List<OpenTimeDto>()
            : Array.Empty<OpenTimeDto>();
    }

    /// <summary>
    /// Creates an appointment from dto; null means a non-success status, and the response body is
    /// not read in that case.
    /// </summary>
    public async Task<AppointmentDto?> BookAppointmentAsync(
        Guid orgId,
        BookAppointmentRequestDto dto,
        CancellationToken ct = default)
    {
        var response = await _http
            .PostAsJsonAsync($"api/v1/orgs/{orgId}/appointments", dto, ct)
            .ConfigureAwait(false);

        return response.IsSuccessStatusCode
            ? await response.Content.ReadFromJsonAsync<AppointmentDto>(ct).ConfigureAwait(false)
            : null;
    }

    /// <summary>
    /// The me/appointments route has no org segment, so orgId travels as a query parameter
    /// alongside the optional range.
    /// </summary>
    public async Task<IReadOnlyList<AppointmentDto>> GetMyAppointmentsAsync(
        Guid orgId,
        DateTimeOffset? from = null,
        DateTimeOffset? to = null,
        CancellationToken ct = default)
    {
        // Each tuple pairs a parameter name with its string value or null; the round-trip "o"
        // format keeps the offset and fractional seconds, so the server receives the exact
        // instant.
        var parts = new[]
        {
            ("orgId", orgId.ToString()),
            ("from", from?.ToString("o")),
            ("to", to?.ToString("o")),
        };
        // Whatever BuildQueryString does with null values decides which keys are sent; its result
        // is appended directly after the path.
        var suffix = BuildQueryString(parts);

        var response = await _http
            .GetAsync($"api/v1/me/appointments{suffix}", ct)
            .ConfigureAwait(false);

        return response.IsSuccessStatusCode
            ? await response.Content.ReadFromJsonAsync<List<AppointmentDto>>(ct).ConfigureAwait(false) ?? new List<AppointmentDto>()
            : LogEmptyOnError(response, "MyAppointments", Array.Empty<AppointmentDto>(), LogLevel.Warning);
    }

    /// <summary>
    /// Org-wide listing: unlike GetMyAppointmentsAsync, orgId is in the path, and only the range
    /// and an optional staffId filter go into the query.
    /// </summary>
    public async Task<IReadOnlyList<AppointmentDto>> GetOrgAppointmentsAsync(
        Guid orgId,
        DateTimeOffset? from = null,
        DateTimeOffset? to = null,
        Guid? staffId = null,
        CancellationToken ct = default)
    {
        var parts = new[]
        {
            ("from", from?.ToString("o")),
            ("to", to?.ToString("o")),
            ("staffId", staffId?.ToString()),
        };
        var suffix = BuildQueryString(parts);

        var response = await _http
            .GetAsync($"api/v1/orgs/{orgId}/appointments{suffix}", ct)
            .ConfigureAwait(false);

        return response.IsSuccessStatusCode
            ? await response.Content.ReadFromJsonAsync<List<AppointmentDto>>(ct).ConfigureAwait(false) ?? new List<AppointmentDto>()
            : LogEmptyOnError(response, "OrgAppointments", Array.Empty<AppointmentDto>(), LogLevel.Warning);
    }

    /// <summary>
    /// Cancel is a POST with no body to a route keyed only by appointmentId; success returns the
    /// appointment deserialized from the response, otherwise null.
    /// </summary>
    public async Task<AppointmentDto?> CancelAppointmentAsync(Guid appointmentId, CancellationToken ct = default)
    {
        var response = await _http.PostAsync($"api/v1/appointments/{appointmentId}/cancel", content: null, ct).ConfigureAwait(false);

        return response.IsSuccessStatusCode
            ? await response.Content.ReadFromJsonAsync<AppointmentDto>(ct).ConfigureAwait(false)
            : null;
    }

    /// <summary>
    /// PATCH sends dto as JSON; the result is the AppointmentDto deserialized from the reply, or
    /// null on a non-success status.
    /// </summary>
    public async Task<AppointmentDto?> UpdateAppointmentStatusAsync(
        Guid appointmentId,
        AppointmentStatusUpdateDto dto,
        CancellationToken ct = default)
    {
        var response = await _http
            .PatchAsJsonAsync($"api/v1/appointments/{appointmentId}/status", dto, ct)
            .ConfigureAwait(false);

        return response.IsSuccessStatusCode
            ? await response.Content.ReadFromJsonAsync<AppointmentDto>(ct).ConfigureAwait(false)
            : null;
    }

    /// <summary>
    /// Takes no orgId: the me/calendar route is queried with only the optional bounds.
    /// </summary>
    public async Task<IReadOnlyList<CalendarEntryDto>> GetMyCalendarAsync(
        DateTimeOffset? from = null,
        DateTimeOffset? to = null,
        CancellationToken ct = default)
    {
        var parts = new[]
        {
            ("from", from?.ToString("o")),
            ("to", to?.ToString("o")),
        };
        var suffix = BuildQueryString(parts);

        using var response = await _http
            .GetAsync($"api/v1/me/calendar{suffix}", ct)
            .ConfigureAwait(false);

        return response.IsSuccessStatusCode
            ? await response.Content.ReadFromJsonAsync<List<CalendarEntryDto>>(ct).ConfigureAwait(false) ?? new List<CalendarEntryDto>()
            : LogEmptyOnError(response, "MyCalendar", Array.Empty<CalendarEntryDto>(), LogLevel.Warning);
    }
}

partial class CyvidexApiClient
{
    /// <summary>
    /// Builds the request DTO from the loose arguments. granularityMinutes defaults to 15 and, like
    /// durationMinutes, is sent unchecked, so zero or negative values reach the server as given.
    /// </summary>
    public async Task<IReadOnlyList<DateTimeOffset>> GetPtOpenSlotsAsync(
        Guid orgId,
        Guid trainerId,
        DateOnly date,
        int durationMinutes,
        int granularityMinutes = 15,
        CancellationToken ct = default)
    {
        var dto = new PtAvailabilityRequestDto(trainerId, date, durationMinutes, granularityMinutes);

        var response = await _http
            .PostAsJsonAsync($"api/v1/orgs/{orgId}/pt-sessions/availability", dto, ct)
            .ConfigureAwait(false);

        // The reply is a plain list of start instants; a non-success status returns an empty array
        // without calling LogEmptyOnError.
        return response.IsSuccessStatusCode
            ? await response.Content.ReadFromJsonAsync<List<DateTimeOffset>>(ct).ConfigureAwait(false) ?? new List<DateTimeOffset>()
            : Array.Empty<DateTimeOffset>();
    }

    public async Task<PtSessionDto?> BookPtSessionAsync(
        Guid orgId,
        BookPtSessionRequestDto dto,
        CancellationToken ct = default)
    {
        var response = await _http
            .PostAsJsonAsync($"api/v1/orgs/{orgId}/pt-sessions", dto, ct)
            .ConfigureAwait(false);

        return response.IsSuccessStatusCode
            ? await response.Content.ReadFromJsonAsync<PtSessionDto>(ct).ConfigureAwait(false)
            : null;
    }

    /// <summary>
    /// Same range-query pattern as GetMyCalendarAsync, against the me/pt-sessions route.
    /// </summary>
    public async Task<IReadOnlyList<PtSessionDto>> GetMyPtSessionsAsync(
        DateTimeOffset? from = null,
        DateTimeOffset? to = null,
        CancellationToken ct = default)
    {
        var parts = new[]
        {
            ("from", from?.ToString("o")),
            ("to", to?.ToString("o")),
        };
        var suffix = BuildQueryString(parts);

        var response = await _http
            .GetAsync($"api/v1/me/pt-sessions{suffix}", ct)
            .ConfigureAwait(false);

        return response.IsSuccessStatusCode
            ? await response.Content.ReadFromJsonAsync<List<PtSessionDto>>(ct).ConfigureAwait(false) ?? new List<PtSessionDto>()
            : LogEmptyOnError(response, "MyPtSessions", Array.Empty<PtSessionDto>(), LogLevel.Warning);
    }

    /// <summary>
    /// trainerId narrows the org listing in the same way staffId does for appointments.
    /// </summary>
    public async Task<IReadOnlyList<PtSessionDto>> GetOrgPtSessionsAsync(
        Guid orgId,
        DateTimeOffset? from = null,
        DateTimeOffset? to = null,
        Guid? trainerId = null,
        CancellationToken ct = default)
    {
        var parts = new[]
        {
            ("from", from?.ToString("o")),
            ("to", to?.ToString("o")),
            ("trainerId", trainerId?.ToString()),
        };
        var suffix = BuildQueryString(parts);

        var response = await _http
            .GetAsync($"api/v1/orgs/{orgId}/pt-sessions{suffix}", ct)
            .ConfigureAwait(false);

        return response.IsSuccessStatusCode
            ? await response.Content.ReadFromJsonAsync<List<PtSessionDto>>(ct).ConfigureAwait(false) ?? new List<PtSessionDto>()
            : LogEmptyOnError(response, "OrgPtSessions", Array.Empty<PtSessionDto>(), LogLevel.Warning);
    }

    /// <summary>
    /// Mirrors CancelAppointmentAsync for PT sessions: a bodiless POST returning the deserialized
    /// session, or null.
    /// </summary>
    public async Task<PtSessionDto?> CancelPtSessionAsync(Guid sessionId, CancellationToken ct = default)
    {
        var response = await _http.PostAsync($"api/v1/pt-sessions/{sessionId}/cancel", content: null, ct).ConfigureAwait(false);

        return response.IsSuccessStatusCode
            ? await response.Content.ReadFromJsonAsync<PtSessionDto>(ct).ConfigureAwait(false)
            : null;
    }

    public async Task<PtSessionDto?> UpdatePtSessionStatusAsync(
        Guid sessionId,
        PtSessionStatusUpdateDto dto,
        CancellationToken ct = default)
    {
        var response = await _http
            .PatchAsJsonAsync($"api/v1/pt-sessions/{sessionId}/status", dto, ct)
            .ConfigureAwait(false);

        return response.IsSuccessStatusCode
            ? await response.Content.ReadFromJsonAsync<PtSessionDto>(ct).ConfigureAwait(false)
            : null;
    }

    /// <summary>
    /// Trainer and working-hour reads fall back to an empty array on error without going through
    /// LogEmptyOnError.
    /// </summary>
    public async Task<IReadOnlyList<PtTrainerDto>> GetPtTrainersAsync(
        Guid orgId,
        CancellationToken ct = default)
    {
        var response = await _http
            .GetAsync($"api/v1/orgs/{orgId}/pt-sessions/trainers", ct)
            .ConfigureAwait(false);

        return response.IsSuccessStatusCode
            ? await response.Content.ReadFromJsonAsync<List<PtTrainerDto>>(ct).ConfigureAwait(false) ?? new List<PtTrainerDto>()
            : Array.Empty<PtTrainerDto>();
    }

    public async Task<IReadOnlyList<PtTrainerWorkingHoursDto>> GetPtWorkingHoursAsync(
        Guid orgId,
        Guid trainerId,
        CancellationToken ct = default)
    {
        var response = await _http
            .GetAsync($"api/v1/orgs/{orgId}/pt-sessions/trainers/{trainerId}/working-hours", ct)
            .ConfigureAwait(false);

        return response.IsSuccessStatusCode
            ? await response.Content.ReadFromJsonAsync<List<PtTrainerWorkingHoursDto>>(ct).ConfigureAwait(false) ?? new List<PtTrainerWorkingHoursDto>()
            : Array.Empty<PtTrainerWorkingHoursDto>();
    }

    /// <summary>
    /// PUT sends the whole hours list as the body, and an empty list goes out as an empty JSON
    /// array. The bool only reflects whether the status is a success, and the response body is
    /// never read.
    /// </summary>
    public async Task<bool> SetPtWorkingHoursAsync(
        Guid orgId,
        Guid trainerId,
        IReadOnlyList<PtTrainerWorkingHoursDto> hours,
        CancellationToken ct = default)
    {
        var response = await _http
            .PutAsJsonAsync($"api/v1/orgs/{orgId}/pt-sessions/trainers/{trainerId}/working-hours", hours, ct)
            .ConfigureAwait(false);

        return response.IsSuccessStatusCode;
    }
}

partial class CyvidexApiClient
{
    /// <summary>
    /// Club events for an org within optional bounds; error statuses return an empty array
    /// directly.
    /// </summary>
    public async Task<IReadOnlyList<ClubEventDto>> GetOrgClubEventsAsync(
        Guid orgId,
        DateTimeOffset? from = null,
        DateTimeOffset? to = null,
        CancellationToken ct = default)
    {
        var parts = new[]
        {
            ("from", from?.ToString("o")),
            ("to", to?.ToString("o")),
        };
        var suffix = BuildQueryString(parts);

        var response = await _http
            .GetAsync($"api/v1/orgs/{orgId}/club-events{suffix}", ct)
            .ConfigureAwait(false);

        return response.IsSuccessStatusCode
            ? await response.Content.ReadFromJsonAsync<List<ClubEventDto>>(ct).ConfigureAwait(false) ?? new List<ClubEventDto>()
            : Array.Empty<ClubEventDto>();
    }

    /// <summary>
    /// Create uses POST to the collection and update uses PUT to the item route; both return the
    /// deserialized event, or null on a non-success status.
    /// </summary>
    public async Task<ClubEventDto?> CreateClubEventAsync(
        Guid orgId,
        CreateClubEventRequestDto dto,
        CancellationToken ct = default)
    {
        var response = await _http
            .PostAsJsonAsync($"api/v1/orgs/{orgId}/club-events", dto, ct)
            .ConfigureAwait(false);

        return response.IsSuccessStatusCode
            ? await response.Content.ReadFromJsonAsync<ClubEventDto>(ct).ConfigureAwait(false)
            : null;
    }

    public async Task<ClubEventDto?> UpdateClubEventAsync(
        Guid orgId,
        Guid eventId,
        UpdateClubEventRequestDto dto,
        CancellationToken ct = default)
    {
        var response = await _http
            .PutAsJsonAsync($"api/v1/orgs/{orgId}/club-events/{eventId}", dto, ct)
            .ConfigureAwait(false);

        return response.IsSuccessStatusCode
            ? await response.Content.ReadFromJsonAsync<ClubEventDto>(ct).ConfigureAwait(false)
            : null;
    }

    /// <summary>
    /// Unlike DeleteMyStaffExceptionAsync, 404 is not special-cased: it returns false like any
    /// other non-success status, and HTTP errors never throw here.
    /// </summary>
    public async Task<bool> DeleteClubEventAsync(Guid orgId, Guid eventId, CancellationToken ct = default)
    {
        var response = await _http
            .DeleteAsync($"api/v1/orgs/{orgId}/club-events/{eventId}", ct)
            .ConfigureAwait(false);

        return response.IsSuccessStatusCode;
    }

    public async Task<IReadOnlyList<EventRegistrationDto>> GetClubEventRegistrationsAsync(
        Guid orgId,
        Guid eventId,
        CancellationToken ct = default)
    {
        var response = await _http
            .GetAsync($"api/v1/orgs/{orgId}/club-events/{eventId}/registrations", ct)
            .ConfigureAwait(false);

        return response.IsSuccessStatusCode
            ? await response.Content.ReadFromJsonAsync<List<EventRegistrationDto>>(ct).ConfigureAwait(false) ?? new List<EventRegistrationDto>()
            : Array.Empty<EventRegistrationDto>();
    }

    /// <summary>
    /// Registration is keyed only by eventId, with no org segment and no body; this method sends no
    /// user identifier.
    /// </summary>
    public async Task<EventRegistrationDto?> RegisterForClubEventAsync(Guid eventId, CancellationToken ct = default)
    {
        var response = await _http
            .PostAsync($"api/v1/club-events/{eventId}/register", content: null, ct)
            .ConfigureAwait(false);

        return response.IsSuccessStatusCode
            ? await response.Content.ReadFromJsonAsync<EventRegistrationDto>(ct).ConfigureAwait(false)
            : null;
    }

    /// <summary>
    /// Cancelling a registration uses a separate POST route rather than DELETE; null means a
    /// non-success status.
    /// </summary>
    public async Task<EventRegistrationDto?> CancelClubEventRegistrationAsync(Guid eventId, CancellationToken ct = default)
    {
        var response = await _http
            .PostAsync($"api/v1/club-events/{eventId}/cancel-registration", content: null, ct)
            .ConfigureAwait(false);

        return response.IsSuccessStatusCode
            ? await response.Content.ReadFromJsonAsync<EventRegistrationDto>(ct).ConfigureAwait(false)
            : null;
    }
}
#endregion AppointmentsFacade
