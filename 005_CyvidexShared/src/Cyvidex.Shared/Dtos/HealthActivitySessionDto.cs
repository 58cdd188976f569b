using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

/// <summary>Activity session with its segments.</summary>
public record HealthActivitySessionDto(
    string ExternalId,
    HealthActivityKind Kind,
    int ActivityTypeCode,
    string? Title,
    DateTimeOffset StartAt,
    DateTimeOffset EndAt,
    int DurationSeconds,
    IReadOnlyList<HealthActivitySegmentDto> Segments);
