/*
 * Records one invoice against a subscription through SubscriptionId, with its amount, currency,
 * issue time and status.
 */
using Cyvidex.Domain.Common;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Domain.Entities;

/// <summary>A platform invoice issued for an organization's <see cref="Subscription" />.</summary>
public class Invoice : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid SubscriptionId { get; set; }
    /// <summary>
    /// Minor units: 4900 is 49.00 in Currency.
    /// </summary>
    public int AmountCents { get; set; }
    public string Currency { get; set; } = string.Empty;
    public DateTimeOffset IssuedAt { get; set; }
    /// <summary>
    /// Nullable, so an invoice can be stored as issued before any payment time exists.
    /// </summary>
    public DateTimeOffset? PaidAt { get; set; }
    public InvoiceStatus Status { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
