/*
 * Edits the content of one legal-text block and hands an update request back to the parent. When
 * the parent passes a block with a new Id, OnParametersSet copies its JSON content and enabled
 * flag into private fields, and the MudBlazor inputs write user edits straight back into those
 * fields. Pressing Save checks that the heading prefix is not blank, serializes the three text
 * fields with the shared content options and raises OnSave with that JSON and the enabled flag.
 * The parent does the saving; this component only holds the unsaved draft.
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
/// Typed form for a “legal_text” block: editable heading prefix,
/// highlighted heading span, body paragraph, and enabled toggle.
/// </summary>
public class LegalTextBlockForm : ComponentBase
{
    /// <summary>
    /// Draft values bound to the inputs. They start empty and are overwritten only when a block
    /// with a different Id arrives, so parent re-renders that pass the same block keep unsaved
    /// edits.
    /// </summary>
    private string _headingPrefix = "";
    private string _headingHighlight = "";
    private string _body = "";
    private bool _isEnabled;
    /// <summary>
    /// True while OnSave is awaited. It disables the Save button, swaps the button's caption to
    /// Loading and makes repeated clicks return early.
    /// </summary>
    private bool _saving;
    /// <summary>
    /// Set by a save attempt with a blank heading prefix and shown as the alert above the fields. A
    /// valid save or loading another block clears it.
    /// </summary>
    private bool _hasValidationError;

    [Inject] private IStringLocalizer<SiteEditor> L { get; set; } = default!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Parameter] public EditorBlockDto? Block { get; set; }
    [Parameter] public Guid WebsiteId { get; set; }
    [Parameter] public EventCallback<UpdateBlockRequest> OnSave { get; set; }
    /// <summary>
    /// Id of the block whose values are currently in the draft fields, compared in OnParametersSet
    /// to decide whether to reload.
    /// </summary>
    private Guid _loadedBlockId = Guid.Empty;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "Class", "pa-5");
        builder.AddComponentParameter(2, "Elevation", 2);
        builder.AddComponentParameter(3, "Style", "border-radius:16px;");
        builder.AddComponentParameter(4, "data-testid", "legaltext-block-form");
        builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(content =>
        {
            // The alert renders only while _hasValidationError is true, so it appears after a
            // rejected save rather than while the user types.
            if (_hasValidationError)
            {
                content.OpenComponent<MudAlert>(6);
                content.AddComponentParameter(7, "Severity", Severity.Error);
                content.AddComponentParameter(8, "Class", "mb-3");
                content.AddComponentParameter(9, "data-testid", "legaltext-validation-error");
                content.AddComponentParameter(10, "ChildContent", (RenderFragment)(alert =>
                {
                    alert.AddContent(11, L["LegalHeadingRequired"].Value);
                }));
                content.CloseComponent();
            }

            content.OpenComponent<MudTextField<string>>(12);
            content.AddComponentParameter(13, "Label", L["LegalHeadingPrefix"].Value);
            content.AddComponentParameter(14, "Required", true);
            // SaveAsync does its own blank check on the prefix, and only that check decides
            // whether OnSave is raised.
            content.AddComponentParameter(15, "RequiredError", L["LegalHeadingRequired"].Value);
            content.AddComponentParameter(16, "MaxLength", 200);
            content.AddComponentParameter(17, "Variant", Variant.Outlined);
            content.AddComponentParameter(18, "Class", "mb-3");
            content.AddComponentParameter(19, "data-testid", "legaltext-heading-prefix");
            content.AddComponentParameter(20, "Value", _headingPrefix);
            content.AddComponentParameter(21, "ValueChanged",
                EventCallback.Factory.Create<string>(this, value => { _headingPrefix = value; }));
            content.CloseComponent();

            content.OpenComponent<MudTextField<string>>(23);
            content.AddComponentParameter(24, "Label", L["LegalHeadingHighlight"].Value);
            content.AddComponentParameter(25, "MaxLength", 200);
            content.AddComponentParameter(26, "Variant", Variant.Outlined);
            content.AddComponentParameter(27, "Class", "mb-3");
            content.AddComponentParameter(28, "data-testid", "legaltext-heading-highlight");
            content.AddComponentParameter(29, "Value", _headingHighlight);
            content.AddComponentParameter(30, "ValueChanged",
                EventCallback.Factory.Create<string>(this, value => { _headingHighlight = value; }));
            content.CloseComponent();

            content.OpenComponent<MudTextField<string>>(32);
            content.AddComponentParameter(33, "Label", L["LegalBody"].Value);
            content.AddComponentParameter(34, "Lines", 12);
            content.AddComponentParameter(35, "MaxLength", 20000);
            content.AddComponentParameter(36, "Variant", Variant.Outlined);
            content.AddComponentParameter(37, "Class", "mb-4");
            content.AddComponentParameter(38, "data-testid", "legaltext-body");
            content.AddComponentParameter(39, "Value", _body);
            content.AddComponentParameter(40, "ValueChanged",
                EventCallback.Factory.Create<string>(this, value => { _body = value; }));
            content.CloseComponent();

            content.OpenComponent<MudDivider>(42);
            content.AddComponentParameter(43, "Class", "mb-4");
            content.CloseComponent();

            content.OpenComponent<MudCheckBox<bool>>(45);
            content.AddComponentParameter(46, "Label", L["IsEnabled"].Value);
            content.AddComponentParameter(47, "Color", Color.Primary);
            content.AddComponentParameter(48, "Class", "mb-4");
            content.AddComponentParameter(49, "Value", _isEnabled);
            content.AddComponentParameter(50, "ValueChanged",
                EventCallback.Factory.Create<bool>(this, value => { _isEnabled = value; }));
            content.CloseComponent();

            content.OpenComponent<MudButton>(52);
            content.AddComponentParameter(53, "Color", Color.Primary);
            content.AddComponentParameter(54, "Variant", Variant.Filled);
            content.AddComponentParameter(55, "StartIcon", Icons.Material.Filled.Save);
            content.AddComponentParameter(56, "Disabled", _saving);
            content.AddComponentParameter(57, "data-testid", "legaltext-save");
            // SaveAsync returns a Task, so Blazor re-renders when it first awaits, which shows the
            // disabled button with its Loading caption, and again when it completes.
            content.AddComponentParameter(58, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
            content.AddComponentParameter(59, "ChildContent", (RenderFragment)(button =>
            {
                button.AddContent(60, _saving ? CL["Loading"].Value : CL["Save"].Value);
            }));
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override void OnParametersSet()
    {
        // A null Block leaves the current draft untouched, and a repeat of the loaded Id is
        // ignored, so parameter updates from the parent do not wipe edits.
        if (Block is not null && Block.Id != _loadedBlockId)
        {
            _loadedBlockId = Block.Id;
            MapFromBlock();
        }
    }

    private void MapFromBlock()
    {
        // A missing Content yields null raw text. If deserialization gives no object, the form
        // falls back to three empty strings instead of failing.
        var c = SiteBlockContentJson.Deserialize<LegalTextContent>(Block!.Content?.GetRawText())
                ?? new LegalTextContent("", "", "");
        _headingPrefix = c.HeadingPrefix;
        _headingHighlight = c.HeadingHighlight;
        _body = c.Body;
        _isEnabled = Block.IsEnabled;
        // A freshly loaded block starts without the error alert left over from the previous one.
        _hasValidationError = false;
    }

    private async Task SaveAsync()
    {
        if (_saving) return;
        // Whitespace-only input such as "   " counts as blank and sets the alert flag. The
        // highlight and body may be empty.
        if (string.IsNullOrWhiteSpace(_headingPrefix))
        {
            _hasValidationError = true;
            return;
        }
        _hasValidationError = false;
        // _saving is set only after validation passes, and the finally block resets it even if
        // OnSave throws, so the button cannot stay disabled.
        _saving = true;
        try
        {
            // The content is rebuilt from the current draft values and serialized with
            // SiteBlockContentJson.Options into a JsonElement that becomes the request payload.
            var json = JsonSerializer.SerializeToElement(
                new LegalTextContent(_headingPrefix, _headingHighlight, _body),
                SiteBlockContentJson.Options);
            await OnSave.InvokeAsync(new UpdateBlockRequest(json, _isEnabled));
        }
        finally { _saving = false; }
    }
}
