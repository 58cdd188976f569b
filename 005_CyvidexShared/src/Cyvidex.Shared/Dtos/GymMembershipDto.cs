/*
 * Describes a user's membership in an organization: their role, join time and status.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record GymMembershipDto(
    Guid UserId,
    Guid OrganizationId,
    OrgRole RoleInOrg,
    DateTimeOffset JoinedAt,
    MembershipStatus Status);
