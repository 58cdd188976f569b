/*
 * Update input for a plan; Visibility is nullable here, unlike on create, and a RowVersion travels
 * with it.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record NutritionPlanUpdateDto(
    string Name,
    string Description,
    Guid? ForOrganizationId,
    PlanVisibility? Visibility,
    byte[] RowVersion
);
