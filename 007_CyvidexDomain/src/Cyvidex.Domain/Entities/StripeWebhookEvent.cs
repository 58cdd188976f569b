/*
 * Holds only an id set from EntityIds.New() at construction, the creation and update stamps and a
 * nullable DeletedAt.
 */
using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>A received Stripe webhook event.</summary>
public class StripeWebhookEvent : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
