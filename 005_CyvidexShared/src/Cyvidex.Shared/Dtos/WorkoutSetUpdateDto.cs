/*
 * Record that carries only a set's actual results, rest time and completion time, each of which
 * may be null.
 */
namespace Cyvidex.Shared.Dtos;

public record WorkoutSetUpdateDto(
    int? ActualReps,
    decimal? ActualWeightKg,
    int? RestSeconds,
    DateTimeOffset? CompletedAt
);
