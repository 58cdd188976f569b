/*
 * Edits a block that holds a list of partners. When a block with a new id arrives, its JSON
 * content is read into editable rows and its enabled flag is copied. On save, every row must have
 * a non-blank name. The rows are then serialized with the shared content options and passed to
 * OnSave together with the enabled flag. Rows are rebuilt only when the block id changes, so edits
 * survive re-renders.
 */
using System.Collections.Generic;
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Resources.Components.Site;
using Cyvidex.Sites.Content;

namespace Cyvidex.App.Shared.Components.Site;

public partial class PartnerBlockForm : ComponentBase
{
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<SiteEditor> L { get; set; } = default!;

    [Parameter] public EditorBlockDto? Block { get; set; }
    [Parameter] public Guid WebsiteId { get; set; }
    [Parameter] public EventCallback<UpdateBlockRequest> OnSave { get; set; }

    private readonly List<PartnerEdit> _partners = new();
    private bool _isEnabled;
    private bool _saving;
    private bool _hasValidationError;
    private Guid _loadedBlockId;

    protected override void OnParametersSet()
    {
        // A re-render with the same block keeps unsaved edits. A null Block leaves the current
        // rows as they are.
        if (Block is null || Block.Id == _loadedBlockId)
        {
            return;
        }

        _loadedBlockId = Block.Id;
        MapFromBlock();
    }

    private void MapFromBlock()
    {
        // Missing content, or JSON that deserializes to null, yields an empty list, so the form
        // starts with no partners.
        var loaded = SiteBlockContentJson.Deserialize<List<PartnerContent>>(Block!.Content?.GetRawText())
            ?? new List<PartnerContent>();

        _isEnabled = Block.IsEnabled;
        _hasValidationError = false;
        _partners.Clear();
        foreach (var p in loaded)
        {
            _partners.Add(new PartnerEdit
            {
                Name = p.Name,
                Logo = p.Logo,
                Description = p.Description,
                Link = p.Link,
            });
        }
    }

    private async Task SaveAsync()
    {
        // Blocks a second save while the first OnSave callback is still being awaited.
        if (_saving)
        {
            return;
        }

        // A single blank or whitespace name stops the whole save and shows the error. An empty
        // list passes.
        if (_partners.Any(p => string.IsNullOrWhiteSpace(p.Name)))
        {
            _hasValidationError = true;
            return;
        }
        _hasValidationError = false;
        _saving = true;
        try
        {
            var payload = _partners
                .Select(p => new PartnerContent(p.Name, p.Logo, p.Description, p.Link))
                .ToList();
            var json = JsonSerializer.SerializeToElement(payload, SiteBlockContentJson.Options);
            await OnSave.InvokeAsync(new UpdateBlockRequest(json, _isEnabled));
        }
        finally
        {
            // Reset in finally so a failing callback can't leave the form stuck in the saving
            // state.
            _saving = false;
        }
    }

    /// <summary>
    /// Mutable row used by the form, with all fields defaulting to empty strings rather than null.
    /// </summary>
    private sealed class PartnerEdit
    {
        public string Name { get; set; } = "";
        public string Logo { get; set; } = "";
        public string Description { get; set; } = "";
        public string Link { get; set; } = "";
    }
}
