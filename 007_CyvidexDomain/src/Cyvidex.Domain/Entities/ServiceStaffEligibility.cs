/*
 * Links one staff user to one bookable service by their ids. Each row is one pair, and it holds
 * nothing else beyond the id and the audit fields.
 */
using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>A staff member who may perform a <see cref="BookableService" />.</summary>
public class ServiceStaffEligibility : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid BookableServiceId { get; set; }
    public Guid StaffUserId { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
