/*
 * Defines a bookable service in an organization's catalogue with optional description, category,
 * base duration, price in cents, currency, buffers and an Active flag.
 */
using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>A service an organization offers for appointment booking, with its base duration, price and buffers.</summary>
public class BookableService : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid OrganizationId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    public string Category { get; set; } = string.Empty;
    public int BaseDurationMinutes { get; set; }
    /// <summary>
    /// Minor units, e.g. 2500 with Currency "EUR" for 25.00 EUR.
    /// </summary>
    public long PriceCents { get; set; }
    public string Currency { get; set; } = string.Empty;
    /// <summary>
    /// Buffers are stored apart from BaseDurationMinutes rather than folded into it.
    /// </summary>
    public int BufferBeforeMinutes { get; set; }
    public int BufferAfterMinutes { get; set; }
    public bool Active { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
