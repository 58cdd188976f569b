using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

/// <summary>Paged result for the dev-only user browser.</summary>
public record DevUsersPageDto(IReadOnlyList<DevUserDto> Items, int Total);

/// <summary>One user row in the dev-only user browser.</summary>
public record DevUserDto(
    Guid Id,
    string DisplayName,
    string? Email,
    UserRole Roles,
    IReadOnlyList<OrgAffiliationDto> Organizations,
    DevUserStatsDto Stats);
