namespace Cyvidex.App.Shared.Resources.Pages;

/// <summary>
/// Compile-only marker for NutritionPlans localized resources.
/// </summary>
public sealed class NutritionPlans;
