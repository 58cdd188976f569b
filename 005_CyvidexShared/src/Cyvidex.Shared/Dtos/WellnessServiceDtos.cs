namespace Cyvidex.Shared.Dtos;

using Cyvidex.Domain.Enums;

/// <summary>
/// Read-shape for one wellness-service share entry. The editor's share panel
/// renders rows from this DTO without any further resolution — names are
/// pre-joined.
/// </summary>
public record WellnessServiceShareDto(
    Guid Id,
    Guid? SharedWithUserId,
    string SharedWithUserDisplayName,
    Guid? SharedWithOrganizationId,
    string SharedWithOrganizationName,
    PlanSharePermission Permission);

/// <summary>
/// Read-shape for one wellness appointment. Includes denormalised names so the
/// host UI can render a row without per-row joins.
/// </summary>
public record WellnessAppointmentDto(
    Guid Id,
    Guid ServiceId,
    string ServiceName,
    Guid PractitionerUserId,
    string PractitionerDisplayName,
    Guid CustomerUserId,
    string CustomerDisplayName,
    DateTimeOffset StartsAt,
    DateTimeOffset EndsAt,
    WellnessAppointmentStatus Status,
    string? Notes);

/// <summary>
/// Payload for the customer's "book" call.
/// </summary>
public record WellnessAppointmentCreateDto(
    Guid ServiceId,
    Guid PractitionerUserId,
    Guid CustomerUserId,
    DateTimeOffset StartsAt,
    string? Notes);

/// <summary>
/// Payload for a status transition (confirm / decline / cancel / complete /
/// no-show).
/// </summary>
public record WellnessAppointmentStatusUpdateDto(
    WellnessAppointmentStatus Status,
    string? Notes);
