/*
 * Holds one exercise line of a training plan, linked by TrainingPlanId. It has a sort position,
 * sets and reps, an optional rest time in seconds and free-text notes.
 */
using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>One ordered exercise line (sets x reps) of a <see cref="TrainingPlan" />.</summary>
public class TrainingPlanExercise : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid TrainingPlanId { get; set; }
    public int Order { get; set; }
    public string ExerciseName { get; set; } = string.Empty;
    public int Sets { get; set; }
    public int Reps { get; set; }
    /// <summary>
    /// Null means no rest time was given, which is kept distinct from a rest time of zero seconds.
    /// </summary>
    public int? RestSeconds { get; set; }
    public string? Notes { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
