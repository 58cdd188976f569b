/*
 * Positional records that carry club member and event data; the imported enums supply
 * EventRegistrationStatus, and the create and update request records have identical fields.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record RecentClubMemberDto(
    Guid UserId,
    string DisplayName,
    string Email,
    DateTimeOffset JoinedAt,
    bool IsAdministrator);

/// <summary>
/// Registered and waitlist counts are plain ints, while MyStatus and MyWaitlistPosition are
/// nullable and may hold no value.
/// </summary>
public record ClubEventDto(
    Guid Id,
    Guid OrganizationId,
    string OrganizationName,
    string Title,
    string? Description,
    DateTimeOffset StartsAt,
    DateTimeOffset EndsAt,
    string? Location,
    int? Capacity,
    int RegisteredCount,
    int WaitlistCount,
    EventRegistrationStatus? MyStatus,
    int? MyWaitlistPosition,
    byte[] RowVersion);

public record CreateClubEventRequestDto(
    string Title,
    string? Description,
    DateTimeOffset StartsAt,
    DateTimeOffset EndsAt,
    string? Location,
    int? Capacity);

public record UpdateClubEventRequestDto(
    string Title,
    string? Description,
    DateTimeOffset StartsAt,
    DateTimeOffset EndsAt,
    string? Location,
    int? Capacity);
