/*
 * Holds one set of a workout session, positioned by Order. It records target and actual reps and
 * weight in kilograms, rest seconds and an optional completion time.
 */
using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>One set of a <see cref="WorkoutSession" />: target vs actual reps and weight.</summary>
public class WorkoutSet : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid WorkoutSessionId { get; set; }
    public Guid? ExerciseCatalogItemId { get; set; }
    /// <summary>
    /// The name is stored on the set itself, so a set keeps its name even when
    /// ExerciseCatalogItemId is null.
    /// </summary>
    public string ExerciseNameSnapshot { get; set; } = string.Empty;
    public int Order { get; set; }
    public int? TargetReps { get; set; }
    /// <summary>
    /// Target and actual values are separate nullable fields, so a set can hold its targets before
    /// any actual reps or weight are entered.
    /// </summary>
    public int? ActualReps { get; set; }
    public decimal? TargetWeightKg { get; set; }
    public decimal? ActualWeightKg { get; set; }
    public int? RestSeconds { get; set; }
    public DateTimeOffset? CompletedAt { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
