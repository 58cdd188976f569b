/*
 * Scans a barcode by showing a MudBlazor dialog and returning what it closes with. ScanAsync
 * checks camera permission first, warns with a snackbar and returns null if refused, then shows
 * the camera dialog; ScanFromImageAsync shows the upload dialog without a permission check. Both
 * await ShowDialogAsync, which turns a cancelled dialog into null.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Cyvidex.App.Shared.Components.Dialogs;

namespace Cyvidex.App.Shared.Services;

/// <summary>
/// Blazor-PWA realisation of <see cref="IBarcodeScanner"/>. Opens the BMP camera or upload dialog inside a
/// <see cref="MudDialog"/> and returns the scanned result.
/// </summary>
public sealed class BlazorBarcodeScanner(
    IDialogService dialogService,
    ICameraPermissionRequest permissionRequest,
    ISnackbar snackbar) : IBarcodeScanner
{
    private readonly IDialogService _dialog = dialogService;
    private readonly ICameraPermissionRequest _permission = permissionRequest;
    private readonly ISnackbar _snackbar = snackbar;

    public bool IsAvailable => true;

    public async Task<BarcodeScanResult?> ScanAsync(CancellationToken ct = default)
    {
        // The token only reaches this permission check; the dialogs themselves are not cancellable
        // through it.
        var granted = await _permission.EnsureGrantedAsync(ct);
        if (!granted)
        {
            _snackbar.Add("Camera permission was not granted.", Severity.Warning);
            return null;
        }

        return await ShowDialogAsync<BmpScanCameraDialog>("Scan BMP");
    }

    public async Task<BarcodeScanResult?> ScanFromImageAsync(CancellationToken ct = default)
        => await ShowDialogAsync<BmpScanUploadDialog>("Upload BMP image");

    private async Task<BarcodeScanResult?> ShowDialogAsync<TDialog>(string title) where TDialog : IComponent
    {
        // Backdrop clicks cannot close the dialog, but Escape can, which yields a cancelled
        // result.
        var options = new DialogOptions
        {
            CloseOnEscapeKey = true,
            BackdropClick = false,
            MaxWidth = MaxWidth.Small,
            FullWidth = true
        };
        var reference = await _dialog.ShowAsync<TDialog>(title, options);
        var result = await reference.Result;
        // The "as" cast also gives null when the dialog returns data of another type.
        return result is null || result.Canceled ? null : result.Data as BarcodeScanResult;
    }
}
