/*
 * Edits the list of service offers stored in one site block. When a block with a new id arrives,
 * its JSON content is parsed into editable rows, and each image path is reduced to a media id.
 * Saving rebuilds the content JSON from those rows and passes it, with the enabled flag, to the
 * parent's save callback.
 */
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Cyvidex.Sites.Content;

namespace Cyvidex.App.Shared.Components.Site;

public partial class ServiceOffersBlockForm
{
    [Parameter]
    public EditorBlockDto? Block { get; set; }

    [Parameter]
    public Guid WebsiteId { get; set; }

    [Parameter]
    public EventCallback<UpdateBlockRequest> OnSave { get; set; }

    private bool _isEnabled;
    private bool _saving;
    private Guid _loadedBlockId = Guid.Empty;

    private sealed class ServiceOfferEdit
    {
        public int Id { get; set; }
        public string Name { get; set; } = "";
        public string Description { get; set; } = "";
        public Guid ImageId { get; set; }
    }

    private readonly List<ServiceOfferEdit> _offers = new();

    protected override void OnParametersSet()
    {
        // Reloading only when the block id changes keeps unsaved edits when the parent re-renders
        // with the same block, and a null block leaves the form unchanged.
        if (Block is null || Block.Id == _loadedBlockId)
            return;

        _loadedBlockId = Block.Id;
        MapFromBlock();
    }

    private void MapFromBlock()
    {
        var list = SiteBlockContentJson.Deserialize<List<ServiceOfferContent>>(Block!.Content?.GetRawText());
        list ??= new List<ServiceOfferContent>();

        _isEnabled = Block!.IsEnabled;
        _offers.Clear();
        foreach (var o in list)
        {
            var imgId = Guid.Empty;
            if (!string.IsNullOrWhiteSpace(o.Image))
            {
                // The last path segment is taken, so "/_media/{guid}" yields the guid; if that
                // segment doesn't parse, ImageId stays empty.
                var last = o.Image.Split('/').LastOrDefault();
                if (last is not null) Guid.TryParse(last, out imgId);
            }

            _offers.Add(new ServiceOfferEdit
            {
                Id = o.Id,
                Name = o.Name,
                Description = o.Description,
                ImageId = imgId
            });
        }
    }

    private async Task SaveAsync()
    {
        // A second save is ignored while an earlier one is still awaiting the callback.
        if (_saving)
            return;

        _saving = true;
        try
        {
            var dtos = _offers.Select(o => new ServiceOfferContent(
                o.Id,
                o.Name,
                o.Description,
                o.ImageId == Guid.Empty ? "" : $"/_media/{o.ImageId}")).ToList();

            var element = JsonSerializer.SerializeToElement(dtos, SiteBlockContentJson.Options);
            await OnSave.InvokeAsync(new UpdateBlockRequest(element, _isEnabled));
        }
        finally
        {
            // Cleared in finally so a failing callback can't leave the form stuck in the saving
            // state.
            _saving = false;
        }
    }
}
