/*
 * Defines immutable records for event registrations: one describing a single member's registration
 * on an event, and one flattened row that pairs a registration with its event's and organization's
 * details.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

/// <summary>
/// Positional record, so equality compares all seven values; WaitlistPosition is nullable and holds
/// null when a registration has no position.
/// </summary>
public record EventRegistrationDto(
    Guid Id,
    Guid ClubEventId,
    Guid MemberUserId,
    string MemberDisplayName,
    EventRegistrationStatus Status,
    DateTimeOffset RegisteredAt,
    int? WaitlistPosition);

/// <summary>One row for a member's 'my signups' view.</summary>
public record MyEventRegistrationDto(
    Guid RegistrationId,
    Guid ClubEventId,
    Guid OrganizationId,
    string OrganizationName,
    string Title,
    string? Location,
    DateTimeOffset StartsAt,
    DateTimeOffset EndsAt,
    EventRegistrationStatus Status,
    int? WaitlistPosition);
