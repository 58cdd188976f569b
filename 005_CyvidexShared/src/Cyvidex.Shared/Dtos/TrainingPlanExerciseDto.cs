/*
 * Immutable record for one exercise of a plan; rest seconds and notes may be null.
 */
namespace Cyvidex.Shared.Dtos;

public record TrainingPlanExerciseDto(
    Guid Id,
    int Order,
    string ExerciseName,
    int Sets,
    int Reps,
    int? RestSeconds,
    string? Notes
);
