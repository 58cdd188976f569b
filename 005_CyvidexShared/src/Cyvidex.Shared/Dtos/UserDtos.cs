/*
 * Immutable records holding a user's profile details, an update payload for those details, and a
 * summary of one organization membership.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public sealed record ProfileDetailsDto(
    string DisplayName,
    string Email,
    string? Phone,
    string? AddressLine1,
    string? AddressLine2,
    string? City,
    string? PostalCode,
    string? Region,
    string? Country,
    DateOnly? DateOfBirth);

/// <summary>
/// Same fields as ProfileDetailsDto except Email, so an update built from this record carries no
/// email value.
/// </summary>
public sealed record UpdateProfileDetailsDto(
    string DisplayName,
    string? Phone,
    string? AddressLine1,
    string? AddressLine2,
    string? City,
    string? PostalCode,
    string? Region,
    string? Country,
    DateOnly? DateOfBirth);

/// <summary>
/// The two leave timestamps default to null, so callers can build a membership without them.
/// </summary>
public sealed record ProfileMembershipDto(
    Guid OrganizationId,
    string OrgName,
    OrganizationKind Kind,
    OrgRole Role,
    MembershipStatus Status,
    DateTimeOffset JoinedAt,
    bool HasActiveSubscription,
    DateTimeOffset? LeaveScheduledAt = null,
    DateTimeOffset? LeaveEffectiveAt = null);
