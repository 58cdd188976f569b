/*
 * Stores one day of Move, Exercise and Stand values for a user, each measured value paired with an
 * optional goal, plus audit and soft-delete fields.
 */
using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>An Apple Watch daily Activity summary (Move / Exercise / Stand rings), one per user and day.</summary>
public class AppleActivitySummary : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid UserId { get; set; }
    /// <summary>
    /// A DateOnly, so a summary is tied to a calendar day with no time or offset.
    /// </summary>
    public DateOnly ActivityDate { get; set; }
    public double ActiveEnergyKcal { get; set; }
    /// <summary>
    /// Goals are nullable so a day can be stored without them, while the measured values always
    /// hold a number.
    /// </summary>
    public double? ActiveEnergyGoalKcal { get; set; }
    public double ExerciseMinutes { get; set; }
    public double? ExerciseGoalMinutes { get; set; }
    public double StandHours { get; set; }
    public double? StandGoalHours { get; set; }
    public double? MoveTimeMinutes { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
