using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>A one-day change to a staff member's working hours at an organization: a day off or different hours.</summary>
public class StaffScheduleException : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid OrganizationId { get; set; }
    public Guid StaffUserId { get; set; }
    public DateOnly Date { get; set; }
    public bool IsDayOff { get; set; }
    public int? StartMinutes { get; set; }
    public int? EndMinutes { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
