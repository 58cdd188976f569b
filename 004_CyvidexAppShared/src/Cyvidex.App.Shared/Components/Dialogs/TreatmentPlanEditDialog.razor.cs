/*
 * Builds a MudBlazor dialog by hand in a render tree, with fields for a treatment plan's name,
 * goal, description, start and end dates and, in edit mode only, its status. OnParametersSet
 * copies an existing plan into private fields. Each input's change callback writes back into those
 * fields, and SaveAsync turns them into a create or update request through the API client. Picked
 * calendar days are sent as midnight at offset zero. A successful save closes the dialog with
 * Ok(true). A null result or an exception leaves the dialog open and shows a snackbar.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Dialogs;

/// <summary>
/// Dialog for creating/editing a treatment plan on a patient. When <see cref="Plan"/> is null,
/// performs Create for <see cref="PatientUserId"/>; when <see cref="Plan"/> is set, performs Update.
/// Status (TreatmentPlanStatus: Active, Paused, Completed, Cancelled) is only shown in edit mode.
/// </summary>
public class TreatmentPlanEditDialog : ComponentBase
{
    [Inject] private ILogger<TreatmentPlanEditDialog> Logger { get; set; } = default!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    /// <summary>
    /// The global:: qualified name selects the resource marker type, which shares its simple name
    /// with this component.
    /// </summary>
    [Inject] private IStringLocalizer<global::Cyvidex.App.Shared.Resources.Components.Dialogs.TreatmentPlanEditDialog> L { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Supplied by the enclosing MudBlazor dialog; both Cancel and the successful save path close
    /// through it.
    /// </summary>
    [CascadingParameter] private MudBlazor.IMudDialogInstance Dialog { get; set; } = default!;

    /// <summary>
    /// Read only in create mode; when Plan is set, the update goes by Plan.Id instead.
    /// </summary>
    [Parameter] public Guid PatientUserId { get; set; }

    /// <summary>
    /// When set the dialog is in edit mode: fields are prefilled from the
    /// DTO and Save issues an update. When null the dialog is in create mode.
    /// </summary>
    [Parameter] public TreatmentPlanDto? Plan { get; set; }

    /// <summary>
    /// These fields hold the edit state between renders and are what SaveAsync sends; in create
    /// mode they start empty except for the start date.
    /// </summary>
    private string _title = string.Empty;
    private string _goal = string.Empty;
    private string? _description;
    /// <summary>
    /// Defaults new plans to today's date. DateTime.Today carries Local kind, which SaveAsync
    /// strips before building an offset.
    /// </summary>
    private DateTime? _startDate = DateTime.Today;
    private DateTime? _endDate;
    /// <summary>
    /// Starts at the enum's zero value, but it is only shown and sent in edit mode, where
    /// OnParametersSet overwrites it from Plan.
    /// </summary>
    private TreatmentPlanStatus _status;
    /// <summary>
    /// While true, the Save button renders disabled, so a second click cannot start another
    /// request.
    /// </summary>
    private bool _busy;

    /// <summary>
    /// The two fragments fill MudDialog's named content and actions slots.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)RenderDialogContent);
        builder.AddAttribute(2, "DialogActions", (RenderFragment)RenderDialogActions);
        builder.CloseComponent();
    }

    /// <summary>
    /// Sequence numbers step by ten per component so each block keeps its own constant range.
    /// Blazor diffs by these numbers, so they must stay literal and stable.
    /// </summary>
    private void RenderDialogContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTextField<string>>(0);
        builder.AddComponentParameter(1, "Label", (string)CL["Name"]);
        // The Required flag is only passed to the field; SaveAsync separately refuses a blank or
        // whitespace-only title.
        builder.AddComponentParameter(2, "Required", true);
        builder.AddComponentParameter(3, "MaxLength", 200);
        builder.AddComponentParameter(4, "HelperText", (string)L["TitleHelp"]);
        builder.AddComponentParameter(5, "data-testid", "plan-name-input");
        builder.AddComponentParameter(6, "Value", _title);
        // Creating the callback with this as receiver makes the component re-render after each
        // change, so the field and the rendered value stay in step.
        builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _title = value));
        builder.CloseComponent();

        builder.OpenComponent<MudTextField<string>>(10);
        builder.AddComponentParameter(11, "Label", (string)L["Goal"]);
        builder.AddComponentParameter(12, "MaxLength", 2000);
        builder.AddComponentParameter(13, "Lines", 2);
        builder.AddComponentParameter(14, "HelperText", (string)L["GoalHelp"]);
        builder.AddComponentParameter(15, "Class", "mt-3");
        builder.AddComponentParameter(16, "Value", _goal);
        builder.AddComponentParameter(17, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _goal = value));
        builder.CloseComponent();

        builder.OpenComponent<MudTextField<string>>(20);
        builder.AddComponentParameter(21, "Label", (string)CL["Description"]);
        builder.AddComponentParameter(22, "MaxLength", 4000);
        builder.AddComponentParameter(23, "Lines", 4);
        builder.AddComponentParameter(24, "Class", "mt-3");
        builder.AddComponentParameter(25, "Value", _description);
        builder.AddComponentParameter(26, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _description = value));
        builder.CloseComponent();

        builder.OpenComponent<MudGrid>(30);
        builder.AddComponentParameter(31, "Class", "mt-3");
        builder.AddComponentParameter(32, "Spacing", 2);
        // Each nested fragment is a separate builder, so its numbering starts again at zero. Each
        // item spans the full width at xs and half at sm and up, putting the two dates side by
        // side on wider screens.
        builder.AddAttribute(33, "ChildContent", (RenderFragment)(grid =>
        {
            grid.OpenComponent<MudItem>(0);
            grid.AddComponentParameter(1, "xs", 12);
            grid.AddComponentParameter(2, "sm", 6);
            grid.AddAttribute(3, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudDatePicker>(0);
                item.AddComponentParameter(1, "Label", (string)L["StartDate"]);
                // SaveAsync returns without saving while the start date is null.
                item.AddComponentParameter(2, "Required", true);
                item.AddComponentParameter(3, "Date", _startDate);
                item.AddComponentParameter(4, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, value => _startDate = value));
                item.CloseComponent();
            }));
            grid.CloseComponent();

            grid.OpenComponent<MudItem>(10);
            grid.AddComponentParameter(11, "xs", 12);
            grid.AddComponentParameter(12, "sm", 6);
            grid.AddAttribute(13, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudDatePicker>(0);
                item.AddComponentParameter(1, "Label", (string)L["EndDate"]);
                item.AddComponentParameter(2, "HelperText", (string)L["EndDateHelp"]);
                // Clearing sets _endDate to null, which is sent as no end date.
                item.AddComponentParameter(3, "Clearable", true);
                item.AddComponentParameter(4, "Date", _endDate);
                item.AddComponentParameter(5, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, value => _endDate = value));
                item.CloseComponent();
            }));
            grid.CloseComponent();
        }));
        builder.CloseComponent();

        // In create mode no status control exists and no status is sent.
        if (Plan is not null)
        {
            builder.OpenComponent<MudSelect<TreatmentPlanStatus>>(40);
            builder.AddComponentParameter(41, "Label", (string)CL["Status"]);
            builder.AddComponentParameter(42, "Class", "mt-3");
            builder.AddComponentParameter(43, "Value", _status);
            builder.AddComponentParameter(44, "ValueChanged", EventCallback.Factory.Create<TreatmentPlanStatus>(this, value => _status = value));
            builder.AddAttribute(45, "ChildContent", (RenderFragment)(select =>
            {
                // The items are listed explicitly, one per status value, so a new enum member
                // would not appear here unless added.
                select.OpenComponent<MudSelectItem<TreatmentPlanStatus>>(0);
                select.AddComponentParameter(1, "Value", TreatmentPlanStatus.Active);
                select.AddAttribute(2, "ChildContent", (RenderFragment)(text => text.AddContent(0, (string)L["StatusActive"])));
                select.CloseComponent();

                select.OpenComponent<MudSelectItem<TreatmentPlanStatus>>(10);
                select.AddComponentParameter(11, "Value", TreatmentPlanStatus.Paused);
                select.AddAttribute(12, "ChildContent", (RenderFragment)(text => text.AddContent(0, (string)L["StatusPaused"])));
                select.CloseComponent();

                select.OpenComponent<MudSelectItem<TreatmentPlanStatus>>(20);
                select.AddComponentParameter(21, "Value", TreatmentPlanStatus.Completed);
                select.AddAttribute(22, "ChildContent", (RenderFragment)(text => text.AddContent(0, (string)L["StatusCompleted"])));
                select.CloseComponent();

                select.OpenComponent<MudSelectItem<TreatmentPlanStatus>>(30);
                select.AddComponentParameter(31, "Value", TreatmentPlanStatus.Cancelled);
                select.AddAttribute(32, "ChildContent", (RenderFragment)(text => text.AddContent(0, (string)L["StatusCancelled"])));
                select.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }

    private void RenderDialogActions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(0);
        // Cancel only dismisses the dialog; nothing is sent and no field is reset.
        builder.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(text => text.AddContent(0, (string)CL["Cancel"])));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(10);
        builder.AddComponentParameter(11, "Color", Color.Primary);
        builder.AddComponentParameter(12, "Variant", Variant.Filled);
        builder.AddComponentParameter(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
        // The value is read at render time, so the button disables once the component re-renders
        // after SaveAsync sets _busy and reaches its first await.
        builder.AddComponentParameter(14, "Disabled", _busy);
        builder.AddComponentParameter(15, "data-testid", "plan-save");
        builder.AddAttribute(16, "ChildContent", (RenderFragment)(text => text.AddContent(0, (string)CL["Save"])));
        builder.CloseComponent();
    }

    /// <summary>
    /// Runs on first render and whenever the parent passes parameters again. In edit mode it
    /// overwrites any unsaved edits with Plan's values. UtcDateTime.Date takes the UTC calendar
    /// day, so a start at 23:30 with offset -02:00, which is 01:30 UTC, shows as the following day.
    /// </summary>
    protected override void OnParametersSet()
    {
        if (Plan is not null)
        {
            _title = Plan.Title;
            _goal = Plan.Goal;
            _description = Plan.Description;
            _startDate = Plan.StartDate.UtcDateTime.Date;
            _endDate = Plan.EndDate?.UtcDateTime.Date;
            _status = Plan.Status;
        }
    }

    private void Cancel() => Dialog.Cancel();

    /// <summary>
    /// Validation failure returns silently, before _busy is set, so there is nothing to undo.
    /// </summary>
    private async Task SaveAsync()
    {
        if (string.IsNullOrWhiteSpace(_title) || _startDate is null) return;

        _busy = true;
        try
        {
            // SpecifyKind to Unspecified makes the offset constructor accept the value whatever
            // its kind. A Local-kind value would throw unless zero matched the machine's offset.
            // For example, a day picked in UTC+2 is sent as that same day at 00:00+00:00, not the
            // previous day at 22:00 UTC.
            var startDti = new DateTimeOffset(DateTime.SpecifyKind(_startDate.Value, DateTimeKind.Unspecified), TimeSpan.Zero);
            // The end date gets the same conversion; a null end date stays null.
            var endDti   = _endDate is { } e
                ? new DateTimeOffset(DateTime.SpecifyKind(e, DateTimeKind.Unspecified), TimeSpan.Zero)
                : (DateTimeOffset?)null;

            TreatmentPlanDto? result;
            // Plan decides the branch. Create takes its arguments positionally as title,
            // description, goal, so their order must follow the DTO and not the form.
            if (Plan is null)
            {
                result = await Api.CreateTreatmentPlanAsync(
                    PatientUserId,
                    new TreatmentPlanCreateDto(_title, _description, _goal, startDti, endDti));
            }
            else
            {
                result = await Api.UpdateTreatmentPlanAsync(
                    Plan.Id,
                    new TreatmentPlanUpdateDto(
                        _title, _description, _goal,
                        StartDate: startDti,
                        EndDate: endDti,
                        Status: _status));
            }

            // A null result counts as a failure: it is logged with mode and plan id, a generic
            // error shows, and the dialog stays open for another try.
            if (result is null)
            {
                Logger.LogError(
                    "Medical.TreatmentPlan.UI: save returned null (IsEdit={IsEdit}, PlanId={PlanId})",
                    Plan is not null, Plan?.Id);
                Snackbar.Add(CL["ErrorOccurred"], MudBlazor.Severity.Error);
                return;
            }

            Logger.LogInformation(
                "Medical.TreatmentPlan.UI: plan saved (IsEdit={IsEdit}, PlanId={PlanId}, Status={Status})",
                Plan is not null, result.Id, result.Status);
            // Only this path closes the dialog with a result; every other outcome leaves it open.
            Dialog.Close(DialogResult.Ok(true));
        }
        catch (InvalidOperationException ex)
        {
            Logger.LogWarning(ex, "Medical.TreatmentPlan.UI: concurrency conflict on save (PlanId={PlanId})", Plan?.Id);
            Snackbar.Add(L["ConcurrencyConflict"], MudBlazor.Severity.Warning);
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Medical.TreatmentPlan.UI: failed to save plan (IsEdit={IsEdit}, PlanId={PlanId})", Plan is not null, Plan?.Id);
            Snackbar.Add(CL["ErrorOccurred"], MudBlazor.Severity.Error);
        }
        finally
        {
            // Runs on every path after _busy was set, including the null-result return, so Save
            // becomes clickable again.
            _busy = false;
        }
    }
}
