namespace Cyvidex.Shared.Dtos;

/// <summary>One sub-segment of a <see cref="HealthActivitySessionDto"/>.</summary>
public record HealthActivitySegmentDto(int SegmentTypeCode, DateTimeOffset StartAt, DateTimeOffset EndAt);
