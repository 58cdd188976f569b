/*
 * A dialog that collects a treatment session's date, duration, progress notes and exercises, and
 * posts them to the API for the plan in TreatmentPlanId. The render tree is built by hand:
 * BuildRenderTree wraps a MudDialog whose content and action fragments come from
 * BuildDialogContent and BuildDialogActions. Each input writes back to a private field through its
 * changed callback, and SaveAsync reads those fields when Save is clicked. The dialog closes with
 * Ok(true) only after the API returns a non-null session; a null result or an exception logs,
 * shows a snackbar and leaves the dialog open for another try.
 */
namespace Cyvidex.App.Shared.Components.Dialogs;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Resources.Components.Dialogs;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

public class TreatmentSessionLogDialog : ComponentBase
{
    /// <summary>
    /// These initial values are what the inputs show on first render: today's date and a duration
    /// of 45.
    /// </summary>
    private DateTime? _sessionDate = DateTime.Today;
    private int _duration = 45;
    private string? _progressNotes;
    private string? _exercisesPerformed;
    /// <summary>
    /// True while SaveAsync is running; it feeds the Save button's Disabled parameter, so it only
    /// takes effect on the next render.
    /// </summary>
    private bool _busy;

    /// <summary>
    /// Supplied by the enclosing MudBlazor dialog; Cancel and SaveAsync use it to close the dialog.
    /// </summary>
    [CascadingParameter]
    private IMudDialogInstance Dialog { get; set; } = default!;

    /// <summary>
    /// Sent to the API unchanged; a default Guid.Empty is not rejected here.
    /// </summary>
    [Parameter]
    public Guid TreatmentPlanId { get; set; }

    [Inject]
    private ILogger<TreatmentSessionLogDialog> Logger { get; set; } = default!;

    [Inject]
    private IStringLocalizer<Common> CL { get; set; } = default!;

    /// <summary>
    /// Fully qualified because the resource type has the same simple name as this component.
    /// </summary>
    [Inject]
    private IStringLocalizer<Cyvidex.App.Shared.Resources.Components.Dialogs.TreatmentSessionLogDialog> L { get; set; } = default!;

    [Inject]
    private ISnackbar Snackbar { get; set; } = default!;

    [Inject]
    private ICyvidexApiClient Api { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        // The method groups are cast to RenderFragment, so MudDialog calls them when it renders
        // each slot.
        builder.AddComponentParameter(1, "DialogContent", (RenderFragment)BuildDialogContent);
        builder.AddComponentParameter(2, "DialogActions", (RenderFragment)BuildDialogActions);
        builder.CloseComponent();
    }

