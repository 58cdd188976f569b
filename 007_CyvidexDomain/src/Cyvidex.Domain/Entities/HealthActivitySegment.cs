/*
 * Stores one time slice of a health activity session, linked by SessionId. SegmentTypeCode is a
 * raw int code, not an enum.
 */
using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>One sub-segment (e.g. a sleep stage) of a <see cref="HealthActivitySession" />.</summary>
public class HealthActivitySegment : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid SessionId { get; set; }
    public int SegmentTypeCode { get; set; }
    /// <summary>
    /// Both ends are required. A segment's length is EndAt minus StartAt, so 23:10 to 23:40 is 30
    /// minutes.
    /// </summary>
    public DateTimeOffset StartAt { get; set; }
    public DateTimeOffset EndAt { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
