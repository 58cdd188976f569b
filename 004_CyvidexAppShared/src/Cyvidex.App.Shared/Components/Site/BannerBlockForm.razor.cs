/*
 * Builds a MudBlazor form by hand in the render tree for editing a banner block's general content,
 * and returns the edited content to the parent as JSON. When a block with a new Id arrives,
 * OnParametersSet copies its JSON content into private fields and mutable row lists. Each input's
 * ValueChanged callback writes edits straight back into those fields or row objects. SaveAsync
 * rebuilds a GeneralContent from them, serializes it with SiteBlockContentJson.Options and passes
 * it with the enabled flag to OnSave. Video and gallery images have no inputs here and are carried
 * unchanged from load to save.
 */
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.Sites.Content;

namespace Cyvidex.App.Shared.Components.Site;

/// <summary>
/// Stateful editor: the fields below hold the unsaved edit, and the parent only sees it when the
/// user saves.
/// </summary>
public class BannerBlockForm : ComponentBase
{
    [Inject]
    private IStringLocalizer<Resources.Components.Site.SiteEditor> L { get; set; } = default!;
    [Inject]
    private IStringLocalizer<Resources.Common> CL { get; set; } = default!;

    /// <summary>
    /// While this is null nothing is mapped and the form shows its default empty values.
    /// </summary>
    [Parameter] public EditorBlockDto? Block { get; set; }
    /// <summary>
    /// Forwarded to every MediaField, both the fixed image sections and the slogan rows.
    /// </summary>
    [Parameter] public Guid WebsiteId { get; set; }
    /// <summary>
    /// The form does not persist anything itself; it only raises this with the serialized content.
    /// </summary>
    [Parameter] public EventCallback<UpdateBlockRequest> OnSave { get; set; }

    private string _companyName = "";
    private string _description = "";
    private string _shortDescription = "";
    private Guid _logoImage;
    private Guid _bannerImage;
    private Guid _descriptionImage;
    private Guid _shortDescriptionImage;
    private bool _isEnabled;
    /// <summary>
    /// No input edits this; it is kept only so that saving does not drop the video already stored
    /// in the block.
    /// </summary>
    private VideoLinkContent? _video;
    /// <summary>
    /// True only while SaveAsync is running; it disables the save button, switches its label and
    /// makes a second click return at once.
    /// </summary>
    private bool _saving;

    /// <summary>
    /// These lists are readonly because the same instances are handed to each RepeatableList as
    /// Items, so MapFromBlock clears and refills them in place.
    /// </summary>
    private readonly List<SloganEdit> _slogans = new();
    private readonly List<TextEdit> _offers = new();
    private readonly List<SocialLinkEdit> _socialLinks = new();
    /// <summary>
    /// Replaced with a copy on every load and written back as is on save, since no control edits
    /// it.
    /// </summary>
    private List<Guid> _galleryImages = new();

