/*
 * Records carry a scan payload in and send a preview back, holding a parse flag, warnings, an
 * optional header and entries grouped against an existing plan.
 */
namespace Cyvidex.Shared.Dtos;

public record BmpScanRequestDto(string Payload);

public record BmpScanPreviewDto(
    bool Parsed,
    IReadOnlyList<string> Warnings,
    BmpScanHeaderDto? Header,
    IReadOnlyList<BmpScanEntryDto> Added,
    IReadOnlyList<BmpScanEntryChangeDto> Changed,
    IReadOnlyList<BmpScanEntryDto> Unchanged,
    IReadOnlyList<MedicationPlanEntryDto> KeptOnlyInExisting);

/// <summary>
/// Only BmpVersion is non-nullable; the other header fields may be null.
/// </summary>
public record BmpScanHeaderDto(
    string BmpVersion,
    string? IssuingPractitionerName,
    string? IssuingOrganizationName,
    DateTimeOffset? IssuedAt,
    string? Checksum);
