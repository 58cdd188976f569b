namespace Cyvidex.Domain.Enums;

/// <summary>
/// Meal types with fixed values, from Unknown at zero to Snack at four.
/// </summary>
public enum MealType
{
    Unknown = 0,
    Breakfast = 1,
    Lunch = 2,
    Dinner = 3,
    Snack = 4,
}
