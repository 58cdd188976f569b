/*
 * Edits which services or service categories a package includes, with a monthly quantity for each
 * line. `OnInitializedAsync` loads the org's bookable services for the dropdowns and turns the
 * package's current entitlements into editable rows. While that runs, only a progress bar is
 * shown. The user can change, add or delete rows, and `SaveAsync` sends the whole row list in one
 * call. The dialog closes with `Ok(true)` only when that call succeeds.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Dialogs;

/// <summary>Edits what a package includes: each line is a service — or category — plus
/// a monthly quantity.</summary>
public class PackageEntitlementsDialog : ComponentBase
{
    /// <summary>
    /// A mutable row bound to one line of inputs. It can hold a service, a category or both, and
    /// `SaveAsync` chooses between them. `Quantity` starts at 1.
    /// </summary>
    private sealed class Row
    {
        public Guid? ServiceId { get; set; }
        public string? Category { get; set; }
        public int Quantity { get; set; } = 1;
    }

    [CascadingParameter] private IMudDialogInstance MudDialog { get; set; } = null!;
    [Parameter, EditorRequired] public Guid OrgId { get; set; }
    /// <summary>
    /// The package's `Id` is used both to load its entitlements and to save them.
    /// </summary>
    [Parameter, EditorRequired] public MembershipPackageDto Package { get; set; } = null!;
    [Inject] private ICyvidexApiClient Api { get; set; } = null!;

    /// <summary>
    /// This list is changed in place by the loader, by `AddRow` and by the delete buttons. Its
    /// order is the order the lines are shown and sent.
    /// </summary>
    private readonly List<Row> _rows = new();
    private List<BookableServiceDto> _services = new();
    /// <summary>
    /// Starts true, so the first render shows only the progress bar until loading finishes.
    /// </summary>
    private bool _loading = true;
    private bool _busy;
    private string? _error;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
        {
            if (_loading)
            {
                content.OpenComponent<MudProgressLinear>(2);
                content.AddComponentParameter(3, "Indeterminate", true);
                content.AddComponentParameter(4, "Color", Color.Primary);
                content.CloseComponent();
                // The early return skips the rows and the error alert. The actions fragment is
                // separate, so it still renders.
                return;
            }

            foreach (var row in _rows)
            {
                content.OpenElement(5, "div");
                content.AddAttribute(6, "class", "d-flex align-center gap-2 mb-2");

                content.OpenComponent<MudSelect<Guid?>>(7);
                content.AddComponentParameter(8, "Label", "Service");
                content.AddComponentParameter(9, "Variant", Variant.Outlined);
                content.AddComponentParameter(10, "Clearable", true);
                content.AddComponentParameter(11, "Dense", true);
                content.AddComponentParameter(12, "Class", "flex-grow-1");
                content.AddComponentParameter(13, "Value", row.ServiceId);
                // The lambda captures this iteration's `row`, so each input edits its own `Row`
                // object.
                content.AddComponentParameter(14, "ValueChanged", EventCallback.Factory.Create<Guid?>(this, v => row.ServiceId = v));
                content.AddAttribute(15, "ChildContent", (RenderFragment)(options =>
                {
                    // The options come from `_services`. Clearing the select sets the row's
                    // `ServiceId` back to null.
                    foreach (var service in _services)
                    {
                        options.OpenComponent<MudSelectItem<Guid?>>(16);
                        options.AddComponentParameter(17, "Value", (Guid?)service.Id);
                        options.AddAttribute(18, "ChildContent", (RenderFragment)(item => item.AddContent(19, service.Name)));
                        options.CloseComponent();
                    }
                }));
                content.CloseComponent();

                content.OpenComponent<MudTextField<string>>(21);
                content.AddComponentParameter(22, "Label", "…or category");
                content.AddComponentParameter(23, "Variant", Variant.Outlined);
                content.AddComponentParameter(24, "Class", "flex-grow-1");
                content.AddComponentParameter(25, "Value", row.Category);
                // A typed category is kept on the row even when a service is also picked.
                // `SaveAsync` drops it in that case.
                content.AddComponentParameter(26, "ValueChanged", EventCallback.Factory.Create<string>(this, v => row.Category = v));
                content.CloseComponent();

                content.OpenComponent<MudNumericField<int>>(28);
                content.AddComponentParameter(29, "Label", "Qty/mo");
                // The quantity field's minimum is 1.
                content.AddComponentParameter(30, "Min", 1);
                content.AddComponentParameter(31, "Variant", Variant.Outlined);
                content.AddComponentParameter(32, "Style", "max-width: 90px;");
                content.AddComponentParameter(33, "Value", row.Quantity);
                content.AddComponentParameter(34, "ValueChanged", EventCallback.Factory.Create<int>(this, v => row.Quantity = v));
                content.CloseComponent();

                content.OpenComponent<MudIconButton>(36);
                content.AddComponentParameter(37, "Icon", Icons.Material.Filled.Delete);
                // Removes this row object from `_rows`, and the re-render after the click drops it
                // from the screen. Deleting every row leaves an empty list to save.
                content.AddComponentParameter(38, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _rows.Remove(row)));
                content.CloseComponent();

                content.CloseElement();
            }

            content.OpenComponent<MudButton>(39);
            content.AddComponentParameter(40, "StartIcon", Icons.Material.Filled.Add);
            content.AddComponentParameter(41, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddRow));
            content.AddAttribute(42, "ChildContent", (RenderFragment)(button => button.AddContent(43, "Add inclusion")));
            content.CloseComponent();

            if (_error is not null)
            {
                content.OpenComponent<MudAlert>(44);
                content.AddComponentParameter(45, "Severity", Severity.Error);
                content.AddComponentParameter(46, "Class", "mt-2");
                content.AddAttribute(47, "ChildContent", (RenderFragment)(alert => alert.AddContent(48, _error)));
                content.CloseComponent();
            }
        }));
        builder.AddAttribute(49, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(50);
            actions.AddComponentParameter(51, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actions.AddAttribute(52, "ChildContent", (RenderFragment)(button => button.AddContent(53, "Cancel")));
            actions.CloseComponent();

            actions.OpenComponent<MudButton>(55);
            actions.AddComponentParameter(56, "Color", Color.Primary);
            actions.AddComponentParameter(57, "Variant", Variant.Filled);
            actions.AddComponentParameter(58, "Disabled", _busy);
            actions.AddComponentParameter(59, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
            actions.AddComponentParameter(60, "data-testid", "ent-save");
            actions.AddAttribute(61, "ChildContent", (RenderFragment)(button => button.AddContent(62, "Save")));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        // The services are fetched before the entitlements, and both arrive before any row is
        // built.
        var services = await Api.GetAppointmentServicesAsync(OrgId);
        _services = services.ToList();
        var current = await Api.GetPackageEntitlementsAsync(OrgId, Package.Id);
        // Each existing entitlement becomes one row with its service, category and quantity.
        foreach (var e in current)
            _rows.Add(new Row { ServiceId = e.BookableServiceId, Category = e.ServiceCategory, Quantity = e.QuantityPerPeriod });
        // When the package has no entitlements yet, one blank row is added so the form still shows
        // inputs.
        if (_rows.Count == 0) _rows.Add(new Row());
        // Blazor re-renders after `OnInitializedAsync` completes, so clearing this flag swaps the
        // progress bar for the rows.
        _loading = false;
    }

    private void AddRow() => _rows.Add(new Row());

    private void Cancel() => MudDialog.Cancel();

    private async Task SaveAsync()
    {
        _busy = true; _error = null;
        try
        {
            // The service takes priority over the category. A row of {service X, "Yoga", 2} is
            // sent as (X, null, 2), and {null, "Yoga", 4} is sent as (null, "Yoga", 4). A blank
            // row goes as (null, null, 1).
            var lines = _rows
                .Select(r => new PackageEntitlementDto(r.ServiceId, r.ServiceId is null ? r.Category : null, r.Quantity))
                .ToList();
            // All lines go in a single call, in the order of `_rows`.
            await Api.SetPackageEntitlementsAsync(OrgId, Package.Id, lines);
            MudDialog.Close(DialogResult.Ok(true));
        }
        catch { _error = "Could not save. Please try again."; }
        finally { _busy = false; }
    }
}
