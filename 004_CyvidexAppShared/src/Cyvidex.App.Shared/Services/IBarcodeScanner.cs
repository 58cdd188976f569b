namespace Cyvidex.App.Shared.Services;

/// <summary>
/// A single barcode/QR decode result.
/// </summary>
/// <param name="Found">False when the scan was cancelled or finished without reading anything.</param>
/// <param name="Value">The decoded text, when <see cref="Found"/> is true.</param>
/// <param name="Format">The matched symbology name (e.g. "QR", "Code128"), when <see cref="Found"/> is true.</param>
/// <param name="ErrorMessage">Set when the platform scanner could not run at all.</param>
public sealed record BarcodeScanResult(bool Found, string? Value, string? Format, string? ErrorMessage);

/// <summary>
/// Decodes barcode/QR values. Implementations are platform-specific.
/// </summary>
public interface IBarcodeScanner
{
    /// <summary>Whether scanning can run on this platform right now.</summary>
    bool IsAvailable { get; }

    /// <summary>Opens a live camera scanner and returns the first barcode/QR detected.</summary>
    Task<BarcodeScanResult> ScanAsync(CancellationToken ct = default);

    /// <summary>
    /// Picks a still image from the device and decodes any barcode found in it.
    /// </summary>
    Task<BarcodeScanResult> ScanFromImageAsync(CancellationToken ct = default);
}
