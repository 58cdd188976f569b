/*
 * Edits a discount content block as a list of cards. When a block with a new id arrives, its JSON
 * content is read into mutable entries that the form binds to. Saving turns those entries back
 * into content records, serializes them with the shared content options and passes them, with the
 * enabled flag, to the parent's save callback.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using MudBlazor;
using System.Text.Json;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Resources.Components.Site;
using Cyvidex.Sites.Content;

namespace Cyvidex.App.Shared.Components.Site;

/// <summary>
/// Form for the <c>discount</c> content type.
/// Allows creating multiple discount/campaign cards, each with title, description and optional validity dates.
/// </summary>
public partial class DiscountBlockForm : ComponentBase
{
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<SiteEditor> L { get; set; } = default!;

    [Parameter] public EditorBlockDto? Block { get; set; }
    [Parameter] public Guid WebsiteId { get; set; }
    [Parameter] public EventCallback<UpdateBlockRequest> OnSave { get; set; }

    /// <summary>Mutable scratch state for a single discount entry in the repeatable list.</summary>
    private sealed class DiscountEdit
    {
        public string Title { get; set; } = "";
        public string Description { get; set; } = "";
        public string Badge { get; set; } = "";
        public DateTime? ValidFrom { get; set; }
        public DateTime? ValidUntil { get; set; }
        public string LinkUrl { get; set; } = "";
        public string LinkText { get; set; } = "";
    }

    private bool _isEnabled;
    private bool _saving;
    private readonly List<DiscountEdit> _discounts = new();
    /// <summary>
    /// Id of the block last mapped into the form; compared on each parameter update to decide
    /// whether to reload.
    /// </summary>
    private Guid _loadedBlockId;

    protected override void OnParametersSet()
    {
        // Re-rendering the parent with the same block does not remap it, so unsaved edits in the
        // form survive.
        if (Block is null || Block.Id == _loadedBlockId) return;
        _loadedBlockId = Block.Id;
        MapFromBlock();
    }

    private void MapFromBlock()
    {
        // When deserialization returns null, the form starts with no entries.
        var list = SiteBlockContentJson.Deserialize<List<DiscountContent>>(Block!.Content?.GetRawText())
                   ?? new List<DiscountContent>();

        _isEnabled = Block.IsEnabled;
        // Cleared before refilling so entries from a previously loaded block do not carry over.
        _discounts.Clear();

        foreach (var d in list)
        {
            // Stored dates have no time, so midnight is used for the pickers; saving drops the
            // time again.
            _discounts.Add(new DiscountEdit
            {
                Title       = d.Title,
                Description = d.Description,
                Badge       = d.Badge,
                ValidFrom   = d.ValidFrom?.ToDateTime(TimeOnly.MinValue),
                ValidUntil  = d.ValidUntil?.ToDateTime(TimeOnly.MinValue),
                LinkUrl     = d.LinkUrl,
                LinkText    = d.LinkText,
            });
        }
    }

    private async Task SaveAsync()
    {
        // Stops a second save while one is still awaited; the finally block resets the flag even
        // if the callback throws.
        if (_saving) return;
        _saving = true;
        try
        {
            var list = _discounts.Select(d => new DiscountContent(
                d.Title,
                d.Description,
                d.Badge,
                d.ValidFrom.HasValue ? DateOnly.FromDateTime(d.ValidFrom.Value) : null,
                d.ValidUntil.HasValue ? DateOnly.FromDateTime(d.ValidUntil.Value) : null,
                d.LinkUrl,
                d.LinkText
            )).ToList();

            // Uses the same options as reading, so the saved content deserializes back in the same
            // shape.
            var element = JsonSerializer.SerializeToElement(list, SiteBlockContentJson.Options);
            await OnSave.InvokeAsync(new UpdateBlockRequest(element, _isEnabled));
        }
        finally { _saving = false; }
    }
}
