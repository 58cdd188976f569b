/*
 * Edits a features block. When a block with a new id arrives, its JSON content is read into a list
 * of editable feature rows along with the enabled flag. On save, the rows are serialized back to
 * JSON with the shared content options and passed to the parent through OnSave as an update
 * request. The last loaded block id decides when to re-map, so repeated parameter updates for the
 * same block keep in-progress edits.
 */
using Cyvidex.Sites.Content;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Resources.Components.Site;

namespace Cyvidex.App.Shared.Components.Site;

public partial class FeaturesBlockForm
{
    /// <summary>
    /// Row with settable properties for form fields to bind to; copied from FeatureContent on load
    /// and back on save.
    /// </summary>
    private sealed class FeatureEdit
    {
        public string Name { get; set; } = "";
        public string Description { get; set; } = "";
        public string Area { get; set; } = "";
        public Guid Image { get; set; }
    }

    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<SiteEditor> L { get; set; } = default!;
    [Parameter] public EditorBlockDto? Block { get; set; }
    [Parameter] public Guid WebsiteId { get; set; }
    [Parameter] public EventCallback<UpdateBlockRequest> OnSave { get; set; }

    private readonly List<FeatureEdit> _features = new();
    private bool _isEnabled;
    private bool _saving;
    /// <summary>
    /// Id of the block whose content currently fills _features; OnParametersSet compares against
    /// it.
    /// </summary>
    private Guid _loadedBlockId;

    protected override void OnParametersSet()
    {
        if (Block is null || Block.Id == _loadedBlockId)
        {
            return;
        }

        _loadedBlockId = Block.Id;
        MapFromBlock();
    }

    private void MapFromBlock()
    {
        // A null deserialization result falls back to an empty list, so the form starts with no
        // rows.
        var features = SiteBlockContentJson.Deserialize<List<FeatureContent>>(Block!.Content?.GetRawText())
                       ?? new List<FeatureContent>();

        _isEnabled = Block.IsEnabled;
        // Cleared before refilling so that switching blocks does not append to the previous
        // block's rows.
        _features.Clear();
        foreach (var feature in features)
        {
            _features.Add(new FeatureEdit
            {
                Name = feature.Name,
                Description = feature.Description,
                Area = feature.Area,
                Image = feature.Image
            });
        }
    }

    private async Task SaveAsync()
    {
        // Ignores a second save request while the first is still awaiting OnSave.
        if (_saving)
        {
            return;
        }

        _saving = true;
        try
        {
            var content = System.Text.Json.JsonSerializer.SerializeToElement(
                _features.Select(f => new FeatureContent(f.Name, f.Description, f.Area, f.Image)).ToList(),
                SiteBlockContentJson.Options);

            await OnSave.InvokeAsync(new UpdateBlockRequest(content, _isEnabled));
        }
        finally
        {
            // Reset in finally so that a throwing callback does not block later saves.
            _saving = false;
        }
    }
}
