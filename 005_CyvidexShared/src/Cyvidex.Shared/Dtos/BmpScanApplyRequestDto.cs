namespace Cyvidex.Shared.Dtos;

/// <summary>
/// User-approved subset of a BMP-scan preview, posted back to the API to write the
/// resulting entries to the resident's BMP plan. Identification of "what was
/// accepted" runs by trade name (for newly added rows) and by existing-entry id (for
/// changed rows).
/// </summary>
public record BmpScanApplyRequestDto(
    string Payload,
    IReadOnlyList<string> AcceptedAddedTradeNames,
    IReadOnlyList<Guid> AcceptedChangedExistingIds);
