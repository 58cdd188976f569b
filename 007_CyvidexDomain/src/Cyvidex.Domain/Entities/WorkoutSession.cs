/*
 * Records one workout by a user, with its status, optional start and completion times, duration in
 * seconds, perceived exertion and notes. It can point to an organization and a training plan, and
 * its sets reference it by WorkoutSessionId.
 */
using Cyvidex.Domain.Common;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Domain.Entities;

/// <summary>One workout a user performed (or planned), optionally at an organization and from a training plan.</summary>
public class WorkoutSession : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid UserId { get; set; }
    public Guid? OrganizationId { get; set; }
    public Guid? TrainingPlanId { get; set; }
    public WorkoutStatus Status { get; set; }
    public DateTimeOffset? StartedAt { get; set; }
    public DateTimeOffset? CompletedAt { get; set; }
    public int? DurationSeconds { get; set; }
    public int? PerceivedExertion { get; set; }
    public string? Notes { get; set; }

    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
    /// <summary>
    /// This row version is the concurrency token: a save based on a stale copy of the session fails
    /// instead of silently replacing another save.
    /// </summary>
    public byte[] RowVersion { get; set; } = null!;
}
