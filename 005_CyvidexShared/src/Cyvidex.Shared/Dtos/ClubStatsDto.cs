/*
 * Record summarizing an organization with member and administrator counts plus a read-only list of
 * recent members.
 */
using System;
using System.Collections.Generic;

namespace Cyvidex.Shared.Dtos;

public record ClubStatsDto(
    Guid OrganizationId,
    string OrganizationName,
    int MemberCount,
    int AdministratorCount,
    IReadOnlyList<RecentClubMemberDto> RecentMembers);
