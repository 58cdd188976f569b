/*
 * Renders a four-step gym intake wizard for whichever organization id ActiveOrgScope supplies,
 * keeping every answer in private fields on the page. On each render the page compares that id
 * with the one last loaded and, when they differ, starts a background load that either fills the
 * fields from the stored intake or clears them, then re-renders. The step fragments bind their
 * inputs two-way to those fields through small builder helpers, each wrapping one control in its
 * own region. When the shell raises completion, the fields are packed into an upsert DTO and
 * saved, and a failed save shows an error and rethrows.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Onboarding;
using Cyvidex.App.Shared.Services;
using Cyvidex.App.Shared.Resources.Pages.OnboardingKind;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;
using Microsoft.Extensions.Localization;

namespace Cyvidex.App.Shared.Pages.OnboardingKind;

// Gym/fitness onboarding wizard: a generic top-level route that collects the
// gym-entry questionnaire + waiver consent for the active organization.
[Route("/onboarding/gym")]
public class GymOnboardingPage : ComponentBase
{
    [Inject] private IStringLocalizer<OnboardingPages> L { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Every answer is nullable, so a question left unanswered stays null and is sent as null on
    /// save; the waiver alone is a plain bool that defaults to false.
    /// </summary>
    private FitnessGoal? _goal;
    private ExperienceLevel? _experience;
    private int? _weeklyDays;
    private DateTime? _dateOfBirth;
    private decimal? _heightCm;
    private decimal? _weightKg;
    private decimal? _bodyFatPct;
    private string? _conditions;
    private string? _emergencyName;
    private string? _emergencyPhone;
    private bool _waiverAccepted;
    /// <summary>
    /// Holds the organization whose answers were last requested, not the one whose answers arrived;
    /// it is set before the request so repeated renders start one load, and rechecked afterwards to
    /// drop stale replies.
    /// </summary>
    private Guid? _loadedOrgId;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ActiveOrgScope>(0);
        // The scope hands its organization id to this fragment, so the wizard only ever renders
        // with a concrete id and each render can see whether that id changed.
        builder.AddAttribute(1, "ChildContent", (RenderFragment<Guid>)(orgId => content => RenderWizard(content, orgId)));
        builder.CloseComponent();
    }

    private void RenderWizard(RenderTreeBuilder builder, Guid orgId)
    {
        if (_loadedOrgId != orgId)
        {
            // Rendering cannot await, so the task is discarded; its own catch reports load
            // failures, and the field update plus StateHasChanged arrive on a later render.
            _ = EnsureLoadedAsync(orgId);
        }

        builder.OpenComponent<OnboardingWizardShell>(0);
        builder.AddComponentParameter(1, "OrgId", orgId);
        builder.AddComponentParameter(2, "Kind", OrganizationKind.Gym);
        // Must equal the number of AddStep calls in RenderSteps, which is four.
        builder.AddComponentParameter(3, "StepCount", 4);
        // The callback captures the orgId of this render, so the save goes to the organization the
        // wizard was shown for.
        builder.AddComponentParameter(4, "OnCompleted", EventCallback.Factory.Create(this, new Func<Task>(() => HandleIntakeAsync(orgId))));
        builder.AddAttribute(5, "Steps", (RenderFragment)RenderSteps);
        builder.CloseComponent();
    }

    private void RenderSteps(RenderTreeBuilder builder)
    {
        // Sequence numbers 0 to 3 belong to the regions opened in AddStep, so each step's inner
        // numbering starts again at 0.
        AddStep(builder, 0, L["GymWelcomeTitle"], RenderWelcomeStep);
        AddStep(builder, 1, L["FitnessGoalsTitle"], RenderGoalsStep);
        AddStep(builder, 2, L["FitnessBaselineTitle"], RenderBaselineStep);
        AddStep(builder, 3, L["FitnessWaiverTitle"], RenderWaiverStep);
    }

    private void RenderWelcomeStep(RenderTreeBuilder builder)
    {
        AddText(builder, 0, Typo.h6, null, L["GymWelcomeTitle"]);
        AddText(builder, 1, Typo.body1, "mt-2", L["GymWelcomeNext"]);
    }

    private void RenderGoalsStep(RenderTreeBuilder builder)
    {
        AddSelect<FitnessGoal>(builder, 0, L["FitnessGoalLabel"], null, "gym-goal", _goal, value => _goal = value,
            (FitnessGoal.WeightLoss, L["FitnessGoal_WeightLoss"]),
            (FitnessGoal.MuscleGain, L["FitnessGoal_MuscleGain"]),
            (FitnessGoal.GeneralFitness, L["FitnessGoal_GeneralFitness"]),
            (FitnessGoal.Endurance, L["FitnessGoal_Endurance"]),
            (FitnessGoal.Strength, L["FitnessGoal_Strength"]),
            (FitnessGoal.Flexibility, L["FitnessGoal_Flexibility"]));

        AddSelect<ExperienceLevel>(builder, 1, L["FitnessExperienceLabel"], "mt-3", "gym-experience", _experience, value => _experience = value,
            (ExperienceLevel.Beginner, L["FitnessExp_Beginner"]),
            (ExperienceLevel.Intermediate, L["FitnessExp_Intermediate"]),
            (ExperienceLevel.Advanced, L["FitnessExp_Advanced"]));

        // Bounds of 0 and 7 days per week; they are passed as non-null int? values, so
        // AddNumericField adds both Min and Max.
        AddNumericField<int?>(builder, 2, L["FitnessWeeklyDaysLabel"], "gym-weekly", _weeklyDays, value => _weeklyDays = value, 0, 7);
    }

    private void RenderBaselineStep(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDatePicker>(0);
        builder.AddComponentParameter(1, "Label", (string)L["FitnessDateOfBirth"]);
        builder.AddComponentParameter(2, "data-testid", "gym-dob");
        // The picker works with DateTime? while the stored profile uses DateOnly, so the value is
        // converted at midnight on load and cut back to its date on save.
        builder.AddComponentParameter(3, "Date", _dateOfBirth);
        builder.AddComponentParameter(4, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, value => _dateOfBirth = value));
        builder.CloseComponent();

        // No bounds are given here, so min and max stay null and the helper leaves Min and Max off
        // these fields.
        AddNumericField<decimal?>(builder, 5, L["FitnessHeightCm"], "gym-height", _heightCm, value => _heightCm = value);
        AddNumericField<decimal?>(builder, 6, L["FitnessWeightKg"], "gym-weight", _weightKg, value => _weightKg = value);
        AddNumericField<decimal?>(builder, 7, L["FitnessBodyFatPct"], "gym-bodyfat", _bodyFatPct, value => _bodyFatPct = value);

        // The conditions note gets a three-line box limited to 2000 characters; the emergency name
        // and phone are single-line fields limited to 128 and 64.
        AddTextField(builder, 8, L["FitnessConditions"], 3, 2000, "gym-conditions", _conditions, value => _conditions = value);
        AddTextField(builder, 9, L["FitnessEmergencyName"], null, 128, "gym-ename", _emergencyName, value => _emergencyName = value);
        AddTextField(builder, 10, L["FitnessEmergencyPhone"], null, 64, "gym-ephone", _emergencyPhone, value => _emergencyPhone = value);
    }

    private void RenderWaiverStep(RenderTreeBuilder builder)
    {
        AddText(builder, 0, Typo.body1, null, L["FitnessWaiverStatement"]);

        builder.OpenComponent<MudCheckBox<bool>>(1);
        builder.AddComponentParameter(2, "Label", (string)L["FitnessWaiverCheckbox"]);
        builder.AddComponentParameter(3, "Class", "mt-3");
        builder.AddComponentParameter(4, "data-testid", "gym-waiver");
        builder.AddComponentParameter(5, "Value", _waiverAccepted);
        builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => _waiverAccepted = value));
        builder.CloseComponent();
    }

    /// <summary>
    /// The region gives the step its own sequence space, so a caller's sequence number only orders
    /// steps and never clashes with the 0 to 2 used inside.
    /// </summary>
    private static void AddStep(RenderTreeBuilder builder, int sequence, string title, RenderFragment content)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudStep>(0);
        builder.AddComponentParameter(1, "Title", title);
        builder.AddAttribute(2, "ChildContent", content);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private static void AddText(RenderTreeBuilder builder, int sequence, Typo typo, string? cssClass, string text)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudText>(0);
        builder.AddComponentParameter(1, "Typo", typo);
        // Class is only passed when given, so the component keeps its own default instead of
        // receiving null.
        if (cssClass is not null)
        {
            builder.AddComponentParameter(2, "Class", cssClass);
        }
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(0, text)));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// T is a value type but the select is typed as T?, which lets Clearable set the field back to
    /// null; each option value is cast to T? to match.
    /// </summary>
    private void AddSelect<T>(RenderTreeBuilder builder, int sequence, string label, string? cssClass, string testId,
        T? value, Action<T?> setValue, params (T Value, string Text)[] items) where T : struct
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudSelect<T?>>(0);
        builder.AddComponentParameter(1, "Label", label);
        builder.AddComponentParameter(2, "Clearable", true);
        if (cssClass is not null)
        {
            builder.AddComponentParameter(3, "Class", cssClass);
        }
        builder.AddComponentParameter(4, "data-testid", testId);
        builder.AddComponentParameter(5, "Value", value);
        builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<T?>(this, setValue));
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(itemsBuilder =>
        {
            // Options render in the order passed in, and every iteration reuses sequences 0 to 2,
            // as is usual for loops in a render tree.
            foreach (var (itemValue, text) in items)
            {
                itemsBuilder.OpenComponent<MudSelectItem<T?>>(0);
                itemsBuilder.AddComponentParameter(1, "Value", (T?)itemValue);
                itemsBuilder.AddAttribute(2, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(0, text)));
                itemsBuilder.CloseComponent();
            }
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private void AddNumericField<T>(RenderTreeBuilder builder, int sequence, string label, string testId,
        T value, Action<T> setValue, T? min = default, T? max = default)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudNumericField<T>>(0);
        builder.AddComponentParameter(1, "Label", label);
        // For T such as int? or decimal?, the default bound is null, so Min and Max appear only
        // when a caller passes them, as the weekly days field does.
        if (min is not null)
        {
            builder.AddComponentParameter(2, "Min", min);
        }
        if (max is not null)
        {
            builder.AddComponentParameter(3, "Max", max);
        }
        builder.AddComponentParameter(4, "Class", "mt-3");
        builder.AddComponentParameter(5, "data-testid", testId);
        builder.AddComponentParameter(6, "Value", value);
        builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<T>(this, setValue));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Lines is optional: with a value the field is multi-line, without it the component's
    /// single-line default stays.
    /// </summary>
    private void AddTextField(RenderTreeBuilder builder, int sequence, string label, int? lines, int maxLength,
        string testId, string? value, Action<string> setValue)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudTextField<string>>(0);
        builder.AddComponentParameter(1, "Label", label);
        if (lines.HasValue)
        {
            builder.AddComponentParameter(2, "Lines", lines.Value);
        }
        builder.AddComponentParameter(3, "MaxLength", maxLength);
        builder.AddComponentParameter(4, "Class", "mt-3");
        builder.AddComponentParameter(5, "data-testid", testId);
        builder.AddComponentParameter(6, "Value", value);
        builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    // Prefills the wizard with the stored answers once the active org is known.
    private async Task EnsureLoadedAsync(Guid orgId)
    {
        // Repeated renders for the same organization end here, so one request is made per
        // organization change.
        if (_loadedOrgId == orgId) return;
        // Set before the await so renders that happen while the request is pending do not start a
        // second load.
        _loadedOrgId = orgId;
        try
        {
            var existing = await Api.GetGymIntakeAsync(orgId);
            // If the active organization changed while this request was pending, its reply is
            // discarded so it cannot overwrite the newer organization's answers.
            if (_loadedOrgId != orgId) return;
            if (existing is not null)
            {
                _goal = existing.Profile.Goal;
                _experience = existing.Profile.ExperienceLevel;
                _weeklyDays = existing.Profile.WeeklyTrainingDays;
                // DateOnly becomes DateTime at midnight; a missing date stays null.
                _dateOfBirth = existing.Profile.DateOfBirth?.ToDateTime(TimeOnly.MinValue);
                _heightCm = existing.Profile.HeightCm;
                _weightKg = existing.Profile.BaselineWeightKg;
                _bodyFatPct = existing.Profile.BaselineBodyFatPct;
                _conditions = existing.Profile.MedicalConditionsNote;
                _emergencyName = existing.Profile.EmergencyContactName;
                _emergencyPhone = existing.Profile.EmergencyContactPhone;
                _waiverAccepted = existing.ConsentGranted;
            }
            else
            {
                // With no stored intake every field is cleared, so answers shown for a previously
                // active organization do not carry over.
                _goal = null;
                _experience = null;
                _weeklyDays = null;
                _dateOfBirth = null;
                _heightCm = null;
                _weightKg = null;
                _bodyFatPct = null;
                _conditions = null;
                _emergencyName = null;
                _emergencyPhone = null;
                _waiverAccepted = false;
            }
            // The load is not tied to a UI event, so the page must request a re-render itself to
            // show the new values.
            StateHasChanged();
        }
        catch
        {
            // On failure the fields keep their current values and _loadedOrgId stays set, so later
            // renders for the same organization do not request again.
            Snackbar.Add(L["FitnessIntakeLoadError"], Severity.Error);
        }
    }

    private async Task HandleIntakeAsync(Guid orgId)
    {
        // Only the date part of the picker value is kept, for example any time of day is dropped
        // by DateOnly.FromDateTime, and a null date stays null.
        var dto = new GymIntakeUpsertDto(
            new GymFitnessProfileUpsertDto(
                _dateOfBirth.HasValue ? DateOnly.FromDateTime(_dateOfBirth.Value) : null,
                _goal,
                _experience,
                _weeklyDays,
                _heightCm,
                _weightKg,
                _bodyFatPct,
                _conditions,
                _emergencyName,
                _emergencyPhone),
            _waiverAccepted);
        try
        {
            await Api.SaveGymIntakeAsync(orgId, dto);
        }
        catch
        {
            Snackbar.Add(L["FitnessIntakeSaveError"], Severity.Error);
            // Rethrowing after the message lets whatever invoked the completion callback see that
            // the save failed.
            throw;
        }
    }
}
