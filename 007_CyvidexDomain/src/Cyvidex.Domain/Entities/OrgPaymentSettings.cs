/*
 * Stores one organization's member-payment settings: a list of allowed PaymentMethod values and
 * the invoice payment terms as a whole number of days.
 */
using Cyvidex.Domain.Common;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Domain.Entities;

/// <summary>An organization's member-payment settings: allowed payment methods and invoice terms.</summary>
public class OrgPaymentSettings : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid OrganizationId { get; set; }
    /// <summary>
    /// Starts as an empty list, so code reading a new instance finds an empty list, not null.
    /// </summary>
    public List<PaymentMethod> AllowedPaymentMethods { get; set; } = [];
    /// <summary>
    /// A count of days, for example 14 for net-14 terms.
    /// </summary>
    public int InvoiceNetTermsDays { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
