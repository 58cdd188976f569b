/*
 * Reserves one bookable resource for one appointment item over a start and end stored on the
 * reservation itself.
 */
using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>A <see cref="BookableResource" /> held for an <see cref="AppointmentItem" /> over its time window.</summary>
public class AppointmentResourceReservation : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid AppointmentItemId { get; set; }
    public Guid BookableResourceId { get; set; }
    /// <summary>
    /// Because the window lives on the reservation, it can differ from the item's own StartsAt and
    /// EndsAt.
    /// </summary>
    public DateTimeOffset StartsAt { get; set; }
    public DateTimeOffset EndsAt { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
