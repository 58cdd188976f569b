/*
 * Shows a dialog that uploads one scanned image or PDF and returns the server's parsed result to
 * whoever opened it. OnInitialized checks the form factor once to choose the upload path. In the
 * browser, a plain file input's change event makes a lazily imported JS module post the chosen
 * file. Otherwise, an optional native picker service supplies the file and the API client uploads
 * it. Both paths share the _uploading and _error state and end in HandleResponse, which either
 * shows an error or closes the dialog with the response.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Dialogs;

/// <summary>
/// The JS module reference is created on first web upload and released in DisposeAsync.
/// </summary>
public class BmpScanUploadDialog : ComponentBase, IAsyncDisposable
{
    private const string UploadIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M14 2H6c-1.1 0-1.99.9-1.99 2L4 20c0 1.1.89 2 1.99 2H18c1.1 0 2-.9 2-2V8l-6-6zm4 18H6V4h7v5h5v11zM8 15.01l1.41 1.41L11 14.84V19h2v-4.16l1.59 1.59L16 15.01 12.01 11z\"/>";

    [Inject] IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] IStringLocalizer<Resources.Components.Dialogs.BmpScanUploadDialog> L { get; set; } = default!;
    [Inject] IServiceProvider Services { get; set; } = default!;
    [Inject] ICyvidexApiClient Api { get; set; } = default!;
    [Inject] IFormFactor FormFactor { get; set; } = default!;
    [Inject] IJSRuntime JS { get; set; } = default!;

    [CascadingParameter] IMudDialogInstance Dialog { get; set; } = null!;

    /// <summary>
    /// A per-instance id lets the JS module locate this dialog's own input element, even when
    /// several dialogs exist.
    /// </summary>
    private readonly string _inputId = $"bmp-upload-{Guid.NewGuid():N}";
    private IJSObjectReference? _module;
    private bool _uploading;
    private bool _isWeb;
    private string? _error;

    /// <summary>
    /// Sequence numbers are fixed literals that Blazor's diffing relies on, so each must stay
    /// unique and unchanged across renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenElement(2, "div");
            content.AddAttribute(3, "class", "d-flex flex-column gap-3");
            content.AddAttribute(4, "style", "min-width: 480px;");
            content.OpenComponent<MudText>(5);
            content.AddComponentParameter(6, "Typo", Typo.body2);
            content.AddComponentParameter(7, "Class", "mud-text-secondary");
            content.AddAttribute(8, "ChildContent", (RenderFragment)(text => text.AddContent(9, (string)L["Guidance"])));
            content.CloseComponent();

            // The browser gets a raw file input handled by JS. Other form factors get a button
            // that opens the native picker.
            if (_isWeb)
            {
                content.OpenElement(10, "input");
                content.AddAttribute(11, "id", _inputId);
                content.AddAttribute(12, "type", "file");
                content.AddAttribute(13, "accept", "image/png,image/jpeg,image/bmp,image/webp,image/heic,image/heif,application/pdf,.pdf");
                content.AddAttribute(14, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnWebFileSelectedAsync));
                content.AddAttribute(15, "data-testid", "bmp-upload-input");
                content.CloseElement();
            }
            else
            {
                content.OpenComponent<MudButton>(16);
                content.AddComponentParameter(17, "Variant", Variant.Filled);
                content.AddComponentParameter(18, "Color", Color.Primary);
                content.AddComponentParameter(19, "StartIcon", UploadIcon);
                // The button is disabled while uploading. The web input has no such binding and
                // relies on the guard in OnWebFileSelectedAsync.
                content.AddComponentParameter(20, "Disabled", _uploading);
                content.AddComponentParameter(21, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnNativePickAsync));
                content.AddComponentParameter(22, "data-testid", "bmp-upload-button");
                content.AddAttribute(23, "ChildContent", (RenderFragment)(text => text.AddContent(24, (string)L["PickFile"])));
                content.CloseComponent();
            }

            if (_uploading)
            {
                content.OpenComponent<MudProgressLinear>(25);
                content.AddComponentParameter(26, "Indeterminate", true);
                content.AddComponentParameter(27, "Color", Color.Primary);
                content.CloseComponent();
                content.AddMarkupContent(28, "\r\n                ");
                content.OpenComponent<MudText>(29);
                content.AddComponentParameter(30, "Typo", Typo.caption);
                content.AddComponentParameter(31, "Class", "mud-text-secondary");
                content.AddAttribute(32, "ChildContent", (RenderFragment)(text => text.AddContent(33, (string)L["Decoding"])));
                content.CloseComponent();
            }

            if (_error != null)
            {
                content.OpenComponent<MudAlert>(34);
                content.AddComponentParameter(35, "Severity", Severity.Error);
                content.AddComponentParameter(36, "Variant", Variant.Outlined);
                content.AddAttribute(37, "ChildContent", (RenderFragment)(text => text.AddContent(38, _error)));
                content.CloseComponent();
            }

            content.CloseElement();
        }));
        builder.AddAttribute(39, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(40);
            actions.AddComponentParameter(41, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actions.AddAttribute(42, "ChildContent", (RenderFragment)(text => text.AddContent(43, (string)CL["Cancel"])));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override void OnInitialized()
    {
        // The comparison is exact and case-sensitive: any value other than "Web" selects the
        // native picker path.
        _isWeb = string.Equals(FormFactor.GetFormFactor(), "Web", StringComparison.Ordinal);
    }

    private async Task OnWebFileSelectedAsync()
    {
        // This ignores further change events while an upload is in flight.
        if (_uploading) return;

        _error = null;
        _uploading = true;
        // Render now so the progress bar appears before the awaited import and upload.
        StateHasChanged();
        try
        {
            if (_module == null)
            {
                // The module is imported only once and reused for later selections.
                _module = await JS.InvokeAsync<IJSObjectReference>("import", "/_content/Cyvidex.App.Shared/js/bmp-scanner.js");
            }
            // The JS side reads the file from the input with this id and posts it to the given
            // path. A null result is treated by HandleResponse as no barcode found.
            var response = await _module.InvokeAsync<BmpScanUploadResponseDto?>("uploadFile", _inputId, "/upload/medication-plan-scan");
            HandleResponse(response);
        }
        catch (Exception ex)
        {
            _error = ex.Message;
        }
        finally
        {
            // Runs on success and failure alike, so the dialog never stays stuck in the uploading
            // state.
            _uploading = false;
            StateHasChanged();
        }
    }

    private async Task OnNativePickAsync()
    {
        if (_uploading) return;

        var picker = Services.GetService<IBmpFilePicker>();
        if (picker == null)
        {
            // A missing picker service is reported as an upload failure, with no request made.
            _error = L["UploadFailed"];
            return;
        }

        _error = null;
        try
        {
            BmpPickedFile? picked = await picker.PickAsync(default(CancellationToken));
            // A null result means nothing was picked. The outer finally still resets state and
            // re-renders.
            if (picked is null) return;
            try
            {
                _uploading = true;
                StateHasChanged();
                var response = await Api.UploadMedicationPlanScanAsync(picked.Content, picked.FileName, picked.ContentType, default(CancellationToken));
                HandleResponse(response);
            }
            finally
            {
                // The picked file is disposed whether the upload succeeds or throws, before the
                // outer catch records the error.
                await picked.DisposeAsync();
            }
        }
        catch (Exception ex)
        {
            _error = ex.Message;
        }
        finally
        {
            _uploading = false;
            StateHasChanged();
        }
    }

    /// <summary>
    /// This decides between staying open with an error and closing with success. For example, an
    /// unparsed preview with no warnings shows the generic no-barcode text.
    /// </summary>
    private void HandleResponse(BmpScanUploadResponseDto? response)
    {
        if (response is null)
        {
            _error = L["NoBarcodeFound"];
            return;
        }

        if (!response.Preview.Parsed)
        {
            // The first server warning is preferred, with the localized message as a fallback.
            _error = response.Preview.Warnings.FirstOrDefault() ?? L["NoBarcodeFound"];
            return;
        }

        // The caller receives the whole response DTO as the dialog result data.
        Dialog.Close(DialogResult.Ok(response));
    }

    private void Cancel() => Dialog.Cancel();

    /// <summary>
    /// Disposal errors from the JS module are discarded so that tearing down the component does not
    /// throw.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        if (_module != null)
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
