namespace Cyvidex.App.Shared.Services;

/// <summary>
/// The result of picking a BMP file off this device.
/// </summary>
/// <param name="FileName">Original file name, e.g. "scan.bmp".</param>
/// <param name="Content">Raw file bytes.</param>
public sealed record BmpPickedFile(string FileName, byte[] Content);

/// <summary>
/// Lets the user choose a .bmp file off their own device for upload.
/// </summary>
public interface IBmpFilePicker
{
    /// <summary>Opens this device's file picker for a .bmp file.</summary>
    Task<BmpPickedFile> PickAsync(CancellationToken ct = default);
}
