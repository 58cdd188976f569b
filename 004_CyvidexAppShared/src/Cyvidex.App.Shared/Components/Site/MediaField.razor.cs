/*
 * Shows one selected image by its Guid and lets the user replace it through MediaPickerDialog or
 * clear it. The component never changes Value itself. Picking or clearing raises ValueChanged, and
 * the parent must pass the new Value back before the thumbnail updates. Guid.Empty is the no-image
 * state and switches the markup to a message with a single Change button. The cascaded SiteBaseUrl
 * is used to build the thumbnail address and is also passed on to the dialog.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Resources.Components.Site;

namespace Cyvidex.App.Shared.Components.Site;

/// <summary>
/// Single-image picker thumbnail + Change/Clear buttons. Wraps MediaPickerDialog
/// so callers get a single Guid? binding and don't have to deal with the dialog
/// plumbing themselves.
/// </summary>
public class MediaField : ComponentBase
{
    [Inject] private IStringLocalizer<SiteEditor> L { get; set; } = default!;
    [Inject] private IDialogService DialogService { get; set; } = default!;

    /// <summary>
    /// Cascaded by name, so only an ancestor that cascades a value named "SiteBaseUrl" supplies it.
    /// Without one it stays null and is passed on as null.
    /// </summary>
    [CascadingParameter(Name = "SiteBaseUrl")] public string? SiteBaseUrl { get; set; }
    [Parameter] public Guid WebsiteId { get; set; }
    /// <summary>
    /// Id of the selected media item; Guid.Empty means nothing is selected.
    /// </summary>
    [Parameter] public Guid Value { get; set; }
    [Parameter] public EventCallback<Guid> ValueChanged { get; set; }
    [Parameter] public string? Label { get; set; }

    /// <summary>
    /// Shared by OpenPickerAsync and ClearAsync. While either one is running, further clicks on any
    /// of the buttons return immediately.
    /// </summary>
    private bool _busy;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "data-testid", "media-field");
        // A null, empty or whitespace-only Label renders no caption.
        if (!string.IsNullOrWhiteSpace(Label))
        {
            builder.OpenComponent<MudText>(2);
            builder.AddComponentParameter(3, "Typo", Typo.caption);
            builder.AddComponentParameter(4, "Class", "mb-1");
            builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(text =>
            {
                text.AddContent(6, Label);
            }));
            builder.CloseComponent();
        }
        if (Value != Guid.Empty)
        {
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "d-flex align-center gap-2");
            builder.OpenElement(9, "img");
            // For a Value g the relative path is /_media/g, which SiteCanvasOrigin.ToAbsolute
            // combines with the cascaded base URL.
            builder.AddAttribute(10, "src", SiteCanvasOrigin.ToAbsolute($"/_media/{Value}", SiteBaseUrl));
            // The alt attribute is added without any text value.
            builder.AddAttribute(11, "alt");
            builder.AddAttribute(12, "style", "max-height:80px;max-width:160px;object-fit:cover;border-radius:4px;");
            builder.AddAttribute(13, "data-testid", "media-field-thumb");
            builder.CloseElement();

            builder.OpenComponent<MudButton>(15);
            builder.AddComponentParameter(16, "Variant", Variant.Text);
            builder.AddComponentParameter(17, "Size", Size.Small);
            // The Change button opens the same picker, with the same test id, in both the image
            // and the empty branch.
            builder.AddComponentParameter(18, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenPickerAsync));
            builder.AddComponentParameter(19, "data-testid", "media-field-change");
            builder.AddComponentParameter(20, "ChildContent", (RenderFragment)(button =>
            {
                button.AddContent(21, L["Change"].Value);
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudButton>(23);
            builder.AddComponentParameter(24, "Variant", Variant.Text);
            builder.AddComponentParameter(25, "Size", Size.Small);
            builder.AddComponentParameter(26, "Color", Color.Error);
            builder.AddComponentParameter(27, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearAsync));
            builder.AddComponentParameter(28, "data-testid", "media-field-clear");
            builder.AddComponentParameter(29, "ChildContent", (RenderFragment)(button =>
            {
                button.AddContent(30, L["Clear"].Value);
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }
        else
        {
            // The empty state shows the localized message and only a Change button, because there
            // is nothing to clear.
            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "d-flex align-center gap-2");
            builder.OpenComponent<MudText>(33);
            builder.AddComponentParameter(34, "Typo", Typo.body2);
            builder.AddComponentParameter(35, "ChildContent", (RenderFragment)(text =>
            {
                text.AddContent(36, L["NoImageSelected"].Value);
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudButton>(38);
            builder.AddComponentParameter(39, "Variant", Variant.Text);
            builder.AddComponentParameter(40, "Size", Size.Small);
            builder.AddComponentParameter(41, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenPickerAsync));
            builder.AddComponentParameter(42, "data-testid", "media-field-change");
            builder.AddComponentParameter(43, "ChildContent", (RenderFragment)(button =>
            {
                button.AddContent(44, L["Change"].Value);
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    private async Task OpenPickerAsync()
    {
        if (_busy) return;
        _busy = true;
        try
        {
            var parameters = new DialogParameters<MediaPickerDialog>
            {
                { x => x.WebsiteId, WebsiteId },
                { x => x.SiteBaseUrl, SiteBaseUrl },
            };
            // The dialog receives the site id and base URL, and awaiting Result waits until the
            // user closes it.
            var dialog = await DialogService.ShowAsync<MediaPickerDialog>(L["PickImage"], parameters);
            var result = await dialog.Result;
            // Only a confirmed dialog whose Data is a Guid updates the value. Cancelling, a null
            // result or any other data type leaves Value unchanged.
            if (result is not null && !result.Canceled && result.Data is Guid picked)
                await ValueChanged.InvokeAsync(picked);
        }
        finally { _busy = false; }
    }

    private async Task ClearAsync()
    {
        if (_busy) return;
        _busy = true;
        // Clearing sends Guid.Empty. Once the parent passes that back as Value, the empty state
        // renders.
        try { await ValueChanged.InvokeAsync(Guid.Empty); }
        finally { _busy = false; }
    }
}
