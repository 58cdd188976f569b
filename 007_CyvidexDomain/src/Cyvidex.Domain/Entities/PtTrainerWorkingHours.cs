using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>One weekly working window of a PT trainer at an organization (day of week, start/end in minutes).</summary>
public class PtTrainerWorkingHours : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid OrganizationId { get; set; }
    public Guid TrainerUserId { get; set; }
    public int DayOfWeek { get; set; }
    public int StartMinutes { get; set; }
    public int EndMinutes { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
