/*
 * Immutable records that carry a medication plan to callers: one plan with its entries and
 * categories, where an entry may point to a category through CustomCategoryId.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

/// <summary>
/// Record equality compares the Entries and Categories lists by reference, not by their contents.
/// </summary>
public record MedicationPlanDto(
    Guid Id,
    Guid OwnerUserId,
    string OwnerDisplayName,
    string Name,
    string Description,
    string IssuingPractitionerName,
    string IssuingOrganizationName,
    string BmpVersion,
    DateTimeOffset? IssuedAt,
    DateTimeOffset? LastScannedAt,
    IReadOnlyList<MedicationPlanEntryDto> Entries,
    IReadOnlyList<MedicationCategoryDto> Categories);

/// <summary>
/// Dosage is held as four time-of-day strings plus a free-text field, all strings rather than
/// numbers.
/// </summary>
public record MedicationPlanEntryDto(
    Guid Id,
    int Order,
    BmpSection Section,
    Guid? CustomCategoryId,
    MedicationEntryKind Kind,
    string TradeName,
    string ActiveIngredient,
    string StrengthText,
    string FormCode,
    string FormLabel,
    string DosageMorning,
    string DosageNoon,
    string DosageEvening,
    string DosageNight,
    string DosageFreeText,
    string UnitCode,
    string Hinweis,
    string Grund,
    bool IsAllergyConcern,
    string ObservationPeriod,
    string Pzn,
    string AtcCode,
    DateTimeOffset? StartDate,
    DateTimeOffset? EndDate);
