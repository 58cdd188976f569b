namespace Cyvidex.Shared.Dtos;

/// <summary>
/// The upload endpoint's response: the payload the client posts back to the
/// apply endpoint, paired with the scan preview the review wizard renders.
/// </summary>
public record BmpScanUploadResponseDto(
    string Payload,
    BmpScanPreviewDto Preview);
