/*
 * Renders a MudBlazor dialog with five optional numeric body-measurement inputs and, on Save,
 * packs them into a BodyMetricCreateDto that it returns as the dialog result without calling any
 * API itself. Each input is bound two ways: its Value attribute reads one private nullable field,
 * and its ValueChanged callback writes that field back, so Submit sees the latest edits. Submit
 * stamps the reading with the current UTC time and turns every empty or non-positive entry into
 * null. Cancel closes the dialog with no data.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Dialogs;

/// <summary>
/// Presentational: collects a measurement reading then submits it (the caller performs the API write).
/// Blank measurements are omitted.
/// </summary>
public class LogMetricDialog : ComponentBase
{
    /// <summary>
    /// The enclosing MudBlazor dialog cascades this instance, so the component must be shown inside
    /// a dialog; both buttons close it through this reference.
    /// </summary>
    [CascadingParameter] MudBlazor.IMudDialogInstance Dialog { get; set; } = null!;

    /// <summary>
    /// CL resolves strings shared across components (title, weight label, button captions); L
    /// resolves the keys specific to this dialog.
    /// </summary>
    [Inject] IStringLocalizer<Common> CL { get; set; } = null!;
    [Inject] IStringLocalizer<Cyvidex.App.Shared.Resources.Components.Dialogs.LogMetricDialog> L { get; set; } = null!;

    /// <summary>
    /// These fields are nullable so an emptied input stays null rather than zero. Each is written
    /// only by its input's ValueChanged callback and read only by Submit; heart rate is an int, so
    /// only whole beats are held.
    /// </summary>
    private decimal? _weightKg;
    private decimal? _bodyFatPct;
    private int? _hr;
    private decimal? _sleep;
    private decimal? _water;

    /// <summary>
    /// The tree is built by hand, without Razor markup. Each sequence number is a distinct literal
    /// that Blazor's diff uses to match frames between renders, so any new component or attribute
    /// needs its own unused constant, not a computed or reused one.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        // MudDialog receives its title, content and action slots as RenderFragment-typed
        // attributes.
        builder.AddAttribute(1, "TitleContent", (RenderFragment)(title =>
        {
            title.OpenComponent<MudText>(2);
            title.AddAttribute(3, "Typo", Typo.h6);
            title.AddAttribute(4, "ChildContent", (RenderFragment)(text => text.AddContent(5, (string)CL["LogMeasurement"])));
            title.CloseComponent();
        }));
        builder.AddAttribute(6, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudGrid>(7);
            content.AddAttribute(8, "Spacing", 3);
            content.AddAttribute(9, "ChildContent", (RenderFragment)(grid =>
            {
                // Each MudItem spans the full row on extra-small screens (xs 12) and half a row
                // from small widths up (sm 6), which puts the first four inputs two to a row.
                grid.OpenComponent<MudItem>(10);
                grid.AddAttribute(11, "xs", 12);
                grid.AddAttribute(12, "sm", 6);
                grid.AddAttribute(13, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudNumericField<decimal?>>(14);
                    item.AddAttribute(15, "Label", CL["WeightKg"].Value);
                    item.AddAttribute(16, "Variant", Variant.Outlined);
                    item.AddAttribute(17, "Min", (decimal?)0m);
                    item.AddAttribute(18, "Step", (decimal?)0.1m);
                    item.AddAttribute(19, "Format", "F1");
                    item.AddAttribute(20, "data-testid", "body-metric-value-input");
                    item.AddAttribute(21, "Value", _weightKg);
                    // The callback is created with this component as its receiver, so Blazor
                    // re-renders the dialog after the field changes and the input gets the new
                    // Value back.
                    item.AddAttribute(22, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => { _weightKg = value; }));
                    item.CloseComponent();
                }));
                grid.CloseComponent();

                grid.OpenComponent<MudItem>(23);
                grid.AddAttribute(24, "xs", 12);
                grid.AddAttribute(25, "sm", 6);
                grid.AddAttribute(26, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudNumericField<decimal?>>(27);
                    item.AddAttribute(28, "Label", L["BodyFatPct"].Value);
                    item.AddAttribute(29, "Variant", Variant.Outlined);
                    item.AddAttribute(30, "Min", (decimal?)0m);
                    // Body fat is bounded to 0–100 percent. An entry of exactly 0 still reaches
                    // Submit, which treats it as blank.
                    item.AddAttribute(31, "Max", (decimal?)100m);
                    item.AddAttribute(32, "Step", (decimal?)0.1m);
                    item.AddAttribute(33, "Format", "F1");
                    item.AddAttribute(34, "Value", _bodyFatPct);
                    item.AddAttribute(35, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => { _bodyFatPct = value; }));
                    item.CloseComponent();
                }));
                grid.CloseComponent();

                grid.OpenComponent<MudItem>(36);
                grid.AddAttribute(37, "xs", 12);
                grid.AddAttribute(38, "sm", 6);
                grid.AddAttribute(39, "ChildContent", (RenderFragment)(item =>
                {
                    // Heart rate uses int? with bounds 0–300. No Step or Format is set, so the
                    // field's defaults apply.
                    item.OpenComponent<MudNumericField<int?>>(40);
                    item.AddAttribute(41, "Label", L["RestingHeartRate"].Value);
                    item.AddAttribute(42, "Variant", Variant.Outlined);
                    item.AddAttribute(43, "Min", (int?)0);
                    item.AddAttribute(44, "Max", (int?)300);
                    item.AddAttribute(45, "Value", _hr);
                    item.AddAttribute(46, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => { _hr = value; }));
                    item.CloseComponent();
                }));
                grid.CloseComponent();

                grid.OpenComponent<MudItem>(47);
                grid.AddAttribute(48, "xs", 12);
                grid.AddAttribute(49, "sm", 6);
                grid.AddAttribute(50, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudNumericField<decimal?>>(51);
                    item.AddAttribute(52, "Label", L["SleepHours"].Value);
                    item.AddAttribute(53, "Variant", Variant.Outlined);
                    // Sleep is limited to one day's hours, 0–24, in half-hour steps.
                    item.AddAttribute(54, "Min", (decimal?)0m);
                    item.AddAttribute(55, "Max", (decimal?)24m);
                    item.AddAttribute(56, "Step", (decimal?)0.5m);
                    item.AddAttribute(57, "Format", "F1");
                    item.AddAttribute(58, "Value", _sleep);
                    item.AddAttribute(59, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => { _sleep = value; }));
                    item.CloseComponent();
                }));
                grid.CloseComponent();

                grid.OpenComponent<MudItem>(60);
                grid.AddAttribute(61, "xs", 12);
                // Water sets only xs 12, so it takes a full row at every width below the four
                // paired inputs. Format F2 matches its 0.25 step, so 1.75 litres shows in full.
                grid.AddAttribute(62, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudNumericField<decimal?>>(63);
                    item.AddAttribute(64, "Label", L["WaterLiters"].Value);
                    item.AddAttribute(65, "Variant", Variant.Outlined);
                    item.AddAttribute(66, "Min", (decimal?)0m);
                    item.AddAttribute(67, "Step", (decimal?)0.25m);
                    item.AddAttribute(68, "Format", "F2");
                    item.AddAttribute(69, "Value", _water);
                    item.AddAttribute(70, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => { _water = value; }));
                    item.CloseComponent();
                }));
                grid.CloseComponent();
            }));
            content.CloseComponent();
        }));
        builder.AddAttribute(71, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(72);
            // Cancel closes with a cancelled DialogResult and no DTO.
            actions.AddAttribute(73, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Dialog.Cancel()));
            actions.AddAttribute(74, "ChildContent", (RenderFragment)(text => text.AddContent(75, (string)CL["Cancel"])));
            actions.CloseComponent();

            actions.OpenComponent<MudButton>(76);
            actions.AddAttribute(77, "Color", Color.Primary);
            actions.AddAttribute(78, "Variant", Variant.Filled);
            // Save does no validation: even with every field empty, it closes with a DTO whose
            // measurement values are all null.
            actions.AddAttribute(79, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
            actions.AddAttribute(80, "data-testid", "body-metric-save");
            actions.AddAttribute(81, "ChildContent", (RenderFragment)(text => text.AddContent(82, (string)CL["Save"])));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds the create DTO and hands it back through the dialog result; storing it is left to
    /// whoever opened the dialog.
    /// </summary>
    private void Submit()
    {
        // The time is taken when Save is clicked, in UTC, so the reading is stamped with the
        // moment the dialog closes, not when it opened.
        var measuredAt = DateTimeOffset.UtcNow;
        // The pattern "is > 0" matches only a non-null value above zero, so null, 0 and negatives
        // all become null. For example, weight 0 and heart rate 62 give a null weight and a heart
        // rate of 62. The last argument is always null here.
        var dto = new BodyMetricCreateDto(
            measuredAt,
            _weightKg is > 0 ? _weightKg : null,
            _bodyFatPct is > 0 ? _bodyFatPct : null,
            _hr is > 0 ? _hr : null,
            _sleep is > 0 ? _sleep : null,
            _water is > 0 ? _water : null,
            null);
        // Ok carries the DTO as the result data, so the opener must read it from the DialogResult
        // to save it.
        Dialog.Close(DialogResult.Ok(dto));
    }
}
