/*
 * Immutable records carrying organization membership data: one with the member's display name and
 * email, one with the organization id.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record OrgMemberRowDto(
    Guid UserId,
    string DisplayName,
    string? Email,
    OrgRole RoleInOrg,
    MembershipStatus Status,
    DateTimeOffset JoinedAt);

/// <summary>
/// Unlike the row record, it names the organization and omits the member's name and email.
/// </summary>
public record OrgMemberMembershipDto(
    Guid UserId,
    Guid OrganizationId,
    OrgRole RoleInOrg,
    MembershipStatus Status,
    DateTimeOffset JoinedAt);
