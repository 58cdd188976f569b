using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>A <see cref="ServiceAddOn" /> booked on an <see cref="AppointmentItem" />, with its name, duration and price snapshotted.</summary>
public class AppointmentItemAddOn : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid AppointmentItemId { get; set; }
    public Guid ServiceAddOnId { get; set; }
    public string? AddOnNameSnapshot { get; set; }
    public int AdditionalDurationMinutesSnapshot { get; set; }
    public long AdditionalPriceCentsSnapshot { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
