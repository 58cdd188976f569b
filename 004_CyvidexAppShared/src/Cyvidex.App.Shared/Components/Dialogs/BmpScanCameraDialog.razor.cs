/*
 * Shows a dialog with a live camera preview and returns the scanned barcode through the dialog
 * result. After the first render it imports a JavaScript module, checks camera support, starts a
 * scan on this instance's video element, and closes the dialog with the result once the scan
 * resolves. Failures are shown inline through `_error`. Cancel stops the scan before cancelling
 * the dialog. Disposal sets `_disposed` first so a scan that finishes late does not close the
 * dialog, then stops the scan and releases the module.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;

namespace Cyvidex.App.Shared.Components.Dialogs;

public class BmpScanCameraDialog : ComponentBase, IAsyncDisposable
{
    private const string ScriptPath = "./_content/Cyvidex.App.Shared/js/bmp-scanner.js";

    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<global::Cyvidex.App.Shared.Resources.Components.Dialogs.BmpScanCameraDialog> L { get; set; } = default!;
    [Inject] private IJSRuntime JS { get; set; } = default!;
    [CascadingParameter] private IMudDialogInstance Dialog { get; set; } = default!;

    /// <summary>
    /// The id is unique per dialog instance, so the script finds this dialog's video element; the N
    /// format gives 32 hex digits with no hyphens.
    /// </summary>
    private readonly string _videoId = $"bmp-video-{Guid.NewGuid():N}";
    /// <summary>
    /// This stays null until the import in `OnAfterRenderAsync` succeeds, so `StopAsync` and
    /// `DisposeAsync` must check it.
    /// </summary>
    private IJSObjectReference? _module;
    private string? _error;
    /// <summary>
    /// `DisposeAsync` sets this flag; it is checked after `startScan` returns.
    /// </summary>
    private bool _disposed;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)RenderDialogContent);
        // The action numbering continues after the 2–21 used by `RenderDialogContent`.
        builder.AddAttribute(22, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(23);
            actions.AddComponentParameter(24, "OnClick",
                EventCallback.Factory.Create<MouseEventArgs>(this, CancelAsync));
            actions.AddAttribute(25, "ChildContent", (RenderFragment)(label => label.AddContent(26, CL["Cancel"].Value)));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderDialogContent(RenderTreeBuilder b)
    {
        b.OpenElement(2, "div");
        b.AddAttribute(3, "class", "d-flex flex-column align-center");
        b.AddAttribute(4, "style", "min-width: 320px;");

        b.OpenComponent<MudText>(5);
        b.AddComponentParameter(6, "Typo", Typo.subtitle2);
        b.AddComponentParameter(7, "Class", "mb-2 mud-text-secondary");
        b.AddAttribute(8, "ChildContent", (RenderFragment)(inner => inner.AddContent(9, L["AimGuidance"].Value)));
        b.CloseComponent();

        // The alert appears only after a failure path has set `_error` and called
        // `StateHasChanged`.
        if (_error is not null)
        {
            b.OpenComponent<MudAlert>(10);
            b.AddComponentParameter(11, "Severity", Severity.Error);
            b.AddComponentParameter(12, "Variant", Variant.Outlined);
            b.AddComponentParameter(13, "Class", "mb-2 w-100");
            b.AddAttribute(14, "ChildContent", (RenderFragment)(inner => inner.AddContent(15, _error)));
            b.CloseComponent();
        }

        // `autoplay`, `playsinline` and `muted` let the camera preview play inline without user
        // interaction on mobile browsers.
        b.OpenElement(16, "video");
        b.AddAttribute(17, "id", _videoId);
        b.AddAttribute(18, "autoplay");
        b.AddAttribute(19, "playsinline");
        b.AddAttribute(20, "muted");
        b.AddAttribute(21, "style", "width: 100%; max-width: 480px; max-height: 360px; background: #000; border-radius: 8px;");
        b.CloseElement();

        b.CloseElement();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Interop waits for the first render, because only then does the video element with
        // `_videoId` exist in the DOM.
        if (!firstRender)
            return;

        try
        {
            _module = await JS.InvokeAsync<IJSObjectReference>("import", ScriptPath);
            if (!await _module.InvokeAsync<bool>("isCameraSupported"))
            {
                _error = L["NotSupported"];
                StateHasChanged();
                return;
            }

            // This awaits until the script's scan resolves, and the dialog stays open meanwhile.
            var result = await _module.InvokeAsync<BarcodeScanResult>("startScan", _videoId);
            if (!_disposed)
                Dialog.Close(DialogResult.Ok(result));
        }
        catch (JSException ex)
        {
            // The match is ordinal and case-sensitive. A message containing NotAllowedError gets
            // the permission-denied text; any other JS error shows the ScanFailed text followed by
            // the raw message.
            _error = ex.Message.Contains("NotAllowedError", StringComparison.Ordinal)
                ? L["PermissionDenied"]
                : $"{L["ScanFailed"]}: {ex.Message}";
            StateHasChanged();
        }
        catch (Exception ex)
        {
            // Non-JS failures, such as a failed import, show the raw exception message.
            _error = ex.Message;
            StateHasChanged();
        }
    }

    private async Task CancelAsync()
    {
        await StopAsync();
        Dialog.Cancel();
    }

    private async Task StopAsync()
    {
        if (_module is null)
            return;

        // Errors from `stopScan` are swallowed so that cancelling and disposal always continue.
        try
        {
            await _module.InvokeVoidAsync("stopScan");
        }
        catch
        {
        }
    }

    public async ValueTask DisposeAsync()
    {
        _disposed = true;
        await StopAsync();
        if (_module is not null)
        {
            try
            {
                await _module.DisposeAsync();
            }
            catch
            {
            }
        }
    }
}
