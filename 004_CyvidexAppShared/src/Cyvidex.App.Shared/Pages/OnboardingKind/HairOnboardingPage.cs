using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;
using Cyvidex.App.Shared.Services;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Onboarding;
using Cyvidex.App.Shared.Resources.Pages.OnboardingKind;
using MudBlazor;

#nullable disable
namespace Cyvidex.App.Shared.Pages.OnboardingKind;

/// <summary>
/// Hair salon onboarding, on the shared <see cref="OnboardingWizardShell"/> like its salon siblings: welcome →
/// about (client profile + hair type) → services → agreements (treatment + patch test consent) → preferred
/// stylist. The intake is loaded from and saved through the API client.
/// </summary>
[Route("/onboarding/hair")]
public class HairOnboardingPage : ComponentBase
{
    [Inject] private IStringLocalizer<OnboardingPages> L { get; set; }
    [Inject] private ISnackbar Snackbar { get; set; }
    [Inject] private ICyvidexApiClient Api { get; set; }

    // Step 2 — About you
    private DateTime? _dateOfBirth;
    private HairType? _hairType;
    private string _allergies;
    private string _preferences;
    private string _emergencyName;
    private string _emergencyPhone;

    // Step 3 — Services
    private readonly HashSet<HairService> _services = new();
    private static readonly HairService[] _allServices = Enum.GetValues<HairService>();
    private static readonly HairType[] _hairTypes = Enum.GetValues<HairType>();

    // Step 4 — Agreements
    private bool _treatmentAccepted;
    private bool _patchTestAccepted;

    // Step 5 — Preferred stylist
    private Guid? _preferredStaffId;
    private IReadOnlyList<SalonStaffPickerDto> _staff = Array.Empty<SalonStaffPickerDto>();

