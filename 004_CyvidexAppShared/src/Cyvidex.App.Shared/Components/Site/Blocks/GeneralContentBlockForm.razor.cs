/*
 * Renders an edit form for one block of general site content, shows only the inputs that belong to
 * the chosen field set, and returns the edited content to the parent as a JSON element.
 * OnParametersSet loads the block's JSON into private fields and editable lists, once per block
 * id. The render helpers bind each input to one of those fields through a ValueChanged callback.
 * SaveAsync writes only the active field set's values onto the loaded record and raises OnSave.
 * Properties outside that set keep the values the block was loaded with.
 */
using Microsoft.Extensions.Localization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System.Text.Json;
using Cyvidex.App.Shared.Resources.Components.Site;
using Cyvidex.App.Shared.Resources;
using Cyvidex.Sites.Content;

namespace Cyvidex.App.Shared.Components.Site;

/// <summary>
/// A hand-written render tree, with no Razor markup, so every frame carries an explicit sequence
/// number that stays constant for its call site.
/// </summary>
public class GeneralContentBlockForm : ComponentBase
{
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<SiteEditor> L { get; set; } = default!;

    [Parameter, EditorRequired] public EditorBlockDto Block { get; set; } = default!;
    [Parameter] public Guid WebsiteId { get; set; }
    /// <summary>
    /// Chooses which inputs render and which properties SaveAsync replaces. Any value not matched
    /// falls to the generic test id and saves the loaded content unchanged.
    /// </summary>
    [Parameter, EditorRequired] public GeneralContentFieldSet FieldSet { get; set; }
    [Parameter] public EventCallback<UpdateBlockRequest> OnSave { get; set; }

    private string _companyName = "";
    private string _description = "";
    private Guid _descriptionImage;
    private string _shortDescription = "";
    private Guid _shortDescriptionImage;
    private string _videoUrl = "";
    private string _videoTitle = "";
    private Guid _bannerImage;
    /// <summary>
    /// These lists are readonly and are refilled in place by MapFromBlock, so the same list
    /// instance reaches RepeatableList and SaveAsync on every render.
    /// </summary>
    private readonly List<SloganEdit> _slogans = [];
    private readonly List<GalleryImageEdit> _galleryImageEdits = [];
    private readonly List<TextEdit> _reasonOffers = [];
    private bool _isEnabled;
    /// <summary>
    /// Set for the length of a save. It disables the button and makes a second click return early.
    /// </summary>
    private bool _saving;
    /// <summary>
    /// The id of the block last mapped into the fields, compared in OnParametersSet to decide
    /// whether to reload.
    /// </summary>
    private Guid _loadedBlockId;
    /// <summary>
    /// Serves as the base record for the with-expressions in SaveAsync, so properties this form
    /// does not show are written back as they were loaded.
    /// </summary>
    private GeneralContent _loadedContent = new();

