using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

/// <summary>Sets an organization's platform application fee.</summary>
public record SetAppFeeDto(decimal ApplicationFeePercent);

/// <summary>Org member starts their own subscription checkout for a plan with the chosen payment method.</summary>
public record StartMemberCheckoutDto(Guid PlanId, PaymentMethod PaymentMethod);

/// <summary>Redirect URL returned to the client after a checkout step.</summary>
public record CheckoutUrlDto(string Url);

/// <summary>
/// One member's billing posture as seen by their org admin — used by the org subscriptions UI to show each
/// member's plan, subscription status and latest invoice.
/// </summary>
public record OrgMemberBillingRowDto(
    Guid UserId,
    string? MemberName,
    string PlanName,
    OrgMemberSubscriptionStatus? Status,
    DateTimeOffset? CurrentPeriodEnd,
    OrgMemberInvoiceDto? LastInvoice);

/// <summary>Org-wide billing view: all members of the admin's organization and their latest invoice.</summary>
public record OrgMembersBillingDto(IReadOnlyList<OrgMemberBillingRowDto> Members);