    /// <summary>
    /// Id of the block last mapped, so a parent re-render that passes the same block again does not
    /// overwrite the user's unsaved edits.
    /// </summary>
    private Guid _loadedBlockId;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "Class", "pa-5");
        builder.AddComponentParameter(2, "Elevation", 2);
        builder.AddComponentParameter(3, "Style", "border-radius:16px;");
        builder.AddComponentParameter(4, "data-testid", "banner-block-form");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)BuildFormContent);
        builder.CloseComponent();
    }

    /// <summary>
    /// Sequence numbers are fixed literals per call site; each helper wraps its output in a region,
    /// so one call uses one outer number and can number its own frames from zero.
    /// </summary>
    private void BuildFormContent(RenderTreeBuilder builder)
    {
        AddTextField(builder, 0, L["CompanyName"], _companyName, v => _companyName = v,
            maxLength: 200, cssClass: "mb-3", testId: "banner-company-name");
        AddTextField(builder, 1, CL["Description"], _description, v => _description = v,
            lines: 4, maxLength: 2000, cssClass: "mb-3");
        AddTextField(builder, 2, L["ShortDescription"], _shortDescription, v => _shortDescription = v,
            lines: 2, maxLength: 512, cssClass: "mb-4");

        AddDivider(builder, 3, "mb-4");

        AddImageSection(builder, 4, L["LogoImage"], _logoImage, v => _logoImage = v, "mb-3");
        AddImageSection(builder, 5, L["BannerImage"], _bannerImage, v => _bannerImage = v, "mb-3");
        AddImageSection(builder, 6, L["DescriptionImage"], _descriptionImage, v => _descriptionImage = v, "mb-3");
        AddImageSection(builder, 7, L["ShortDescriptionImage"], _shortDescriptionImage, v => _shortDescriptionImage = v, "mb-4");

        AddDivider(builder, 8, "mb-4");

        AddSectionTitle(builder, 9, L["Slogans"]);
        builder.OpenComponent<RepeatableList<SloganEdit>>(10);
        builder.AddComponentParameter(11, "Items", _slogans);
        builder.AddComponentParameter(12, "NewItem", (Func<SloganEdit>)(() => new SloganEdit()));
        builder.AddComponentParameter(13, "AddLabel", (string)L["AddSlogan"]);
        // Row template: the outer lambda captures the row's SloganEdit, so edits in that row write
        // to that object and are picked up by SaveAsync.
        builder.AddAttribute(14, "ChildContent", (RenderFragment<SloganEdit>)(slogan => row => BuildSloganRow(row, slogan)));
        builder.CloseComponent();

        AddDivider(builder, 15, "my-4");

        AddSectionTitle(builder, 16, L["Offers"]);
        builder.OpenComponent<RepeatableList<TextEdit>>(17);
        builder.AddComponentParameter(18, "Items", _offers);
        builder.AddComponentParameter(19, "NewItem", (Func<TextEdit>)(() => new TextEdit()));
        builder.AddComponentParameter(20, "AddLabel", (string)L["AddOffer"]);
        // Offers are wrapped in TextEdit because a bare string in the list could not be changed
        // through a captured reference.
        builder.AddAttribute(21, "ChildContent", (RenderFragment<TextEdit>)(offer => row =>
            AddTextField(row, 0, L["Offer"], offer.Value, v => offer.Value = v)));
        builder.CloseComponent();

        AddDivider(builder, 22, "my-4");

        AddSectionTitle(builder, 23, CL["SocialLinks"]);
        builder.OpenComponent<RepeatableList<SocialLinkEdit>>(24);
        builder.AddComponentParameter(25, "Items", _socialLinks);
        builder.AddComponentParameter(26, "NewItem", (Func<SocialLinkEdit>)(() => new SocialLinkEdit()));
        builder.AddComponentParameter(27, "AddLabel", (string)CL["AddSocialLink"]);
        builder.AddAttribute(28, "ChildContent", (RenderFragment<SocialLinkEdit>)(link => row => BuildSocialLinkRow(row, link)));
        builder.CloseComponent();

        AddDivider(builder, 29, "my-4");

        builder.OpenComponent<MudCheckBox<bool>>(30);
        builder.AddComponentParameter(31, "Label", (string)L["IsEnabled"]);
        builder.AddComponentParameter(32, "Color", Color.Primary);
        builder.AddComponentParameter(33, "Class", "mb-4");
        builder.AddComponentParameter(34, "Value", _isEnabled);
        // Writes only the local flag; it reaches the block through UpdateBlockRequest on save.
        builder.AddComponentParameter(35, "ValueChanged", EventCallback.Factory.Create<bool>(this, v => _isEnabled = v));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(36);
        builder.AddComponentParameter(37, "Color", Color.Primary);
        builder.AddComponentParameter(38, "Variant", Variant.Filled);
        builder.AddComponentParameter(39, "StartIcon", Icons.Material.Filled.Save);
        builder.AddComponentParameter(40, "Disabled", _saving);
        builder.AddComponentParameter(41, "data-testid", "banner-save");
        builder.AddComponentParameter(42, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
        // Shows the Loading text while _saving is true and Save otherwise.
        builder.AddAttribute(43, "ChildContent", (RenderFragment)(content =>
            content.AddContent(0, _saving ? CL["Loading"].Value : CL["Save"].Value)));
        builder.CloseComponent();
    }

    private void BuildSloganRow(RenderTreeBuilder builder, SloganEdit slogan)
    {
        builder.OpenComponent<MudGrid>(0);
        builder.AddComponentParameter(1, "Spacing", 2);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(grid =>
        {
            AddGridItem(grid, 0, 7, item =>
                AddTextField(item, 0, L["SloganText"], slogan.Text, v => slogan.Text = v));
            AddGridItem(grid, 1, 5, item =>
                AddMediaField(item, 0, L["SloganImage"], slogan.Image, v => slogan.Image = v));
        }));
        builder.CloseComponent();
    }

    private void BuildSocialLinkRow(RenderTreeBuilder builder, SocialLinkEdit link)
    {
        builder.OpenComponent<MudGrid>(0);
        builder.AddComponentParameter(1, "Spacing", 2);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(grid =>
        {
            AddGridItem(grid, 0, 4, item =>
                AddTextField(item, 0, CL["Platform"], link.Platform, v => link.Platform = v));
            AddGridItem(grid, 1, 8, item =>
                AddTextField(item, 0, CL["Url"], link.Url, v => link.Url = v));
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Full width (12 columns) on extra-small screens, sm columns from small upward; callers pair
    /// widths that add up to 12, 7 + 5 for slogans and 4 + 8 for social links.
    /// </summary>
    private static void AddGridItem(RenderTreeBuilder builder, int sequence, int sm, RenderFragment content)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudItem>(0);
        builder.AddComponentParameter(1, "xs", 12);
        builder.AddComponentParameter(2, "sm", sm);
        builder.AddAttribute(3, "ChildContent", content);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Each optional parameter is added only when supplied, yet keeps its own fixed sequence
    /// number, so leaving one out does not renumber the ones after it between renders.
    /// </summary>
    private void AddTextField(RenderTreeBuilder builder, int sequence, string label, string value, Action<string> setValue,
        int? lines = null, int? maxLength = null, string? cssClass = null, string? testId = null)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudTextField<string>>(0);
        builder.AddComponentParameter(1, "Label", label);
        if (lines is not null)
        {
            builder.AddComponentParameter(2, "Lines", lines.Value);
        }
        if (maxLength is not null)
        {
            builder.AddComponentParameter(3, "MaxLength", maxLength.Value);
        }
        builder.AddComponentParameter(4, "Variant", Variant.Outlined);
        if (cssClass is not null)
        {
            builder.AddComponentParameter(5, "Class", cssClass);
        }
        if (testId is not null)
        {
            builder.AddComponentParameter(6, "data-testid", testId);
        }
        builder.AddComponentParameter(7, "Value", value);
        // Created with this as receiver, so the form re-renders after setValue has stored the new
        // text.
        builder.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// The same label is used for the section heading and for the MediaField inside it.
    /// </summary>
    private void AddImageSection(RenderTreeBuilder builder, int sequence, string label, Guid value, Action<Guid> setValue, string cssClass)
    {
        builder.OpenRegion(sequence);
        AddSectionTitle(builder, 0, label);
        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", cssClass);
        AddMediaField(builder, 3, label, value, setValue);
        builder.CloseElement();
        builder.CloseRegion();
    }

    private void AddMediaField(RenderTreeBuilder builder, int sequence, string label, Guid value, Action<Guid> setValue)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MediaField>(0);
        builder.AddComponentParameter(1, "WebsiteId", WebsiteId);
        builder.AddComponentParameter(2, "Label", label);
        builder.AddComponentParameter(3, "Value", value);
        builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<Guid>(this, setValue));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private static void AddSectionTitle(RenderTreeBuilder builder, int sequence, string text)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudText>(0);
        builder.AddComponentParameter(1, "Typo", Typo.subtitle1);
        builder.AddComponentParameter(2, "Class", "mb-2");
        builder.AddComponentParameter(3, "Style", "font-weight:600");
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private static void AddDivider(RenderTreeBuilder builder, int sequence, string cssClass)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudDivider>(0);
        builder.AddComponentParameter(1, "Class", cssClass);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Example: the parent passes block A, then re-renders with A again, and the Ids match so
    /// nothing is re-read. Then it passes block B, so the fields are replaced with B's content.
    /// </summary>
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
        // A null Content passes null to Deserialize; if that returns null, a new GeneralContent
        // supplies the defaults.
        var content = SiteBlockContentJson.Deserialize<GeneralContent>(Block!.Content?.GetRawText())
            ?? new GeneralContent();

        _companyName = content.CompanyName;
        _description = content.Description;
        _shortDescription = content.ShortDescription;
        _logoImage = content.LogoImage;
        _bannerImage = content.BannerImage;
        _descriptionImage = content.DescriptionImage;
        _shortDescriptionImage = content.ShortDescriptionImage;
        // The enabled flag comes from the block itself, not from its JSON content.
        _isEnabled = Block.IsEnabled;
        _video = content.Video;
        // Copied so the list the form holds is its own, not the deserialized content's.
        _galleryImages = content.GalleryImages.ToList();

        // Cleared first so that switching to another block replaces the rows instead of appending
        // to the previous block's rows.
        _slogans.Clear();
        foreach (var s in content.Slogans)
        {
            _slogans.Add(new SloganEdit { Text = s.Text, Image = s.Image });
        }

        _offers.Clear();
        foreach (var o in content.Offers)
        {
            _offers.Add(new TextEdit { Value = o });
        }

        _socialLinks.Clear();
        foreach (var l in content.SocialLinks)
        {
            _socialLinks.Add(new SocialLinkEdit { Platform = l.Platform, Url = l.Url });
        }
    }

    /// <summary>
    /// Triggered by the save button; it awaits the parent's OnSave handler before clearing the busy
    /// flag.
    /// </summary>
    private async Task SaveAsync()
    {
        // Drops a click that arrives while an earlier save is still awaiting OnSave.
        if (_saving)
        {
            return;
        }
        _saving = true;
        try
        {
            // List rows are written back in their current order; an empty list produces an empty
            // list in the content, never null.
            var content = new GeneralContent
            {
                CompanyName = _companyName,
                Description = _description,
                ShortDescription = _shortDescription,
                LogoImage = _logoImage,
                BannerImage = _bannerImage,
                DescriptionImage = _descriptionImage,
                ShortDescriptionImage = _shortDescriptionImage,
                Slogans = _slogans.Select(s => new SloganContent(s.Text, s.Image)).ToList(),
                Offers = _offers.Select(o => o.Value).ToList(),
                SocialLinks = _socialLinks.Select(l => new SocialLinkContent(l.Platform, l.Url)).ToList(),
                Video = _video,
                GalleryImages = _galleryImages
            };

            // Uses the same shared options as the Deserialize call in MapFromBlock, so saved JSON
            // reads back through the same settings.
            var payload = JsonSerializer.SerializeToElement(content, SiteBlockContentJson.Options);
            await OnSave.InvokeAsync(new UpdateBlockRequest(payload, _isEnabled));
        }
        finally
        {
            // Runs even if the OnSave handler throws, so the button cannot stay disabled after a
            // failed save.
            _saving = false;
        }
    }

    /// <summary>
    /// Mutable row models bound by the row templates; they exist only while editing and are
    /// converted to the content records on save.
    /// </summary>
    private sealed class SloganEdit
    {
        public string Text { get; set; } = "";
        public Guid Image { get; set; }
    }

    private sealed class TextEdit
    {
        public string Value { get; set; } = "";
    }

    private sealed class SocialLinkEdit
    {
        public string Platform { get; set; } = "";
        public string Url { get; set; } = "";
    }
}
