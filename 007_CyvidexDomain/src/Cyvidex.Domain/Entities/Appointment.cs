/*
 * Holds the header of a booked appointment: its organization, customer, overall time window,
 * status, optional primary staff member, notes and total price, with audit and soft-delete fields.
 */
using Cyvidex.Domain.Common;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Domain.Entities;

/// <summary>A customer's booked appointment at an organization, made of one or more <see cref="AppointmentItem" /> lines.</summary>
public class Appointment : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid OrganizationId { get; set; }
    public Guid CustomerUserId { get; set; }
    public DateTimeOffset StartsAt { get; set; }
    public DateTimeOffset EndsAt { get; set; }
    public AppointmentStatus Status { get; set; }
    /// <summary>
    /// Optional, and separate from the staff user each appointment item carries for itself.
    /// </summary>
    public Guid? PrimaryStaffUserId { get; set; }
    public string? Notes { get; set; }
    /// <summary>
    /// Integer minor units, so e.g. 4550 with Currency "EUR" stands for 45.50 EUR without
    /// floating-point rounding.
    /// </summary>
    public long TotalPriceCents { get; set; }
    public string Currency { get; set; } = string.Empty;
    public DateTimeOffset? ReminderSentAt { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
    public byte[] RowVersion { get; set; } = null!;
}
