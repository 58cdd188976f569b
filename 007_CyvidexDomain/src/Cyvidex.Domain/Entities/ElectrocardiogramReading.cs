/*
 * Stores the summary of one ECG recording for a user. ExternalId carries the source record's id,
 * Classification holds the result as an enum, and every measurement field is nullable, so each may
 * be left unset.
 */
using Cyvidex.Domain.Common;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Domain.Entities;

/// <summary>An Apple Health electrocardiogram recording of a user, deduplicated per user by its source record id.</summary>
public class ElectrocardiogramReading : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid UserId { get; set; }
    public string ExternalId { get; set; } = string.Empty;
    public DateTimeOffset RecordedAt { get; set; }
    public ElectrocardiogramClassification Classification { get; set; }
    public double? AverageHeartRateBpm { get; set; }
    /// <summary>
    /// Together with NumberOfVoltageMeasurements this gives the trace length: 15360 samples at 512
    /// Hz is 30 seconds.
    /// </summary>
    public double? SamplingFrequencyHz { get; set; }
    public int? NumberOfVoltageMeasurements { get; set; }
    /// <summary>
    /// Kept as a raw nullable int, not an enum.
    /// </summary>
    public int? SymptomsStatus { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