    private void BuildDialogContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudGrid>(0);
        builder.AddComponentParameter(1, "Spacing", 2);
        // Each nested fragment gets its own builder, so sequence numbers restart at 0 inside it;
        // numbers must stay fixed per source position for Blazor's diffing to match frames.
        builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(grid =>
        {
            grid.OpenComponent<MudItem>(0);
            grid.AddComponentParameter(1, "xs", 12);
            grid.AddComponentParameter(2, "sm", 6);
            grid.AddComponentParameter(3, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudDatePicker>(0);
                item.AddComponentParameter(1, "Label", L["SessionDate"].Value);
                item.AddComponentParameter(2, "Required", true);
                item.AddComponentParameter(3, "Date", _sessionDate);
                // Binding is done by hand as value plus changed callback; creating the callback
                // with this as receiver makes this component re-render after the field is updated.
                item.AddComponentParameter(4, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, value => { _sessionDate = value; }));
                item.CloseComponent();
            }));
            grid.CloseComponent();

            grid.OpenComponent<MudItem>(4);
            grid.AddComponentParameter(5, "xs", 12);
            grid.AddComponentParameter(6, "sm", 6);
            grid.AddComponentParameter(7, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudNumericField<int>>(0);
                item.AddComponentParameter(1, "Label", L["DurationMin"].Value);
                item.AddComponentParameter(2, "Required", true);
                // Bounds on the numeric field only; SaveAsync sends _duration without checking it
                // again, and zero is allowed.
                item.AddComponentParameter(3, "Min", 0);
                item.AddComponentParameter(4, "Max", 600);
                item.AddComponentParameter(5, "Value", _duration);
                item.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<int>(this, value => { _duration = value; }));
                item.CloseComponent();
            }));
            grid.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudTextField<string>>(3);
        builder.AddComponentParameter(4, "Label", L["ProgressNotes"].Value);
        builder.AddComponentParameter(5, "Lines", 4);
        // The 4000 limit is enforced by the text field; SaveAsync sends the text as is, or null if
        // nothing was typed.
        builder.AddComponentParameter(6, "MaxLength", 4000);
        builder.AddComponentParameter(7, "Class", "mt-3");
        builder.AddComponentParameter(8, "Value", _progressNotes);
        builder.AddComponentParameter(9, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _progressNotes = value; }));
        builder.CloseComponent();

        builder.OpenComponent<MudTextField<string>>(10);
        builder.AddComponentParameter(11, "Label", L["ExercisesPerformed"].Value);
        builder.AddComponentParameter(12, "Lines", 3);
        builder.AddComponentParameter(13, "MaxLength", 4000);
        builder.AddComponentParameter(14, "HelperText", L["ExercisesHelp"].Value);
        builder.AddComponentParameter(15, "Class", "mt-3");
        builder.AddComponentParameter(16, "Value", _exercisesPerformed);
        builder.AddComponentParameter(17, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _exercisesPerformed = value; }));
        builder.CloseComponent();
    }

    private void BuildDialogActions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(0);
        builder.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
        builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(button => button.AddContent(0, CL["Cancel"].Value)));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(3);
        builder.AddComponentParameter(4, "Color", Color.Primary);
        builder.AddComponentParameter(5, "Variant", Variant.Filled);
        builder.AddComponentParameter(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
        // Blazor re-renders when the click handler first awaits, so Save shows disabled while the
        // request is pending and becomes enabled again after the finally block resets _busy.
        builder.AddComponentParameter(7, "Disabled", _busy);
        builder.AddComponentParameter(8, "data-testid", "session-save");
        builder.AddComponentParameter(9, "ChildContent", (RenderFragment)(button => button.AddContent(0, CL["Save"].Value)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Closes with a cancelled result and sends nothing.
    /// </summary>
    private void Cancel() => Dialog.Cancel();

    private async Task SaveAsync()
    {
        // With no date chosen, Save does nothing, with no message and no API call.
        if (_sessionDate is null)
        {
            return;
        }
        // Set before the try so the finally block always clears it, whatever path SaveAsync takes.
        _busy = true;
        try
        {
            // The date picker yields the selected calendar day at midnight;
            // keep that calendar day and convert to DateTimeOffset for the API.
            DateTimeOffset sessionDateOffset = new(DateTime.SpecifyKind(_sessionDate.Value, DateTimeKind.Unspecified), TimeSpan.Zero);
            // Arguments are positional: date, duration, notes, exercises; reordering the DTO's
            // constructor would silently swap values.
            TreatmentPlanSessionCreateDto dto = new(sessionDateOffset, _duration, _progressNotes, _exercisesPerformed);
            TreatmentPlanSessionDto? result = await Api.AddTreatmentPlanSessionAsync(TreatmentPlanId, dto);
            // A null result counts as a failure. The dialog stays open so the user can retry.
            if (result is null)
            {
                Logger.LogError("Medical.TreatmentSession.UI: save returned null (TreatmentPlanId={TreatmentPlanId})", TreatmentPlanId);
                Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
                return;
            }
            Logger.LogInformation("Medical.TreatmentSession.UI: session logged (TreatmentPlanId={TreatmentPlanId}, DurationMinutes={DurationMinutes})", TreatmentPlanId, _duration);
            // The true payload lets the caller tell that a session was saved, as opposed to
            // cancelled.
            Dialog.Close(DialogResult.Ok(true));
        }
        catch (Exception ex)
        {
            // Any exception from the call ends up here; it is logged with the plan id and the user
            // sees a generic error.
            Logger.LogError(ex, "Medical.TreatmentSession.UI: failed to log session (TreatmentPlanId={TreatmentPlanId})", TreatmentPlanId);
            Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
        }
        finally
        {
            // Runs after Close as well; it only matters when the dialog stays open, where it
            // re-enables Save.
            _busy = false;
        }
    }
}
