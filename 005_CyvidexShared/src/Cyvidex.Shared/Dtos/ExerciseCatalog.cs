/*
 * Defines an immutable exercise catalog entry with identity, classification, difficulty, default
 * rest time in seconds, description and media link.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record ExerciseCatalogItemDto(
    Guid Id,
    string Slug,
    string Name,
    ExerciseCategory Category,
    MuscleGroup PrimaryMuscle,
    EquipmentKind Equipment,
    int DifficultyLevel,
    int DefaultRestSeconds,
    string Description,
    string MediaUrl
);
