/*
 * Builds a Blazor editing form for a testimonials block, where each testimonial has a name,
 * position, quote and image. The render tree is built by hand in code. When a new block arrives,
 * OnParametersSet loads its JSON content into a private list of mutable TestimonialEdit rows.
 * Field callbacks write user edits straight into those rows. SaveAsync turns the rows back into
 * TestimonialContent records and passes the JSON, together with the enabled flag, to the parent
 * through OnSave. The _saving flag stops a second save from starting and drives the button's
 * disabled state and label.
 */
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Resources.Components.Site;
using Cyvidex.Sites.Content;

namespace Cyvidex.App.Shared.Components.Site;

public class TestimonialsBlockForm : ComponentBase
{
    [Parameter] public EditorBlockDto? Block { get; set; }
    [Parameter] public Guid WebsiteId { get; set; }
    /// <summary>
    /// Receives the serialized testimonials and the enabled flag; this component does not persist
    /// anything itself.
    /// </summary>
    [Parameter] public EventCallback<UpdateBlockRequest> OnSave { get; set; }

    [Inject] private IStringLocalizer<Common> CL { get; set; } = null!;
    [Inject] private IStringLocalizer<SiteEditor> L { get; set; } = null!;

    private bool _isEnabled;
    /// <summary>
    /// The field is readonly and this same instance is handed to RepeatableList as Items, so a
    /// reload clears and refills it rather than replacing it.
    /// </summary>
    private readonly List<TestimonialEdit> _testimonials = [];
    /// <summary>
    /// Set only for the duration of SaveAsync; it disables the save button and switches its label
    /// to the loading text.
    /// </summary>
    private bool _saving;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "Class", "pa-5");
        builder.AddComponentParameter(2, "Elevation", 2);
        builder.AddComponentParameter(3, "Style", "border-radius:16px;");
        builder.AddComponentParameter(4, "data-testid", "testimonials-block-form");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)BuildFormContent);
        builder.CloseComponent();
    }

    /// <summary>
    /// Sequence numbers restart inside each nested RenderFragment lambda because every lambda gets
    /// its own builder frame.
    /// </summary>
    private void BuildFormContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(0);
        builder.AddComponentParameter(1, "Typo", Typo.subtitle1);
        builder.AddComponentParameter(2, "Class", "mb-2");
        builder.AddComponentParameter(3, "Style", "font-weight:600");
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(b => b.AddContent(5, L["Testimonials"].Value)));
        builder.CloseComponent();

        // The template closes over each row object, so field callbacks change that exact
        // TestimonialEdit in the list.
        RenderFragment<TestimonialEdit> itemTemplate = testimonial => b => BuildTestimonialFields(b, testimonial);

        builder.OpenComponent<RepeatableList<TestimonialEdit>>(6);
        builder.AddComponentParameter(7, "Items", _testimonials);
        // Supplies a blank row with empty strings, so text fields never bind to null.
        builder.AddComponentParameter(8, "NewItem", new Func<TestimonialEdit>(() => new TestimonialEdit()));
        builder.AddComponentParameter(9, "AddLabel", L["AddTestimonial"].Value);
        builder.AddAttribute(10, "ChildContent", itemTemplate);
        builder.CloseComponent();

        builder.OpenComponent<MudDivider>(11);
        builder.AddComponentParameter(12, "Class", "my-4");
        builder.CloseComponent();

        builder.OpenComponent<MudCheckBox<bool>>(13);
        builder.AddComponentParameter(14, "Label", L["IsEnabled"].Value);
        builder.AddComponentParameter(15, "Color", Color.Primary);
        builder.AddComponentParameter(16, "Class", "mb-4");
        builder.AddComponentParameter(17, "Value", _isEnabled);
        // Creating the callback with this as the receiver makes the component re-render after the
        // checkbox changes.
        builder.AddComponentParameter(18, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => _isEnabled = value));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(19);
        builder.AddComponentParameter(20, "Color", Color.Primary);
        builder.AddComponentParameter(21, "Variant", Variant.Filled);
        builder.AddComponentParameter(22, "StartIcon", Icons.Material.Filled.Save);
        builder.AddComponentParameter(23, "Disabled", _saving);
        builder.AddComponentParameter(24, "data-testid", "testimonials-save");
        builder.AddComponentParameter(25, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
        builder.AddAttribute(26, "ChildContent", (RenderFragment)(b => b.AddContent(27, _saving ? CL["Loading"].Value : CL["Save"].Value)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Each ValueChanged lambda assigns to the captured row; nothing is copied back into Block
    /// until a save.
    /// </summary>
    private void BuildTestimonialFields(RenderTreeBuilder builder, TestimonialEdit testimonial)
    {
        builder.OpenComponent<MudGrid>(0);
        builder.AddComponentParameter(1, "Spacing", 2);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(grid =>
        {
            grid.OpenComponent<MudItem>(3);
            grid.AddComponentParameter(4, "xs", 12);
            grid.AddComponentParameter(5, "sm", 6);
            grid.AddAttribute(6, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudTextField<string>>(7);
                item.AddComponentParameter(8, "Label", CL["Name"].Value);
                item.AddComponentParameter(9, "Variant", Variant.Outlined);
                item.AddComponentParameter(10, "Value", testimonial.Name);
                item.AddComponentParameter(11, "ValueChanged", EventCallback.Factory.Create<string>(this, value => testimonial.Name = value));
                item.CloseComponent();
            }));
            grid.CloseComponent();

            grid.OpenComponent<MudItem>(12);
            grid.AddComponentParameter(13, "xs", 12);
            grid.AddComponentParameter(14, "sm", 6);
            grid.AddAttribute(15, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudTextField<string>>(16);
                item.AddComponentParameter(17, "Label", L["Position"].Value);
                item.AddComponentParameter(18, "Variant", Variant.Outlined);
                item.AddComponentParameter(19, "Value", testimonial.Position);
                item.AddComponentParameter(20, "ValueChanged", EventCallback.Factory.Create<string>(this, value => testimonial.Position = value));
                item.CloseComponent();
            }));
            grid.CloseComponent();

            grid.OpenComponent<MudItem>(21);
            grid.AddComponentParameter(22, "xs", 12);
            grid.AddAttribute(23, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudTextField<string>>(24);
                item.AddComponentParameter(25, "Label", L["TestimonialQuote"].Value);
                item.AddComponentParameter(26, "Lines", 3);
                item.AddComponentParameter(27, "Variant", Variant.Outlined);
                item.AddComponentParameter(28, "Value", testimonial.Quote);
                item.AddComponentParameter(29, "ValueChanged", EventCallback.Factory.Create<string>(this, value => testimonial.Quote = value));
                item.CloseComponent();
            }));
            grid.CloseComponent();

            grid.OpenComponent<MudItem>(30);
            grid.AddComponentParameter(31, "xs", 12);
            grid.AddAttribute(32, "ChildContent", (RenderFragment)(item =>
            {
                // WebsiteId is forwarded so the media picker works against this site, and the
                // chosen Guid is stored in Image.
                item.OpenComponent<MediaField>(33);
                item.AddComponentParameter(34, "WebsiteId", WebsiteId);
                item.AddComponentParameter(35, "Label", L["TestimonialPhoto"].Value);
                item.AddComponentParameter(36, "Value", testimonial.Image);
                item.AddComponentParameter(37, "ValueChanged", EventCallback.Factory.Create<Guid>(this, value => testimonial.Image = value));
                item.CloseComponent();
            }));
            grid.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Loads only when the block Id differs from the last one loaded. Re-renders from the parent
    /// with the same block therefore keep unsaved edits, while switching to another block discards
    /// them.
    /// </summary>
    protected override void OnParametersSet()
    {
        if (Block is null || Block.Id == _loadedBlockId) return;
        _loadedBlockId = Block.Id;
        MapFromBlock();
    }

    /// <summary>
    /// Records which block's content currently fills _testimonials and _isEnabled.
    /// </summary>
    private Guid _loadedBlockId;

    /// <summary>
    /// Called only after the null check in OnParametersSet, which is why the null-forgiving Block!
    /// is used here.
    /// </summary>
    private void MapFromBlock()
    {
        // A missing Content passes null raw text, and a null deserialization result becomes an
        // empty list, so the form then opens with no rows.
        var content = SiteBlockContentJson.Deserialize<List<TestimonialContent>>(Block!.Content?.GetRawText()) ?? [];
        _isEnabled = Block.IsEnabled;
        // Clears the rows before refilling them, so rows from a previously loaded block never mix
        // with the new ones.
        _testimonials.Clear();
        foreach (var t in content)
        {
            _testimonials.Add(new TestimonialEdit
            {
                Name = t.Name,
                Position = t.Position,
                Quote = t.Quote,
                Image = t.Image,
            });
        }
    }

    /// <summary>
    /// Snapshots the rows in display order into immutable TestimonialContent records and serializes
    /// them with the shared site content options.
    /// </summary>
    private async Task SaveAsync()
    {
        // A second click during an awaited save, such as a double-click, returns here without
        // sending a duplicate request.
        if (_saving) return;
        _saving = true;
        try
        {
            var contentList = _testimonials
                .Select(t => new TestimonialContent(t.Name, t.Position, t.Quote, t.Image))
                .ToList();
            // Uses SiteBlockContentJson.Options so the JSON written here has the shape that
            // MapFromBlock later deserializes.
            var json = JsonSerializer.SerializeToElement(contentList, SiteBlockContentJson.Options);
            // The enabled flag travels with the content in the same request, so both are saved
            // together.
            await OnSave.InvokeAsync(new UpdateBlockRequest(json, _isEnabled));
        }
        finally
        {
            // Runs even if the parent's handler throws, so the button is not left disabled.
            _saving = false;
        }
    }

    /// <summary>
    /// A mutable mirror of TestimonialContent that input bindings can assign to field by field. It
    /// is converted to the record only on save.
    /// </summary>
    private sealed class TestimonialEdit
    {
        /// <summary>
        /// The empty defaults give newly added rows blank strings rather than null.
        /// </summary>
        public string Name { get; set; } = "";
        public string Position { get; set; } = "";
        public string Quote { get; set; } = "";
        public Guid Image { get; set; }
    }
}
