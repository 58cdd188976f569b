/*
 * Provides a dialog that creates a new bookable service or edits an existing one, with its form
 * built in code through RenderTreeBuilder. Each input reads one private field and writes back to
 * it through a ValueChanged callback, so those fields hold the form state. OnParametersSet copies
 * an existing Service into the fields, while a null Service keeps the field defaults. SaveAsync
 * checks the fields and turns the price into cents. It then calls either the create or the update
 * API, and closes the dialog with an OK result or shows an error snackbar.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Resources.Components.Dialogs;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Dialogs;

/// <summary>
/// Anlegen/Bearbeiten eines Termin-Angebots (<see cref="BookableServiceDto"/>): Name, Beschreibung, Kategorie,
/// Preis, Dauer, Währung, Puffer. Neu → Create; bestehend → Update (Schlüssel OrgId+Id).
/// </summary>
public class ServiceEditDialog : ComponentBase
{
    /// <summary>
    /// Cascaded by the MudBlazor dialog host. Cancel and SaveAsync dereference it with !, so the
    /// component must be opened as a dialog.
    /// </summary>
    [CascadingParameter] private IMudDialogInstance? Dialog { get; set; }
    [Inject] private IStringLocalizer<Common> CL { get; set; } = null!;
    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Components.Dialogs.ServiceEditDialog> L { get; set; } = null!;
    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    [Inject] private ICyvidexApiClient Api { get; set; } = null!;

    /// <summary>
    /// Sent with both the create and the update call. An update also needs Service.Id.
    /// </summary>
    [Parameter] public Guid OrgId { get; set; }
    /// <summary>null = neu anlegen.</summary>
    [Parameter] public BookableServiceDto? Service { get; set; }

    /// <summary>
    /// The initial values below are what a new service starts with: 60 minutes, EUR, active, a
    /// price of zero and no buffers.
    /// </summary>
    private string _name = string.Empty;
    private string? _description;
    private string? _category;
    private decimal _amount;
    private int _duration = 60;
    private int _bufferBefore;
    private int _bufferAfter;
    private string _currency = "EUR";
    /// <summary>
    /// Sent only in the update DTO, because the create DTO has no active flag.
    /// </summary>
    private bool _active = true;
    /// <summary>
    /// Bound to the save button's Disabled parameter, so the button is greyed out while a save
    /// request is running.
    /// </summary>
    private bool _busy;

    /// <summary>
    /// The sequence numbers are fixed literals that the renderer uses to match frames between
    /// renders. Each must stay unique and constant for its position, including inside the nested
    /// fragments.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudTextField<string>>(2);
            content.AddComponentParameter(3, "Label", L["Name"].Value);
            content.AddComponentParameter(4, "Required", true);
            content.AddComponentParameter(5, "MaxLength", 128);
            content.AddComponentParameter(6, "data-testid", "service-name-input");
            content.AddComponentParameter(7, "Value", _name);
            // The callback is created with this as its receiver, so the dialog re-renders after
            // the field is updated and the Value passed back stays in sync.
            content.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _name = value));
            content.CloseComponent();

            content.OpenComponent<MudTextField<string>>(10);
            content.AddComponentParameter(11, "Label", L["Description"].Value);
            content.AddComponentParameter(12, "Lines", 3);
            content.AddComponentParameter(13, "MaxLength", 2000);
            content.AddComponentParameter(14, "Class", "mt-3");
            // Description and category may stay null. They go to the DTOs unchanged.
            content.AddComponentParameter(15, "Value", _description);
            content.AddComponentParameter(16, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _description = value));
            content.CloseComponent();

            content.OpenComponent<MudTextField<string>>(18);
            content.AddComponentParameter(19, "Label", L["Category"].Value);
            content.AddComponentParameter(20, "MaxLength", 64);
            content.AddComponentParameter(21, "Class", "mt-3");
            content.AddComponentParameter(22, "Value", _category);
            content.AddComponentParameter(23, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _category = value));
            content.CloseComponent();

            // The first row holds duration, price and currency, using 4 + 3 + 2 of the grid's
            // twelve columns.
            content.OpenComponent<MudGrid>(25);
            content.AddComponentParameter(26, "Spacing", 2);
            content.AddComponentParameter(27, "Class", "mt-1");
            content.AddAttribute(28, "ChildContent", (RenderFragment)(grid =>
            {
                grid.OpenComponent<MudItem>(29);
                grid.AddComponentParameter(30, "xs", 4);
                grid.AddAttribute(31, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudNumericField<int>>(32);
                    item.AddComponentParameter(33, "Label", L["DurationMin"].Value);
                    item.AddComponentParameter(34, "Required", true);
                    // The range of 1 to 600 is enforced only by the field. SaveAsync itself
                    // rejects only values of zero or less.
                    item.AddComponentParameter(35, "Min", 1);
                    item.AddComponentParameter(36, "Max", 600);
                    item.AddComponentParameter(37, "Value", _duration);
                    item.AddComponentParameter(38, "ValueChanged", EventCallback.Factory.Create<int>(this, value => _duration = value));
                    item.CloseComponent();
                }));
                grid.CloseComponent();

                grid.OpenComponent<MudItem>(40);
                grid.AddComponentParameter(41, "xs", 3);
                grid.AddAttribute(42, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudNumericField<decimal>>(43);
                    item.AddComponentParameter(44, "Label", L["Price"].Value);
                    item.AddComponentParameter(45, "Required", true);
                    item.AddComponentParameter(46, "Min", 0m);
                    // Together with the N2 format, this steps the price in cents, which matches
                    // the conversion to whole cents in SaveAsync.
                    item.AddComponentParameter(47, "Step", 0.01m);
                    item.AddComponentParameter(48, "Format", "N2");
                    item.AddComponentParameter(49, "Value", _amount);
                    item.AddComponentParameter(50, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => _amount = value));
                    item.CloseComponent();
                }));
                grid.CloseComponent();

                grid.OpenComponent<MudItem>(52);
                grid.AddComponentParameter(53, "xs", 2);
                grid.AddAttribute(54, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudTextField<string>>(55);
                    item.AddComponentParameter(56, "Label", L["Currency"].Value);
                    item.AddComponentParameter(57, "Required", true);
                    // SaveAsync needs exactly three characters, so a shorter code entered here
                    // blocks saving.
                    item.AddComponentParameter(58, "MaxLength", 3);
                    item.AddComponentParameter(59, "Value", _currency);
                    item.AddComponentParameter(60, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _currency = value));
                    item.CloseComponent();
                }));
                grid.CloseComponent();
            }));
            content.CloseComponent();

            content.OpenComponent<MudGrid>(62);
            content.AddComponentParameter(63, "Spacing", 2);
            content.AddComponentParameter(64, "Class", "mt-1");
            content.AddAttribute(65, "ChildContent", (RenderFragment)(grid =>
            {
                grid.OpenComponent<MudItem>(66);
                grid.AddComponentParameter(67, "xs", 6);
                grid.AddAttribute(68, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudNumericField<int>>(69);
                    item.AddComponentParameter(70, "Label", L["BufferBefore"].Value);
                    item.AddComponentParameter(71, "Min", 0);
                    // Each buffer is limited to 0 to 240 minutes by the field. It is sent to the
                    // API as entered.
                    item.AddComponentParameter(72, "Max", 240);
                    item.AddComponentParameter(73, "Value", _bufferBefore);
                    item.AddComponentParameter(74, "ValueChanged", EventCallback.Factory.Create<int>(this, value => _bufferBefore = value));
                    item.CloseComponent();
                }));
                grid.CloseComponent();

                grid.OpenComponent<MudItem>(76);
                grid.AddComponentParameter(77, "xs", 6);
                grid.AddAttribute(78, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudNumericField<int>>(79);
                    item.AddComponentParameter(80, "Label", L["BufferAfter"].Value);
                    item.AddComponentParameter(81, "Min", 0);
                    item.AddComponentParameter(82, "Max", 240);
                    item.AddComponentParameter(83, "Value", _bufferAfter);
                    item.AddComponentParameter(84, "ValueChanged", EventCallback.Factory.Create<int>(this, value => _bufferAfter = value));
                    item.CloseComponent();
                }));
                grid.CloseComponent();
            }));
            content.CloseComponent();

            // The active switch appears only when editing, because a new service is always created
            // without an active value.
            if (Service is not null)
            {
                content.OpenComponent<MudSwitch<bool>>(85);
                content.AddComponentParameter(86, "Label", L["Active"].Value);
                content.AddComponentParameter(87, "Color", Color.Success);
                content.AddComponentParameter(88, "Class", "mt-3");
                content.AddComponentParameter(89, "Value", _active);
                content.AddComponentParameter(90, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => _active = value));
                content.CloseComponent();
            }
        }));
        builder.AddAttribute(91, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(92);
            actions.AddComponentParameter(93, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actions.AddAttribute(94, "ChildContent", (RenderFragment)(text => text.AddContent(95, CL["Cancel"].Value)));
            actions.CloseComponent();

            actions.OpenComponent<MudButton>(97);
            actions.AddComponentParameter(98, "Color", Color.Primary);
            actions.AddComponentParameter(99, "Variant", Variant.Filled);
            actions.AddComponentParameter(100, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
            // This value is read when the dialog renders, so the button reflects _busy only after
            // a re-render, such as the one at SaveAsync's first await.
            actions.AddComponentParameter(101, "Disabled", _busy);
            actions.AddComponentParameter(102, "data-testid", "service-save");
            actions.AddAttribute(103, "ChildContent", (RenderFragment)(text => text.AddContent(104, CL["Save"].Value)));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// This runs each time parameters are supplied and then overwrites the fields from Service.
    /// With a null Service the field initial values stay.
    /// </summary>
    protected override void OnParametersSet()
    {
        if (Service is null)
        {
            return; // neu: Defaults
        }

        _name = Service.Name;
        _description = Service.Description;
        _category = Service.Category;
        _duration = Service.BaseDurationMinutes;
        // The DTO stores whole cents, so 1250 becomes 12.50m for the decimal price field.
        _amount = Service.PriceCents / 100m;
        _currency = Service.Currency;
        _bufferBefore = Service.BufferBeforeMinutes;
        _bufferAfter = Service.BufferAfterMinutes;
        _active = Service.Active;
    }

    /// <summary>
    /// Closes the dialog as cancelled, without a result.
    /// </summary>
    private void Cancel() => Dialog!.Cancel();

    private async Task SaveAsync()
    {
        // Invalid input returns without any message. For example, a currency of "EU" or a name of
        // only spaces leaves the dialog open and unchanged.
        if (string.IsNullOrWhiteSpace(_name) || _duration <= 0 || _currency.Length != 3)
        {
            return;
        }

        // Set before the first await, so the disabled save button is visible while the request
        // runs.
        _busy = true;
        try
        {
            // Preis in Cent
            var cents = (long)Math.Round(_amount * 100m);

            // The cents conversion above uses Math.Round's default rounding to even, so 12.345
            // becomes 1234 and 12.355 becomes 1236. A null Service selects create, and any other
            // value updates that service's Id.
            var result = Service is null
                ? await Api.CreateAppointmentServiceAsync(OrgId, new BookableServiceCreateDto(_name, _description, _category, _duration, cents, _currency, _bufferBefore, _bufferAfter))
                : await Api.UpdateAppointmentServiceAsync(OrgId, Service.Id, new BookableServiceUpdateDto(_name, _description, _category, _duration, cents, _currency, _bufferBefore, _bufferAfter, _active));

            // A null result from either call is treated as a failure, and the dialog stays open
            // for another try. Exceptions are not caught here and pass on to the caller after the
            // finally block.
            if (result is null)
            {
                Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
                return;
            }
            // The dialog closes with Ok(true) only after a non-null result, which tells the caller
            // that the save succeeded.
            Dialog!.Close(DialogResult.Ok(true));
        }
        finally
        {
            // Runs on success, on a null result and on exceptions, so the save button is enabled
            // again whenever the dialog is still open.
            _busy = false;
        }
    }
}
