/*
 * Groups one user with read-only lists of gym memberships, gyms and organization locations in a
 * single record.
 */
namespace Cyvidex.Shared.Dtos;

public record MeDto(
    UserDto User,
    IReadOnlyList<GymMembershipDto> Memberships,
    IReadOnlyList<GymDto> Gyms,
    IReadOnlyList<OrgLocationDto> Locations
);
