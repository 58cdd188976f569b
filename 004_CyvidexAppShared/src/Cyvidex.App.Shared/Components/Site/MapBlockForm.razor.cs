/*
 * Edits the map-embed URL and enabled flag of one map block, whose content is stored as
 * ContactMapContent, and passes changes to the parent through OnSave. OnParametersSet loads the
 * draft only when a block with a new Id arrives. The text field and checkbox write edits into
 * private fields, and SaveAsync serializes the URL with the shared content options. There is no
 * validation, so an empty URL is saved as it is.
 */
using System;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Resources.Components.Site;
using Cyvidex.Sites.Content;

namespace Cyvidex.App.Shared.Components.Site;

/// <summary>
/// Typed form for a “map” block: editable map-embed URL (the ContactMapContent payload).
/// </summary>
public class MapBlockForm : ComponentBase
{
    /// <summary>
    /// Unsaved draft values. They are replaced only when a different block is loaded, so re-renders
    /// with the same block keep the user's edits.
    /// </summary>
    private string _mapUrl = "";
    private bool _isEnabled;
    /// <summary>
    /// Guards SaveAsync against re-entry and drives the disabled button and its Loading caption.
    /// </summary>
    private bool _saving;

    [Inject] private IStringLocalizer<SiteEditor> L { get; set; } = default!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Parameter] public EditorBlockDto? Block { get; set; }
    [Parameter] public Guid WebsiteId { get; set; }
    [Parameter] public EventCallback<UpdateBlockRequest> OnSave { get; set; }
    /// <summary>
    /// Id of the block whose values are in the draft, compared in OnParametersSet.
    /// </summary>
    private Guid _loadedBlockId = Guid.Empty;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "Class", "pa-5");
        builder.AddComponentParameter(2, "Elevation", 2);
        builder.AddComponentParameter(3, "Style", "border-radius:16px;");
        builder.AddComponentParameter(4, "data-testid", "map-block-form");
        builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudTextField<string>>(6);
            content.AddComponentParameter(7, "Label", L["MapUrl"].Value);
            content.AddComponentParameter(8, "MaxLength", 1000);
            // Three lines give room for long embed URLs, and MaxLength caps input at 1000
            // characters.
            content.AddComponentParameter(9, "Lines", 3);
            content.AddComponentParameter(10, "Variant", Variant.Outlined);
            content.AddComponentParameter(11, "Class", "mb-4");
            content.AddComponentParameter(12, "data-testid", "map-url");
            content.AddComponentParameter(13, "Value", _mapUrl);
            content.AddComponentParameter(14, "ValueChanged",
                EventCallback.Factory.Create<string>(this, value => { _mapUrl = value; }));
            content.CloseComponent();

            content.OpenComponent<MudDivider>(16);
            content.AddComponentParameter(17, "Class", "mb-4");
            content.CloseComponent();

            content.OpenComponent<MudCheckBox<bool>>(19);
            content.AddComponentParameter(20, "Label", L["IsEnabled"].Value);
            content.AddComponentParameter(21, "Color", Color.Primary);
            content.AddComponentParameter(22, "Class", "mb-4");
            content.AddComponentParameter(23, "Value", _isEnabled);
            content.AddComponentParameter(24, "ValueChanged",
                EventCallback.Factory.Create<bool>(this, value => { _isEnabled = value; }));
            content.CloseComponent();

            content.OpenComponent<MudButton>(26);
            content.AddComponentParameter(27, "Color", Color.Primary);
            content.AddComponentParameter(28, "Variant", Variant.Filled);
            content.AddComponentParameter(29, "StartIcon", Icons.Material.Filled.Save);
            content.AddComponentParameter(30, "Disabled", _saving);
            content.AddComponentParameter(31, "data-testid", "map-save");
            // Because SaveAsync is async, Blazor re-renders at its first await, which shows the
            // disabled Loading state, and again when it completes.
            content.AddComponentParameter(32, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
            content.AddComponentParameter(33, "ChildContent", (RenderFragment)(button =>
            {
                button.AddContent(34, _saving ? CL["Loading"].Value : CL["Save"].Value);
            }));
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override void OnParametersSet()
    {
        // Null blocks and repeats of the loaded Id are ignored, so edits in progress survive
        // parameter updates.
        if (Block is not null && Block.Id != _loadedBlockId)
        {
            _loadedBlockId = Block.Id;
            MapFromBlock();
        }
    }

    private void MapFromBlock()
    {
        // With no Content the raw text is null. A null deserialization result falls back to an
        // empty URL.
        var c = SiteBlockContentJson.Deserialize<ContactMapContent>(Block!.Content?.GetRawText())
                ?? new ContactMapContent("");
        _mapUrl = c.MapUrl;
        _isEnabled = Block.IsEnabled;
    }

    private async Task SaveAsync()
    {
        if (_saving) return;
        // Set before the await so that a second click during the save returns early. The finally
        // block clears it even if OnSave throws.
        _saving = true;
        try
        {
            // The draft URL, empty or not, is wrapped in ContactMapContent and serialized to a
            // JsonElement for the request.
            var json = JsonSerializer.SerializeToElement(
                new ContactMapContent(_mapUrl),
                SiteBlockContentJson.Options);
            await OnSave.InvokeAsync(new UpdateBlockRequest(json, _isEnabled));
        }
        finally { _saving = false; }
    }
}
