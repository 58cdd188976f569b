/*
 * Stores one service line of an appointment with its own staff member, time window, price and
 * currency, plus an optional link to a covering member package.
 */
using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>One service line of an <see cref="Appointment" />, with the service's name, duration and price snapshotted at booking.</summary>
public class AppointmentItem : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid AppointmentId { get; set; }
    public int Sequence { get; set; }
    public Guid BookableServiceId { get; set; }
    /// <summary>
    /// Name, duration and price are stored here as copies, so the line keeps its values independent
    /// of the service row.
    /// </summary>
    public string ServiceNameSnapshot { get; set; } = string.Empty;
    public Guid StaffUserId { get; set; }
    public DateTimeOffset StartsAt { get; set; }
    public DateTimeOffset EndsAt { get; set; }
    public int DurationMinutesSnapshot { get; set; }
    /// <summary>
    /// Minor units with this line's own Currency, e.g. 3000 and "EUR" for 30.00 EUR.
    /// </summary>
    public long PriceCentsSnapshot { get; set; }
    public string Currency { get; set; } = string.Empty;
    /// <summary>
    /// IsCovered is stored separately from the package link; this class does not derive one from
    /// the other.
    /// </summary>
    public bool IsCovered { get; set; }
    public Guid? CoveredByMemberPackageId { get; set; }
    /// <summary>
    /// Navigation to the package named by CoveredByMemberPackageId; both are null when no package
    /// is linked.
    /// </summary>
    public MemberPackage? CoveredByMemberPackage { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
