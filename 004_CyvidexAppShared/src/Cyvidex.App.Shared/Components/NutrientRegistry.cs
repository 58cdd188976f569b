/*
 * Holds the catalog of nutrients that can be read from a NutritionEntry, where each item pairs a
 * string key with a selector, a display name and a unit. The list All fixes the display order. A
 * key-to-field dictionary built from that list at type initialization serves TryGet, while
 * NonNullFields walks the same list, reads each selector once and yields only the nutrients whose
 * value is not null. For example, an entry with only EnergyKcal and Protein set yields exactly
 * those two, in that order.
 */
using Cyvidex.Domain.Entities;

namespace Cyvidex.App.Shared.Components;

/// <summary>
/// Metadata for one measured nutrient on a <see cref="NutritionEntry" />: a stable wire key, its value
/// selector, and its display name and unit.
/// </summary>
public sealed record NutrientField(string Key, Func<NutritionEntry, double?> Selector, string Name, string Unit);

/// <summary>
/// The nutrient catalog — one edit here adds a nutrient wherever the catalog is walked. The <see cref="NutritionEntry" />
/// values are grams; <c>EnergyKcal</c> is kilocalories.
/// </summary>
public static class NutrientRegistry
{
    /// <summary>
    /// The entries in All use these constants as their keys, so renaming one of them changes the
    /// key that TryGet accepts. Lookups compare keys ordinally, so "energykcal" is not found.
    /// </summary>
    public const string KeyEnergy = "EnergyKcal";
    public const string KeyProtein = "Protein";
    public const string KeyCarbohydrates = "Carbohydrates";
    /// <summary>
    /// Display order comes from All, not from these constants: Total fat is shown before
    /// Carbohydrates, with the four fat subtypes placed between them.
    /// </summary>
    public const string KeyTotalFat = "TotalFat";

    /// <summary>Every measured nutrient, in display order.</summary>
    public static readonly IReadOnlyList<NutrientField> All =
    [
        new(KeyEnergy,                 e => e.EnergyKcal,         "Energy",                   "kcal"),
        new(KeyProtein,                e => e.Protein,            "Protein",                  "g"),
        new(KeyTotalFat,               e => e.TotalFat,           "Total fat",                "g"),
        new("SaturatedFat",            e => e.SaturatedFat,       "Saturated fat",            "g"),
        new("TransFat",                e => e.TransFat,           "Trans fat",                "g"),
        new("MonounsaturatedFat",      e => e.MonounsaturatedFat, "Monounsaturated fat",      "g"),
        new("PolyunsaturatedFat",      e => e.PolyunsaturatedFat, "Polyunsaturated fat",      "g"),
        new(KeyCarbohydrates,          e => e.Carbohydrates,      "Carbohydrates",            "g"),
        new("Sugar",                   e => e.Sugar,              "Sugar",                    "g"),
        new("Fiber",                   e => e.Fiber,              "Fiber",                    "g"),
        new("Cholesterol",             e => e.Cholesterol,        "Cholesterol",              "g"),
        new("Sodium",                  e => e.Sodium,             "Sodium",                   "g"),
        new("Potassium",               e => e.Potassium,          "Potassium",                "g"),
        new("Calcium",                 e => e.Calcium,            "Calcium",                  "g"),
        new("Iron",                    e => e.Iron,               "Iron",                     "g"),
        new("Magnesium",               e => e.Magnesium,          "Magnesium",                "g"),
        new("Zinc",                    e => e.Zinc,               "Zinc",                     "g"),
        new("Phosphorus",              e => e.Phosphorus,         "Phosphorus",               "g"),
        new("VitaminA",                e => e.VitaminA,           "Vitamin A",                "g"),
        new("VitaminC",                e => e.VitaminC,           "Vitamin C",                "g"),
        new("VitaminD",                e => e.VitaminD,           "Vitamin D",                "g"),
        new("VitaminE",                e => e.VitaminE,           "Vitamin E",                "g"),
        new("VitaminK",                e => e.VitaminK,           "Vitamin K",                "g"),
        new("Thiamin",                 e => e.Thiamin,            "Thiamin (B1)",             "g"),
        new("Riboflavin",              e => e.Riboflavin,         "Riboflavin (B2)",          "g"),
        new("Niacin",                  e => e.Niacin,             "Niacin (B3)",              "g"),
        new("VitaminB6",               e => e.VitaminB6,          "Vitamin B6",               "g"),
        new("VitaminB12",              e => e.VitaminB12,         "Vitamin B12",              "g"),
        new("Folate",                  e => e.Folate,             "Folate",                   "g"),
        new("Biotin",                  e => e.Biotin,             "Biotin",                   "g"),
        new("PantothenicAcid",         e => e.PantothenicAcid,    "Pantothenic acid (B5)",    "g"),
    ];

    /// <summary>
    /// Static fields are initialized in textual order, so All is already built when ToDictionary
    /// runs. Declaring this field above All would make ToDictionary run on a null list. A duplicate
    /// key added to All would make ToDictionary throw while the type initializes, and every later
    /// use of NutrientRegistry would then fail. The ordinal comparer keeps lookups exact and
    /// case-sensitive.
    /// </summary>
    private static readonly Dictionary<string, NutrientField> _byKey =
        All.ToDictionary(f => f.Key, StringComparer.Ordinal);

    /// <summary>Looks up the catalog entry for a wire key; <c>false</c> if the key is unknown.</summary>
    public static bool TryGet(string key, out NutrientField field) => _byKey.TryGetValue(key, out field!);

    /// <summary>The fields the entry actually measured (non-null), in display order.</summary>
    public static IEnumerable<(NutrientField Field, double Value)> NonNullFields(NutritionEntry entry) =>
        All.Select(f => (Field: f, Value: f.Selector(entry)))
           .Where(x => x.Value.HasValue)
           .Select(x => (x.Field, x.Value!.Value));
}
