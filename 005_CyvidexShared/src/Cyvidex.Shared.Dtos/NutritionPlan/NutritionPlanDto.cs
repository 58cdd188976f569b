/*
 * Read model of a nutrition plan, with owner, optional organization and a read-only meal list.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record NutritionPlanDto(
    Guid Id,
    Guid OwnerUserId,
    Guid? ForOrganizationId,
    string Name,
    string Description,
    PlanVisibility Visibility,
    IReadOnlyList<NutritionPlanMealDto> Meals
);
