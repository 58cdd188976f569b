/*
 * Record of one exercise set that pairs optional target and actual reps and weights, with an
 * optional catalog id alongside a required name string.
 */
namespace Cyvidex.Shared.Dtos;

public record WorkoutSetDto(
    Guid Id,
    Guid? ExerciseCatalogItemId,
    string ExerciseNameSnapshot,
    int Order,
    int? TargetReps,
    int? ActualReps,
    decimal? TargetWeightKg,
    decimal? ActualWeightKg,
    int? RestSeconds,
    DateTimeOffset? CompletedAt
);
