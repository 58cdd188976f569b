/*
 * Shows the platform file picker on the main thread, filtered to bitmaps, then opens the chosen
 * file and passes its stream, file name and content type to the caller in a BmpPickedFile.
 */
using Cyvidex.App.Shared.Services;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;

namespace Cyvidex.App.Services;

/// <summary>The platform file picker, limited to .bmp files. A cancelled pick gives null, which the caller checks for.</summary>
public sealed class MauiBmpFilePicker : IBmpFilePicker
{
    /// <summary>
    /// Each platform filters in its own form: MIME types on Android, type identifiers on iOS and
    /// Mac Catalyst, and a file extension on Windows.
    /// </summary>
    private static readonly FilePickerFileType BmpFiles = new(new Dictionary<DevicePlatform, IEnumerable<string>>
    {
        [DevicePlatform.Android] = ["image/bmp", "image/x-ms-bmp"],
        [DevicePlatform.iOS] = ["com.microsoft.bmp"],
        [DevicePlatform.MacCatalyst] = ["com.microsoft.bmp"],
        [DevicePlatform.WinUI] = [".bmp"],
    });

    public async Task<BmpPickedFile> PickAsync(CancellationToken ct = default)
    {
        ct.ThrowIfCancellationRequested();
        var picked = await MainThread.InvokeOnMainThreadAsync(
            () => FilePicker.Default.PickAsync(new PickOptions { FileTypes = BmpFiles }));
        if (picked is null)
        {
            return null!;
        }

        var content = await picked.OpenReadAsync();
        // Falls back to image/bmp when the platform reports no content type.
        var contentType = string.IsNullOrEmpty(picked.ContentType) ? "image/bmp" : picked.ContentType;
        return new BmpPickedFile(content, picked.FileName, contentType);
    }
}
