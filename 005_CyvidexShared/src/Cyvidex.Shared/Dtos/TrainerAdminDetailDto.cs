/*
 * Bundles a user with shared gyms and owned training and nutrition plans.
 */
namespace Cyvidex.Shared.Dtos;

public record TrainerAdminDetailDto(
    UserDto User,
    IReadOnlyList<GymDto> SharedGyms,
    IReadOnlyList<TrainingPlanDto> OwnedTrainingPlans,
    IReadOnlyList<NutritionPlanDto> OwnedNutritionPlans);
