/*
 * Carries the input for one workout set: target and actual reps and kilogram weights. Order is its
 * only non-nullable member.
 */
#nullable enable
namespace Cyvidex.Shared.Dtos;

public record WorkoutSetCreateDto(
    Guid? ExerciseCatalogItemId,
    string? ExerciseNameSnapshot,
    int Order,
    int? TargetReps,
    int? ActualReps,
    decimal? TargetWeightKg,
    decimal? ActualWeightKg,
    int? RestSeconds,
    DateTimeOffset? CompletedAt,
    decimal? DistanceMeters = null,
    int? DurationSeconds = null);
