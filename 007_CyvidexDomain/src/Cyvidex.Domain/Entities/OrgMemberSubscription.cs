/*
 * Links a user to one of an organization's pricing plans through three ids. It tracks the
 * subscription's status, the single payment method the member chose and the end of the current
 * period.
 */
using Cyvidex.Domain.Common;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Domain.Entities;

/// <summary>A member's subscription to one of their organization's <see cref="OrgPricingPlan" />s.</summary>
public class OrgMemberSubscription : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid OrganizationId { get; set; }
    public Guid UserId { get; set; }
    public Guid OrgPricingPlanId { get; set; }
    public OrgMemberSubscriptionStatus Status { get; set; }
    public PaymentMethod ChosenPaymentMethod { get; set; }
    /// <summary>
    /// CurrentPeriodEnd is nullable, so a subscription may carry no period end at all.
    /// </summary>
    public DateTimeOffset? CurrentPeriodEnd { get; set; }
    /// <summary>
    /// A plain flag that is kept beside the period end and is false by default.
    /// </summary>
    public bool CancelAtPeriodEnd { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
