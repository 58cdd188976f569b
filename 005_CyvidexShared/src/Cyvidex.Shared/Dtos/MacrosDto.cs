namespace Cyvidex.Shared.Dtos;

/// <summary>
/// Per-serving macronutrient breakdown — protein, carbs, fat in grams.
/// </summary>
public record MacrosDto(
    int ProteinG,
    int CarbsG,
    int FatG);
