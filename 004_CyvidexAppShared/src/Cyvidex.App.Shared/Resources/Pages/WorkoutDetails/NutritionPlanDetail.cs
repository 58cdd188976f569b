namespace Cyvidex.App.Shared.Resources.Pages.WorkoutDetails;

/// <summary>
/// Compile-only marker for NutritionPlanDetail localized resources.
/// </summary>
public sealed class NutritionPlanDetail;
