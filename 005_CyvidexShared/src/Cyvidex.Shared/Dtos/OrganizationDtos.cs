/*
 * Immutable positional records that carry organization data: a pricing-plan update with its
 * optional fees, payment settings, and a public profile with contact details and social links.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

/// <summary>
/// Amounts are whole cents in int, while Currency, Name and NameDe are the only non-nullable
/// fields.
/// </summary>
public record OrgPricingPlanUpdateDto(
    string Name,
    string NameDe,
    string? Description,
    string? DescriptionDe,
    int? MonthlyPriceCents,
    string Currency,
    int? SetupFeeCents,
    int? Rank,
    bool? Active,
    IReadOnlyList<OrgPricingPlanFeeInputDto>? Fees);

public record OrgPaymentSettingsDto(
    IReadOnlyList<PaymentMethod> AllowedPaymentMethods,
    int InvoiceNetTermsDays);

public record SocialLinkDto(string Platform, string Url);

/// <summary>
/// Every contact and address field may be null, but SocialLinks is declared non-nullable.
/// </summary>
public record OrgProfileDto(
    Guid Id,
    OrganizationKind Kind,
    string Name,
    string? Description,
    string? Email,
    string? Phone,
    string? Fax,
    string? WebsiteUrl,
    string? LogoUrl,
    string? AddressLine,
    string? City,
    string? PostalCode,
    string? Region,
    string? Country,
    IReadOnlyList<SocialLinkDto> SocialLinks);
