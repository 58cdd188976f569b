/*
 * An editable form for a page's title, meta description and enabled flag, which returns the edited
 * values to its parent through OnSave as an UpdatePageRequest. The fields are copied from the Page
 * parameter only when a page with a different Id arrives, so unsaved edits survive parent
 * re-renders that pass the same page again. Each input writes directly into a private field
 * through its ValueChanged callback, and saving reads those fields. While the parent's save
 * callback runs, the button is disabled and shows the loading label.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Resources.Components.Site;
using Cyvidex.Sites.Content;

namespace Cyvidex.App.Shared.Components.Site;

public class PageMetaForm : ComponentBase
{
    private const string SaveIcon =
        "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M17 3H5c-1.11 0-2 .9-2 2v14c0 1.1.89 2 2 2h14c1.1 0 2-.9 2-2V7l-4-4zm-5 16c-1.66 0-3-1.34-3-3s1.34-3 3-3 3 1.34 3 3-1.34 3-3 3zm3-10H5V5h10v4z\"/>";

    [Parameter] public EditorPageDto? Page { get; set; }
    [Parameter] public EventCallback<UpdatePageRequest> OnSave { get; set; }

    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<SiteEditor> L { get; set; } = default!;

    private string _title = "";
    private string _metaDescription = "";
    private bool _isEnabled;
    private bool _saving;

    /// <summary>
    /// Id of the page last copied into the fields. OnParametersSet compares against it to tell a
    /// new page from the same page passed again.
    /// </summary>
    private Guid _loadedPageId;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "Class", "pa-5");
        builder.AddComponentParameter(2, "Elevation", 2);
        builder.AddComponentParameter(3, "Style", "border-radius:16px;");
        builder.AddComponentParameter(4, "data-testid", "page-meta-form");
        builder.AddComponentParameter(5, "ChildContent", (RenderFragment)BuildFormContent);
        builder.CloseComponent();
    }

    private void BuildFormContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTextField<string>>(0);
        builder.AddComponentParameter(1, "Label", L["PageTitle"].Value);
        builder.AddComponentParameter(2, "MaxLength", 200);
        builder.AddComponentParameter(3, "Variant", Variant.Outlined);
        builder.AddComponentParameter(4, "Class", "mb-3");
        builder.AddComponentParameter(5, "data-testid", "page-meta-title");
        builder.AddComponentParameter(6, "Value", _title);
        // Edits stay in the private fields; Page is not updated, so the parent sees them only
        // through OnSave.
        builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _title = value));
        builder.CloseComponent();

        builder.OpenComponent<MudTextField<string>>(8);
        builder.AddComponentParameter(9, "Label", L["MetaDescription"].Value);
        builder.AddComponentParameter(10, "Lines", 3);
        builder.AddComponentParameter(11, "MaxLength", 500);
        builder.AddComponentParameter(12, "Variant", Variant.Outlined);
        builder.AddComponentParameter(13, "Class", "mb-4");
        builder.AddComponentParameter(14, "Value", _metaDescription);
        builder.AddComponentParameter(15, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _metaDescription = value));
        builder.CloseComponent();

        builder.OpenComponent<MudDivider>(16);
        builder.AddComponentParameter(17, "Class", "mb-4");
        builder.CloseComponent();

        builder.OpenComponent<MudCheckBox<bool>>(18);
        builder.AddComponentParameter(19, "Label", L["PageEnabled"].Value);
        builder.AddComponentParameter(20, "Color", Color.Primary);
        builder.AddComponentParameter(21, "Class", "mb-4");
        builder.AddComponentParameter(22, "Value", _isEnabled);
        builder.AddComponentParameter(23, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => _isEnabled = value));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(24);
        builder.AddComponentParameter(25, "Color", Color.Primary);
        builder.AddComponentParameter(26, "Variant", Variant.Filled);
        builder.AddComponentParameter(27, "StartIcon", SaveIcon);
        builder.AddComponentParameter(28, "Disabled", _saving);
        builder.AddComponentParameter(29, "data-testid", "page-meta-save");
        builder.AddComponentParameter(30, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
        builder.AddComponentParameter(31, "ChildContent", (RenderFragment)(text =>
            text.AddContent(0, _saving ? CL["Loading"].Value : CL["Save"].Value)));
        builder.CloseComponent();
    }

    protected override void OnParametersSet()
    {
        // For example, if page A is shown and the parent re-renders with A again, the fields keep
        // the user's edits. Switching to page B overwrites them, which discards A's unsaved
        // changes. A null Page leaves the current fields untouched.
        if (Page is null || Page.Id == _loadedPageId) return;
        _loadedPageId = Page.Id;
        MapFromPage();
    }

    private void MapFromPage()
    {
        // A null title or description becomes an empty string, so the text fields and the saved
        // request never carry null.
        _title = Page!.Title ?? "";
        _metaDescription = Page!.MetaDescription ?? "";
        _isEnabled = Page!.IsEnabled;
    }

    private async Task SaveAsync()
    {
        // Ignores clicks while a save is still pending.
        if (_saving) return;

        _saving = true;
        try
        {
            // The request is built from the current field values. An exception from the parent's
            // callback propagates to the caller after the finally block runs.
            await OnSave.InvokeAsync(new UpdatePageRequest(_title, _metaDescription, _isEnabled));
        }
        finally
        {
            // Cleared even if the callback throws, so the button is enabled again. The fields are
            // not re-mapped afterwards unless the page Id changes.
            _saving = false;
        }
    }
}
