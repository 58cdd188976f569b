/*
 * Fields for creating a training plan; Description and ForOrganizationId are nullable.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record TrainingPlanCreateDto(
    string Name,
    string? Description,
    Guid? ForOrganizationId,
    PlanVisibility Visibility);
