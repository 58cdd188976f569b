/*
 * Describes a pricing tier for an organization kind: German texts, monthly and annual prices,
 * nullable limits, features, rank and free flag.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public sealed record PublicPricingTierDto(
    OrganizationKind Kind,
    string Slug,
    string Name,
    string NameDe,
    string? Description,
    string? DescriptionDe,
    int MonthlyPriceCents,
    int AnnualPriceCents,
    string Currency,
    int? MaxMembers,
    int? MaxStaff,
    int? MaxLocations,
    IReadOnlyList<string> Features,
    int Rank,
    bool IsFree);
