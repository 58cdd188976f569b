/*
 * Shows a MudBlazor dialog, built by hand in the render tree, that collects a service, a
 * practitioner, a customer, a date, a time and notes, then creates a wellness appointment through
 * the API client. The parent passes the option lists as parameters, and OnParametersSet preselects
 * the first entry of each list while that selection is still empty. Each select and picker writes
 * back to a private field through its change callback. SaveAsync reads those fields, turns the
 * local date and time into UTC and closes the dialog with an Ok result only when the API returns a
 * non-null result; otherwise it shows an error and the dialog stays open.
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
/// Dialógus wellness időpont létrehozásához (szolgáltatás, szakember, ügyfél, dátum és idő kiválasztásával).
/// </summary>
public class WellnessAppointmentCreateDialog : ComponentBase
{
    /// <summary>
    /// Cascaded by the enclosing MudBlazor dialog; Cancel and SaveAsync end the dialog through it,
    /// so the component expects to be opened as a dialog.
    /// </summary>
    [CascadingParameter]
    private IMudDialogInstance Dialog { get; set; } = null!;

    [Inject]
    private IStringLocalizer<Common> CL { get; set; } = null!;

    [Inject]
    private IStringLocalizer<Cyvidex.App.Shared.Resources.Components.Dialogs.WellnessAppointmentCreateDialog> L { get; set; } = null!;

    [Inject]
    private ISnackbar Snackbar { get; set; } = null!;

    [Inject]
    private ICyvidexApiClient Api { get; set; } = null!;

    /// <summary>
    /// Passed unchanged as the first argument of CreateWellnessAppointmentAsync.
    /// </summary>
    [Parameter]
    [EditorRequired]
    public string Tier { get; set; } = "spa";

    [Parameter]
    public IReadOnlyList<WellnessServiceDto> Services { get; set; } = Array.Empty<WellnessServiceDto>();

    [Parameter]
    public IReadOnlyList<WellnessWorkerDto> Workers { get; set; } = Array.Empty<WellnessWorkerDto>();

    [Parameter]
    public IReadOnlyList<WellnessClientDto> Clients { get; set; } = Array.Empty<WellnessClientDto>();

    /// <summary>
    /// The three selections start as Guid.Empty, which OnParametersSet and SaveAsync both treat as
    /// "nothing chosen".
    /// </summary>
    private Guid _serviceId;
    private Guid _practitionerId;
    private Guid _customerId;
    /// <summary>
    /// The date defaults to today and the time to 10:00, so the pickers start filled.
    /// </summary>
    private DateTime? _date = DateTime.Today;
    private TimeSpan? _time = TimeSpan.FromHours(10);
    private string? _notes;
    /// <summary>
    /// True while the create request runs; the Save button is disabled from it at render time.
    /// </summary>
    private bool _busy;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The content and actions are passed as method-group fragments, so they run again on every
        // render and always read the current field values.
        builder.OpenComponent<MudDialog>(0);
        builder.AddComponentParameter(1, "DialogContent", (RenderFragment)RenderContent);
        builder.AddComponentParameter(2, "DialogActions", (RenderFragment)RenderActions);
        builder.CloseComponent();
    }

    private void RenderContent(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals so the renderer can match components between
        // renders; items emitted in a loop reuse the same numbers on each pass.
        builder.OpenComponent<MudSelect<Guid>>(0);
        builder.AddComponentParameter(1, "Label", (string)L["Service"]);
        builder.AddComponentParameter(2, "Required", true);
        builder.AddComponentParameter(3, "Value", _serviceId);
        // Created with this component as receiver, so the component re-renders after the callback
        // without an explicit StateHasChanged.
        builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<Guid>(this, value => { _serviceId = value; }));
        builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(items =>
        {
            foreach (var s in Services)
            {
                items.OpenComponent<MudSelectItem<Guid>>(6);
                items.AddComponentParameter(7, "Value", s.Id);
                // A service named Massage with DurationMinutes 60 and a MinutesAbbrev text of
                // "min" is listed as "Massage (60 min)".
                items.AddComponentParameter(8, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(9, s.Name);
                    text.AddContent(10, " (");
                    text.AddContent(11, s.DurationMinutes);
                    text.AddContent(12, " ");
                    text.AddContent(13, (string)L["MinutesAbbrev"]);
                    text.AddContent(14, ")");
                }));
                items.CloseComponent();
            }
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudSelect<Guid>>(15);
        builder.AddComponentParameter(16, "Label", (string)L["Practitioner"]);
        builder.AddComponentParameter(17, "Required", true);
        builder.AddComponentParameter(18, "Class", "mt-3");
        builder.AddComponentParameter(19, "Value", _practitionerId);
        builder.AddComponentParameter(20, "ValueChanged", EventCallback.Factory.Create<Guid>(this, value => { _practitionerId = value; }));
        builder.AddComponentParameter(21, "ChildContent", (RenderFragment)(items =>
        {
            foreach (var w in Workers)
            {
                items.OpenComponent<MudSelectItem<Guid>>(22);
                // Practitioners and customers are keyed by UserId, and that value goes into the
                // created DTO.
                items.AddComponentParameter(23, "Value", w.UserId);
                items.AddComponentParameter(24, "ChildContent", (RenderFragment)(text => text.AddContent(25, w.DisplayName)));
                items.CloseComponent();
            }
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudSelect<Guid>>(26);
        builder.AddComponentParameter(27, "Label", (string)L["Customer"]);
        builder.AddComponentParameter(28, "Required", true);
        builder.AddComponentParameter(29, "Class", "mt-3");
        builder.AddComponentParameter(30, "Value", _customerId);
        builder.AddComponentParameter(31, "ValueChanged", EventCallback.Factory.Create<Guid>(this, value => { _customerId = value; }));
        builder.AddComponentParameter(32, "ChildContent", (RenderFragment)(items =>
        {
            foreach (var c in Clients)
            {
                items.OpenComponent<MudSelectItem<Guid>>(33);
                items.AddComponentParameter(34, "Value", c.UserId);
                items.AddComponentParameter(35, "ChildContent", (RenderFragment)(text => text.AddContent(36, c.DisplayName)));
                items.CloseComponent();
            }
        }));
        builder.CloseComponent();

        // Date and time share one row of the 12-column grid: 7 plus 5 columns.
        builder.OpenComponent<MudGrid>(37);
        builder.AddComponentParameter(38, "Spacing", 2);
        builder.AddComponentParameter(39, "Class", "mt-1");
        builder.AddComponentParameter(40, "ChildContent", (RenderFragment)(grid =>
        {
            grid.OpenComponent<MudItem>(41);
            grid.AddComponentParameter(42, "xs", 7);
            grid.AddComponentParameter(43, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudDatePicker>(44);
                item.AddComponentParameter(45, "Label", (string)L["Date"]);
                item.AddComponentParameter(46, "Required", true);
                item.AddComponentParameter(47, "Date", _date);
                item.AddComponentParameter(48, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, value => { _date = value; }));
                item.CloseComponent();
            }));
            grid.CloseComponent();

            grid.OpenComponent<MudItem>(49);
            grid.AddComponentParameter(50, "xs", 5);
            grid.AddComponentParameter(51, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudTimePicker>(52);
                item.AddComponentParameter(53, "Label", (string)L["Time"]);
                item.AddComponentParameter(54, "Required", true);
                item.AddComponentParameter(55, "Time", _time);
                item.AddComponentParameter(56, "TimeChanged", EventCallback.Factory.Create<TimeSpan?>(this, value => { _time = value; }));
                item.CloseComponent();
            }));
            grid.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudTextField<string>>(57);
        builder.AddComponentParameter(58, "Label", (string)L["Notes"]);
        builder.AddComponentParameter(59, "Lines", 3);
        // Caps typed notes at 2000 characters; SaveAsync passes the text on as is, and null when
        // nothing was entered.
        builder.AddComponentParameter(60, "MaxLength", 2000);
        builder.AddComponentParameter(61, "Class", "mt-3");
        builder.AddComponentParameter(62, "Value", _notes);
        builder.AddComponentParameter(63, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _notes = value; }));
        builder.CloseComponent();
    }

    private void RenderActions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(0);
        builder.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
        builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(text => text.AddContent(3, (string)CL["Cancel"])));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(4);
        builder.AddComponentParameter(5, "Color", Color.Primary);
        builder.AddComponentParameter(6, "Variant", Variant.Filled);
        builder.AddComponentParameter(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
        // Read at render time, so the button turns disabled only once a render happens after _busy
        // is set, which is at the first await in SaveAsync.
        builder.AddComponentParameter(8, "Disabled", _busy);
        builder.AddComponentParameter(9, "ChildContent", (RenderFragment)(text => text.AddContent(10, (string)CL["Save"])));
        builder.CloseComponent();
    }

    /// <summary>
    /// Runs each time parameters are set; the Guid.Empty checks keep a selection the user has
    /// already made from being replaced on a later parameter update. With an empty list the id
    /// stays empty, and SaveAsync then does nothing.
    /// </summary>
    protected override void OnParametersSet()
    {
        if (_serviceId == Guid.Empty && Services.Count > 0)
        {
            _serviceId = Services[0].Id;
        }

        if (_practitionerId == Guid.Empty && Workers.Count > 0)
        {
            _practitionerId = Workers[0].UserId;
        }

        if (_customerId == Guid.Empty && Clients.Count > 0)
        {
            _customerId = Clients[0].UserId;
        }
    }

    /// <summary>
    /// Closes the dialog as cancelled, with no result for the caller.
    /// </summary>
    private void Cancel() => Dialog.Cancel();

    private async Task SaveAsync()
    {
        // Returns without a message when any required value is missing.
        if (_serviceId == Guid.Empty || _practitionerId == Guid.Empty || _customerId == Guid.Empty || _date is null || _time is null)
        {
            return;
        }

        // Set before the await so that the render during the request disables Save and blocks a
        // second submission.
        _busy = true;
        try
        {
            // Drops any time part of the picked date and adds the picked time, e.g. a picked day
            // with 10:00 gives that day at 10:00.
            var startLocal = _date.Value.Date.Add(_time.Value);
            // Marks the value as local time of the running process and converts it, so at UTC+2 a
            // 10:00 start is sent as 08:00 UTC.
            var startUtc = new DateTimeOffset(DateTime.SpecifyKind(startLocal, DateTimeKind.Local)).ToUniversalTime();
            var dto = new WellnessAppointmentCreateDto(_serviceId, _practitionerId, _customerId, startUtc, _notes);
            // The second argument is always null here.
            var result = await Api.CreateWellnessAppointmentAsync(Tier, null, dto);

            // A null result counts as failure: a localized error is shown and the dialog stays
            // open for another try.
            if (result is null)
            {
                Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
                return;
            }

            // The caller receives true, not the created appointment.
            Dialog.Close(DialogResult.Ok(true));
        }
        finally
        {
            // Runs on success, on early return and when the API call throws, so Save is enabled
            // again; an exception still propagates after this.
            _busy = false;
        }
    }
}