    private Guid? _loadedOrgId;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ActiveOrgScope>(0);
        // ActiveOrgScope calls this fragment with the org id on every render, so everything below
        // is rebuilt per render.
        builder.AddAttribute(1, "ChildContent", (RenderFragment<Guid>)(orgId => wizard =>
        {
            // The load is started from rendering and not awaited. The _loadedOrgId check stops
            // later renders for the same org from starting it again.
            if (_loadedOrgId != orgId)
                _ = EnsureLoadedAsync(orgId);

            wizard.OpenComponent<OnboardingWizardShell>(2);
            wizard.AddAttribute(3, "OrgId", orgId);
            wizard.AddAttribute(4, "Kind", OrganizationKind.HairSalon);
            // This must match the number of MudStep components opened below.
            wizard.AddAttribute(5, "StepCount", 5);
            // The save uses the orgId this render was built with.
            wizard.AddAttribute(6, "OnCompleted", EventCallback.Factory.Create(this, new Func<Task>(() => HandleIntakeAsync(orgId))));
            wizard.AddAttribute(7, "Steps", (RenderFragment)(steps =>
            {
                // Step 1 — Welcome
                steps.OpenComponent<MudStep>(8);
                steps.AddAttribute(9, "Title", L["HairWelcomeTitle"].Value);
                steps.AddAttribute(10, "ChildContent", (RenderFragment)(step =>
                {
                    // AddText opens its own region, so only the outer sequence numbers passed here
                    // need to be distinct and increasing.
                    AddText(step, 11, Typo.h6, null, L["HairWelcomeTitle"].Value);
                    AddText(step, 16, Typo.body1, "mt-2", L["HairWelcomeNext"].Value);
                }));
                steps.CloseComponent();

                // Step 2 — About you
                steps.OpenComponent<MudStep>(22);
                steps.AddAttribute(23, "Title", L["HairAboutTitle"].Value);
                steps.AddAttribute(24, "ChildContent", (RenderFragment)(step =>
                {
                    step.OpenComponent<MudDatePicker>(25);
                    step.AddAttribute(26, "Label", L["SalonDateOfBirth"].Value);
                    step.AddAttribute(27, "data-testid", "hair-dob");
                    step.AddAttribute(28, "Date", _dateOfBirth);
                    step.AddAttribute(29, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, v => _dateOfBirth = v));
                    step.CloseComponent();

                    step.OpenComponent<MudSelect<HairType?>>(31);
                    step.AddAttribute(32, "Label", L["HairTypeLabel"].Value);
                    step.AddAttribute(33, "Clearable", true);
                    step.AddAttribute(34, "Class", "mt-3");
                    step.AddAttribute(35, "data-testid", "hair-type");
                    step.AddAttribute(36, "Value", _hairType);
                    step.AddAttribute(37, "ValueChanged", EventCallback.Factory.Create<HairType?>(this, v => _hairType = v));
                    step.AddAttribute(38, "ChildContent", (RenderFragment)(items =>
                    {
                        foreach (var type in _hairTypes)
                        {
                            items.OpenComponent<MudSelectItem<HairType?>>(39);
                            items.AddAttribute(40, "Value", (HairType?)type);
                            items.AddAttribute(41, "ChildContent", (RenderFragment)(t => t.AddContent(42, L[$"HairType_{type}"].Value)));
                            items.CloseComponent();
                        }
                    }));
                    step.CloseComponent();

                    SpaOnboardingPage.AddTextField(this, step, 64, L["SalonAllergies"].Value, 2, 2000, "hair-allergies", _allergies, v => _allergies = v);
                    SpaOnboardingPage.AddTextField(this, step, 73, L["SalonPreferences"].Value, 2, 2000, "hair-preferences", _preferences, v => _preferences = v);
                    SpaOnboardingPage.AddTextField(this, step, 82, L["SalonEmergencyName"].Value, null, 128, "hair-ename", _emergencyName, v => _emergencyName = v);
                    SpaOnboardingPage.AddTextField(this, step, 90, L["SalonEmergencyPhone"].Value, null, 64, "hair-ephone", _emergencyPhone, v => _emergencyPhone = v);
                }));
                steps.CloseComponent();

                // Step 3 — Services
                steps.OpenComponent<MudStep>(98);
                steps.AddAttribute(99, "Title", L["SalonServicesTitle"].Value);
                steps.AddAttribute(100, "ChildContent", (RenderFragment)(step =>
                {
                    foreach (var svc in _allServices)
                        SpaOnboardingPage.AddCheckBox(this, step, 101, L[$"HairService_{svc}"].Value, $"hair-service-{svc}", _services.Contains(svc), v => ToggleService(svc, v));
                }));
                steps.CloseComponent();

                // Step 4 — Agreements
                steps.OpenComponent<MudStep>(107);
                steps.AddAttribute(108, "Title", L["SalonAgreementsTitle"].Value);
                steps.AddAttribute(109, "ChildContent", (RenderFragment)(step =>
                {
                    AddText(step, 110, Typo.body1, null, L["SalonTreatmentStatement"].Value);
                    SpaOnboardingPage.AddCheckBox(this, step, 115, L["SalonTreatmentCheckbox"].Value, "hair-treatment", _treatmentAccepted, v => _treatmentAccepted = v);
                    AddText(step, 122, Typo.body1, "mt-4", L["SalonPatchTestStatement"].Value);
                    SpaOnboardingPage.AddCheckBox(this, step, 128, L["SalonPatchTestCheckbox"].Value, "hair-patchtest", _patchTestAccepted, v => _patchTestAccepted = v);
                }));
                steps.CloseComponent();

                // Step 5 — Preferred stylist
                steps.OpenComponent<MudStep>(135);
                steps.AddAttribute(136, "Title", L["HairStaffTitle"].Value);
                steps.AddAttribute(137, "ChildContent", (RenderFragment)(step =>
                {
                    // With no staff, an info alert replaces the select, and any loaded preference
                    // is kept untouched.
                    if (_staff.Count == 0)
                    {
                        step.OpenComponent<MudAlert>(138);
                        step.AddAttribute(139, "Severity", Severity.Info);
                        step.AddAttribute(140, "data-testid", "hair-staff-empty");
                        step.AddAttribute(141, "ChildContent", (RenderFragment)(t => t.AddContent(142, L["HairStaffEmpty"].Value)));
                        step.CloseComponent();
                        return;
                    }
                    step.OpenComponent<MudSelect<Guid?>>(143);
                    step.AddAttribute(144, "Label", L["HairStaffLabel"].Value);
                    step.AddAttribute(145, "Clearable", true);
                    step.AddAttribute(146, "data-testid", "hair-staff-select");
                    step.AddAttribute(147, "Value", _preferredStaffId);
                    step.AddAttribute(148, "ValueChanged", EventCallback.Factory.Create<Guid?>(this, v => _preferredStaffId = v));
                    step.AddAttribute(149, "ChildContent", (RenderFragment)(items =>
                    {
                        items.OpenComponent<MudSelectItem<Guid?>>(150);
                        // The null item lets the client pick "no preference" explicitly, in
                        // addition to clearing.
                        items.AddAttribute(151, "Value", (Guid?)null);
                        items.AddAttribute(152, "ChildContent", (RenderFragment)(t => t.AddContent(153, L["SalonStaffNone"].Value)));
                        items.CloseComponent();
                        foreach (var s in _staff)
                        {
                            items.OpenComponent<MudSelectItem<Guid?>>(154);
                            items.AddAttribute(155, "Value", (Guid?)s.UserId);
                            items.AddAttribute(156, "ChildContent", (RenderFragment)(t => t.AddContent(157, s.DisplayName)));
                            items.CloseComponent();
                        }
                    }));
                    step.CloseComponent();
                }));
                steps.CloseComponent();
            }));
            wizard.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private static void AddText(RenderTreeBuilder b, int seq, Typo typo, string cssClass, string text)
    {
        // The region gives this helper its own sequence space, so callers can pass any outer
        // sequence.
        b.OpenRegion(seq);
        b.OpenComponent<MudText>(0);
        b.AddAttribute(1, "Typo", typo);
        b.AddAttribute(2, "Class", cssClass);
        b.AddAttribute(3, "ChildContent", (RenderFragment)(t => t.AddContent(4, text)));
        b.CloseComponent();
        b.CloseRegion();
    }

    private void ToggleService(HairService svc, bool on)
    {
        if (on)
            _services.Add(svc);
        else
            _services.Remove(svc);
    }

    private async Task EnsureLoadedAsync(Guid orgId)
    {
        if (_loadedOrgId == orgId) return;
        // This is set before awaiting so repeat calls for the same org return early. An org switch
        // changes it, and the checks after each await drop stale results.
        _loadedOrgId = orgId;
        try
        {
            var staff = await Api.GetHairStaffAsync(orgId);
            if (_loadedOrgId != orgId) return;
            // Staff is applied before the intake is fetched. If the intake call throws, the new
            // staff list stays while the form keeps its previous values.
            _staff = staff;
            var intake = await Api.GetHairIntakeAsync(orgId);
            if (_loadedOrgId != orgId) return;
            if (intake is not null)
            {
                // DateOnly becomes midnight here. HandleIntakeAsync converts it back with
                // DateOnly.FromDateTime, dropping the time.
                _dateOfBirth = intake.Profile.DateOfBirth?.ToDateTime(TimeOnly.MinValue);
                _hairType = intake.Profile.HairType;
                _allergies = intake.Profile.AllergiesNote;
                _preferences = intake.Profile.PreferencesNote;
                _emergencyName = intake.Profile.EmergencyContactName;
                _emergencyPhone = intake.Profile.EmergencyContactPhone;
                // Services are replaced rather than merged.
                _services.Clear();
                foreach (var s in intake.Services)
                    _services.Add(s);
                _treatmentAccepted = intake.TreatmentConsentGranted;
                _patchTestAccepted = intake.PatchTestConsentGranted;
                _preferredStaffId = intake.PreferredStylistUserId;
            }
            else
            {
                // A missing intake resets every field, so answers from a previously loaded org do
                // not carry over.
                _dateOfBirth = null;
                _hairType = null;
                _allergies = null;
                _preferences = null;
                _emergencyName = null;
                _emergencyPhone = null;
                _services.Clear();
                _treatmentAccepted = false;
                _patchTestAccepted = false;
                _preferredStaffId = null;
            }
            // This is needed because the load finishes outside a render triggered by an event.
            StateHasChanged();
        }
        catch
        {
            // _loadedOrgId stays set after a failure, so later renders for the same org do not
            // retry.
            Snackbar.Add(L["HairIntakeLoadError"], Severity.Error);
        }
    }

    private async Task HandleIntakeAsync(Guid orgId)
    {
        var dto = new HairIntakeUpsertDto(
            new HairIntakeProfileUpsertDto(
                _dateOfBirth is null ? null : DateOnly.FromDateTime(_dateOfBirth.Value),
                _hairType,
                _allergies,
                _preferences,
                _emergencyName,
                _emergencyPhone),
            _services.ToList(),
            _treatmentAccepted,
            _patchTestAccepted,
            _preferredStaffId);
        try
        {
            await Api.SaveHairIntakeAsync(orgId, dto);
        }
        catch
        {
            Snackbar.Add(L["HairIntakeSaveError"], Severity.Error);
            // The exception is rethrown after the snackbar, so it still reaches whatever invoked
            // OnCompleted.
            throw;
        }
    }
}