    /// <summary>
    /// Gives each field set its own test id. For example, Video yields "video-block-form", and
    /// SaveTestId then yields "video-block-form-save".
    /// </summary>
    private string FormTestId => FieldSet switch
 {
 GeneralContentFieldSet.About => "about-block-form",
 GeneralContentFieldSet.AboutIntro => "aboutintro-block-form",
 GeneralContentFieldSet.Video => "video-block-form",
 GeneralContentFieldSet.Gallery => "gallery-block-form",
 GeneralContentFieldSet.Reasons => "reasons-block-form",
 _ => "general-content-block-form"
 };
    private string SaveTestId => $"{FormTestId}-save";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "Class", "pa-5");
        builder.AddComponentParameter(2, "Elevation", 2);
        builder.AddComponentParameter(3, "Style", "border-radius:16px;");
        builder.AddComponentParameter(4, "data-testid", FormTestId);
        // The form body is passed as the paper's child content, so it renders inside the paper and
        // reads the current field values on each render.
        builder.AddComponentParameter(5, "ChildContent", (RenderFragment)BuildFormContent);
        builder.CloseComponent();
    }

    private void BuildFormContent(RenderTreeBuilder builder)
    {
        // Company name appears for About and AboutIntro. Gallery renders its own copy at sequence
        // 50, and all of them bind the same _companyName.
        if (FieldSet is GeneralContentFieldSet.About or GeneralContentFieldSet.AboutIntro)
        {
            AddTextField(builder, 10, L["CompanyName"], _companyName, v => _companyName = v,
                "mb-3", "general-content-company-name", maxLength: 200);
        }

        if (FieldSet == GeneralContentFieldSet.About)
        {
            AddTextField(builder, 20, L["ShortDescription"], _shortDescription, v => _shortDescription = v,
                "mb-3", "general-content-short-description", maxLength: 2000, lines: 4);
            AddImageSection(builder, 21, L["ShortDescriptionImage"], _shortDescriptionImage, v => _shortDescriptionImage = v);
        }

        if (FieldSet == GeneralContentFieldSet.AboutIntro)
        {
            AddTextField(builder, 30, CL["Description"], _description, v => _description = v,
                "mb-3", "general-content-description", maxLength: 4000, lines: 6);
            AddImageSection(builder, 31, L["DescriptionImage"], _descriptionImage, v => _descriptionImage = v);
        }

        if (FieldSet == GeneralContentFieldSet.Video)
        {
            AddTextField(builder, 40, L["VideoUrl"], _videoUrl, v => _videoUrl = v,
                "mb-3", "general-content-video-url", maxLength: 1000);
            AddTextField(builder, 41, L["VideoTitle"], _videoTitle, v => _videoTitle = v,
                "mb-4", "general-content-video-title", maxLength: 200);
        }

        if (FieldSet == GeneralContentFieldSet.Gallery)
        {
            AddTextField(builder, 50, L["CompanyName"], _companyName, v => _companyName = v,
                "mb-3", "general-content-company-name", maxLength: 200);
            AddImageSection(builder, 51, L["BannerImage"], _bannerImage, v => _bannerImage = v);

            AddSectionLabel(builder, 52, L["Slogans"]);
            // Each slogan row is a grid. The text takes 7 of 12 columns and the image picker 5 of
            // 12 from the sm breakpoint up, and both take the full width on xs. Sequence numbers
            // restart inside each nested fragment, because each fragment builds its own frames.
            AddRepeatableList(builder, 53, _slogans, () => new SloganEdit(), L["AddSlogan"],
                slogan => sloganBuilder =>
                {
                    sloganBuilder.OpenComponent<MudGrid>(0);
                    sloganBuilder.AddComponentParameter(1, "Spacing", 2);
                    sloganBuilder.AddComponentParameter(2, "ChildContent", (RenderFragment)(gridBuilder =>
                    {
                        gridBuilder.OpenComponent<MudItem>(3);
                        gridBuilder.AddComponentParameter(4, "xs", 12);
                        gridBuilder.AddComponentParameter(5, "sm", 7);
                        gridBuilder.AddComponentParameter(6, "ChildContent", (RenderFragment)(itemBuilder =>
                            AddTextField(itemBuilder, 7, L["SloganText"], slogan.Text, v => slogan.Text = v)));
                        gridBuilder.CloseComponent();

                        gridBuilder.OpenComponent<MudItem>(8);
                        gridBuilder.AddComponentParameter(9, "xs", 12);
                        gridBuilder.AddComponentParameter(10, "sm", 5);
                        gridBuilder.AddComponentParameter(11, "ChildContent", (RenderFragment)(itemBuilder =>
                            AddMediaField(itemBuilder, 12, L["SloganImage"], slogan.Image, v => slogan.Image = v)));
                        gridBuilder.CloseComponent();
                    }));
                    sloganBuilder.CloseComponent();
                });

            builder.OpenComponent<MudDivider>(54);
            builder.AddComponentParameter(55, "Class", "my-4");
            builder.CloseComponent();

            AddSectionLabel(builder, 56, L["GalleryImages"]);
            // Each gallery row is a single media picker. Rows left without an image are dropped in
            // SaveAsync.
            AddRepeatableList(builder, 57, _galleryImageEdits, () => new GalleryImageEdit(), L["AddGalleryImage"],
                image => imageBuilder =>
                    AddMediaField(imageBuilder, 0, L["GalleryImages"], image.Image, v => image.Image = v));
        }

        if (FieldSet == GeneralContentFieldSet.Reasons)
        {
            AddSectionLabel(builder, 60, L["Offers"]);
            // Offers are plain strings, wrapped in TextEdit so that each row has a mutable object
            // to bind to.
            AddRepeatableList(builder, 61, _reasonOffers, () => new TextEdit(), L["AddOffer"],
                offer => offerBuilder =>
                    AddTextField(offerBuilder, 0, L["Offer"], offer.Value, v => offer.Value = v));
        }

        // The divider, the enabled checkbox and the save button render for every field set.
        builder.OpenComponent<MudDivider>(70);
        builder.AddComponentParameter(71, "Class", "mb-4");
        builder.CloseComponent();

        builder.OpenComponent<MudCheckBox<bool>>(72);
        builder.AddComponentParameter(73, "Label", (string)L["IsEnabled"]);
        builder.AddComponentParameter(74, "Color", Color.Primary);
        builder.AddComponentParameter(75, "Class", "mb-4");
        builder.AddComponentParameter(76, "Value", _isEnabled);
        // A callback created with this component as receiver re-renders the form after the field
        // is set.
        builder.AddComponentParameter(77, "ValueChanged", EventCallback.Factory.Create<bool>(this, v => _isEnabled = v));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(78);
        builder.AddComponentParameter(79, "Color", Color.Primary);
        builder.AddComponentParameter(80, "Variant", Variant.Filled);
        builder.AddComponentParameter(81, "StartIcon", Icons.Material.Filled.Save);
        builder.AddComponentParameter(82, "Disabled", _saving);
        builder.AddComponentParameter(83, "data-testid", SaveTestId);
        // The click handler wraps SaveAsync as a Func<Task>, so the event callback awaits the
        // whole save.
        builder.AddComponentParameter(84, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(SaveAsync)));
        builder.AddComponentParameter(85, "ChildContent", (RenderFragment)(textBuilder =>
            textBuilder.AddContent(86, _saving ? CL["Loading"].Value : CL["Save"].Value)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Emits one outlined text field. Lines, MaxLength, Class and data-testid are added only when
    /// supplied, so the component's defaults apply otherwise.
    /// </summary>
    private void AddTextField(RenderTreeBuilder builder, int sequence, string label, string value, Action<string> setValue,
        string? cssClass = null, string? testId = null, int? maxLength = null, int? lines = null)
    {
        // The region scopes the inner sequence numbers 0–8. Several text fields can then share
        // them without clashing with the caller's numbering.
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudTextField<string>>(0);
        builder.AddComponentParameter(1, "Label", label);
        if (lines.HasValue)
            builder.AddComponentParameter(2, "Lines", lines.Value);
        if (maxLength.HasValue)
            builder.AddComponentParameter(3, "MaxLength", maxLength.Value);
        builder.AddComponentParameter(4, "Variant", Variant.Outlined);
        if (cssClass != null)
            builder.AddComponentParameter(5, "Class", cssClass);
        if (testId != null)
            builder.AddComponentParameter(6, "data-testid", testId);
        builder.AddComponentParameter(7, "Value", value);
        builder.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private static void AddSectionLabel(RenderTreeBuilder builder, int sequence, string text)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudText>(0);
        builder.AddComponentParameter(1, "Typo", Typo.subtitle1);
        builder.AddComponentParameter(2, "Class", "mb-2");
        builder.AddComponentParameter(3, "Style", "font-weight:600");
        builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(5, text)));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Puts a subtitle label above a media picker wrapped in a spaced div. The same label text is
    /// used for the heading and for the picker.
    /// </summary>
    private void AddImageSection(RenderTreeBuilder builder, int sequence, string label, Guid value, Action<Guid> setValue)
    {
        builder.OpenRegion(sequence);
        AddSectionLabel(builder, 0, label);
        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "mb-4");
        AddMediaField(builder, 3, label, value, setValue);
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Each media picker gets WebsiteId along with its value, and reports a newly chosen Guid
    /// through setValue.
    /// </summary>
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

    /// <summary>
    /// Generic over the row type. The caller passes its own list, the factory for new rows, and the
    /// template that renders each row.
    /// </summary>
    private static void AddRepeatableList<TItem>(RenderTreeBuilder builder, int sequence, List<TItem> items,
        Func<TItem> newItem, string addLabel, RenderFragment<TItem> itemContent)
        where TItem : class, new()
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<RepeatableList<TItem>>(0);
        builder.AddComponentParameter(1, "Items", items);
        builder.AddComponentParameter(2, "NewItem", newItem);
        builder.AddComponentParameter(3, "AddLabel", addLabel);
        builder.AddComponentParameter(4, "ChildContent", itemContent);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    protected override void OnParametersSet()
    {
        // Parameters are set again on every parent re-render. Remapping only when the block id
        // changes keeps unsaved edits from being overwritten while the same block stays open. A
        // null block is ignored.
        if (Block == null || Block.Id == _loadedBlockId) return;
        _loadedBlockId = Block.Id;
        MapFromBlock();
    }

    private void MapFromBlock()
    {
        // A missing Content gives a null raw string. A null result from deserialization falls back
        // to an empty GeneralContent.
        string? raw = Block.Content?.GetRawText();
        _loadedContent = SiteBlockContentJson.Deserialize<GeneralContent>(raw) ?? new GeneralContent();
        _companyName = _loadedContent.CompanyName;
        _description = _loadedContent.Description;
        _descriptionImage = _loadedContent.DescriptionImage;
        _shortDescription = _loadedContent.ShortDescription;
        _shortDescriptionImage = _loadedContent.ShortDescriptionImage;
        // An absent Video maps to empty strings, so the text fields never receive null.
        _videoUrl = _loadedContent.Video?.Url ?? "";
        _videoTitle = _loadedContent.Video?.Title ?? "";
        _bannerImage = _loadedContent.BannerImage;
        // IsEnabled comes from the block itself, not from the content JSON.
        _isEnabled = Block.IsEnabled;
        // Each list is cleared before it is refilled, so opening another block replaces the rows
        // instead of appending to them.
        _slogans.Clear();
        // Slogans are copied into mutable edit objects, and SaveAsync builds new records from
        // them, so the loaded record is never edited in place.
        foreach (var s in _loadedContent.Slogans)
            _slogans.Add(new SloganEdit { Text = s.Text, Image = s.Image });
        _galleryImageEdits.Clear();
        foreach (var g in _loadedContent.GalleryImages)
            _galleryImageEdits.Add(new GalleryImageEdit { Image = g });
        _reasonOffers.Clear();
        foreach (var o in _loadedContent.Offers)
            _reasonOffers.Add(new TextEdit { Value = o });
    }

    private async Task SaveAsync()
    {
        // Returns early when a save is already running.
        if (_saving) return;
        _saving = true;
        try
        {
            // Each case copies _loadedContent and replaces only its own properties. For example,
            // About replaces CompanyName, ShortDescription and ShortDescriptionImage, while
            // Description, Video, Slogans and the other properties keep their loaded values.
            GeneralContent content = FieldSet switch
            {
                GeneralContentFieldSet.About => _loadedContent with
                {
                    CompanyName = _companyName,
                    ShortDescription = _shortDescription,
                    ShortDescriptionImage = _shortDescriptionImage
                },
                GeneralContentFieldSet.AboutIntro => _loadedContent with
                {
                    CompanyName = _companyName,
                    Description = _description,
                    DescriptionImage = _descriptionImage
                },
                GeneralContentFieldSet.Video => _loadedContent with
                {
                    Video = string.IsNullOrWhiteSpace(_videoUrl) && string.IsNullOrWhiteSpace(_videoTitle)
                        ? null
                        : new VideoLinkContent(_videoUrl, _videoTitle)
                },
                GeneralContentFieldSet.Gallery => _loadedContent with
                {
                    CompanyName = _companyName,
                    BannerImage = _bannerImage,
                    Slogans = _slogans.Select(s => new SloganContent(s.Text, s.Image)).ToList(),
                    GalleryImages = _galleryImageEdits.Select(g => g.Image).Where(g => g != Guid.Empty).ToList()
                },
                GeneralContentFieldSet.Reasons => _loadedContent with
                {
                    Offers = _reasonOffers.Select(o => o.Value).ToList()
                },
                _ => _loadedContent
            };

            // Serializes with the same shared options that MapFromBlock's deserializer uses.
            JsonElement element = JsonSerializer.SerializeToElement(content, SiteBlockContentJson.Options);
            // The enabled flag travels beside the content in the request. The handler is awaited,
            // so _saving stays true until the parent finishes.
            await OnSave.InvokeAsync(new UpdateBlockRequest(element, _isEnabled));
        }
        finally
        {
            // Runs even when OnSave throws, so the button never stays disabled.
            _saving = false;
        }
    }

    /// <summary>
    /// A mutable row that the slogan inputs write into. SaveAsync turns it into a SloganContent.
    /// </summary>
    private sealed class SloganEdit
    {
        public string Text { get; set; } = "";
        public Guid Image { get; set; }
    }

    /// <summary>
    /// Wraps one gallery Guid so that each picker row has an object to write into.
    /// </summary>
    private sealed class GalleryImageEdit
    {
        public Guid Image { get; set; }
    }

    private sealed class TextEdit
    {
        public string Value { get; set; } = "";
    }
}
