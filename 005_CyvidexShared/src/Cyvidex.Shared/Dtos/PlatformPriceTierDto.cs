using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

/// <summary>
/// A pricing plan (profile). Identity (<see cref="Id"/>) is stable across slug changes; <see cref="Kind"/> is immutable.
/// Capacity: <see cref="MaxMembers"/> caps an Organization (team) plan; <see cref="MaxStaff"/> / <see cref="MaxLocations"/> cap
/// Salon plans; null = unlimited (Enterprise). Paid Org profiles carry <see cref="MonthlyPriceCents"/>.
/// </summary>
public record PlatformPriceTierDto(
    Guid Id,
    OrganizationKind Kind,
    string Slug,
    string Name,
    int PricePerMemberCents,
    string Currency,
    int? MaxMembers,
    bool Active)
{
    public int MonthlyPriceCents { get; init; }
    public int Rank { get; init; }
    public int? MaxStaff { get; init; }
    public int? MaxLocations { get; init; }
    /// <summary>
    /// Defaults to empty rather than null, so consumers can read the German texts without null
    /// checks when they are not set.
    /// </summary>
    public string NameDe { get; init; } = string.Empty;
    public string Description { get; init; } = string.Empty;
    public string DescriptionDe { get; init; } = string.Empty;
    /// <summary>
    /// Defaults to an empty list, never null, when not initialized.
    /// </summary>
    public IReadOnlyList<string> Features { get; init; } = [];
    public string? StripeProductId { get; init; }
    public string? StripePriceIdMonthly { get; init; }
    public string? StripePriceIdAnnual { get; init; }
}

/// <summary>Partial update of a plan; only non-null fields are applied. Kind is not updatable.</summary>
public record PlatformPriceTierUpdateDto(
    string? Name,
    int? PricePerMemberCents,
    string? Currency,
    int? MaxMembers,
    bool? Active,
    string? StripePriceId)
{
    public int? MonthlyPriceCents { get; init; }
    public int? Rank { get; init; }
    /// <summary>
    /// Null here means "leave unchanged", not "unlimited" as on the plan DTO.
    /// </summary>
    public int? MaxStaff { get; init; }
    public int? MaxLocations { get; init; }
    public string? NameDe { get; init; }
    public string? Description { get; init; }
    public string? DescriptionDe { get; init; }
    /// <summary>
    /// An empty list is non-null, so it is applied and replaces the existing features.
    /// </summary>
    public IReadOnlyList<string>? Features { get; init; }
}
