using Cyvidex.Domain.Entities;

namespace Cyvidex.App.Shared.Components;

/// <summary>
/// Nutrient column descriptor: a raw <see cref="NutritionEntry"/> value selector paired with
/// display metadata.
/// </summary>
public readonly record struct NutrientField(
    string Key,
    Func<NutritionEntry, double?> Selector,
    string Label,
    string Unit);
