/*
 * Stores one logged set of body measurements at a point in time; every measurement is nullable, so
 * an entry may hold any subset of them.
 */
using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>One body measurement a user logged: weight, body fat, resting heart rate, sleep, water.</summary>
public class BodyMetric : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid UserId { get; set; }
    public DateTimeOffset MeasuredAt { get; set; }
    /// <summary>
    /// Decimal keeps entered values such as 72.4 exact, unlike double; resting heart rate alone is
    /// an int.
    /// </summary>
    public decimal? WeightKg { get; set; }
    public decimal? BodyFatPct { get; set; }
    public int? RestingHeartRate { get; set; }
    public decimal? SleepHours { get; set; }
    public decimal? WaterLiters { get; set; }
    public string? Notes { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
