/*
 * Record shapes for a staff dashboard: appointment counts for today and the week, an optional next
 * appointment shown as one service name plus a count of further items, and an optional next day
 * off.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record StaffNextAppointmentDto(
    Guid AppointmentId,
    DateTimeOffset StartsAt,
    DateTimeOffset EndsAt,
    string ServiceName,
    int AdditionalItemCount,
    Guid ClientUserId,
    string ClientDisplayName);

public record StaffDashboardDto(
    int TodayCount,
    int WeekCount,
    StaffNextAppointmentDto? NextAppointment,
    DateOnly? NextDayOff);
