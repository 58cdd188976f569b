/*
 * Carries the input for creating one medication plan entry: its section and kind, product details,
 * per-time-of-day dosage fields, notes, an allergy flag and an optional date range.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

/// <summary>
/// Every text field and both dates are nullable, and the record itself checks nothing, including
/// whether StartDate comes before EndDate.
/// </summary>
public record MedicationPlanEntryCreateDto(
    BmpSection Section,
    Guid? CustomCategoryId,
    MedicationEntryKind Kind,
    string? TradeName,
    string? ActiveIngredient,
    string? StrengthText,
    string? FormCode,
    string? FormLabel,
    string? DosageMorning,
    string? DosageNoon,
    string? DosageEvening,
    string? DosageNight,
    string? DosageFreeText,
    string? UnitCode,
    string? Hinweis,
    string? Grund,
    bool IsAllergyConcern,
    string? ObservationPeriod,
    string? Pzn,
    string? AtcCode,
    DateTimeOffset? StartDate,
    DateTimeOffset? EndDate);
