/*
 * Shows a card for one org's day-pass options and lets the owner add or retire options.
 * `OnInitializedAsync` loads the list through `LoadAsync`. The shared fields `_loading`,
 * `_loadError` and `_options` decide whether a progress bar, an error alert, an empty note or the
 * table is rendered. The add row under the table is bound to `_name`, `_days` and `_priceCents`
 * through `ValueChanged` callbacks. `AddAsync` and `DeactivateAsync` call the API and then rerun
 * `LoadAsync`, so the table always shows a freshly fetched list rather than a locally patched one.
 * Failures of those two actions appear as snackbars; load failures appear inline.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Gym;

/// <summary>
/// The gym owner's day-pass options editor: a table of the gym's
/// day-pass options (Name | Days | Price | Active | Retire) for the managed org,
/// loaded from <see cref="ICyvidexApiClient.GetDayPassOptionsAsync"/>, plus an
/// add row (Name / Days / Price in cents + an Add button) that calls
/// <see cref="ICyvidexApiClient.CreateDayPassOptionAsync"/> and a Retire action
/// that calls
/// <see cref="ICyvidexApiClient.DeactivateDayPassOptionAsync"/>.
/// </summary>
public class GymDayPassOptions : ComponentBase
{
    [Inject] private IStringLocalizer<Common> L { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>The managed org — the day-pass options are scoped under it.</summary>
    [Parameter]
    public Guid OrgId { get; set; }

    /// <summary>
    /// Starts true, so the first render shows the progress bar while the initial load is still
    /// pending.
    /// </summary>
    private bool _loading = true;
    private bool _loadError;
    /// <summary>
    /// Never null: a null API result is replaced by an empty array.
    /// </summary>
    private IReadOnlyList<DayPassOptionDto> _options = Array.Empty<DayPassOptionDto>();

    // add-row form fields.
    private string _name = "";
    /// <summary>
    /// Starts at 1 to match the Days field's Min of 1, and is reset to 1 after a successful add.
    /// </summary>
    private int _days = 1;
    /// <summary>
    /// The price is entered as whole cents; for example, 1250 is displayed as 12.50 in the table.
    /// </summary>
    private int _priceCents;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "Class", "pa-5");
        builder.AddComponentParameter(2, "Elevation", 2);
        builder.AddComponentParameter(3, "Style", "border-radius:16px;");
        builder.AddComponentParameter(4, "data-testid", "day-pass-options");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)RenderContent);
        builder.CloseComponent();
    }

    private void RenderContent(RenderTreeBuilder b)
    {
        b.OpenComponent<MudText>(6);
        b.AddComponentParameter(7, "Typo", Typo.subtitle1);
        b.AddComponentParameter(8, "Style", "font-weight:600;");
        b.AddComponentParameter(9, "Class", "mb-3");
        b.AddAttribute(10, "ChildContent", (RenderFragment)(inner => inner.AddContent(11, L["AcxDayPassTitle"].Value)));
        b.CloseComponent();

        // Returning early hides the table and the add row while a load is running.
        if (_loading)
        {
            b.OpenComponent<MudProgressLinear>(12);
            b.AddComponentParameter(13, "Indeterminate", true);
            b.AddComponentParameter(14, "Color", Color.Primary);
            b.CloseComponent();
            return;
        }

        // On a load error only the alert is shown, so the add row is hidden as well.
        if (_loadError)
        {
            b.OpenComponent<MudAlert>(15);
            b.AddComponentParameter(16, "Severity", Severity.Error);
            b.AddComponentParameter(17, "data-testid", "day-pass-load-error");
            b.AddAttribute(18, "ChildContent", (RenderFragment)(inner => inner.AddContent(19, L["AcxDayPassLoadError"].Value)));
            b.CloseComponent();
            return;
        }

        // An empty list still falls through to the add row below, so the first option can be
        // created.
        if (_options.Count == 0)
        {
            b.OpenComponent<MudText>(20);
            b.AddComponentParameter(21, "Typo", Typo.body2);
            b.AddComponentParameter(22, "Class", "mud-text-secondary");
            b.AddComponentParameter(23, "data-testid", "day-pass-options-empty");
            b.AddAttribute(24, "ChildContent", (RenderFragment)(inner => inner.AddContent(25, L["AcxDayPassEmpty"].Value)));
            b.CloseComponent();
        }
        else
        {
            b.OpenComponent<MudSimpleTable>(26);
            b.AddComponentParameter(27, "Dense", true);
            b.AddComponentParameter(28, "Hover", true);
            b.AddAttribute(29, "ChildContent", (RenderFragment)RenderTable);
            b.CloseComponent();
        }

        // The add-row numbering 69–115 continues after the 30–68 used by `RenderTable`.
        b.OpenComponent<MudGrid>(69);
        b.AddComponentParameter(70, "Class", "mt-4");
        b.AddComponentParameter(71, "Spacing", 2);
        b.AddAttribute(72, "ChildContent", (RenderFragment)RenderAddRow);
        b.CloseComponent();
    }

    private void RenderTable(RenderTreeBuilder b)
    {
        b.OpenElement(30, "thead");
        b.OpenElement(31, "tr");
        b.OpenElement(32, "th");
        b.AddContent(33, L["AcxDayPassColName"].Value);
        b.CloseElement();
        b.OpenElement(35, "th");
        b.AddContent(36, L["AcxDayPassColDays"].Value);
        b.CloseElement();
        b.OpenElement(38, "th");
        b.AddContent(39, L["AcxDayPassColPrice"].Value);
        b.CloseElement();
        b.OpenElement(41, "th");
        b.AddContent(42, L["AcxDayPassColActive"].Value);
        b.CloseElement();
        // This empty header sits above the Retire button column.
        b.AddMarkupContent(43, "<th></th>");
        b.CloseElement();
        b.CloseElement();

        b.OpenElement(45, "tbody");
        // Every row reuses the same sequence numbers and has no key, so Blazor matches rows by
        // position when the list changes.
        foreach (var o in _options)
        {
            b.OpenElement(46, "tr");
            b.AddAttribute(47, "data-testid", "day-pass-option-row");
            b.OpenElement(48, "td");
            b.AddContent(49, o.Name);
            b.CloseElement();
            b.OpenElement(51, "td");
            b.AddContent(52, o.DurationDays);
            b.CloseElement();
            b.OpenElement(54, "td");
            // The cents are divided by 100 as a decimal and formatted with two decimals using the
            // current culture: 1250 becomes 12.50 and 5 becomes 0.05, followed by a space and the
            // currency, such as 12.50 EUR.
            b.AddContent(55, ((decimal)o.PriceCents / 100m).ToString("0.00"));
            b.AddContent(56, " ");
            b.AddContent(57, o.Currency);
            b.CloseElement();
            b.OpenElement(59, "td");
            b.AddContent(60, L[o.IsActive ? "AcxDayPassYes" : "AcxDayPassNo"].Value);
            b.CloseElement();
            b.OpenElement(62, "td");
            // Only active options get a Retire button; inactive ones stay listed with an empty
            // last cell.
            if (o.IsActive)
            {
                b.OpenComponent<MudButton>(63);
                b.AddComponentParameter(64, "Size", Size.Small);
                b.AddComponentParameter(65, "OnClick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, () => DeactivateAsync(o.Id)));
                b.AddComponentParameter(66, "data-testid", $"deactivate-{o.Id}");
                b.AddAttribute(67, "ChildContent", (RenderFragment)(label => label.AddContent(68, L["AcxDayPassRetire"].Value)));
                b.CloseComponent();
            }
            b.CloseElement();
            b.CloseElement();
        }
        b.CloseElement();
    }

    private void RenderAddRow(RenderTreeBuilder b)
    {
        b.OpenComponent<MudItem>(73);
        b.AddComponentParameter(74, "xs", 12);
        b.AddComponentParameter(75, "sm", 4);
        b.AddAttribute(76, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<MudTextField<string>>(77);
            item.AddComponentParameter(78, "Label", L["AcxDayPassColName"].Value);
            item.AddComponentParameter(79, "data-testid", "new-name");
            item.AddComponentParameter(80, "Value", _name);
            // An `EventCallback` created with `this` as receiver re-renders this component after
            // the field is updated.
            item.AddComponentParameter(81, "ValueChanged",
                EventCallback.Factory.Create<string>(this, value => _name = value));
            item.CloseComponent();
        }));
        b.CloseComponent();

        b.OpenComponent<MudItem>(83);
        b.AddComponentParameter(84, "xs", 6);
        b.AddComponentParameter(85, "sm", 2);
        b.AddAttribute(86, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<MudNumericField<int>>(87);
            item.AddComponentParameter(88, "Label", L["AcxDayPassColDays"].Value);
            // Min limits what the field accepts; `AddAsync` sends `_days` as it stands.
            item.AddComponentParameter(89, "Min", 1);
            item.AddComponentParameter(90, "data-testid", "new-days");
            item.AddComponentParameter(91, "Value", _days);
            item.AddComponentParameter(92, "ValueChanged",
                EventCallback.Factory.Create<int>(this, value => _days = value));
            item.CloseComponent();
        }));
        b.CloseComponent();

        b.OpenComponent<MudItem>(94);
        b.AddComponentParameter(95, "xs", 6);
        b.AddComponentParameter(96, "sm", 3);
        b.AddAttribute(97, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<MudNumericField<int>>(98);
            item.AddComponentParameter(99, "Label", L["AcxDayPassPriceCentsLabel"].Value);
            item.AddComponentParameter(100, "Min", 0);
            item.AddComponentParameter(101, "data-testid", "new-price");
            item.AddComponentParameter(102, "Value", _priceCents);
            item.AddComponentParameter(103, "ValueChanged",
                EventCallback.Factory.Create<int>(this, value => _priceCents = value));
            item.CloseComponent();
        }));
        b.CloseComponent();

        b.OpenComponent<MudItem>(105);
        b.AddComponentParameter(106, "xs", 12);
        b.AddComponentParameter(107, "sm", 3);
        b.AddAttribute(108, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<MudButton>(109);
            item.AddComponentParameter(110, "Variant", Variant.Filled);
            item.AddComponentParameter(111, "Color", Color.Primary);
            item.AddComponentParameter(112, "OnClick",
                EventCallback.Factory.Create<MouseEventArgs>(this, AddAsync));
            item.AddComponentParameter(113, "data-testid", "add-option");
            item.AddAttribute(114, "ChildContent", (RenderFragment)(label => label.AddContent(115, L["AcxDayPassAdd"].Value)));
            item.CloseComponent();
        }));
        b.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        await LoadAsync();
    }

    private async Task LoadAsync()
    {
        // Clearing `_loadError` at the start lets a later successful reload drop an earlier error.
        _loading = true;
        _loadError = false;
        try
        {
            var list = await Api.GetDayPassOptionsAsync(OrgId);
            _options = list ?? Array.Empty<DayPassOptionDto>();
        }
        catch (Exception)
        {
            // Any exception marks the load as failed; its message is discarded.
            _loadError = true;
        }
        finally
        {
            // `finally` guarantees the progress bar is cleared whether the call succeeded or
            // failed.
            _loading = false;
        }
    }

    private async Task AddAsync()
    {
        // A blank or whitespace-only name is ignored without any message.
        if (string.IsNullOrWhiteSpace(_name))
        {
            return;
        }

        try
        {
            var created = await Api.CreateDayPassOptionAsync(OrgId,
                new UpsertDayPassOptionDto(_name, _days, _priceCents, "EUR"));
            // A null result is treated as a failure with the same snackbar as an exception, and
            // the form keeps its values.
            if (created is null)
            {
                Snackbar.Add(L["AcxDayPassCreateFailed"].Value, Severity.Error);
                return;
            }

            // reset the add row + refresh the table.
            _name = "";
            _days = 1;
            _priceCents = 0;
            // The list is refetched instead of appending `created`, so the table reflects the
            // server's ordering and fields.
            await LoadAsync();
        }
        catch (Exception)
        {
            Snackbar.Add(L["AcxDayPassCreateFailed"].Value, Severity.Error);
        }
    }

    private async Task DeactivateAsync(Guid id)
    {
        try
        {
            // The call's result is not inspected; only an exception counts as failure, and on
            // success the reload picks up the server's updated state.
            await Api.DeactivateDayPassOptionAsync(OrgId, id);
            await LoadAsync();
        }
        catch (Exception)
        {
            // After a failed deactivation the list is not reloaded and stays as it was.
            Snackbar.Add(L["AcxDayPassDeactivateFailed"].Value, Severity.Error);
        }
    }
}
