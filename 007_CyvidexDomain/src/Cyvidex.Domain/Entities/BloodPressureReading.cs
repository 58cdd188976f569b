/*
 * Stores one blood-pressure measurement of a user: systolic and diastolic values, the measurement
 * time and optional body position and location.
 */
using Cyvidex.Domain.Common;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Domain.Entities;

/// <summary>One blood-pressure reading of a user, deduplicated per user by its source record id.</summary>
public class BloodPressureReading : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid UserId { get; set; }
    /// <summary>
    /// The source's own record id, kept as a string next to this row's Guid Id.
    /// </summary>
    public string ExternalId { get; set; } = string.Empty;
    public DateTimeOffset MeasuredAt { get; set; }
    public double Systolic { get; set; }
    public double Diastolic { get; set; }
    /// <summary>
    /// Position and location are nullable, so a reading can be stored without either.
    /// </summary>
    public BloodPressureBodyPosition? BodyPosition { get; set; }
    public BloodPressureMeasurementLocation? Location { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
