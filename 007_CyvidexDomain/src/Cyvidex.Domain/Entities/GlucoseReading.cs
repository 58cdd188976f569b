/*
 * Stores one blood-glucose value for a user at MeasuredAt, with trend and source enums and two
 * stored flags.
 */
using Cyvidex.Domain.Common;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Domain.Entities;

/// <summary>One blood-glucose measurement of a user, in canonical mg/dL.</summary>
public class GlucoseReading : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid UserId { get; set; }
    public DateTimeOffset MeasuredAt { get; set; }
    /// <summary>
    /// Whole mg/dL only. A value of 5.5 mmol/L corresponds to about 99 mg/dL (5.5 × 18.02).
    /// </summary>
    public int ValueMgPerDl { get; set; }
    public GlucoseTrend Trend { get; set; }
    public GlucoseSource Source { get; set; }
    /// <summary>
    /// IsHigh and IsLow are stored values and are not computed from ValueMgPerDl by this type.
    /// </summary>
    public bool IsHigh { get; set; }
    public bool IsLow { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
