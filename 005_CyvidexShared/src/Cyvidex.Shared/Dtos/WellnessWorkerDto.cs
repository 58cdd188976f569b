using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

/// <summary>
/// Read-only projection of a worker/manager on the team roster, with a couple of counters
/// that give the admin a quick sense of load distribution across the team.
/// </summary>
public record WellnessWorkerDto(
    Guid UserId,
    string DisplayName,
    string Email,
    DateTimeOffset JoinedAt,
    OrgRole RoleInOrg,
    int OwnedServiceCount,
    int UpcomingAppointmentCount);
