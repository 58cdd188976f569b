/*
 * Input for creating a nutrition plan; the organization link is optional.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record NutritionPlanCreateDto(
    string Name,
    string Description,
    Guid? ForOrganizationId,
    PlanVisibility Visibility
);
