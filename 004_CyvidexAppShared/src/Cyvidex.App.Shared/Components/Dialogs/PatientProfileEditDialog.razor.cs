/*
 * Renders a MudBlazor dialog for editing a patient's insurance details, birth date, allergy and
 * condition notes and emergency contact, then saves them through the API client. OnParametersSet
 * copies the incoming Profile into private fields, the hand-built render tree binds each input to
 * one of those fields, and SaveAsync packs the fields into an upsert DTO sent for PatientUserId. A
 * successful save closes the dialog with an Ok(true) result. A null response or an exception logs
 * the failure, shows a generic error snackbar and leaves the dialog open with the user's edits.
 * The _busy flag, read by the save button, stays true for the whole save.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;

using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Dialogs;

public class PatientProfileEditDialog : ComponentBase
{
    #region Fields

    /// <summary>
    /// Form state: each field feeds one input's Value and is written back by that input's
    /// ValueChanged callback, so SaveAsync reads exactly what the user last entered.
    /// </summary>
    private string? _insuranceCarrier;
    private string? _insuranceMemberId;
    /// <summary>
    /// Held as DateTime? because the date picker binds that type; only the date part survives the
    /// conversion in SaveAsync.
    /// </summary>
    private DateTime? _dateOfBirth;
    private string? _allergiesNote;
    private string? _conditionsNote;
    private string? _emergencyContactName;
    private string? _emergencyContactPhone;
    /// <summary>
    /// True while a save is in flight. The save button reads it as Disabled, so a second click
    /// cannot start another upsert before the first finishes.
    /// </summary>
    private bool _busy;

    #endregion

    #region Parameters

    /// <summary>
    /// Supplied by the enclosing MudBlazor dialog host; used to cancel, or to close with a result
    /// that goes back to whoever opened the dialog.
    /// </summary>
    [CascadingParameter]
    private IMudDialogInstance Dialog { get; set; } = null!;

    /// <summary>
    /// Identifies whose profile is written; it is passed to the API and included in every log line.
    /// </summary>
    [Parameter]
    public Guid PatientUserId { get; set; }

    /// <summary>
    /// Existing profile used to prefill the form; when null, the fields keep their null defaults
    /// and the form starts empty.
    /// </summary>
    [Parameter]
    public PatientProfileDto? Profile { get; set; }

    #endregion

    #region Injected

    [Inject]
    private ILogger<PatientProfileEditDialog> Logger { get; set; } = null!;

    [Inject]
    private IStringLocalizer<Common> CL { get; set; } = null!;

    [Inject]
    private IStringLocalizer<global::Cyvidex.App.Shared.Resources.Components.Dialogs.PatientProfileEditDialog> L { get; set; } = null!;

    [Inject]
    private ISnackbar Snackbar { get; set; } = null!;

    [Inject]
    private ICyvidexApiClient Api { get; set; } = null!;

    #endregion

    #region Rendering

    /// <summary>
    /// The integer passed to each builder call is a sequence number Blazor's diff uses to match
    /// frames between renders. Any new call needs a unique number in source order, and the existing
    /// numbers must stay constant.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudGrid>(2);
            content.AddComponentParameter(3, "Spacing", 3);
            content.AddAttribute(4, "ChildContent", (RenderFragment)(grid =>
            {
                grid.OpenComponent<MudItem>(5);
                // Full width on extra-small screens and half width from small up, so the three
                // items sit two per row.
                grid.AddComponentParameter(6, "xs", 12);
                grid.AddComponentParameter(7, "sm", 6);
                grid.AddAttribute(8, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudTextField<string>>(9);
                    item.AddComponentParameter(10, "Label", (string)L["Carrier"]);
                    item.AddComponentParameter(11, "MaxLength", 128);
                    item.AddComponentParameter(12, "Value", _insuranceCarrier);
                    // Creating the callback with this as receiver makes the component re-render
                    // after each change, keeping the field and the input in step.
                    item.AddComponentParameter(13, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _insuranceCarrier = value));
                    item.CloseComponent();
                }));
                grid.CloseComponent();
                grid.AddMarkupContent(14, "\r\n            ");

                grid.OpenComponent<MudItem>(15);
                grid.AddComponentParameter(16, "xs", 12);
                grid.AddComponentParameter(17, "sm", 6);
                grid.AddAttribute(18, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudTextField<string>>(19);
                    item.AddComponentParameter(20, "Label", (string)L["MemberId"]);
                    item.AddComponentParameter(21, "MaxLength", 64);
                    item.AddComponentParameter(22, "Value", _insuranceMemberId);
                    item.AddComponentParameter(23, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _insuranceMemberId = value));
                    item.CloseComponent();
                }));
                grid.CloseComponent();
                grid.AddMarkupContent(24, "\r\n            ");

                grid.OpenComponent<MudItem>(25);
                grid.AddComponentParameter(26, "xs", 12);
                grid.AddComponentParameter(27, "sm", 6);
                grid.AddAttribute(28, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudDatePicker>(29);
                    item.AddComponentParameter(30, "Label", (string)L["DateOfBirth"]);
                    item.AddComponentParameter(31, "Date", _dateOfBirth);
                    item.AddComponentParameter(32, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, value => _dateOfBirth = value));
                    item.CloseComponent();
                }));
                grid.CloseComponent();
            }));
            content.CloseComponent();
            content.AddMarkupContent(33, "\r\n\r\n        ");

            content.OpenComponent<MudTextField<string>>(34);
            content.AddComponentParameter(35, "Label", (string)L["Allergies"]);
            content.AddComponentParameter(36, "Lines", 2);
            // MaxLength only limits typing in the field; nothing else checks lengths before the
            // upsert.
            content.AddComponentParameter(37, "MaxLength", 2000);
            content.AddComponentParameter(38, "HelperText", (string)L["AllergiesHelp"]);
            content.AddComponentParameter(39, "Class", "mt-3");
            content.AddComponentParameter(40, "Value", _allergiesNote);
            content.AddComponentParameter(41, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _allergiesNote = value));
            content.CloseComponent();
            content.AddMarkupContent(42, "\r\n        ");

            content.OpenComponent<MudTextField<string>>(43);
            content.AddComponentParameter(44, "Label", (string)L["Conditions"]);
            content.AddComponentParameter(45, "Lines", 3);
            content.AddComponentParameter(46, "MaxLength", 2000);
            content.AddComponentParameter(47, "HelperText", (string)L["ConditionsHelp"]);
            content.AddComponentParameter(48, "Class", "mt-3");
            content.AddComponentParameter(49, "Value", _conditionsNote);
            content.AddComponentParameter(50, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _conditionsNote = value));
            content.CloseComponent();
            content.AddMarkupContent(51, "\r\n\r\n        ");

            content.OpenComponent<MudGrid>(52);
            content.AddComponentParameter(53, "Spacing", 3);
            content.AddComponentParameter(54, "Class", "mt-1");
            content.AddAttribute(55, "ChildContent", (RenderFragment)(grid =>
            {
                grid.OpenComponent<MudItem>(56);
                grid.AddComponentParameter(57, "xs", 12);
                // Seven plus five columns fill the 12-column row from small screens up; below
                // that, each takes the full width.
                grid.AddComponentParameter(58, "sm", 7);
                grid.AddAttribute(59, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudTextField<string>>(60);
                    item.AddComponentParameter(61, "Label", (string)L["EmergencyName"]);
                    item.AddComponentParameter(62, "MaxLength", 128);
                    item.AddComponentParameter(63, "Value", _emergencyContactName);
                    item.AddComponentParameter(64, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _emergencyContactName = value));
                    item.CloseComponent();
                }));
                grid.CloseComponent();
                grid.AddMarkupContent(65, "\r\n            ");

                grid.OpenComponent<MudItem>(66);
                grid.AddComponentParameter(67, "xs", 12);
                grid.AddComponentParameter(68, "sm", 5);
                grid.AddAttribute(69, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudTextField<string>>(70);
                    item.AddComponentParameter(71, "Label", (string)L["EmergencyPhone"]);
                    item.AddComponentParameter(72, "MaxLength", 64);
                    item.AddComponentParameter(73, "Value", _emergencyContactPhone);
                    item.AddComponentParameter(74, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _emergencyContactPhone = value));
                    item.CloseComponent();
                }));
                grid.CloseComponent();
            }));
            content.CloseComponent();
        }));
        builder.AddAttribute(75, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(76);
            // Cancel makes no API call, and the caller sees a cancelled dialog result.
            actions.AddComponentParameter(77, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actions.AddAttribute(78, "ChildContent", (RenderFragment)(text => text.AddContent(79, (string)CL["Cancel"])));
            actions.CloseComponent();
            actions.AddMarkupContent(80, "\r\n        ");

            actions.OpenComponent<MudButton>(81);
            actions.AddComponentParameter(82, "Color", Color.Primary);
            actions.AddComponentParameter(83, "Variant", Variant.Filled);
            actions.AddComponentParameter(84, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
            // Evaluated on each render. Because SaveAsync sets _busy before its first await, the
            // render Blazor runs at that await already shows the button disabled.
            actions.AddComponentParameter(85, "Disabled", _busy);
            actions.AddComponentParameter(86, "data-testid", "patient-profile-save");
            actions.AddAttribute(87, "ChildContent", (RenderFragment)(text => text.AddContent(88, (string)CL["Save"])));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    #endregion

    #region Lifecycle

    /// <summary>
    /// Runs on every parameter set, not just the first, so a new Profile from the parent overwrites
    /// any unsaved edits. A null Profile assigns nothing and leaves the current values.
    /// </summary>
    protected override void OnParametersSet()
    {
        if (Profile is not null)
        {
            _insuranceCarrier = Profile.InsuranceCarrier;
            _insuranceMemberId = Profile.InsuranceMemberId;
            // A midnight time is appended for the picker, e.g. 17 May 1990 becomes 1990-05-17
            // 00:00. On save, DateOnly.FromDateTime turns it back into the same date.
            _dateOfBirth = Profile.DateOfBirth?.ToDateTime(TimeOnly.MinValue);
            _allergiesNote = Profile.AllergiesNote;
            _conditionsNote = Profile.ConditionsNote;
            _emergencyContactName = Profile.EmergencyContactName;
            _emergencyContactPhone = Profile.EmergencyContactPhone;
        }
    }

    #endregion

    #region Handlers

    private void Cancel() => Dialog.Cancel();

    private async Task SaveAsync()
    {
        // Set before the await so the render at that point disables the save button.
        _busy = true;
        try
        {
            // The arguments are positional, so their order must match the DTO constructor. Values
            // go as entered, without trimming, and empty inputs may be null.
            var upsert = new PatientProfileUpsertDto(
                _insuranceCarrier,
                _insuranceMemberId,
                _dateOfBirth is null ? (DateOnly?)null : DateOnly.FromDateTime(_dateOfBirth.Value),
                _allergiesNote,
                _conditionsNote,
                _emergencyContactName,
                _emergencyContactPhone);

            var saved = await Api.UpsertPatientProfileAsync(PatientUserId, upsert);
            // A null result counts as a failure: it is logged and reported, and the dialog stays
            // open so the user can retry without retyping.
            if (saved is null)
            {
                Logger.LogError("Medical.PatientProfile.UI: upsert returned null (PatientUserId={PatientUserId})", PatientUserId);
                Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
                return;
            }

            Logger.LogInformation("Medical.PatientProfile.UI: profile saved (PatientUserId={PatientUserId})", PatientUserId);
            // Ok(true) gives the opener a non-cancelled result, which separates a save from a
            // cancel.
            Dialog.Close(DialogResult.Ok(true));
        }
        catch (Exception ex)
        {
            // Any exception from building the DTO or calling the API lands here. It is logged with
            // the patient id and shown only as a generic localized error, and the dialog stays
            // open.
            Logger.LogError(ex, "Medical.PatientProfile.UI: failed to save profile (PatientUserId={PatientUserId})", PatientUserId);
            Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
        }
        finally
        {
            // Reset on every path, success, null result or exception, so the save button works
            // again after a failure.
            _busy = false;
        }
    }

    #endregion
}
