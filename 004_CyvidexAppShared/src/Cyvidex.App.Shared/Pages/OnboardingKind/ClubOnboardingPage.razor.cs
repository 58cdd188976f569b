/*
 * Builds a five-step club onboarding wizard, with the render tree written out by hand instead of
 * in Razor markup. ActiveOrgScope's ChildContent receives an organization Guid. The first time
 * that content renders, it starts a one-off load of the coach list and any saved intake into the
 * private fields. Each step's inputs read those fields and write back through ValueChanged
 * callbacks, so the loader and the inputs share the same state. When the wizard shell raises
 * OnCompleted, HandleIntakeAsync packs the fields into a ClubIntakeUpsertDto and sends it in one
 * API call. Load and save failures are reported through a snackbar.
 */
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

// Club intake at /onboarding/club. DOB, emergency contact, interests, consent
// flags, optional preferred coach, saved in one call at the end.
[Route("/onboarding/club")]
public class ClubOnboardingPage : ComponentBase
{
    /// <summary>
    /// These fields hold the form state. EnsureLoadedAsync fills them from the server, the inputs
    /// overwrite them, and HandleIntakeAsync reads them all into the save payload.
    /// </summary>
    private DateTime? _dateOfBirth;
    private string? _emergencyName;
    private string? _emergencyPhone;
    private string? _interestsOther;
    private bool _conductAccepted;
    private bool _mediaAccepted;
    private Guid? _preferredCoachId;
    /// <summary>
    /// Guards the initial load. It is set before the first await and never reset in this class, so
    /// renders that happen while the load is in flight, or later renders with another orgId, do not
    /// start another load.
    /// </summary>
    private bool _loaded;

    /// <summary>
    /// A set, so checking the same activity twice cannot store it twice. The order of the list sent
    /// on save is not tied to the enum order.
    /// </summary>
    private readonly HashSet<ClubActivity> _activities = [];
    /// <summary>
    /// Starts empty, so step 5 shows the "no coaches" alert until the coach list arrives, and keeps
    /// showing it if loading fails.
    /// </summary>
    private IReadOnlyList<ClubCoachPickerDto> _coaches = [];

    /// <summary>
    /// Computed once per type. It fixes both the number and the order of the activity checkboxes in
    /// step 3, one per enum value.
    /// </summary>
    private static readonly ClubActivity[] _allActivities = Enum.GetValues<ClubActivity>();

