/*
 * Immutable records for organisation pricing plans and their fees, in a read form carrying Ids and
 * a create form without them; amounts are whole cents in int.
 */
namespace Cyvidex.Shared.Dtos;

public record OrgPricingPlanFeeDto(Guid Id, string Name, int AmountCents, bool Recurring);

/// <summary>
/// Lacks the Id of the read fee record.
/// </summary>
public record OrgPricingPlanFeeInputDto(string Name, int AmountCents, bool Recurring);

public record OrgPricingPlanDto(
    Guid Id,
    string Slug,
    string Name,
    string NameDe,
    string Description,
    string DescriptionDe,
    int MonthlyPriceCents,
    string Currency,
    int SetupFeeCents,
    int Rank,
    bool Active,
    string? StripeProductId,
    string? StripePriceIdMonthly,
    IReadOnlyList<OrgPricingPlanFeeDto> Fees);

/// <summary>
/// Omits Id, Active and both Stripe ids, so callers cannot supply them.
/// </summary>
public record OrgPricingPlanCreateDto(
    string Slug,
    string Name,
    string NameDe,
    string Description,
    string DescriptionDe,
    int MonthlyPriceCents,
    string Currency,
    int SetupFeeCents,
    int Rank,
    IReadOnlyList<OrgPricingPlanFeeInputDto> Fees);
