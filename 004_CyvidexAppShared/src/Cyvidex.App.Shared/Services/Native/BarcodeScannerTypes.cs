using System.Threading;
using System.Threading.Tasks;

namespace Cyvidex.App.Shared.Services;

// Barcode-scanner abstraction. Platforms without a scanner use the no-op implementation.

public record BarcodeScanResult(string Format, string Text);

/// <summary>
/// Barcode scanner. Returns a barcode when the platform's scanner is available,
/// otherwise null.
/// </summary>
public interface IBarcodeScanner
{
    /// <summary>True when the device has a scanner and the user has granted permission.</summary>
    bool IsAvailable { get; }

    /// <summary>
    /// Open the device scanner. Returns the scanned barcode, or null when the
    /// user cancels (or the scanner isn't available). Never throws on cancel.
    /// </summary>
    Task<BarcodeScanResult?> ScanAsync(CancellationToken ct = default);

    /// <summary>
    /// Decode a barcode out of a gallery image. Returns null when no barcode
    /// is found in the selected picture, or when the user cancels the picker
    /// without choosing one. Never throws on cancel.
    /// </summary>
    Task<BarcodeScanResult?> ScanFromImageAsync(CancellationToken ct = default);
}

/// <summary>
/// Default implementation: no scanner is wired. Returns null on every call.
/// </summary>
public sealed class NoOpBarcodeScanner : IBarcodeScanner
{
    /// <summary>
    /// Unavailable, and both scans return null, which callers handle the same way as a user cancel.
    /// </summary>
    public bool IsAvailable => false;
    public Task<BarcodeScanResult?> ScanAsync(CancellationToken ct = default)
        => Task.FromResult<BarcodeScanResult?>(null);
    public Task<BarcodeScanResult?> ScanFromImageAsync(CancellationToken ct = default)
        => Task.FromResult<BarcodeScanResult?>(null);
}

/// <summary>
/// A native image file picked from the device gallery. The consumer owns
/// <see cref="Content"/> and disposes it with <see cref="IAsyncDisposable.DisposeAsync"/>.
/// </summary>
public sealed record BmpPickedFile(Stream Content, string FileName, string ContentType) : IAsyncDisposable
{
    /// <summary>
    /// Disposing the record disposes only the stream. Record equality compares Content by
    /// reference, so two picks of the same file are never equal.
    /// </summary>
    public ValueTask DisposeAsync() => Content.DisposeAsync();
}

/// <summary>
/// Runtime camera-permission probe.
/// </summary>
public interface ICameraPermissionRequest
{
    /// <summary>True when CAMERA permission is currently granted.</summary>
    Task<bool> EnsureGrantedAsync(CancellationToken ct = default);
}

/// <summary>
/// Default no-op for platforms without a runtime-permission model. Always returns <c>true</c>.
/// </summary>
public sealed class NoOpCameraPermissionRequest : ICameraPermissionRequest
{
    /// <summary>
    /// Always true, so the permission step passes; with the no-op scanner the scan itself still
    /// yields null.
    /// </summary>
    public Task<bool> EnsureGrantedAsync(CancellationToken ct = default) => Task.FromResult(true);
}
