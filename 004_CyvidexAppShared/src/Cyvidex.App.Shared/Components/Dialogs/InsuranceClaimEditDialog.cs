/*
 * Builds a MudBlazor dialog in C# through a RenderTreeBuilder to collect an insurance claim's
 * fields, then sends them to the API as a create or an update. OnParametersSetAsync fills the
 * private fields once. In edit mode they come from Claim; in create mode the first patient is
 * preselected. It then loads that patient's treatment plans. Every input writes back into its
 * field through a ValueChanged callback, and changing the patient clears the plan link and reloads
 * the plans. SaveAsync checks the required fields, converts the amount and date, and calls the
 * create or update endpoint. It closes the dialog only when the API returns a saved claim; any
 * failure is logged, shown in a snackbar, and leaves the dialog open.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Resources.Components.Dialogs;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Dialogs;

/// <summary>
/// Create/edit dialog for a practice insurance claim. With
/// <see cref="Patients"/> and no <see cref="Claim"/>, opens in create mode
/// (patient selector enabled). With <see cref="Claim"/> set, renders edit
/// mode (patient read-only, status editable). Closes the dialog instance
/// with <c>DialogResult.Ok(true)</c> on save.
/// </summary>
public class InsuranceClaimEditDialog : ComponentBase
{
    /// <summary>
    /// Cascaded dialog instance that Cancel and a successful SaveAsync use to close the dialog;
    /// without the cascade those calls have nothing to act on.
    /// </summary>
    [CascadingParameter] private IMudDialogInstance Dialog { get; set; } = null!;

    /// <summary>
    /// When non-null, the dialog opens in edit mode and the patient selector is
    /// hidden in favour of a static patient name.
    /// </summary>
    [Parameter] public InsuranceClaimDto? Claim { get; set; }

    /// <summary>
    /// Patients available to file a claim for — required in create mode.
    /// </summary>
    [Parameter] public IReadOnlyList<PracticePatientDto> Patients { get; set; } =
        Array.Empty<PracticePatientDto>();

    [Inject] private ILogger<InsuranceClaimEditDialog> Logger { get; set; } = null!;
    /// <summary>
    /// Shared localizer used only for the Cancel and Save button texts and the generic error
    /// snackbar; field labels come from the dialog-specific localizer below.
    /// </summary>
    [Inject] private IStringLocalizer<Common> CL { get; set; } = null!;
    [Inject] private IStringLocalizer<Resources.Components.Dialogs.InsuranceClaimEditDialog> L { get; set; } = null!;
    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    /// <summary>
    /// Used to load the selected patient's plans and to create or update the claim.
    /// </summary>
    [Inject] private ICyvidexApiClient Api { get; set; } = null!;

    /// <summary>Patient selected in create mode, or the immutable patient in edit mode.</summary>
    private Guid _patientUserId;
    /// <summary>Plans belonging to the active patient for the optional plan link selector.</summary>
    private List<PracticeTreatmentPlanSummaryDto> _plans = [];

    /// <summary>Optional plan link — null means no plan is selected.</summary>
    private Guid? _treatmentPlanId;
    /// <summary>
    /// Carrier name and member id are sent only on create; the update DTO has no slot for them, so
    /// they render read-only in edit mode.
    /// </summary>
    private string _carrierName = string.Empty;
    private string? _carrierMemberId;
    private string _claimReference = string.Empty;
    private string? _serviceCode;
    /// <summary>Editable as a decimal amount; converted to integer cents on save.</summary>
    private decimal _amount;
    /// <summary>
    /// Create-mode default; SaveAsync refuses to save unless the value is exactly three characters
    /// long.
    /// </summary>
    private string _currency = "EUR";
    /// <summary>
    /// Defaults to today for a new claim; a cleared picker sets null, which blocks saving.
    /// </summary>
    private DateTime? _serviceDate = DateTime.Today;
    /// <summary>
    /// Left at the enum default in create mode, because the status selector is rendered and sent
    /// only when editing.
    /// </summary>
    private InsuranceClaimStatus _status;
    private string? _notes;
    /// <summary>
    /// True while a save request is in flight; it disables the Save button so a second click cannot
    /// submit twice.
    /// </summary>
    private bool _busy;
    /// <summary>
    /// Guards one-time seeding, so later parameter updates from the parent do not overwrite what
    /// the user has typed.
    /// </summary>
    private bool _initialized;

    /// <summary>
    /// Passes both fragments as method groups, so every render reads the current field values
    /// instead of a snapshot.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddComponentParameter(1, "DialogContent", (RenderFragment)BuildDialogContent);
        builder.AddComponentParameter(2, "DialogActions", (RenderFragment)BuildDialogActions);
        builder.CloseComponent();
    }

    private void BuildDialogContent(RenderTreeBuilder builder)
    {
        // Local copy captured by the read-only patient text lambda, so that lambda uses the same
        // claim the branch was chosen with.
        var claim = Claim;
        if (claim is null)
        {
            // Patient picker exists only in create mode; its change handler also resets and
            // reloads the plan list.
            builder.OpenComponent<MudSelect<Guid>>(0);
            builder.AddComponentParameter(1, "Value", _patientUserId);
            builder.AddComponentParameter(2, "ValueChanged",
                EventCallback.Factory.Create<Guid>(this, OnPatientChangedAsync));
            builder.AddComponentParameter(3, "Label", L["Patient"].Value);
            builder.AddComponentParameter(4, "Required", true);
            builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(items =>
            {
                // With an empty Patients list no options render, _patientUserId stays Guid.Empty,
                // and SaveAsync then refuses to create.
                foreach (var patient in Patients)
                {
                    items.OpenComponent<MudSelectItem<Guid>>(0);
                    items.AddComponentParameter(1, "Value", patient.UserId);
                    items.AddComponentParameter(2, "data-testid", "claim-patient-option");
                    items.AddComponentParameter(3, "ChildContent",
                        (RenderFragment)(text => text.AddContent(0, patient.DisplayName)));
                    items.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }
        else
        {
            // Sequence numbers 6–9 differ from the create branch's 0–5, so the renderer's diff
            // treats the two branches as different content rather than patching one into the
            // other.
            builder.OpenComponent<MudText>(6);
            builder.AddComponentParameter(7, "Typo", Typo.body2);
            builder.AddComponentParameter(8, "Class", "mb-2");
            builder.AddComponentParameter(9, "ChildContent", (RenderFragment)(text =>
            {
                text.OpenElement(0, "strong");
                text.AddContent(1, L["Patient"].Value);
                text.AddContent(2, ":");
                text.CloseElement();
                text.AddContent(3, " ");
                text.AddContent(4, claim.PatientDisplayName);
            }));
            builder.CloseComponent();
        }

        // Nullable value type, so null can stand for "no plan" alongside real plan ids.
        builder.OpenComponent<MudSelect<Guid?>>(10);
        builder.AddComponentParameter(11, "Label", L["TreatmentPlan"].Value);
        builder.AddComponentParameter(12, "HelperText", L["TreatmentPlanHelp"].Value);
        builder.AddComponentParameter(13, "Class", "mt-3");
        builder.AddComponentParameter(14, "Value", _treatmentPlanId);
        builder.AddComponentParameter(15, "ValueChanged",
            EventCallback.Factory.Create<Guid?>(this, value => _treatmentPlanId = value));
        builder.AddComponentParameter(16, "ChildContent", (RenderFragment)(items =>
        {
            // An update cannot clear the link (null leaves it unchanged), so a linked claim offers no "no plan".
            if (Claim?.TreatmentPlanId is null)
            {
                items.OpenComponent<MudSelectItem<Guid?>>(0);
                items.AddComponentParameter(1, "Value", (Guid?)null);
                items.AddComponentParameter(2, "ChildContent",
                    (RenderFragment)(text => text.AddContent(0, L["NoPlan"].Value)));
                items.CloseComponent();
            }

            foreach (var plan in _plans)
            {
                // Every loop iteration reuses the same sequence numbers, which is how a repeated
                // frame is expected to be built.
                items.OpenComponent<MudSelectItem<Guid?>>(3);
                items.AddComponentParameter(4, "Value", (Guid?)plan.Id);
                items.AddComponentParameter(5, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(0, plan.Title);
                    text.AddContent(1, " (");
                    text.AddContent(2, plan.Status);
                    text.AddContent(3, ")");
                }));
                items.CloseComponent();
            }
        }));
        builder.CloseComponent();

        // Carrier fields are locked when editing because an update cannot change them.
        AddTextField(builder, 17, L["CarrierName"].Value, _carrierName, value => _carrierName = value,
            maxLength: 128, required: true, readOnly: Claim is not null);
        AddTextField(builder, 18, L["CarrierMemberId"].Value, _carrierMemberId, value => _carrierMemberId = value,
            maxLength: 64, readOnly: Claim is not null);
        // Claim reference stays editable in both modes, since the update DTO carries it.
        AddTextField(builder, 19, L["ClaimReference"].Value, _claimReference, value => _claimReference = value,
            maxLength: 64, required: true, testId: "claim-name-input");
        AddTextField(builder, 20, L["ServiceCode"].Value, _serviceCode, value => _serviceCode = value,
            maxLength: 32);

        // Puts the amount and currency in one row: 8 of 12 columns for the amount and 4 for the
        // currency.
        builder.OpenComponent<MudGrid>(21);
        builder.AddComponentParameter(22, "Spacing", 2);
        builder.AddComponentParameter(23, "Class", "mt-1");
        builder.AddComponentParameter(24, "ChildContent", (RenderFragment)(grid =>
        {
            grid.OpenComponent<MudItem>(0);
            grid.AddComponentParameter(1, "xs", 8);
            grid.AddComponentParameter(2, "ChildContent", (RenderFragment)(item =>
            {
                // Whole currency units, floored at 0 and stepped by cents; for example, 12.5
                // displays as "12.50". SaveAsync turns it into integer cents.
                item.OpenComponent<MudNumericField<decimal>>(0);
                item.AddComponentParameter(1, "Label", L["Amount"].Value);
                item.AddComponentParameter(2, "Required", true);
                item.AddComponentParameter(3, "Min", 0m);
                item.AddComponentParameter(4, "Step", 0.01m);
                item.AddComponentParameter(5, "Format", "N2");
                item.AddComponentParameter(6, "Value", _amount);
                item.AddComponentParameter(7, "ValueChanged",
                    EventCallback.Factory.Create<decimal>(this, value => _amount = value));
                item.CloseComponent();
            }));
            grid.CloseComponent();

            grid.OpenComponent<MudItem>(3);
            grid.AddComponentParameter(4, "xs", 4);
            grid.AddComponentParameter(5, "ChildContent", (RenderFragment)(item =>
                AddTextField(item, 0, L["Currency"].Value, _currency, value => _currency = value,
                    maxLength: 3, required: true, cssClass: null)));
            grid.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudDatePicker>(25);
        builder.AddComponentParameter(26, "Label", L["ServiceDate"].Value);
        builder.AddComponentParameter(27, "Required", true);
        builder.AddComponentParameter(28, "Class", "mt-3");
        builder.AddComponentParameter(29, "Date", _serviceDate);
        builder.AddComponentParameter(30, "DateChanged",
            EventCallback.Factory.Create<DateTime?>(this, value => _serviceDate = value));
        builder.CloseComponent();

        if (claim is not null)
        {
            // Status can only be changed on an existing claim; the options are every enum value,
            // labelled with its name.
            builder.OpenComponent<MudSelect<InsuranceClaimStatus>>(31);
            builder.AddComponentParameter(32, "Label", L["Status"].Value);
            builder.AddComponentParameter(33, "Class", "mt-3");
            builder.AddComponentParameter(34, "Value", _status);
            builder.AddComponentParameter(35, "ValueChanged",
                EventCallback.Factory.Create<InsuranceClaimStatus>(this, value => _status = value));
            builder.AddComponentParameter(36, "ChildContent", (RenderFragment)(items =>
            {
                foreach (var status in Enum.GetValues<InsuranceClaimStatus>())
                {
                    items.OpenComponent<MudSelectItem<InsuranceClaimStatus>>(0);
                    items.AddComponentParameter(1, "Value", status);
                    items.AddComponentParameter(2, "ChildContent",
                        (RenderFragment)(text => text.AddContent(0, status.ToString())));
                    items.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        // Multi-line field of three rows; notes are optional and sent in both modes.
        AddTextField(builder, 37, L["Notes"].Value, _notes, value => _notes = value,
            maxLength: 2000, lines: 3);
    }

    private void BuildDialogActions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(0);
        builder.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
        builder.AddComponentParameter(2, "ChildContent",
            (RenderFragment)(text => text.AddContent(0, CL["Cancel"].Value)));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(3);
        builder.AddComponentParameter(4, "Color", Color.Primary);
        builder.AddComponentParameter(5, "Variant", Variant.Filled);
        // Disabled mirrors _busy, which SaveAsync sets before its first await, so the button locks
        // during the request.
        builder.AddComponentParameter(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
        builder.AddComponentParameter(7, "Disabled", _busy);
        builder.AddComponentParameter(8, "data-testid", "claim-save");
        builder.AddComponentParameter(9, "ChildContent",
            (RenderFragment)(text => text.AddContent(0, CL["Save"].Value)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders a string text field bound to a dialog field, inside its own region
    /// so the inner sequence numbers stay stable.
    /// </summary>
    private void AddTextField(RenderTreeBuilder builder, int sequence, string label, string? value,
        Action<string> setValue, int maxLength, bool required = false, string? cssClass = "mt-3",
        int? lines = null, string? testId = null, bool readOnly = false)
    {
        // Each call gets its own region, so all calls can reuse sequences 0–9. Parameters skipped
        // by a false condition leave gaps but never shift the sequence numbers of the others.
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudTextField<string>>(0);
        builder.AddComponentParameter(1, "Label", label);
        if (required)
            builder.AddComponentParameter(2, "Required", true);
        if (lines is not null)
            builder.AddComponentParameter(3, "Lines", lines.Value);
        builder.AddComponentParameter(4, "MaxLength", maxLength);
        if (cssClass is not null)
            builder.AddComponentParameter(5, "Class", cssClass);
        if (testId is not null)
            builder.AddComponentParameter(6, "data-testid", testId);
        // Value may be null for optional fields such as the member id or notes.
        builder.AddComponentParameter(7, "Value", value);
        builder.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
        // Always passed, defaulting to false, so a field's read-only state is set on every render.
        builder.AddComponentParameter(9, "ReadOnly", readOnly);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    protected override async Task OnParametersSetAsync()
    {
        // Parameters are set again whenever the parent re-renders; returning early keeps the
        // user's edits.
        if (_initialized) return;
        _initialized = true;

        if (Claim is not null)
        {
            _patientUserId = Claim.PatientUserId;
            _treatmentPlanId = Claim.TreatmentPlanId;
            _carrierName = Claim.CarrierName;
            _carrierMemberId = Claim.CarrierMemberId;
            _claimReference = Claim.ClaimReference;
            _serviceCode = Claim.ServiceCode;
            // Stored cents become whole units; for example, 12345 becomes 123.45.
            _amount = Claim.AmountCents / 100m;
            _currency = Claim.Currency;
            // Only the calendar day is kept, so the picker shows the day without any time part.
            _serviceDate = Claim.ServiceDate.Date;
            _status = Claim.Status;
            _notes = Claim.Notes;
            // Loading the claim's patient's plans lets an existing link show its title in the plan
            // selector.
            await LoadPlansForAsync(_patientUserId);
        }
        else if (_patientUserId == Guid.Empty && Patients.Count > 0)
        {
            // Create mode preselects the first patient so the plan list can load straight away.
            _patientUserId = Patients[0].UserId;
            await LoadPlansForAsync(_patientUserId);
        }
    }

    /// <summary>
    /// Switches the create-mode patient, clears the plan link and reloads the
    /// plan dropdown for the newly selected patient.
    /// </summary>
    private async Task OnPatientChangedAsync(Guid newPatientId)
    {
        _patientUserId = newPatientId;
        // The previous plan belonged to the old patient, so the link is dropped before the new
        // list arrives.
        _treatmentPlanId = null;
        await LoadPlansForAsync(newPatientId);
    }

    /// <summary>
    /// Fetches the patient's treatment plans for the optional plan-link
    /// selector. A fetch error is logged and treated as an empty list so the
    /// rest of the dialog stays usable.
    /// </summary>
    private async Task LoadPlansForAsync(Guid patientId)
    {
        // No patient selected, so the list is cleared without calling the API.
        if (patientId == Guid.Empty)
        {
            _plans = [];
            return;
        }

        try
        {
            var result = await Api.GetPracticePatientPlansAsync(patientId);
            // The result is copied into a new list so the render loop iterates a stable
            // collection.
            _plans = result.ToList();
        }
        catch (Exception ex)
        {
            _plans = [];
            Logger.LogError(ex,
                "Medical.InsuranceClaim.UI: failed to load treatment plans for patient {PatientUserId}", patientId);
        }
    }

    /// <summary>
    /// Cancelling returns no result to the caller and sends nothing to the API.
    /// </summary>
    private void Cancel() => Dialog.Cancel();

    private async Task SaveAsync()
    {
        // Invalid input returns silently with no message; the dialog stays open. A currency such
        // as "EU" or "EURO" is rejected by the length check.
        if (string.IsNullOrWhiteSpace(_carrierName) ||
            string.IsNullOrWhiteSpace(_claimReference) ||
            _serviceDate is null ||
            _currency.Length != 3)
            return;

        // Create needs a real patient; in edit mode the patient comes from Claim, so this check is
        // skipped.
        if (Claim is null && _patientUserId == Guid.Empty) return;

        // Set before the first await, so the re-render after the click already shows Save
        // disabled.
        _busy = true;
        // Math.Round uses round-half-to-even by default: 12.345 becomes 1234.5, then 1234 cents.
        // An amount too large for int makes the cast throw OverflowException, which the catch
        // below reports like any other failure.
        try
        {
            // Amount field is a decimal amount → convert to int cents.
            var amountCents = (int)Math.Round(_amount * 100m);

            // The picked calendar date is sent as midnight with a zero offset.
            var serviceDateUnspec = DateTime.SpecifyKind(_serviceDate.Value, DateTimeKind.Unspecified);
            // The value is made Unspecified first because the DateTimeOffset constructor throws
            // when a Local or Utc kind conflicts with the given offset. The picked day therefore
            // always arrives as 00:00 at +00:00.
            var serviceDate = new DateTimeOffset(DateTime.SpecifyKind(serviceDateUnspec, DateTimeKind.Unspecified), TimeSpan.Zero);

            InsuranceClaimDto? saved;
            // Create sends the patient and carrier fields. Update sends only the editable ones
            // plus the unchanged timestamps. For example, keeping the linked plan sends null,
            // picking another plan sends its id, and an unlinked claim left at "no plan" also
            // sends null.
            if (Claim is null)
            {
                saved = await Api.CreateInsuranceClaimAsync(
                    organizationId: null,
                    dto: new InsuranceClaimCreateDto(
                        PatientUserId: _patientUserId,
                        TreatmentPlanId: _treatmentPlanId,
                        CarrierName: _carrierName,
                        CarrierMemberId: _carrierMemberId,
                        ClaimReference: _claimReference,
                        ServiceCode: _serviceCode,
                        AmountCents: amountCents,
                        Currency: _currency,
                        ServiceDate: serviceDate,
                        Notes: _notes));
            }
            else
            {
                // Edit mode sends TreatmentPlanId only when a different plan was selected;
                // null leaves the existing link unchanged.
                saved = await Api.UpdateInsuranceClaimAsync(
                    Claim.Id,
                    new InsuranceClaimUpdateDto(
                        ClaimReference: _claimReference,
                        ServiceCode: _serviceCode,
                        AmountCents: amountCents,
                        Currency: _currency,
                        ServiceDate: serviceDate,
                        // Pass through the claim's current timestamps unchanged.
                        SubmittedAt: Claim.SubmittedAt,
                        ResolvedAt: Claim.ResolvedAt,
                        Status: _status,
                        Notes: _notes,
                        TreatmentPlanId: _treatmentPlanId == Claim.TreatmentPlanId ? null : _treatmentPlanId));
            }

            // A null response is a failure even without an exception; the dialog stays open so the
            // user can retry.
            if (saved is null)
            {
                Logger.LogError(
                    "Medical.InsuranceClaim.UI: save returned null (IsEdit={IsEdit}, ClaimId={ClaimId})",
                    Claim is not null, Claim?.Id);
                Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
                return;
            }

            Logger.LogInformation(
                "Medical.InsuranceClaim.UI: claim saved (IsEdit={IsEdit}, ClaimId={ClaimId}, Status={Status})",
                Claim is not null, saved.Id, saved.Status);
            // Ok(true) tells the code that opened the dialog that a claim was created or updated.
            Dialog.Close(DialogResult.Ok(true));
        }
        catch (Exception ex)
        {
            // Failures in conversion, in the create call or in the update call all land here. The
            // user sees the same generic error, and the exception is logged with the mode and the
            // claim id.
            Logger.LogError(ex,
                "Medical.InsuranceClaim.UI: failed to save claim (IsEdit={IsEdit}, ClaimId={ClaimId})", Claim is not null, Claim?.Id);
            Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
        }
        finally
        {
            // Runs on every path, including the early return for a null response, so the Save
            // button is re-enabled whenever the dialog stays open.
            _busy = false;
        }
    }
}
