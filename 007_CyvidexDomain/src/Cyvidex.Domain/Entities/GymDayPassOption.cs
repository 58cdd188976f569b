/*
 * Defines one day-pass product of a gym, with its duration, price and an active switch. DayPass
 * rows refer to it through their OptionId.
 */
using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>A day-pass product a gym sells: name, duration and price.</summary>
public class GymDayPassOption : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid OrganizationId { get; set; }
    public string Name { get; set; } = string.Empty;
    public int DurationDays { get; set; }
    /// <summary>
    /// Minor units: 1200 is 12.00 in Currency, and PriceCents is kept next to DurationDays, for
    /// example 1 day.
    /// </summary>
    public int PriceCents { get; set; }
    public string Currency { get; set; } = string.Empty;
    /// <summary>
    /// IsActive is a separate switch from the soft-delete DeletedAt field.
    /// </summary>
    public bool IsActive { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
