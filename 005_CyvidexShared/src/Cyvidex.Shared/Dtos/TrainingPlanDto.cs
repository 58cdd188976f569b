/*
 * Immutable record carrying a training plan with its owner, optional organization, visibility and
 * exercise list.
 */
namespace Cyvidex.Shared.Dtos;

public record TrainingPlanDto(
    Guid Id,
    Guid OwnerUserId,
    Guid? ForOrganizationId,
    string Name,
    string? Description,
    Cyvidex.Domain.Enums.PlanVisibility Visibility,
    IReadOnlyList<TrainingPlanExerciseDto> Exercises
);
