/*
 * Record of plan changes where every field except RowVersion is declared nullable.
 */
namespace Cyvidex.Shared.Dtos;

public record TrainingPlanUpdateDto(
    string? Name,
    string? Description,
    Guid? ForOrganizationId,
    Cyvidex.Domain.Enums.PlanVisibility? Visibility,
    byte[] RowVersion
);
