/*
 * Shows a MudBlazor dialog, built in code rather than markup, that loads the account's medication
 * categories from the API, lists them with optional colour swatches and per-row delete buttons,
 * and offers a form to add one more. Rendering reads only the component's fields: _loading picks
 * between a progress bar and the content, _categories feeds the list, and _newName, _newColor and
 * _busy drive the add form. OnInitializedAsync fetches the list once, and AddAsync and DeleteAsync
 * call ReloadAsync after a successful API call, so the list is re-fetched from the server rather
 * than patched locally. The Done button closes the dialog with an Ok result of true.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Dialogs;

/// <summary>
/// Manager for the account's medication categories. Lists existing categories
/// with inline colour swatches and delete buttons; the bottom block adds a new entry.
/// Editing an existing category's name/colour isn't supported here.
/// </summary>
public class MedicationCategoriesDialog : ComponentBase
{
    /// <summary>
    /// CL serves shared strings such as Done and ErrorOccurred, while L serves this dialog's own
    /// strings.
    /// </summary>
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<Resources.Components.Dialogs.MedicationCategoriesDialog> L { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Supplied by the enclosing MudBlazor dialog host and used by Close to dismiss the dialog.
    /// </summary>
    [CascadingParameter] private MudBlazor.IMudDialogInstance Dialog { get; set; } = default!;

    private List<MedicationCategoryDto> _categories = new();
    /// <summary>
    /// Starts true so the first render, before OnInitializedAsync's fetch finishes, shows the
    /// progress bar instead of the empty-list message.
    /// </summary>
    private bool _loading = true;
    /// <summary>
    /// True while an add request is in flight; it disables the add button so a second click can't
    /// send a duplicate create.
    /// </summary>
    private bool _busy;
    private string _newName = string.Empty;
    /// <summary>
    /// Null means no colour; the value goes into the create request as typed, with no format check
    /// here.
    /// </summary>
    private string? _newColor;

    /// <summary>
    /// Content and actions are passed as RenderFragment delegates, so MudDialog calls RenderContent
    /// and RenderActions whenever it renders those regions.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddComponentParameter(1, "Style", "min-width: 500px;");
        builder.AddAttribute(2, "DialogContent", (RenderFragment)RenderContent);
        builder.AddAttribute(3, "DialogActions", (RenderFragment)RenderActions);
        builder.CloseComponent();
    }

    private void RenderContent(RenderTreeBuilder builder)
    {
        // While loading, only the progress bar is emitted, and the return skips both the list and
        // the add form.
        if (_loading)
        {
            builder.OpenComponent<MudProgressLinear>(0);
            builder.AddComponentParameter(1, "Indeterminate", true);
            builder.AddComponentParameter(2, "Color", Color.Primary);
            builder.CloseComponent();
            return;
        }

        // Sequence numbers in this method are unique across both branches and the blocks below,
        // which lets Blazor's diff match components correctly when the view switches between the
        // empty message and the list.
        if (_categories.Count == 0)
        {
            builder.OpenComponent<MudText>(3);
            builder.AddComponentParameter(4, "Typo", Typo.body2);
            builder.AddComponentParameter(5, "Class", "mud-text-secondary mb-2");
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(b => b.AddContent(0, L["NoCategories"].Value)));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<MudList<MedicationCategoryDto>>(7);
            builder.AddComponentParameter(8, "Dense", true);
            builder.AddAttribute(9, "ChildContent", (RenderFragment)RenderCategories);
            builder.CloseComponent();
        }

        builder.OpenComponent<MudDivider>(10);
        builder.AddComponentParameter(11, "Class", "my-4");
        builder.CloseComponent();

        builder.OpenComponent<MudText>(12);
        builder.AddComponentParameter(13, "Typo", Typo.subtitle2);
        builder.AddComponentParameter(14, "Class", "mb-2");
        builder.AddAttribute(15, "ChildContent", (RenderFragment)(b => b.AddContent(0, L["AddNew"].Value)));
        builder.CloseComponent();

        builder.OpenComponent<MudGrid>(16);
        builder.AddComponentParameter(17, "Spacing", 2);
        builder.AddAttribute(18, "ChildContent", (RenderFragment)RenderNewCategoryFields);
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(19);
        builder.AddComponentParameter(20, "Color", Color.Primary);
        builder.AddComponentParameter(21, "Variant", Variant.Filled);
        builder.AddComponentParameter(22, "StartIcon", Icons.Material.Filled.Add);
        builder.AddComponentParameter(23, "Class", "mt-3");
        builder.AddComponentParameter(24, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddAsync));
        // Re-evaluated on every render; typing into the name field re-renders through its
        // ValueChanged callback, so the button enables once the name holds a non-whitespace
        // character.
        builder.AddComponentParameter(25, "Disabled", _busy || string.IsNullOrWhiteSpace(_newName));
        builder.AddAttribute(26, "ChildContent", (RenderFragment)(b => b.AddContent(0, L["AddNew"].Value)));
        builder.CloseComponent();
    }

    private void RenderCategories(RenderTreeBuilder builder)
    {
        // Each iteration's c is captured separately by the lambdas, so every row's delete button
        // targets that row's Id.
        foreach (var c in _categories)
        {
            builder.OpenComponent<MudListItem<MedicationCategoryDto>>(0);
            builder.AddComponentParameter(1, "Dense", true);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(b => RenderCategory(b, c)));
            builder.CloseComponent();
        }
    }

    private void RenderCategory(RenderTreeBuilder builder, MedicationCategoryDto c)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex align-center gap-2");
        // A category without a colour gets no swatch, and its name starts at the left edge of the
        // row.
        if (!string.IsNullOrEmpty(c.ColorHex))
        {
            builder.OpenElement(2, "div");
            // ColorHex is inserted into the inline style unchanged, so the string returned by the
            // API becomes the CSS background value.
            builder.AddAttribute(3, "style", "width: 14px; height: 14px; border-radius: 4px; background: " + c.ColorHex + ";");
            builder.CloseElement();
        }

        builder.OpenComponent<MudText>(4);
        builder.AddComponentParameter(5, "Typo", Typo.body2);
        builder.AddComponentParameter(6, "Class", "flex-grow-1");
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(b => b.AddContent(0, c.Name)));
        builder.CloseComponent();

        builder.OpenComponent<MudIconButton>(8);
        builder.AddComponentParameter(9, "Icon", Icons.Material.Filled.Delete);
        builder.AddComponentParameter(10, "Color", Color.Error);
        builder.AddComponentParameter(11, "Size", Size.Small);
        // Clicking deletes at once, with no confirmation step.
        builder.AddComponentParameter(12, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteAsync(c.Id)));
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void RenderNewCategoryFields(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudItem>(0);
        builder.AddComponentParameter(1, "xs", 8);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(b =>
        {
            b.OpenComponent<MudTextField<string>>(0);
            b.AddComponentParameter(1, "Label", L["Name"].Value);
            b.AddComponentParameter(2, "MaxLength", 64);
            b.AddComponentParameter(3, "Value", _newName);
            b.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _newName = value));
            b.CloseComponent();
        }));
        builder.CloseComponent();

        // Numbering continues from 3 because both items share this builder; each inner lambda
        // starts its own numbering at 0.
        builder.OpenComponent<MudItem>(3);
        builder.AddComponentParameter(4, "xs", 4);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(b =>
        {
            b.OpenComponent<MudTextField<string>>(0);
            b.AddComponentParameter(1, "Label", L["ColorHex"].Value);
            b.AddComponentParameter(2, "Placeholder", "#FF6B3FA0");
            // A limit of 9 fits a hash sign plus eight hex digits, the shape the placeholder
            // shows.
            b.AddComponentParameter(3, "MaxLength", 9);
            b.AddComponentParameter(4, "Value", _newColor);
            b.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _newColor = value));
            b.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderActions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(0);
        // Close reports true whether or not anything was added or deleted.
        builder.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(b => b.AddContent(0, CL["Done"].Value)));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        await ReloadAsync();
    }

    private async Task ReloadAsync()
    {
        // Set again so a reload after add or delete shows the progress bar in place of the list
        // until the fetch completes.
        _loading = true;
        var result = await Api.GetMedicationCategoriesAsync();
        // The whole list is replaced with the server's copy, in the order the API returns it.
        _categories = result.ToList();
        _loading = false;
    }

    private async Task AddAsync()
    {
        // Guards against a blank name even though the button is disabled for one.
        if (string.IsNullOrWhiteSpace(_newName)) return;
        _busy = true;
        try
        {
            // Places the new category after the highest existing Order: with no categories it gets
            // 1, and with orders 1, 2 and 5 it gets 6.
            var nextOrder = _categories.Count == 0 ? 1 : _categories.Max(c => c.Order) + 1;
            var result = await Api.CreateMedicationCategoryAsync(
                new MedicationCategoryCreateDto(_newName, _newColor, IconKey: null, nextOrder));
            // A null result counts as a failed create: the inputs are kept so the user can retry,
            // and the finally block still clears _busy.
            if (result is null)
            {
                Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
                return;
            }
            // Inputs are cleared only after a successful create, before the list reloads.
            _newName = string.Empty;
            _newColor = null;
            await ReloadAsync();
        }
        finally
        {
            // Runs on every exit path, including the early return and any exception, so the add
            // button is re-enabled afterwards.
            _busy = false;
        }
    }

    private async Task DeleteAsync(Guid id)
    {
        try
        {
            // The return value isn't read, so only a thrown exception counts as failure, and the
            // catch also covers errors from the reload that follows.
            await Api.DeleteMedicationCategoryAsync(id);
            await ReloadAsync();
        }
        catch
        {
            // The exception is swallowed after the generic error message is shown.
            Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
        }
    }

    private void Close() => Dialog.Close(DialogResult.Ok(true));
}
