/*
 * Records carry organization data: identity, editable fields with a version token, subscription
 * entitlements, and a location paired with roles.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record OrgDto(
    Guid Id,
    OrganizationKind Kind,
    string Name,
    string Slug,
    string Description);

public record OrgUpdateDto(string Name, string Description, byte[] RowVersion);

public sealed record OrgEntitlementsDto(
    string TierSlug,
    string TierName,
    int TierRank,
    bool HasActiveSubscription,
    IReadOnlyList<string> Features,
    int? MaxMembers,
    int? MaxStaff,
    int? MaxLocations);

public record OrgLocationDto(
    Guid Id,
    OrganizationKind Kind,
    string Name,
    string Slug,
    DateTimeOffset? OnboardedAt = null)
{
    /// <summary>
    /// Roles is not a constructor parameter, so callers set it in an object initializer after
    /// construction.
    /// </summary>
    public OrgRole Roles { get; init; }
}
