/*
 * Immutable records carrying staff scheduling data (weekly hours and dated exceptions) and staff
 * views of clients, as a summary or as a detail that includes their appointments.
 */
using Cyvidex.Shared.Dtos;


namespace Cyvidex.Shared.Dtos;

public record StaffWorkingHoursDto(int DayOfWeek, int StartMinutes, int EndMinutes);

public record StaffScheduleExceptionDto(Guid Id, DateOnly Date, bool IsDayOff, int? StartMinutes, int? EndMinutes);
/// <summary>
/// Same fields as the exception record but without Id.
/// </summary>
public record StaffScheduleExceptionCreateDto(DateOnly Date, bool IsDayOff, int? StartMinutes, int? EndMinutes);

public record StaffClientSummaryDto(
    Guid UserId,
    string DisplayName,
    int VisitCount,
    DateTimeOffset? LastVisitAt,
    DateTimeOffset? NextVisitAt);

/// <summary>
/// Extends the summary fields with Email, FirstVisitAt and the appointment list.
/// </summary>
public record StaffClientDetailDto(
    Guid UserId,
    string DisplayName,
    string Email,
    int VisitCount,
    DateTimeOffset? FirstVisitAt,
    DateTimeOffset? LastVisitAt,
    IReadOnlyList<AppointmentDto> Appointments);
