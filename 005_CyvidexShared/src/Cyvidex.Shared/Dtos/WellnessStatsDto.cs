using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

/// <summary>
/// Dashboard stats for a wellness organization. Counts reflect either the whole org
/// (customers, workers, services) or a rolling window (last 30 days for "completed" /
/// revenue).
/// </summary>
public record WellnessStatsDto(
    Guid OrganizationId,
    OrganizationKind Kind,
    string OrganizationName,
    int CustomerCount,
    int WorkerCount,
    int ServiceCount,
    int UpcomingAppointmentCount,
    int CompletedLast30dCount,
    int RevenueLast30dCents,
    string Currency,
    IReadOnlyList<WellnessAppointmentDto> UpcomingAppointments);
