/*
 * Renders a five-step patient intake wizard for a practice organization, inside whatever
 * organization id ActiveOrgScope hands to its child content. Each time the wizard is built, a
 * change in that id starts a background load of the practice's therapists and any saved intake
 * into private fields. Each form control reads one field and writes it back through an
 * EventCallback setter, so the fields hold the whole form state. When the wizard shell signals
 * completion, the fields are packed into an upsert DTO and saved for the same organization. Load
 * and save failures are shown as snackbar errors.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Onboarding;
using Cyvidex.App.Shared.Resources.Pages.OnboardingKind;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages.OnboardingKind;

[Route("/onboarding/practice")]
public class PracticeOnboardingPage : ComponentBase
{
    [Inject] private IStringLocalizer<OnboardingPages> L { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Starts empty, so the therapist step shows the info alert until a load fills this list.
    /// </summary>
    private IReadOnlyList<PracticeTherapistPickerDto> _therapists = Array.Empty<PracticeTherapistPickerDto>();

    private DateTime? _dateOfBirth;
    private string? _insuranceCarrier;
    private string? _insuranceMemberId;
    private string? _allergies;
    private string? _conditions;
    private string? _emergencyName;
    private string? _emergencyPhone;
    private bool _consentGranted;
    private Guid? _preferredTherapistId;

    /// <summary>
    /// The organization whose data was last requested. It is set before any await and rechecked
    /// after each one, so results for an organization the user has since left are dropped.
    /// </summary>
    private Guid? _loadedOrgId;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ActiveOrgScope>(0);
        // ActiveOrgScope invokes this fragment with the current organization id, so the wizard is
        // built again for every id it supplies.
        builder.AddAttribute(1, "ChildContent", (RenderFragment<Guid>)(orgId => content => BuildWizard(content, orgId)));
        builder.CloseComponent();
    }

    private void BuildWizard(RenderTreeBuilder builder, Guid orgId)
    {
        if (_loadedOrgId != orgId)
        {
            // Not awaited because rendering is synchronous. EnsureLoadedAsync sets _loadedOrgId
            // before its first await, so a second render in the same cycle does not start a second
            // load.
            EnsureLoadedAsync(orgId);
        }

        builder.OpenComponent<OnboardingWizardShell>(0);
        builder.AddComponentParameter(1, "OrgId", orgId);
        builder.AddComponentParameter(2, "Kind", OrganizationKind.Practice);
        // BuildSteps adds exactly five steps, so this count and that method must change together.
        builder.AddComponentParameter(3, "StepCount", 5);
        // The lambda captures the orgId of this render, so the save targets the organization the
        // wizard was shown for.
        builder.AddComponentParameter(4, "OnCompleted", EventCallback.Factory.Create(this, () => HandleIntakeAsync(orgId)));
        builder.AddAttribute(5, "Steps", (RenderFragment)BuildSteps);
        builder.CloseComponent();
    }

    private void BuildSteps(RenderTreeBuilder builder)
    {
        // Each step sits in its own region with sequences 0 to 4, so each step builder can number
        // its frames from 0.
        BuildStep(builder, 0, L["PracticeWelcomeTitle"], BuildWelcomeStep);
        BuildStep(builder, 1, L["PracticePersonalTitle"], BuildPersonalStep);
        BuildStep(builder, 2, L["PracticeHealthTitle"], BuildHealthStep);
        BuildStep(builder, 3, L["PracticeConsentTitle"], BuildConsentStep);
        BuildStep(builder, 4, L["PracticeTherapistTitle"], BuildTherapistStep);
    }

    private static void BuildStep(RenderTreeBuilder builder, int sequence, string title, RenderFragment content)
    {
        // A region gives the inner frames their own sequence space, which lets every helper reuse
        // sequences 0, 1, 2… without clashing with the caller's numbers.
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudStep>(0);
        builder.AddComponentParameter(1, "Title", title);
        builder.AddAttribute(2, "ChildContent", content);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private void BuildWelcomeStep(RenderTreeBuilder builder)
    {
        BuildText(builder, 0, Typo.h6, null, L["PracticeWelcomeTitle"]);
        BuildText(builder, 1, Typo.body1, "mt-2", L["PracticeWelcomeNext"]);
    }

    private void BuildPersonalStep(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDatePicker>(0);
        builder.AddComponentParameter(1, "Label", L["PracticeDateOfBirth"].Value);
        builder.AddAttribute(2, "data-testid", "practice-dob");
        // The picker binds DateTime?, while the API uses DateOnly; conversion happens on load and
        // on save.
        builder.AddComponentParameter(3, "Date", _dateOfBirth);
        builder.AddComponentParameter(4, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, v => _dateOfBirth = v));
        builder.CloseComponent();

        BuildTextField(builder, 5, L["PracticeInsuranceCarrier"], null, 128, "mt-3", "practice-carrier",
            _insuranceCarrier, v => _insuranceCarrier = v);
        BuildTextField(builder, 6, L["PracticeInsuranceMemberId"], null, 64, "mt-3", "practice-memberid",
            _insuranceMemberId, v => _insuranceMemberId = v);
    }

    private void BuildHealthStep(RenderTreeBuilder builder)
    {
        // Lines set to 3 makes the field multi-line; the health notes allow up to 2000 characters,
        // while the name and phone fields pass null and stay single-line.
        BuildTextField(builder, 0, L["PracticeAllergies"], 3, 2000, null, "practice-allergies",
            _allergies, v => _allergies = v);
        BuildTextField(builder, 1, L["PracticeConditions"], 3, 2000, "mt-3", "practice-conditions",
            _conditions, v => _conditions = v);
        BuildTextField(builder, 2, L["PracticeEmergencyName"], null, 128, "mt-3", "practice-ename",
            _emergencyName, v => _emergencyName = v);
        BuildTextField(builder, 3, L["PracticeEmergencyPhone"], null, 64, "mt-3", "practice-ephone",
            _emergencyPhone, v => _emergencyPhone = v);
    }

    private void BuildConsentStep(RenderTreeBuilder builder)
    {
        BuildText(builder, 0, Typo.body1, null, L["PracticeConsentStatement"]);

        builder.OpenComponent<MudCheckBox<bool>>(1);
        builder.AddComponentParameter(2, "Label", L["PracticeConsentCheckbox"].Value);
        builder.AddComponentParameter(3, "Class", "mt-3");
        builder.AddAttribute(4, "data-testid", "practice-consent");
        builder.AddComponentParameter(5, "Value", _consentGranted);
        builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<bool>(this, v => _consentGranted = v));
        builder.CloseComponent();
    }

    private void BuildTherapistStep(RenderTreeBuilder builder)
    {
        // An empty list covers a practice with no therapists, a load still running, and a failed
        // load. The select below starts at sequence 4, so the two branches never share sequence
        // numbers.
        if (_therapists.Count == 0)
        {
            builder.OpenComponent<MudAlert>(0);
            builder.AddComponentParameter(1, "Severity", Severity.Info);
            builder.AddAttribute(2, "data-testid", "practice-therapist-empty");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(content => content.AddContent(0, L["PracticeTherapistEmpty"].Value)));
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudSelect<Guid?>>(4);
        builder.AddComponentParameter(5, "Label", L["PracticeTherapistLabel"].Value);
        builder.AddComponentParameter(6, "Clearable", true);
        builder.AddAttribute(7, "data-testid", "practice-therapist-select");
        builder.AddComponentParameter(8, "Value", _preferredTherapistId);
        builder.AddComponentParameter(9, "ValueChanged", EventCallback.Factory.Create<Guid?>(this, v => _preferredTherapistId = v));
        builder.AddAttribute(10, "ChildContent", (RenderFragment)BuildTherapistItems);
        builder.CloseComponent();
    }

    private void BuildTherapistItems(RenderTreeBuilder builder)
    {
        // A null-valued item comes first so the patient can state no preference; Clearable also
        // resets the value to null.
        BuildSelectItem(builder, 0, null, L["PracticeTherapistNone"]);
        foreach (var t in _therapists)
        {
            // Every therapist item uses sequence 1, as loops usually do; with no key, the diff
            // matches items by their position in the list.
            BuildSelectItem(builder, 1, t.UserId, t.DisplayName);
        }
    }

    private static void BuildSelectItem(RenderTreeBuilder builder, int sequence, Guid? value, string text)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudSelectItem<Guid?>>(0);
        builder.AddComponentParameter(1, "Value", value);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private static void BuildText(RenderTreeBuilder builder, int sequence, Typo typo, string? cssClass, string text)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudText>(0);
        builder.AddComponentParameter(1, "Typo", typo);
        // The Class parameter is left out entirely rather than passed as null; BuildTextField does
        // the same for Lines and Class.
        if (cssClass is not null)
        {
            builder.AddComponentParameter(2, "Class", cssClass);
        }
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private void BuildTextField(RenderTreeBuilder builder, int sequence, string label, int? lines, int maxLength,
        string? cssClass, string testId, string? value, Action<string> setter)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudTextField<string>>(0);
        builder.AddComponentParameter(1, "Label", label);
        if (lines.HasValue)
        {
            builder.AddComponentParameter(2, "Lines", lines.Value);
        }
        builder.AddComponentParameter(3, "MaxLength", maxLength);
        if (cssClass is not null)
        {
            builder.AddComponentParameter(4, "Class", cssClass);
        }
        builder.AddAttribute(5, "data-testid", testId);
        builder.AddComponentParameter(6, "Value", value);
        // The caller's setter runs inside an EventCallback bound to this component, so each
        // keystroke change triggers a re-render.
        builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<string>(this, setter));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private async Task EnsureLoadedAsync(Guid orgId)
    {
        // Repeats the caller's check so that calling this method twice for the same organization
        // does nothing.
        if (_loadedOrgId == orgId)
        {
            return;
        }
        // Claimed before the first await; this is what makes the later staleness checks and the
        // render-time guard work.
        _loadedOrgId = orgId;

        try
        {
            var therapists = await Api.GetPracticeTherapistsAsync(orgId);
            // If another organization was requested during the await, that newer load owns the
            // fields. For example, A's load is pending, the user switches to B, and A's therapists
            // arrive and are discarded.
            if (_loadedOrgId != orgId)
            {
                return;
            }
            // Therapists are stored before the intake call, so if only the intake request fails,
            // the therapist list still holds the new organization's data.
            _therapists = therapists;

            var intake = await Api.GetPracticeIntakeAsync(orgId);
            if (_loadedOrgId != orgId)
            {
                return;
            }
            if (intake is not null)
            {
                _insuranceCarrier = intake.Profile.InsuranceCarrier;
                _insuranceMemberId = intake.Profile.InsuranceMemberId;
                // A saved DateOnly becomes a DateTime at midnight for the picker; a missing date
                // stays null.
                _dateOfBirth = intake.Profile.DateOfBirth is { } d
                    ? d.ToDateTime(TimeOnly.MinValue)
                    : (DateTime?)null;
                _allergies = intake.Profile.AllergiesNote;
                _conditions = intake.Profile.ConditionsNote;
                _emergencyName = intake.Profile.EmergencyContactName;
                _emergencyPhone = intake.Profile.EmergencyContactPhone;
                _consentGranted = intake.ConsentGranted;
                _preferredTherapistId = intake.PreferredTherapistUserId;
            }
            else
            {
                // This component instance lives across organization switches, so without this
                // reset a practice with no saved intake would show the previous organization's
                // answers.
                _insuranceCarrier = null;
                _insuranceMemberId = null;
                _dateOfBirth = null;
                _allergies = null;
                _conditions = null;
                _emergencyName = null;
                _emergencyPhone = null;
                _consentGranted = false;
                _preferredTherapistId = null;
            }

            // The fields changed outside a UI event, so a re-render has to be requested
            // explicitly.
            StateHasChanged();
        }
        catch
        {
            // Any exception lands here. _loadedOrgId stays set, so later renders for the same
            // organization do not retry the load.
            Snackbar.Add(L["PracticeIntakeLoadError"], Severity.Error);
        }
    }

    private async Task HandleIntakeAsync(Guid orgId)
    {
        // DateOnly.FromDateTime drops the time part, matching the midnight value produced on load.
        var upsert = new PracticeIntakeUpsertDto(
            Profile: new PatientProfileUpsertDto(
                InsuranceCarrier: _insuranceCarrier,
                InsuranceMemberId: _insuranceMemberId,
                DateOfBirth: _dateOfBirth.HasValue ? DateOnly.FromDateTime(_dateOfBirth.Value) : null,
                AllergiesNote: _allergies,
                ConditionsNote: _conditions,
                EmergencyContactName: _emergencyName,
                EmergencyContactPhone: _emergencyPhone),
            ConsentGranted: _consentGranted,
            PreferredTherapistUserId: _preferredTherapistId);

        try
        {
            await Api.SavePracticeIntakeAsync(orgId, upsert);
        }
        catch
        {
            Snackbar.Add(L["PracticeIntakeSaveError"], Severity.Error);
            // After showing the snackbar, the exception is rethrown to whoever invoked
            // OnCompleted, so the completion is not treated as a success.
            throw;
        }
    }
}
