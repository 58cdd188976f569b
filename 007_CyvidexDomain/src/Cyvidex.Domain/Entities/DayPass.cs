/*
 * Records one sale of a day pass: the organization, the option bought (OptionId), an optional
 * UserId next to a required BuyerEmail, the charged amount and currency, a status and an optional
 * validity window.
 */
using Cyvidex.Domain.Common;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Domain.Entities;

/// <summary>A purchased day pass for a <see cref="GymDayPassOption" />.</summary>
public class DayPass : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid OrganizationId { get; set; }
    public Guid OptionId { get; set; }
    public Guid? UserId { get; set; }
    public string BuyerEmail { get; set; } = string.Empty;
    /// <summary>
    /// ValidFrom and ValidTo are both nullable, so a pass can be stored before its window is set.
    /// </summary>
    public DateTimeOffset? ValidFrom { get; set; }
    public DateTimeOffset? ValidTo { get; set; }
    public DayPassStatus Status { get; set; }
    /// <summary>
    /// Minor units: 1500 with Currency "EUR" is 15.00 EUR, and an int caps the amount at
    /// 2,147,483,647 cents.
    /// </summary>
    public int AmountCents { get; set; }
    public string Currency { get; set; } = string.Empty;
    /// <summary>
    /// Nullable, so a pass can exist with no credential linked.
    /// </summary>
    public Guid? CredentialId { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
