/*
 * Records one invoice for a member subscription, linked by OrgMemberSubscriptionId, with an
 * integer amount, a currency string and a status. The Stripe invoice id and the hosted URL are
 * nullable, so an invoice can exist without them.
 */
using Cyvidex.Domain.Common;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Domain.Entities;

/// <summary>An invoice issued for an <see cref="OrgMemberSubscription" />.</summary>
public class OrgMemberInvoice : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid OrgMemberSubscriptionId { get; set; }
    /// <summary>
    /// The amount is in cents of Currency: 2500 with Currency EUR stands for 25.00.
    /// </summary>
    public int AmountCents { get; set; }
    public string Currency { get; set; } = string.Empty;
    public DateTimeOffset IssuedAt { get; set; }
    /// <summary>
    /// PaidAt is nullable and kept apart from Status, so an unpaid invoice holds no paid time.
    /// </summary>
    public DateTimeOffset? PaidAt { get; set; }
    public InvoiceStatus Status { get; set; }
    public string? StripeInvoiceId { get; set; }
    public string? HostedInvoiceUrl { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
