/*
 * Holds an organization's subscription to a price tier, its status and an optional current period.
 * The auditing interceptor stamps its audit fields on save, and a unique index allows one
 * non-deleted subscription per organization.
 */
using Cyvidex.Domain.Common;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Domain.Entities;

/// <summary>An organization's platform subscription to a <see cref="PlatformPriceTier" />.</summary>
public class Subscription : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid OrganizationId { get; set; }
    public Guid PriceTierId { get; set; }
    public SubscriptionStatus Status { get; set; }
    /// <summary>
    /// Both period bounds are nullable, so a subscription can exist before any billing period is
    /// known.
    /// </summary>
    public DateTimeOffset? CurrentPeriodStart { get; set; }
    public DateTimeOffset? CurrentPeriodEnd { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
