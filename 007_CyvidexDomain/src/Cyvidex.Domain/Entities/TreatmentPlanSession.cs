using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>One logged session of a <see cref="TreatmentPlan" />: when, how long, who attended, and what was done.</summary>
public class TreatmentPlanSession : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid TreatmentPlanId { get; set; }
    public DateTimeOffset SessionDate { get; set; }
    public int DurationMinutes { get; set; }
    public Guid AttendingTherapistUserId { get; set; }
    public string ProgressNotes { get; set; } = string.Empty;
    public string ExercisesPerformed { get; set; } = string.Empty;
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
