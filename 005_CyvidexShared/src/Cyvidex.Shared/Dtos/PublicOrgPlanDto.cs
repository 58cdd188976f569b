/*
 * Describes a plan with German name and description variants, integer prices, fees and optional
 * included items.
 */
namespace Cyvidex.Shared.Dtos;

public record PublicOrgPlanDto(
    Guid Id,
    string Slug,
    string Name,
    string NameDe,
    string? Description,
    string? DescriptionDe,
    int MonthlyPriceCents,
    string Currency,
    int SetupFeeCents,
    IReadOnlyList<PublicOrgPlanFeeDto> Fees,
    IReadOnlyList<string>? IncludedItems = null);
