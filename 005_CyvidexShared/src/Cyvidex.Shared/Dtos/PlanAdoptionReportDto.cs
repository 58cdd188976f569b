/*
 * Report holding plan adoption entries in two lists: training plans and nutrition plans.
 */
namespace Cyvidex.Shared.Dtos;

public record PlanAdoptionReportDto(
    IReadOnlyList<PlanAdoptionEntryDto> TrainingPlans,
    IReadOnlyList<PlanAdoptionEntryDto> NutritionPlans);
