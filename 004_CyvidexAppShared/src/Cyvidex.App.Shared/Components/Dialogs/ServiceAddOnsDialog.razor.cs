/*
 * Shows the add-ons of one service and lets the user add, edit, toggle and delete them, sending
 * each change to the API as soon as it is made. OnParametersSet copies the service's AddOns into a
 * local list once per service id. Each successful API call then updates that list in place instead
 * of reloading it, and sets _changed. A single form below the list handles both adding and
 * editing, switched by _editingId, and BeginEdit and ResetForm move it between the two modes. All
 * actions share the _busy flag, which disables the controls while a request runs, and Done closes
 * with _changed so the caller knows whether to reload.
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
/// Manages the add-ons of one bookable service (<see cref="ServiceAddOnDto"/>): extras a
/// client can book on top of the service, each adding time and price. Lists the service's
/// add-ons with an active switch, edit and delete; the block below adds a new one or saves
/// the one being edited. Every change is saved straight away; the dialog closes with
/// <c>true</c> when anything changed so the services list reloads.
/// </summary>
public class ServiceAddOnsDialog : ComponentBase
{
    [CascadingParameter] private IMudDialogInstance? Dialog { get; set; }
    [Inject] private IStringLocalizer<Common> CL { get; set; } = null!;
    [Inject] private IStringLocalizer<Resources.Components.Dialogs.ServiceAddOnsDialog> L { get; set; } = null!;
    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    [Inject] private ICyvidexApiClient Api { get; set; } = null!;

    [Parameter] public Guid OrgId { get; set; }

    /// <summary>The service whose add-ons are managed; its <c>AddOns</c> seed the list.</summary>
    [Parameter] public BookableServiceDto? Service { get; set; }

    /// <summary>
    /// Local working copy of the add-ons; the rendered rows and all edits read and write this list,
    /// not Service.AddOns.
    /// </summary>
    private List<ServiceAddOnDto> _addOns = new();
    /// <summary>
    /// Id of the service the list was last seeded from, so a re-render with the same service keeps
    /// local changes instead of reseeding.
    /// </summary>
    private Guid? _seededFor;
    /// <summary>
    /// Set after any successful create, update, toggle or delete, and passed back by Close.
    /// </summary>
    private bool _changed;
    private bool _busy;

    // The add/edit block. _editingId null = adding a new add-on.
    private Guid? _editingId;
    private string _name = string.Empty;
    private int _minutes;
    /// <summary>
    /// Price in currency units as typed, e.g. 12.50; the API and DTOs work in whole cents.
    /// </summary>
    private decimal _amount;

    /// <summary>
    /// Falls back to EUR when no service is set; used by the price label and by FormatAmount.
    /// </summary>
    private string Currency => Service?.Currency ?? "EUR";

    /// <summary>
    /// The name must be non-blank, and the minutes and price must not be negative; zero is allowed
    /// for both.
    /// </summary>
    private bool FormValid => !string.IsNullOrWhiteSpace(_name) && _minutes >= 0 && _amount >= 0m;

    protected override void OnParametersSet()
    {
        // Seeds only when the service id differs from the last seeded one; a null Service leaves
        // the current list and _seededFor as they are.
        if (Service is null || _seededFor == Service.Id)
        {
            return;
        }

        _seededFor = Service.Id;
        // ToList makes a separate list, so adding or removing entries here leaves the service's
        // own collection unchanged.
        _addOns = Service.AddOns.ToList();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddComponentParameter(1, "Style", "min-width: 520px;");
        // Method groups give the content and the actions separate builders, each with its own
        // sequence numbers starting at 0.
        builder.AddAttribute(2, "DialogContent", (RenderFragment)RenderContent);
        builder.AddAttribute(3, "DialogActions", (RenderFragment)RenderActions);
        builder.CloseComponent();
    }

    private void RenderContent(RenderTreeBuilder builder)
    {
        if (Service is not null)
        {
            builder.OpenComponent<MudText>(0);
            builder.AddComponentParameter(1, "Typo", Typo.body2);
            builder.AddComponentParameter(2, "Class", "mud-text-secondary mb-3");
            // The Intro resource is used as a format string, with the service name as argument
            // {0}.
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(b => b.AddContent(4, string.Format(L["Intro"].Value, Service.Name))));
            builder.CloseComponent();
        }

        // When there are no add-ons, a hint is shown in place of an empty list.
        if (_addOns.Count == 0)
        {
            builder.OpenComponent<MudText>(5);
            builder.AddComponentParameter(6, "Typo", Typo.body2);
            builder.AddComponentParameter(7, "Class", "mud-text-secondary mb-2");
            builder.AddComponentParameter(8, "data-testid", "addons-empty");
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(b => b.AddContent(10, L["NoAddOns"].Value)));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<MudList<ServiceAddOnDto>>(11);
            builder.AddComponentParameter(12, "Dense", true);
            builder.AddComponentParameter(13, "ReadOnly", true);
            builder.AddAttribute(14, "ChildContent", (RenderFragment)RenderAddOns);
            builder.CloseComponent();
        }

        builder.OpenComponent<MudDivider>(15);
        builder.AddComponentParameter(16, "Class", "my-4");
        builder.CloseComponent();

        builder.OpenComponent<MudText>(17);
        builder.AddComponentParameter(18, "Typo", Typo.subtitle2);
        builder.AddComponentParameter(19, "Class", "mb-2");
        // The heading follows the form mode: a null _editingId means adding, anything else means
        // editing an existing add-on.
        builder.AddAttribute(20, "ChildContent", (RenderFragment)(b => b.AddContent(21, (_editingId is null ? L["NewAddOn"] : L["EditAddOn"]).Value)));
        builder.CloseComponent();

        builder.OpenComponent<MudGrid>(22);
        builder.AddComponentParameter(23, "Spacing", 2);
        builder.AddAttribute(24, "ChildContent", (RenderFragment)RenderFormFields);
        builder.CloseComponent();

        builder.OpenElement(25, "div");
        builder.AddAttribute(26, "class", "d-flex gap-2 mt-3");

        builder.OpenComponent<MudButton>(27);
        builder.AddComponentParameter(28, "Color", Color.Primary);
        builder.AddComponentParameter(29, "Variant", Variant.Filled);
        builder.AddComponentParameter(30, "StartIcon", _editingId is null ? Icons.Material.Filled.Add : Icons.Material.Filled.Save);
        // Also disabled without a service, because SaveAsync needs Service.Id for both the create
        // and the update endpoint.
        builder.AddComponentParameter(31, "Disabled", _busy || !FormValid || Service is null);
        builder.AddComponentParameter(32, "data-testid", "addon-save");
        builder.AddComponentParameter(33, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
        builder.AddAttribute(34, "ChildContent", (RenderFragment)(b => b.AddContent(35, (_editingId is null ? L["Add"] : CL["Save"]).Value)));
        builder.CloseComponent();

        // Cancel appears only in edit mode and just returns the form to add mode; nothing is sent.
        if (_editingId is not null)
        {
            builder.OpenComponent<MudButton>(36);
            builder.AddComponentParameter(37, "Variant", Variant.Text);
            builder.AddComponentParameter(38, "Disabled", _busy);
            builder.AddComponentParameter(39, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ResetForm));
            builder.AddAttribute(40, "ChildContent", (RenderFragment)(b => b.AddContent(41, CL["Cancel"].Value)));
            builder.CloseComponent();
        }

        builder.CloseElement();
    }

    private void RenderAddOns(RenderTreeBuilder builder)
    {
        foreach (var addOn in _addOns)
        {
            builder.OpenComponent<MudListItem<ServiceAddOnDto>>(0);
            // Keys rows by add-on id so that, after a row is removed, the diff matches the
            // remaining rows by id rather than by position.
            builder.SetKey(addOn.Id);
            builder.AddComponentParameter(1, "Dense", true);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(b => RenderAddOn(b, addOn)));
            builder.CloseComponent();
        }
    }

    private void RenderAddOn(RenderTreeBuilder builder, ServiceAddOnDto addOn)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex align-center gap-2");
        builder.AddAttribute(2, "data-testid", "addon-row");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "flex-grow-1");
        builder.OpenComponent<MudText>(5);
        builder.AddComponentParameter(6, "Typo", Typo.body2);
        // Inactive add-ons are dimmed but stay in the list.
        builder.AddComponentParameter(7, "Style", addOn.Active ? null : "opacity:0.6;");
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(b => b.AddContent(9, addOn.Name)));
        builder.CloseComponent();
        builder.OpenComponent<MudText>(10);
        builder.AddComponentParameter(11, "Typo", Typo.caption);
        builder.AddComponentParameter(12, "Class", "mud-text-secondary");
        // Shows the extra minutes and the price formatted from cents; the Extra resource takes the
        // minutes as {0} and the amount as {1}.
        builder.AddAttribute(13, "ChildContent", (RenderFragment)(b => b.AddContent(14,
            string.Format(L["Extra"].Value, addOn.AdditionalDurationMinutes, FormatAmount(addOn.AdditionalPriceCents, Currency)))));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenComponent<MudSwitch<bool>>(15);
        // The switch shows addOn.Active rather than a local value, so after a failed toggle it
        // re-renders back to the stored state.
        builder.AddComponentParameter(16, "Value", addOn.Active);
        // Passes the new value to SetActiveAsync, which sends it and swaps in the add-on returned
        // by the API.
        builder.AddComponentParameter(17, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => SetActiveAsync(addOn, value)));
        builder.AddComponentParameter(18, "Color", Color.Success);
        builder.AddComponentParameter(19, "Disabled", _busy);
        builder.AddComponentParameter(20, "AriaLabel", L["Active"].Value);
        builder.CloseComponent();

        builder.OpenComponent<MudIconButton>(22);
        builder.AddComponentParameter(23, "Icon", Icons.Material.Filled.Edit);
        builder.AddComponentParameter(24, "Size", Size.Small);
        builder.AddComponentParameter(25, "Disabled", _busy);
        builder.AddComponentParameter(26, "aria-label", L["EditAddOn"].Value);
        builder.AddComponentParameter(27, "data-testid", "addon-edit");
        // Copies this add-on into the form; nothing is saved until the Save button is clicked.
        builder.AddComponentParameter(28, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => BeginEdit(addOn)));
        builder.CloseComponent();

        builder.OpenComponent<MudIconButton>(29);
        builder.AddComponentParameter(30, "Icon", Icons.Material.Filled.Delete);
        builder.AddComponentParameter(31, "Size", Size.Small);
        builder.AddComponentParameter(32, "Color", Color.Error);
        builder.AddComponentParameter(33, "Disabled", _busy);
        builder.AddComponentParameter(34, "aria-label", L["DeleteAddOn"].Value);
        builder.AddComponentParameter(35, "data-testid", "addon-delete");
        // Clicking deletes at once through DeleteAsync; there is no confirmation step in this
        // component.
        builder.AddComponentParameter(36, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteAsync(addOn)));
        builder.CloseComponent();

        builder.CloseElement();
    }

    private void RenderFormFields(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudItem>(0);
        builder.AddComponentParameter(1, "xs", 12);
        builder.AddComponentParameter(2, "sm", 6);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<MudTextField<string>>(4);
            item.AddComponentParameter(5, "Label", L["Name"].Value);
            item.AddComponentParameter(6, "Required", true);
            item.AddComponentParameter(7, "MaxLength", 128);
            item.AddComponentParameter(8, "data-testid", "addon-name-input");
            item.AddComponentParameter(9, "Value", _name);
            item.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _name = value ?? string.Empty));
            item.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudItem>(11);
        builder.AddComponentParameter(12, "xs", 6);
        builder.AddComponentParameter(13, "sm", 3);
        builder.AddAttribute(14, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<MudNumericField<int>>(15);
            item.AddComponentParameter(16, "Label", L["ExtraMinutes"].Value);
            item.AddComponentParameter(17, "Min", 0);
            // The 600-minute cap is enforced only by this control; FormValid checks only that the
            // minutes are not negative.
            item.AddComponentParameter(18, "Max", 600);
            item.AddComponentParameter(19, "Value", _minutes);
            item.AddComponentParameter(20, "ValueChanged", EventCallback.Factory.Create<int>(this, value => _minutes = value));
            item.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudItem>(21);
        builder.AddComponentParameter(22, "xs", 6);
        builder.AddComponentParameter(23, "sm", 3);
        builder.AddAttribute(24, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<MudNumericField<decimal>>(25);
            item.AddComponentParameter(26, "Label", string.Format(L["ExtraPrice"].Value, Currency));
            item.AddComponentParameter(27, "Min", 0m);
            // Cent steps and N2 formatting match the two decimals that survive the conversion to
            // cents in SaveAsync.
            item.AddComponentParameter(28, "Step", 0.01m);
            item.AddComponentParameter(29, "Format", "N2");
            item.AddComponentParameter(30, "Value", _amount);
            item.AddComponentParameter(31, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => _amount = value));
            item.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderActions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(0);
        builder.AddComponentParameter(1, "data-testid", "addons-done");
        // Done is the only action button, and it closes the dialog through Close with the _changed
        // flag.
        builder.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(b => b.AddContent(4, CL["Done"].Value)));
        builder.CloseComponent();
    }

    private void BeginEdit(ServiceAddOnDto addOn)
    {
        _editingId = addOn.Id;
        _name = addOn.Name;
        _minutes = addOn.AdditionalDurationMinutes;
        // Converts cents to currency units for the form; for example, 1250 cents becomes 12.50.
        _amount = addOn.AdditionalPriceCents / 100m;
    }

    /// <summary>
    /// Returns the form to add mode with empty values. It is called after a successful save, by the
    /// Cancel button, and when the add-on being edited is deleted.
    /// </summary>
    private void ResetForm()
    {
        _editingId = null;
        _name = string.Empty;
        _minutes = 0;
        _amount = 0m;
    }

    private async Task SaveAsync()
    {
        // Both endpoints need Service.Id, and invalid input is never sent.
        if (Service is null || !FormValid)
        {
            return;
        }

        // While true, this disables the save button and every row's switch, edit and delete
        // controls until the request finishes.
        _busy = true;
        try
        {
            var name = _name.Trim();
            // Converts back to cents. Math.Round on a decimal rounds midpoints to even, so 12.345
            // becomes 1234 and 12.355 becomes 1236.
            var cents = (long)Math.Round(_amount * 100m);

            // A set _editingId selects an update of that add-on; otherwise a new add-on is
            // created.
            if (_editingId is { } id)
            {
                // Active is passed as null, so saving the form sends no active value and toggling
                // is left to the row switch.
                var updated = await Api.UpdateAppointmentAddOnAsync(OrgId, Service.Id, id,
                    new ServiceAddOnUpdateDto(name, _minutes, cents, Active: null));
                if (updated is null)
                {
                    Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
                    return;
                }
                // Swaps the API's version into the list so the row shows what was stored.
                Replace(updated);
            }
            else
            {
                var created = await Api.CreateAppointmentAddOnAsync(OrgId, Service.Id,
                    new ServiceAddOnCreateDto(name, _minutes, cents));
                if (created is null)
                {
                    Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
                    return;
                }
                // New add-ons are appended, so they appear at the end until the list is reseeded.
                _addOns.Add(created);
            }

            // Reached only when the create or update returned a value; the null branches return
            // earlier and keep the form filled.
            _changed = true;
            ResetForm();
        }
        catch (HttpRequestException)
        {
            Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
        }
        finally
        {
            _busy = false;
        }
    }

    private async Task SetActiveAsync(ServiceAddOnDto addOn, bool active)
    {
        // Skips the request when the switch reports the value that is already stored.
        if (Service is null || addOn.Active == active)
        {
            return;
        }

        _busy = true;
        try
        {
            // Name, duration and price are passed as null, and only Active carries a value.
            var updated = await Api.UpdateAppointmentAddOnAsync(OrgId, Service.Id, addOn.Id,
                new ServiceAddOnUpdateDto(Name: null, AdditionalDurationMinutes: null, AdditionalPriceCents: null, Active: active));
            if (updated is null)
            {
                Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
                return;
            }
            Replace(updated);
            _changed = true;
        }
        catch (HttpRequestException)
        {
            Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
        }
        finally
        {
            _busy = false;
        }
    }

    private async Task DeleteAsync(ServiceAddOnDto addOn)
    {
        if (Service is null)
        {
            return;
        }

        _busy = true;
        try
        {
            // The row is removed locally only after this call completes without an
            // HttpRequestException; on failure it stays in the list.
            await Api.DeleteAppointmentAddOnAsync(OrgId, Service.Id, addOn.Id);
            // RemoveAll drops every entry with that id, not only the clicked instance.
            _addOns.RemoveAll(a => a.Id == addOn.Id);
            // Leaves edit mode if the deleted add-on was in the form, so a later Save does not
            // target the removed id.
            if (_editingId == addOn.Id)
            {
                ResetForm();
            }
            _changed = true;
        }
        catch (HttpRequestException)
        {
            Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
        }
        finally
        {
            _busy = false;
        }
    }

    /// <summary>
    /// Replaces the entry with the same id in place and keeps its position; if none matches, the
    /// add-on is appended.
    /// </summary>
    private void Replace(ServiceAddOnDto updated)
    {
        var index = _addOns.FindIndex(a => a.Id == updated.Id);
        if (index >= 0)
        {
            _addOns[index] = updated;
        }
        else
        {
            _addOns.Add(updated);
        }
    }

    // Closes with whether anything was saved, so the caller reloads only when needed.
    private void Close() => Dialog?.Close(DialogResult.Ok(_changed));

    /// <summary>
    /// Maps three currency codes to symbols and puts any other code before the amount as text. For
    /// example, 1250 cents gives "€12.50" in EUR and "CHF 12.50" in CHF, with the number formatted
    /// by the current culture's N2.
    /// </summary>
    private static string FormatAmount(long cents, string currency)
    {
        var symbol = currency switch { "EUR" => "€", "USD" => "$", "GBP" => "£", _ => currency + " " };
        return $"{symbol}{cents / 100m:N2}";
    }
}
