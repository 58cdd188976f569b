/*
 * Payload for updating a medication plan entry: every property is optional and defaults to null,
 * or to false for the one plain boolean.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

/// <summary>
/// A null CustomCategoryId looks the same as one left out, so only the separate ClearCustomCategory
/// boolean, false by default, can signal a different intent.
/// </summary>
public record MedicationPlanEntryUpdateDto(
    int? Order = null,
    BmpSection? Section = null,
    Guid? CustomCategoryId = null,
    bool ClearCustomCategory = false,
    MedicationEntryKind? Kind = null,
    string? TradeName = null,
    string? ActiveIngredient = null,
    string? StrengthText = null,
    string? FormCode = null,
    string? FormLabel = null,
    string? DosageMorning = null,
    string? DosageNoon = null,
    string? DosageEvening = null,
    string? DosageNight = null,
    string? DosageFreeText = null,
    string? UnitCode = null,
    string? Hinweis = null,
    string? Grund = null,
    bool? IsAllergyConcern = null,
    string? ObservationPeriod = null,
    string? Pzn = null,
    string? AtcCode = null,
    DateTimeOffset? StartDate = null,
    DateTimeOffset? EndDate = null
);
