/*
 * Immutable records for an organization's billing state: tier and limits, subscription status,
 * whether a Stripe customer exists, and invoices, plus a billing portal URL.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public sealed record OrgBillingDto(
    OrganizationKind Kind,
    string TierSlug,
    string TierName,
    int TierRank,
    int? MaxMembers,
    int? MaxStaff,
    int? MaxLocations,
    bool HasActiveSubscription,
    string Status,
    DateTimeOffset? CurrentPeriodEnd,
    bool HasStripeCustomer,
    IReadOnlyList<BillingInvoiceDto> Invoices);

public sealed record BillingInvoiceDto(
    int AmountCents,
    string Currency,
    string Status,
    DateTimeOffset IssuedAt,
    DateTimeOffset? PaidAt);

public sealed record OrgBillingPortalDto(string Url);
