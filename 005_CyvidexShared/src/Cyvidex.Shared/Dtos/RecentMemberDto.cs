/*
 * Record for one member entry: user id, display name, join time, organization role and membership
 * status.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record RecentMemberDto(Guid UserId, string DisplayName, DateTimeOffset JoinedAt, OrgRole RoleInOrg, MembershipStatus Status);
