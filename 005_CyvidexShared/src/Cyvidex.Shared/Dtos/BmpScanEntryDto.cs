using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

/// <summary>
/// One parsed BMP-Plan entry as the API returns it for the scan-review modal.
/// Strings stay nullable to keep the review UX honest
/// about gaps (e.g. a missing strength or an unrecognised form code).
/// </summary>
public record BmpScanEntryDto(
    BmpSection Section,
    MedicationEntryKind Kind,
    string TradeName,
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
    string? Pzn);
