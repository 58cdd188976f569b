namespace Cyvidex.App.Shared.Services;

/// <summary>
/// Lets the user choose a .bmp file off their own device for upload.
/// </summary>
public interface IBmpFilePicker
{
    /// <summary>Opens this device's file picker for a .bmp file.</summary>
    Task<BmpPickedFile> PickAsync(CancellationToken ct = default);
}
