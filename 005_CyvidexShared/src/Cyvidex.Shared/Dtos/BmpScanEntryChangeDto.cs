namespace Cyvidex.Shared.Dtos;

/// <summary>
/// A BMP-scan entry that already exists on the resident's BMP plan but differs from
/// the freshly scanned XML in one or more fields. The wizard lets the user accept or
/// keep the existing row — never overwrite silently.
/// </summary>
public record BmpScanEntryChangeDto(
    Guid ExistingEntryId,
    BmpScanEntryDto FromScan,
    MedicationPlanEntryDto Current);
