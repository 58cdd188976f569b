/*
 * Adds one named fee to an org pricing plan, linked by OrgPricingPlanId. The fee is an integer
 * amount in cents with a flag for whether it recurs.
 */
using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>An extra fee (one-off or recurring) on an <see cref="OrgPricingPlan" />.</summary>
public class OrgPricingPlanFee : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid OrgPricingPlanId { get; set; }
    public string Name { get; set; } = string.Empty;
    /// <summary>
    /// In cents, so 1500 is 15.00; the fee has no Currency field of its own.
    /// </summary>
    public int AmountCents { get; set; }
    public bool Recurring { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
