/*
 * A MudBlazor dialog that lets the user choose an image from a website's media library or upload a
 * new one, and it closes with the Id of the chosen or uploaded item. On initialization it fetches
 * the site's media through the API client and shows a spinner until that finishes. It then renders
 * an upload button and either an empty-library message or a grid of clickable thumbnails. Picking
 * a thumbnail closes the dialog with that item's Id; a successful upload reloads the list and
 * closes with the new Id; Cancel closes with no result. The load and upload calls share one
 * cancellation source, which is cancelled when the component is disposed.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Resources.Components.Site;
using Cyvidex.App.Shared.Services;
using Cyvidex.Sites.Content;

namespace Cyvidex.App.Shared.Components.Site;

public class MediaPickerDialog : ComponentBase, IDisposable
{
    /// <summary>
    /// 10 * 1024 * 1024 = 10,485,760 bytes. OpenReadStream throws for a larger file, which lands in
    /// the general catch of OnFileSelectedAsync and shows the upload-failed snackbar.
    /// </summary>
    private const long MaxUploadSize = 10 * 1024 * 1024;

    private const string UploadIcon =
        "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M5,20h14v-2H5V20z M5,10h4v6h6v-6h4l-7-7L5,10z\"/></g>";

    /// <summary>
    /// Unique for each instance, so the label-styled button's "for" attribute points at this
    /// dialog's own hidden file input even when several pickers are on the page.
    /// </summary>
    private readonly string _inputId = $"media-upload-{Guid.NewGuid():N}";
    /// <summary>
    /// Cancelled in Dispose, so a pending media load or upload is abandoned once the dialog goes
    /// away; the resulting OperationCanceledException is caught and ignored in both paths.
    /// </summary>
    private readonly CancellationTokenSource _cts = new();

    private IReadOnlyList<SiteMediaItemDto> _media = [];
    /// <summary>
    /// Starts true, so the first render, which happens before the initial fetch completes, shows
    /// the spinner rather than the empty-library message.
    /// </summary>
    private bool _loading = true;
    private bool _uploading;

    [Parameter] public string? SiteBaseUrl { get; set; }
    [Parameter] public Guid WebsiteId { get; set; }

    /// <summary>
    /// Supplied by the enclosing MudBlazor dialog host; Pick, Cancel and a successful upload all
    /// end the dialog through it.
    /// </summary>
    [CascadingParameter] private IMudDialogInstance Dialog { get; set; } = default!;

    [Inject] private ILogger<MediaPickerDialog> Logger { get; set; } = default!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<SiteEditor> L { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        // Content and actions are passed as render fragments over this component's methods, so
        // they read the current _loading, _uploading and _media values on every render.
        builder.AddComponentParameter(1, "DialogContent", (RenderFragment)BuildDialogContent);
        builder.AddComponentParameter(2, "DialogActions", (RenderFragment)BuildDialogActions);
        builder.CloseComponent();
    }

    private void BuildDialogContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "data-testid", "media-picker");

        if (_loading)
        {
            builder.OpenComponent<MudProgressCircular>(2);
            builder.AddComponentParameter(3, "Indeterminate", true);
            builder.AddComponentParameter(4, "Class", "d-block mx-auto my-4");
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<MudText>(5);
            builder.AddComponentParameter(6, "Typo", Typo.subtitle2);
            builder.AddComponentParameter(7, "Class", "mb-2");
            builder.AddComponentParameter(8, "ChildContent", (RenderFragment)(text => text.AddContent(0, L["MediaLibrary"].Value)));
            builder.CloseComponent();

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "mb-3");
            // The input itself is hidden. The MudButton below is rendered as a label whose "for"
            // is _inputId, so clicking the button opens the browser's file chooser.
            builder.OpenComponent<InputFile>(11);
            builder.AddComponentParameter(12, "id", _inputId);
            builder.AddComponentParameter(13, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, OnFileSelectedAsync));
            builder.AddComponentParameter(14, "accept", "image/*");
            builder.AddComponentParameter(15, "style", "display:none");
            builder.AddComponentParameter(16, "data-testid", "media-upload");
            builder.CloseComponent();
            builder.OpenComponent<MudButton>(17);
            builder.AddComponentParameter(18, "HtmlTag", "label");
            builder.AddComponentParameter(19, "Variant", Variant.Outlined);
            builder.AddComponentParameter(20, "StartIcon", UploadIcon);
            // Together with the _uploading check at the start of OnFileSelectedAsync, this keeps
            // uploads to one at a time.
            builder.AddComponentParameter(21, "Disabled", _uploading);
            builder.AddComponentParameter(22, "for", _inputId);
            builder.AddComponentParameter(23, "ChildContent", (RenderFragment)BuildUploadButtonContent);
            builder.CloseComponent();
            builder.CloseElement();

            if (_media.Count == 0)
            {
                builder.OpenComponent<MudText>(24);
                builder.AddComponentParameter(25, "data-testid", "media-empty");
                builder.AddComponentParameter(26, "Typo", Typo.body2);
                builder.AddComponentParameter(27, "Class", "my-4 text-center");
                builder.AddComponentParameter(28, "ChildContent", (RenderFragment)(text => text.AddContent(0, L["NoMedia"].Value)));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<MudGrid>(29);
                builder.AddComponentParameter(30, "Spacing", 2);
                builder.AddComponentParameter(31, "ChildContent", (RenderFragment)BuildMediaGrid);
                builder.CloseComponent();
            }
        }

        builder.CloseElement();
    }

    private void BuildUploadButtonContent(RenderTreeBuilder builder)
    {
        if (_uploading)
        {
            builder.OpenComponent<MudProgressCircular>(0);
            builder.AddComponentParameter(1, "Size", Size.Small);
            builder.AddComponentParameter(2, "Indeterminate", true);
            builder.AddComponentParameter(3, "Class", "mr-2");
            builder.CloseComponent();
            builder.AddContent(4, L["Uploading"].Value);
            return;
        }

        builder.AddContent(5, L["Upload"].Value);
    }

    private void BuildMediaGrid(RenderTreeBuilder builder)
    {
        foreach (var item in _media)
        {
            builder.OpenComponent<MudItem>(0);
            builder.AddComponentParameter(1, "xs", 4);
            // Each loop iteration has its own item variable, so each card's closure renders and
            // picks its own media item.
            builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(card => BuildMediaCard(card, item)));
            builder.CloseComponent();
        }
    }

    private void BuildMediaCard(RenderTreeBuilder builder, SiteMediaItemDto item)
    {
        builder.OpenComponent<MudCard>(0);
        builder.AddComponentParameter(1, "Style", "cursor:pointer");
        builder.AddComponentParameter(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Pick(item)));
        builder.AddComponentParameter(3, "data-testid", "media-thumb");
        builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(media =>
        {
            media.OpenComponent<MudCardMedia>(0);
            // The item's Url is passed through SiteCanvasOrigin.ToAbsolute together with
            // SiteBaseUrl to build the image source.
            media.AddComponentParameter(1, "Image", SiteCanvasOrigin.ToAbsolute(item.Url, SiteBaseUrl));
            media.AddComponentParameter(2, "Height", 100);
            media.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildDialogActions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(0);
        builder.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
        builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(text => text.AddContent(0, CL["Cancel"].Value)));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        await LoadMediaAsync();
    }

    /// <summary>
    /// Only the failure path resets _media to empty, which leads to the empty-library message. A
    /// cancellation leaves the previous list in place. _loading is cleared in every case, but no
    /// StateHasChanged is called here, so the screen updates on the next render the framework
    /// performs.
    /// </summary>
    private async Task LoadMediaAsync()
    {
        _loading = true;

        try
        {
            _media = await Api.GetSiteMediaAsync(WebsiteId, _cts.Token);
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Site.MediaPicker.UI failed to load media for website {WebsiteId}", WebsiteId);
            _media = [];
        }
        finally
        {
            _loading = false;
        }
    }

    private void Pick(SiteMediaItemDto item)
    {
        Dialog.Close(DialogResult.Ok(item.Id));
    }

    private void Cancel()
    {
        Dialog.Cancel();
    }

    private async Task OnFileSelectedAsync(InputFileChangeEventArgs e)
    {
        // Ignores a second file selection while an upload is still running.
        if (_uploading) return;
        var file = e.File;

        _uploading = true;
        // Shows the button spinner right away, because the rest of the handler awaits the upload
        // before the event's own re-render would happen.
        StateHasChanged();

        try
        {
            await using var stream = file.OpenReadStream(MaxUploadSize);
            var uploaded = await Api.UploadSiteMediaAsync(
                WebsiteId, stream, file.Name, file.ContentType, _cts.Token);

            if (uploaded is null)
            {
                Logger.LogWarning("Site.MediaPicker.UI upload returned no result for website {WebsiteId}", WebsiteId);
                Snackbar.Add(L["UploadFailed"], Severity.Error);
                return;
            }

            Logger.LogInformation("Site.MediaPicker.UI uploaded media {MediaId} for website {WebsiteId}", uploaded.Id, WebsiteId);
            // Refreshes the list before closing with the new item's Id.
            await LoadMediaAsync();
            Dialog.Close(DialogResult.Ok(uploaded.Id));
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Site.MediaPicker.UI upload failed for website {WebsiteId}", WebsiteId);
            Snackbar.Add(L["UploadFailed"], Severity.Error);
        }
        finally
        {
            // Cleared on every path, including the early return for a null result and a
            // cancellation, so the button is enabled again.
            _uploading = false;
        }
    }

    public void Dispose()
    {
        // Cancel comes before Dispose so that awaits still in flight see the cancellation.
        _cts.Cancel();
        _cts.Dispose();
    }
}