    [Inject] private IStringLocalizer<OnboardingPages> L { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Sequence numbers are constants per call site, as Blazor's diffing expects. Inside loops the
    /// same numbers repeat on every iteration (50–54, 111–114), which is how repeated content must
    /// be emitted. The markup strings only add whitespace between elements.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ActiveOrgScope>(0);
        // ActiveOrgScope invokes this fragment with the organization id. Every step below, the
        // load and the save use that id.
        builder.AddAttribute(1, "ChildContent", (RenderFragment<Guid>)(orgId => scope =>
        {
            // The task is discarded without awaiting. EnsureLoadedAsync catches its own exceptions
            // and calls StateHasChanged itself, so the fields it fills appear on a later render.
            if (!_loaded)
            {
                // First render with an orgId — load intake + coaches once.
                _ = EnsureLoadedAsync(orgId);
            }

            scope.OpenComponent<OnboardingWizardShell>(2);
            scope.AddComponentParameter(3, "OrgId", orgId);
            scope.AddComponentParameter(4, "Kind", OrganizationKind.Club);
            // Matches the five MudStep components opened inside Steps below.
            scope.AddComponentParameter(5, "StepCount", 5);
            // Captures the orgId of the render that built this callback, so the save goes to the
            // same organization that was loaded.
            scope.AddComponentParameter(6, "OnCompleted", EventCallback.Factory.Create(this, () => HandleIntakeAsync(orgId)));
            scope.AddAttribute(7, "Steps", (RenderFragment)(steps =>
            {
                // Step 1: welcome
                steps.OpenComponent<MudStep>(8);
                steps.AddComponentParameter(9, "Title", L["ClubWelcomeTitle"].Value);
                steps.AddAttribute(10, "ChildContent", (RenderFragment)(step =>
                {
                    step.OpenComponent<MudText>(11);
                    step.AddComponentParameter(12, "Typo", Typo.h6);
                    step.AddAttribute(13, "ChildContent", (RenderFragment)(text => text.AddContent(14, L["ClubWelcomeTitle"].Value)));
                    step.CloseComponent();
                    step.AddMarkupContent(15, "\r\n                ");
                    step.OpenComponent<MudText>(16);
                    step.AddComponentParameter(17, "Typo", Typo.body1);
                    step.AddComponentParameter(18, "Class", "mt-2");
                    step.AddAttribute(19, "ChildContent", (RenderFragment)(text => text.AddContent(20, L["ClubWelcomeNext"].Value)));
                    step.CloseComponent();
                }));
                steps.CloseComponent();
                steps.AddMarkupContent(21, "\r\n\r\n            ");

                // Step 2: about you
                steps.OpenComponent<MudStep>(22);
                steps.AddComponentParameter(23, "Title", L["ClubAboutTitle"].Value);
                steps.AddAttribute(24, "ChildContent", (RenderFragment)(step =>
                {
                    step.OpenComponent<MudDatePicker>(25);
                    step.AddComponentParameter(26, "Label", L["ClubDateOfBirth"].Value);
                    step.AddComponentParameter(27, "data-testid", "club-dob");
                    step.AddComponentParameter(28, "Date", _dateOfBirth);
                    // Passing `this` as the receiver makes Blazor re-render this component after
                    // the callback runs, so the picker shows the new value. The other ValueChanged
                    // callbacks in this method work the same way.
                    step.AddComponentParameter(29, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, value => _dateOfBirth = value));
                    step.CloseComponent();
                    step.AddMarkupContent(30, "\r\n                ");
                    step.OpenComponent<MudTextField<string>>(31);
                    step.AddComponentParameter(32, "Label", L["ClubEmergencyName"].Value);
                    step.AddComponentParameter(33, "MaxLength", 128);
                    step.AddComponentParameter(34, "Class", "mt-3");
                    step.AddComponentParameter(35, "data-testid", "club-ename");
                    step.AddComponentParameter(36, "Value", _emergencyName);
                    step.AddComponentParameter(37, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _emergencyName = value));
                    step.CloseComponent();
                    step.AddMarkupContent(38, "\r\n                ");
                    step.OpenComponent<MudTextField<string>>(39);
                    step.AddComponentParameter(40, "Label", L["ClubEmergencyPhone"].Value);
                    step.AddComponentParameter(41, "MaxLength", 64);
                    step.AddComponentParameter(42, "Class", "mt-3");
                    step.AddComponentParameter(43, "data-testid", "club-ephone");
                    step.AddComponentParameter(44, "Value", _emergencyPhone);
                    step.AddComponentParameter(45, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _emergencyPhone = value));
                    step.CloseComponent();
                }));
                steps.CloseComponent();
                steps.AddMarkupContent(46, "\r\n\r\n            ");

                // Step 3: interests
                steps.OpenComponent<MudStep>(47);
                steps.AddComponentParameter(48, "Title", L["ClubInterestsTitle"].Value);
                steps.AddAttribute(49, "ChildContent", (RenderFragment)(step =>
                {
                    // The foreach variable is fresh on each iteration, so each checkbox's callback
                    // toggles its own activity. Labels come from keys built from the enum name,
                    // for example "ClubActivity_" followed by the member name.
                    foreach (var act in _allActivities)
                    {
                        step.OpenComponent<MudCheckBox<bool>>(50);
                        // The checked state is derived from set membership on every render, not
                        // stored per checkbox.
                        step.AddComponentParameter(51, "Value", _activities.Contains(act));
                        step.AddComponentParameter(52, "ValueChanged", EventCallback.Factory.Create<bool>(this, (bool v) => ToggleActivity(act, v)));
                        step.AddComponentParameter(53, "Label", L[$"ClubActivity_{act}"].Value);
                        step.AddComponentParameter(54, "data-testid", $"club-activity-{act}");
                        step.CloseComponent();
                    }

                    step.OpenComponent<MudTextField<string>>(55);
                    step.AddComponentParameter(56, "Label", L["ClubInterestsOther"].Value);
                    step.AddComponentParameter(57, "Lines", 2);
                    step.AddComponentParameter(58, "MaxLength", 2000);
                    step.AddComponentParameter(59, "Class", "mt-3");
                    step.AddComponentParameter(60, "data-testid", "club-interests-other");
                    step.AddComponentParameter(61, "Value", _interestsOther);
                    step.AddComponentParameter(62, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _interestsOther = value));
                    step.CloseComponent();
                }));
                steps.CloseComponent();
                steps.AddMarkupContent(63, "\r\n\r\n            ");

                // Step 4: agreements
                steps.OpenComponent<MudStep>(64);
                steps.AddComponentParameter(65, "Title", L["ClubAgreementsTitle"].Value);
                steps.AddAttribute(66, "ChildContent", (RenderFragment)(step =>
                {
                    step.OpenComponent<MudText>(67);
                    step.AddComponentParameter(68, "Typo", Typo.body1);
                    step.AddAttribute(69, "ChildContent", (RenderFragment)(text => text.AddContent(70, L["ClubConductStatement"].Value)));
                    step.CloseComponent();
                    step.AddMarkupContent(71, "\r\n                ");
                    step.OpenComponent<MudCheckBox<bool>>(72);
                    step.AddComponentParameter(73, "Label", L["ClubConductCheckbox"].Value);
                    step.AddComponentParameter(74, "Class", "mt-2");
                    step.AddComponentParameter(75, "data-testid", "club-conduct");
                    step.AddComponentParameter(76, "Value", _conductAccepted);
                    step.AddComponentParameter(77, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => _conductAccepted = value));
                    step.CloseComponent();
                    step.AddMarkupContent(78, "\r\n                ");
                    step.OpenComponent<MudText>(79);
                    step.AddComponentParameter(80, "Typo", Typo.body1);
                    step.AddComponentParameter(81, "Class", "mt-4");
                    step.AddAttribute(82, "ChildContent", (RenderFragment)(text => text.AddContent(83, L["ClubMediaStatement"].Value)));
                    step.CloseComponent();
                    step.AddMarkupContent(84, "\r\n                ");
                    step.OpenComponent<MudCheckBox<bool>>(85);
                    step.AddComponentParameter(86, "Label", L["ClubMediaCheckbox"].Value);
                    step.AddComponentParameter(87, "Class", "mt-2");
                    step.AddComponentParameter(88, "data-testid", "club-media");
                    step.AddComponentParameter(89, "Value", _mediaAccepted);
                    step.AddComponentParameter(90, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => _mediaAccepted = value));
                    step.CloseComponent();
                }));
                steps.CloseComponent();
                steps.AddMarkupContent(91, "\r\n\r\n            ");

                // Step 5: preferred coach
                steps.OpenComponent<MudStep>(92);
                steps.AddComponentParameter(93, "Title", L["ClubCoachTitle"].Value);
                steps.AddAttribute(94, "ChildContent", (RenderFragment)(step =>
                {
                    // An empty list shows an info alert instead of a select. Returning early skips
                    // the select entirely, so _preferredCoachId keeps whatever value it had.
                    if (_coaches.Count == 0)
                    {
                        step.OpenComponent<MudAlert>(95);
                        step.AddComponentParameter(96, "Severity", Severity.Info);
                        step.AddComponentParameter(97, "data-testid", "club-coach-empty");
                        step.AddAttribute(98, "ChildContent", (RenderFragment)(text => text.AddContent(99, L["ClubCoachEmpty"].Value)));
                        step.CloseComponent();
                        return;
                    }

                    step.OpenComponent<MudSelect<Guid?>>(100);
                    step.AddComponentParameter(101, "Label", L["ClubCoachLabel"].Value);
                    step.AddComponentParameter(102, "Clearable", true);
                    step.AddComponentParameter(103, "data-testid", "club-coach-select");
                    step.AddComponentParameter(104, "Value", _preferredCoachId);
                    step.AddComponentParameter(105, "ValueChanged", EventCallback.Factory.Create<Guid?>(this, value => _preferredCoachId = value));
                    step.AddAttribute(106, "ChildContent", (RenderFragment)(items =>
                    {
                        // The first item carries a null value, so "no coach" can be chosen from
                        // the list. Clearable also allows resetting to null.
                        items.OpenComponent<MudSelectItem<Guid?>>(107);
                        items.AddComponentParameter(108, "Value", (Guid?)null);
                        items.AddAttribute(109, "ChildContent", (RenderFragment)(text => text.AddContent(110, L["ClubCoachNone"].Value)));
                        items.CloseComponent();

                        foreach (var c in _coaches)
                        {
                            items.OpenComponent<MudSelectItem<Guid?>>(111);
                            // Cast to Guid? so the item's value type matches MudSelect<Guid?>.
                            items.AddComponentParameter(112, "Value", (Guid?)c.UserId);
                            items.AddAttribute(113, "ChildContent", (RenderFragment)(text => text.AddContent(114, c.DisplayName)));
                            items.CloseComponent();
                        }
                    }));
                    step.CloseComponent();
                }));
                steps.CloseComponent();
            }));
            scope.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Add and Remove on a HashSet are no-ops when the activity is already present or absent, so
    /// repeated events leave the set consistent.
    /// </summary>
    private void ToggleActivity(ClubActivity act, bool on)
    {
        if (on) _activities.Add(act);
        else _activities.Remove(act);
    }

    /// <summary>
    /// Coaches are loaded before the intake. If the coach call throws, the intake is never
    /// requested and the fields keep their defaults. Because _loaded is already true, no retry
    /// happens on later renders.
    /// </summary>
    private async Task EnsureLoadedAsync(Guid orgId)
    {
        if (_loaded) return;
        _loaded = true;

        try
        {
            var coaches = await Api.GetClubCoachesAsync(orgId);
            _coaches = coaches;

            var intake = await Api.GetClubIntakeAsync(orgId);
            if (intake is not null)
            {
                // The stored DateOnly becomes a DateTime at midnight for the picker. For example,
                // 2001-03-04 becomes 2001-03-04 00:00. A null stored date stays null.
                _dateOfBirth = intake.Profile.DateOfBirth?.ToDateTime(TimeOnly.MinValue);
                _emergencyName = intake.Profile.EmergencyContactName;
                _emergencyPhone = intake.Profile.EmergencyContactPhone;
                _interestsOther = intake.Profile.InterestsOtherNote;

                // Cleared first so the server's activity list replaces any boxes checked before
                // the load finished, rather than merging with them.
                _activities.Clear();
                foreach (var a in intake.Activities) _activities.Add(a);

                _conductAccepted = intake.CodeOfConductGranted;
                _mediaAccepted = intake.MediaConsentGranted;
                _preferredCoachId = intake.PreferredCoachUserId;
            }

            // The load was started from inside a render fragment, not from a lifecycle method, so
            // the framework does not re-render on its own when it completes.
            StateHasChanged();
        }
        catch
        {
            // Catches every exception from either API call and reports it with one generic
            // localized message.
            Snackbar.Add(L["ClubIntakeLoadError"], Severity.Error);
        }
    }

    /// <summary>
    /// Builds the payload from the current field values at completion time, whatever steps the user
    /// did or did not visit. The ToList call copies the activity set, so later toggles do not
    /// change a payload already sent.
    /// </summary>
    private async Task HandleIntakeAsync(Guid orgId)
    {
        var payload = new ClubIntakeUpsertDto(
            new ClubMemberProfileUpsertDto(
                _dateOfBirth is { } dob ? DateOnly.FromDateTime(dob) : null,
                _emergencyName,
                _emergencyPhone,
                _interestsOther),
            _activities.ToList(),
            _conductAccepted,
            _mediaAccepted,
            _preferredCoachId);

        try
        {
            await Api.SaveClubIntakeAsync(orgId, payload);
        }
        catch
        {
            // After showing the error, the exception is rethrown, so it propagates to the code
            // that invoked OnCompleted instead of the completion looking successful there.
            Snackbar.Add(L["ClubIntakeSaveError"], Severity.Error); throw;
        }
    }
}
