/*
 * Runs a form dialog that creates a new membership package when `Package` is null and edits the
 * given one otherwise. The markup is built in `BuildRenderTree`, and each input reads from and
 * writes back to a private field. `OnInitialized` copies an existing package into those fields.
 * `SaveAsync` turns the price into cents, calls the create or update API, and closes the dialog
 * with `Ok(true)` only on success. Any failure keeps the dialog open and shows `_error` as an
 * alert.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Dialogs;

/// <summary>Create or edit the org's membership package.</summary>
public class PackageEditDialog : ComponentBase
{
    /// <summary>
    /// The dialog instance supplied by MudBlazor; `Cancel` and the success path of `SaveAsync` use
    /// it to dismiss the dialog.
    /// </summary>
    [CascadingParameter] private IMudDialogInstance MudDialog { get; set; } = null!;
    [Parameter, EditorRequired] public Guid OrgId { get; set; }
    /// <summary>
    /// Null selects create mode. A value selects edit mode, which shows the Active switch and calls
    /// the update API with its `Id`.
    /// </summary>
    [Parameter] public MembershipPackageDto? Package { get; set; }
    [Inject] private ILogger<PackageEditDialog> Logger { get; set; } = null!;
    [Inject] private ICyvidexApiClient Api { get; set; } = null!;

    private string _name = string.Empty;
    private string _description = string.Empty;
    /// <summary>
    /// The price is held in major units for the numeric field. It is converted from `PriceCents` on
    /// load and back to cents on save.
    /// </summary>
    private decimal _priceEuros;
    private string _currency = "EUR";
    private bool _active = true;
    /// <summary>
    /// Disables the Save button while `SaveAsync` is running, so a second click cannot start
    /// another request.
    /// </summary>
    private bool _busy;
    /// <summary>
    /// When non-null, this is shown as an error alert under the fields. Each save attempt clears it
    /// first.
    /// </summary>
    private string? _error;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed constants tied to each source position, and Blazor's diffing
        // matches frames by them. New frames need new, distinct numbers.
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudTextField<string>>(2);
            content.AddComponentParameter(3, "Label", "Name");
            content.AddComponentParameter(4, "MaxLength", 128);
            content.AddComponentParameter(5, "Variant", Variant.Outlined);
            content.AddComponentParameter(6, "Class", "mb-3");
            content.AddComponentParameter(7, "data-testid", "pkg-name");
            content.AddComponentParameter(8, "Value", _name);
            // Each `ValueChanged` callback writes the edited value back to its field, which keeps
            // the input and the field in step.
            content.AddComponentParameter(9, "ValueChanged", EventCallback.Factory.Create<string>(this, v => _name = v));
            content.CloseComponent();

            content.OpenComponent<MudTextField<string>>(11);
            content.AddComponentParameter(12, "Label", "Description");
            content.AddComponentParameter(13, "Lines", 2);
            content.AddComponentParameter(14, "MaxLength", 2000);
            content.AddComponentParameter(15, "Variant", Variant.Outlined);
            content.AddComponentParameter(16, "Class", "mb-3");
            content.AddComponentParameter(17, "Value", _description);
            content.AddComponentParameter(18, "ValueChanged", EventCallback.Factory.Create<string>(this, v => _description = v));
            content.CloseComponent();

            content.OpenComponent<MudNumericField<decimal>>(20);
            content.AddComponentParameter(21, "Label", "Monthly price");
            // The field's minimum is zero, which is meant to stop negative prices being entered
            // here.
            content.AddComponentParameter(22, "Min", 0m);
            content.AddComponentParameter(23, "Variant", Variant.Outlined);
            content.AddComponentParameter(24, "Class", "mb-3");
            content.AddComponentParameter(25, "Value", _priceEuros);
            content.AddComponentParameter(26, "ValueChanged", EventCallback.Factory.Create<decimal>(this, v => _priceEuros = v));
            content.CloseComponent();

            content.OpenComponent<MudTextField<string>>(28);
            content.AddComponentParameter(29, "Label", "Currency");
            content.AddComponentParameter(30, "MaxLength", 3);
            content.AddComponentParameter(31, "Variant", Variant.Outlined);
            content.AddComponentParameter(32, "Class", "mb-3");
            content.AddComponentParameter(33, "Value", _currency);
            content.AddComponentParameter(34, "ValueChanged", EventCallback.Factory.Create<string>(this, v => _currency = v));
            content.CloseComponent();

            // The switch appears only in edit mode. The create DTO has no active flag, so a new
            // package is sent without one.
            if (Package is not null)
            {
                content.OpenComponent<MudSwitch<bool>>(35);
                content.AddComponentParameter(36, "Label", "Active");
                content.AddComponentParameter(37, "Color", Color.Primary);
                content.AddComponentParameter(38, "Value", _active);
                content.AddComponentParameter(39, "ValueChanged", EventCallback.Factory.Create<bool>(this, v => _active = v));
                content.CloseComponent();
            }

            if (_error is not null)
            {
                content.OpenComponent<MudAlert>(40);
                content.AddComponentParameter(41, "Severity", Severity.Error);
                content.AddComponentParameter(42, "Class", "mt-2");
                content.AddAttribute(43, "ChildContent", (RenderFragment)(alert => alert.AddContent(44, _error)));
                content.CloseComponent();
            }
        }));
        builder.AddAttribute(45, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(46);
            actions.AddComponentParameter(47, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actions.AddAttribute(48, "ChildContent", (RenderFragment)(button => button.AddContent(49, "Cancel")));
            actions.CloseComponent();

            actions.OpenComponent<MudButton>(51);
            actions.AddComponentParameter(52, "Color", Color.Primary);
            actions.AddComponentParameter(53, "Variant", Variant.Filled);
            actions.AddComponentParameter(54, "Disabled", _busy);
            actions.AddComponentParameter(55, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
            actions.AddComponentParameter(56, "data-testid", "pkg-save");
            actions.AddAttribute(57, "ChildContent", (RenderFragment)(button => button.AddContent(58, "Save")));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Runs once when the dialog opens and copies the package into the form fields, so edits never
    /// change `Package` itself. For example, `PriceCents` 1999 becomes 19.99.
    /// </summary>
    protected override void OnInitialized()
    {
        if (Package is { } p)
        {
            _name = p.Name;
            _description = p.Description;
            _priceEuros = p.PriceCents / 100m;
            _currency = p.Currency;
            _active = p.Active;
        }
    }

    private void Cancel() => MudDialog.Cancel();

    private async Task SaveAsync()
    {
        // Clears any earlier error and marks the dialog busy before the request starts.
        _busy = true; _error = null;
        // `Math.Round` on a decimal rounds midpoints to even by default. So 12.345 becomes 1234.5
        // and then 1234 cents, while 12.355 becomes 1235.5 and then 1236 cents.
        var cents = (long)Math.Round(_priceEuros * 100m);
        try
        {
            if (Package is null)
            {
                // The create path always sends a monthly period and no cancellation token.
                var created = await Api.CreateMembershipPackageAsync(OrgId,
                    new MembershipPackageCreateDto(_name, _description, cents, _currency,
                        Cyvidex.Domain.Enums.PackagePeriod.Monthly), ct: default);
                // A null response counts as failure. The method returns before `Close`, so the
                // dialog stays open with the message, and `finally` still clears `_busy`.
                if (created is null)
                {
                    _error = "Could not create the package.";
                    Logger.LogWarning("Membership.Package.Create failed orgId={OrgId} reason=null-response", OrgId);
                    return;
                }
                Logger.LogInformation("Membership.Package.Create ok orgId={OrgId} id={Id}", OrgId, created.Id);
            }
            else
            {
                // The update path also sends `_active`, which the create DTO does not carry.
                var ok = await Api.UpdateMembershipPackageAsync(OrgId, Package.Id,
                    new MembershipPackageUpdateDto(_name, _description, cents, _currency, _active), ct: default);
                if (ok is null)
                {
                    _error = "Could not update the package.";
                    Logger.LogWarning("Membership.Package.Update failed orgId={OrgId} id={Id} reason=null-response", OrgId, Package.Id);
                    return;
                }
                Logger.LogInformation("Membership.Package.Update ok orgId={OrgId} id={Id} active={Active}", OrgId, Package.Id, _active);
            }
            // This is reached only after a successful create or update, so the caller gets a true
            // result only then.
            MudDialog.Close(DialogResult.Ok(true));
        }
        catch (Exception ex)
        {
            // Any exception from either path ends up here. It shows one generic message and logs
            // whether it was a create or an update.
            _error = "Could not save the package.";
            Logger.LogError(ex, "Membership.Package.Save failed orgId={OrgId} isCreate={IsCreate}", OrgId, Package is null);
        }
        finally { _busy = false; }
    }
}
