/*
 * Immutable records carry an organization member's plan, fee, invoice and subscription data: a
 * plan nests its fees and a subscription nests its recent invoices. Amounts are whole cents paired
 * with a currency string.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record OrgMemberPlanFeeDto(string Name, int AmountCents, bool Recurring);

/// <summary>
/// NameDe and DescriptionDe may be null while Name is always set.
/// </summary>
public record OrgMemberPlanDto(
    Guid Id,
    string Slug,
    string Name,
    string? NameDe,
    string? Description,
    string? DescriptionDe,
    int MonthlyPriceCents,
    string Currency,
    int SetupFeeCents,
    IReadOnlyList<OrgMemberPlanFeeDto> Fees,
    bool Synced);

public record OrgMemberInvoiceDto(
    Guid Id,
    int AmountCents,
    string Currency,
    DateTimeOffset IssuedAt,
    DateTimeOffset? PaidAt,
    InvoiceStatus Status,
    string? HostedInvoiceUrl);

/// <summary>
/// Only a HasStripeCustomer flag is exposed, not a customer identifier.
/// </summary>
public record OrgMemberSubscriptionDto(
    Guid Id,
    Guid OrgPricingPlanId,
    string PlanName,
    OrgMemberSubscriptionStatus Status,
    PaymentMethod ChosenPaymentMethod,
    DateTimeOffset? CurrentPeriodEnd,
    bool CancelAtPeriodEnd,
    bool HasStripeCustomer,
    IReadOnlyList<OrgMemberInvoiceDto> RecentInvoices);
