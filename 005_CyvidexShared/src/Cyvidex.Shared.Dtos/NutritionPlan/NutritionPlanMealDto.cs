/*
 * One meal in a plan, where Order gives its position, with calories and macros.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record NutritionPlanMealDto(
    Guid Id,
    int Order,
    string Name,
    int Calories,
    MacrosDto Macros,
    string Notes
);
