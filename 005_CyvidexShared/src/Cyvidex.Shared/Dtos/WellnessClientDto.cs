namespace Cyvidex.Shared.Dtos;

/// <summary>
/// Read-only projection of a customer for the wellness "my clients" list.
/// </summary>
public record WellnessClientDto(
    Guid UserId,
    string DisplayName,
    string Email,
    DateTimeOffset JoinedAt,
    int CompletedAppointmentCount,
    DateTimeOffset? LastVisitAt);
