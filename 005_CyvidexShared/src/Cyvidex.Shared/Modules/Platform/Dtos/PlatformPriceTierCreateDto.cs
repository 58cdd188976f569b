/*
 * Input for creating a platform price tier: required positional pricing fields, plus init-only
 * extras that fall back to zero, null or empty.
 */
using System.Collections.Generic;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

/// <summary>
/// Prices are integer minor units, so 9.99 is sent as 999.
/// </summary>
public record PlatformPriceTierCreateDto(
    OrganizationKind Kind,
    string Slug,
    string Name,
    int PricePerMemberCents,
    string Currency,
    int? MaxMembers,
    string StripePriceId)
{
    /// <summary>Monthly price in minor units (cents).</summary>
    public int MonthlyPriceCents { get; init; }

    /// <summary>
    /// Stays 0 when not set in an initializer.
    /// </summary>
    public int Rank { get; init; }

    /// <summary>
    /// Nullable with no initializer, so these stay null when omitted.
    /// </summary>
    public int? MaxStaff { get; init; }
    public int? MaxLocations { get; init; }

    /// <summary>Anzeigename auf Deutsch.</summary>
    public string NameDe { get; init; } = string.Empty;

    /// <summary>Marketingtext englisch.</summary>
    public string Description { get; init; } = string.Empty;

    /// <summary>DE-Text.</summary>
    public string DescriptionDe { get; init; } = string.Empty;

    /// <summary>Feature-Bullets als Texte.</summary>
    public IReadOnlyList<string> Features { get; init; } = [];
}
