/*
 * Adds an optional extra to a bookable service that extends its duration in minutes and its price
 * in cents, with an active flag.
 */
using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>An optional add-on to a <see cref="BookableService" /> that adds duration and price.</summary>
public class ServiceAddOn : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid BookableServiceId { get; set; }
    public string Name { get; set; } = string.Empty;
    public int AdditionalDurationMinutes { get; set; }
    /// <summary>
    /// The price is a long of cents while the duration is an int of minutes; 15 minutes and 1000
    /// cents add a quarter hour and 10.00.
    /// </summary>
    public long AdditionalPriceCents { get; set; }
    public bool Active { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
