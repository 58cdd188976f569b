using Cyvidex.Domain.Common;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Domain.Entities;

/// <summary>One hourly bucket of a health series for a user and source: sum / min / avg / max over the hour's samples.</summary>
public class HealthMetricHour : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid UserId { get; set; }
    public HealthSeriesType Type { get; set; }
    public DateTimeOffset HourStartUtc { get; set; }
    public BodyMetricSource Source { get; set; }
    public double? Sum { get; set; }
    public double? Min { get; set; }
    public double? Avg { get; set; }
    public double? Max { get; set; }
    public int Count { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
