/*
 * Immutable record of organization counts plus a read-only list of recent members.
 */
namespace Cyvidex.Shared.Dtos;

public record OrgStatsDto(
    int Headcount,
    int ActiveCount,
    int StaffCount,
    IReadOnlyList<OrgRecentMemberDto> Recent);
