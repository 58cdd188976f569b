/*
 * Builds by hand a MudBlazor dialog that creates a new wellness service or edits an existing one.
 * OnParametersSet copies an incoming Service into private fields, and each input writes its
 * changes back to its field through a ValueChanged callback. SaveAsync checks the fields, converts
 * the price to whole cents, and calls the create endpoint when Service is null or the update
 * endpoint otherwise. On a non-null result it closes the dialog with Ok(true); otherwise it shows
 * an error snackbar. The _busy flag disables the save button while the request is pending.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;
using L = Cyvidex.App.Shared.Resources.Components.Dialogs.WellnessServiceEditDialog;

namespace Cyvidex.App.Shared.Components.Dialogs;

public class WellnessServiceEditDialog : ComponentBase
{
    /// <summary>
    /// These are the form's working values, and their initializers are the defaults for create
    /// mode. In edit mode OnParametersSet overwrites all of them.
    /// </summary>
    private string _name = string.Empty;
    private string _description = string.Empty;
    private WellnessServiceCategory _category;
    /// <summary>
    /// The default of 60 lies inside the 1–600 range that the duration field enforces.
    /// </summary>
    private int _duration = 60;
    /// <summary>
    /// Holds the amount in major currency units as the user sees it. It is converted from cents on
    /// load and back to cents on save.
    /// </summary>
    private decimal _amount;
    private string _currency = "EUR";
    private bool _active = true;
    /// <summary>
    /// Set only for the duration of SaveAsync. It feeds the save button's Disabled parameter.
    /// </summary>
    private bool _busy;

    /// <summary>
    /// The MudBlazor dialog host cascades this value. Cancel and SaveAsync dereference it with !,
    /// so the component only works when shown as a dialog.
    /// </summary>
    [CascadingParameter] private IMudDialogInstance? Dialog { get; set; }
    /// <summary>
    /// A null value selects create mode. A non-null value selects edit mode, which prefills the
    /// form and shows the Active switch.
    /// </summary>
    [Parameter] public WellnessServiceDto? Service { get; set; }
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<L> L { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers must stay fixed for each source position so the renderer can diff
        // correctly. Any new component or attribute needs its own unique number in order.
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudTextField<string>>(2);
            content.AddComponentParameter(3, "Label", (string)L["Name"]);
            content.AddComponentParameter(4, "Required", true);
            content.AddComponentParameter(5, "MaxLength", 128);
            content.AddComponentParameter(6, "Value", _name);
            content.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<string>(this, v => _name = v));
            content.CloseComponent();

            content.OpenComponent<MudTextField<string>>(8);
            content.AddComponentParameter(9, "Label", (string)L["Description"]);
            content.AddComponentParameter(10, "Lines", 3);
            content.AddComponentParameter(11, "MaxLength", 2000);
            content.AddComponentParameter(12, "Class", "mt-3");
            content.AddComponentParameter(13, "Value", _description);
            content.AddComponentParameter(14, "ValueChanged", EventCallback.Factory.Create<string>(this, v => _description = v));
            content.CloseComponent();

            content.OpenComponent<MudSelect<WellnessServiceCategory>>(15);
            content.AddComponentParameter(16, "Label", (string)L["Category"]);
            content.AddComponentParameter(17, "Class", "mt-3");
            content.AddComponentParameter(18, "Value", _category);
            content.AddComponentParameter(19, "ValueChanged", EventCallback.Factory.Create<WellnessServiceCategory>(this, v => _category = v));
            content.AddAttribute(20, "ChildContent", (RenderFragment)(items =>
            {
                // Adds one item per enum value and shows the raw enum name as its text. Unlike the
                // labels, this text is not localized.
                foreach (var category in Enum.GetValues<WellnessServiceCategory>())
                {
                    items.OpenComponent<MudSelectItem<WellnessServiceCategory>>(21);
                    items.AddComponentParameter(22, "Value", category);
                    items.AddAttribute(23, "ChildContent", (RenderFragment)(text => text.AddContent(24, category.ToString())));
                    items.CloseComponent();
                }
            }));
            content.CloseComponent();

            // The column widths 6, 4 and 2 add up to 12, which keeps duration, price and currency
            // on one row.
            content.OpenComponent<MudGrid>(25);
            content.AddComponentParameter(26, "Spacing", 2);
            content.AddComponentParameter(27, "Class", "mt-1");
            content.AddAttribute(28, "ChildContent", (RenderFragment)(grid =>
            {
                grid.OpenComponent<MudItem>(29);
                grid.AddComponentParameter(30, "xs", 6);
                grid.AddAttribute(31, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudNumericField<int>>(32);
                    item.AddComponentParameter(33, "Label", (string)L["DurationMin"]);
                    item.AddComponentParameter(34, "Required", true);
                    item.AddComponentParameter(35, "Min", 1);
                    item.AddComponentParameter(36, "Max", 600);
                    item.AddComponentParameter(37, "Value", _duration);
                    item.AddComponentParameter(38, "ValueChanged", EventCallback.Factory.Create<int>(this, v => _duration = v));
                    item.CloseComponent();
                }));
                grid.CloseComponent();

                grid.OpenComponent<MudItem>(39);
                grid.AddComponentParameter(40, "xs", 4);
                grid.AddAttribute(41, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudNumericField<decimal>>(42);
                    item.AddComponentParameter(43, "Label", (string)L["Price"]);
                    item.AddComponentParameter(44, "Required", true);
                    item.AddComponentParameter(45, "Min", 0m);
                    item.AddComponentParameter(46, "Step", 0.01m);
                    item.AddComponentParameter(47, "Format", "N2");
                    item.AddComponentParameter(48, "Value", _amount);
                    item.AddComponentParameter(49, "ValueChanged", EventCallback.Factory.Create<decimal>(this, v => _amount = v));
                    item.CloseComponent();
                }));
                grid.CloseComponent();

                grid.OpenComponent<MudItem>(50);
                grid.AddComponentParameter(51, "xs", 2);
                grid.AddAttribute(52, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudTextField<string>>(53);
                    item.AddComponentParameter(54, "Label", (string)L["Currency"]);
                    item.AddComponentParameter(55, "Required", true);
                    item.AddComponentParameter(56, "MaxLength", 3);
                    item.AddComponentParameter(57, "Value", _currency);
                    item.AddComponentParameter(58, "ValueChanged", EventCallback.Factory.Create<string>(this, v => _currency = v));
                    item.CloseComponent();
                }));
                grid.CloseComponent();
            }));
            content.CloseComponent();

            // The Active switch appears only when editing, because WellnessServiceCreateDto has no
            // active flag and new services keep the default of true.
            if (Service != null)
            {
                content.OpenComponent<MudSwitch<bool>>(59);
                content.AddComponentParameter(60, "Label", (string)L["Active"]);
                content.AddComponentParameter(61, "Color", Color.Success);
                content.AddComponentParameter(62, "Class", "mt-3");
                content.AddComponentParameter(63, "Value", _active);
                content.AddComponentParameter(64, "ValueChanged", EventCallback.Factory.Create<bool>(this, v => _active = v));
                content.CloseComponent();
            }
        }));
        builder.AddAttribute(65, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(66);
            actions.AddComponentParameter(67, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actions.AddAttribute(68, "ChildContent", (RenderFragment)(text => text.AddContent(69, (string)CL["Cancel"])));
            actions.CloseComponent();

            actions.OpenComponent<MudButton>(70);
            actions.AddComponentParameter(71, "Color", Color.Primary);
            actions.AddComponentParameter(72, "Variant", Variant.Filled);
            actions.AddComponentParameter(73, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
            // Re-rendering with _busy true blocks a second click from starting a duplicate create
            // or update.
            actions.AddComponentParameter(74, "Disabled", _busy);
            actions.AddAttribute(75, "ChildContent", (RenderFragment)(text => text.AddContent(76, (string)CL["Save"])));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// This runs every time parameters are set, not only on the first render. A parent re-render
    /// that passes Service again resets any unsaved edits to the DTO's values. When Service is
    /// null, the fields are left unchanged.
    /// </summary>
    protected override void OnParametersSet()
    {
        if (Service != null)
        {
            _name = Service.Name;
            _description = Service.Description;
            _category = Service.Category;
            _duration = Service.DurationMinutes;
            // Converts stored cents to major units, for example 2550 becomes 25.50.
            _amount = Service.PriceCents / 100m;
            _currency = Service.Currency;
            _active = Service.Active;
        }
    }

    private void Cancel() => Dialog!.Cancel();

    private async Task SaveAsync()
    {
        // Failing checks return without any message, and the dialog stays open. For example, a
        // currency of "EU" fails the length check. The description is not validated here.
        if (string.IsNullOrWhiteSpace(_name) || _duration <= 0 || _currency.Length != 3) return;
        _busy = true;
        try
        {
            // Math.Round on a decimal uses banker's rounding. For example, 12.345 gives 1234.5,
            // which rounds to 1234. An amount beyond int range makes the explicit cast throw, and
            // the finally block still clears _busy.
            var priceCents = (int)Math.Round(_amount * 100);
            // Typed as object so that the two different API results can share the single null
            // check below.
            object? result;
            if (Service == null)
            {
                result = await Api.CreateWellnessServiceAsync(new WellnessServiceCreateDto(
                    _name, _description, _category, _duration, priceCents, _currency));
            }
            else
            {
                result = await Api.UpdateWellnessServiceAsync(Service.Id, new WellnessServiceUpdateDto(
                    _name, _description, _category, _duration, priceCents, _currency, _active));
            }

            // A null response is treated as failure. The dialog stays open with the user's input
            // intact so they can retry.
            if (result == null)
            {
                Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
                return;
            }
            // Closing with Ok(true) lets the code that opened the dialog tell a successful save
            // apart from a cancel.
            Dialog!.Close(DialogResult.Ok(true));
        }
        finally { _busy = false; }
    }
}
