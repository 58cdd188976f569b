/*
 * Renders the five-step spa onboarding wizard for the organization that ActiveOrgScope supplies.
 * It loads that organization's staff list and any saved spa intake into the page's fields, and
 * saves the fields back when the wizard completes. BuildRenderTree passes the org id to
 * OnboardingWizardShell. When that id differs from _loadedOrgId, it starts EnsureLoadedAsync
 * without awaiting it, and that method fills the fields and then calls StateHasChanged. Every
 * input binds one field through a Value/ValueChanged pair, so these fields are the only state the
 * steps share. On completion HandleIntakeAsync packs the fields into a SpaIntakeUpsertDto and
 * sends it through the API client.
 */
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
[Route("/onboarding/spa")]
public class SpaOnboardingPage : ComponentBase
{
    [Inject] private IStringLocalizer<OnboardingPages> L { get; set; }
    [Inject] private ISnackbar Snackbar { get; set; }
    [Inject] private ICyvidexApiClient Api { get; set; }

    // Step 2 — Over jou
    private DateTime? _dateOfBirth;
    private SkinType? _skinType;
    private string _allergies;
    private string _preferences;
    private string _emergencyName;
    private string _emergencyPhone;

    // Step 3 — Dienste
    private readonly HashSet<SpaService> _services= new();
    /// <summary>
    /// Enum.GetValues returns every declared SpaService member, so step 3 shows one checkbox per
    /// member, and each label key is built from the member's name.
    /// </summary>
    private static readonly SpaService[] _allServices = Enum.GetValues<SpaService>();

    // Step 4 — Toestemming
    private bool _treatmentAccepted;
    private bool _patchTestAccepted;

    // Step 5 — Voorkeur-terapeut
    private Guid? _preferredStaffId;
    /// <summary>
    /// Starts as an empty list, not null, so step 5 can read Count before any load finishes and
    /// shows the empty-staff alert meanwhile.
    /// </summary>
    private IReadOnlyList<SalonStaffPickerDto> _staff=Array.Empty<SalonStaffPickerDto>();

    /// <summary>
    /// The organization whose data has been loaded or is loading. It is null before the first
    /// render and is set before any await, so a repeated render for the same org starts no second
    /// load.
    /// </summary>
    private Guid? _loadedOrgId;

    /// <summary>
    /// Pairs each offered skin type with its resource key; the array order is the dropdown order,
    /// and only these five values can be picked.
    /// </summary>
    private static readonly (SkinType Type,string Key)[] _skinTypes =
    {
        (SkinType.Normal,"SkinType_Normal"),
        (SkinType.Dry,"SkinType_Dry"),
        (SkinType.Oily,"SkinType_Oily"),
        (SkinType.Combination,"SkinType_Combination"),
        (SkinType.Sensitive,"SkinType_Sensitive"),
    };

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ActiveOrgScope>(0);
        builder.AddAttribute(1,"ChildContent",(RenderFragment<Guid>)(orgId => wizard =>
        {
            // Rendering is synchronous, so the load task is discarded here. EnsureLoadedAsync
            // repeats the check itself and re-renders through StateHasChanged once data arrives.
            if(_loadedOrgId!=orgId)
                _ = EnsureLoadedAsync(orgId);

            wizard.OpenComponent<OnboardingWizardShell>(2);
            wizard.AddAttribute(3,"OrgId",orgId);
            wizard.AddAttribute(4,"Kind",OrganizationKind.Spa);
            wizard.AddAttribute(5,"StepCount",5);
            // The lambda captures this render's orgId, so completing the wizard saves to the
            // organization that was displayed.
            wizard.AddAttribute(6,"OnCompleted",EventCallback.Factory.Create(this,new Func<Task>(() => HandleIntakeAsync(orgId))));
            wizard.AddAttribute(7,"Steps",(RenderFragment)(steps =>
            {
                // Step 1 — Welkom
                steps.OpenComponent<MudStep>(8);
                steps.AddAttribute(9,"Title",L["SpaWelcomeTitle"].Value);
                steps.AddAttribute(10,"ChildContent",(RenderFragment)(step =>
                {
                    step.OpenComponent<MudText>(11);
                    step.AddAttribute(12,"Typo",Typo.h6);
                    // The welcome title serves both as the step's title and as its heading.
                    step.AddAttribute(13,"ChildContent",(RenderFragment)(t => t.AddContent(14,L["SpaWelcomeTitle"].Value)));
                    step.CloseComponent();
                    step.OpenComponent<MudText>(16);
                    step.AddAttribute(17,"Typo",Typo.body1);
                    step.AddAttribute(18,"Class","mt-2");
                    step.AddAttribute(19,"ChildContent",(RenderFragment)(t => t.AddContent(20,L["SpaWelcomeNext"].Value)));
                    step.CloseComponent();
                }));
                steps.CloseComponent();

                // Step 2 — Over jou
                steps.OpenComponent<MudStep>(22);
                steps.AddAttribute(23,"Title",L["SpaAboutTitle"].Value);
                steps.AddAttribute(24,"ChildContent",(RenderFragment)(step =>
                {
                    step.OpenComponent<MudDatePicker>(25);
                    step.AddAttribute(26,"Label",L["SalonDateOfBirth"].Value);
                    step.AddAttribute(27,"data-testid","spa-dob");
                    step.AddAttribute(28,"Date",_dateOfBirth);
                    step.AddAttribute(29,"DateChanged",EventCallback.Factory.Create<DateTime?>(this,v => _dateOfBirth=v));
                    step.CloseComponent();

                    step.OpenComponent<MudSelect<SkinType?>>(31);
                    step.AddAttribute(32,"Label",L["SalonSkinTypeLabel"].Value);
                    step.AddAttribute(33,"Clearable",true);
                    step.AddAttribute(34,"Class","mt-3");
                    step.AddAttribute(35,"data-testid","spa-skintype");
                    step.AddAttribute(36,"Value",_skinType);
                    step.AddAttribute(37,"ValueChanged",EventCallback.Factory.Create<SkinType?>(this,v => _skinType=v));
                    step.AddAttribute(38,"ChildContent",(RenderFragment)(items =>
                    {
                        foreach(var (type,key) in _skinTypes)
                        {
                            items.OpenComponent<MudSelectItem<SkinType?>>(39);
                            // The cast gives the value the nullable type of
                            // MudSelectItem<SkinType?>, matching the select's Value; Clearable
                            // lets the user return the field to null.
                            items.AddAttribute(40,"Value",(SkinType?)type);
                            items.AddAttribute(41,"ChildContent",(RenderFragment)(t => t.AddContent(42,L[key].Value)));
                            items.CloseComponent();
                        }
                    }));
                    step.CloseComponent();

                    // Each call uses a spaced outer sequence number because AddTextField opens a
                    // region, and sequence numbers restart at 0 inside a region. Passing 2 for
                    // lines gives a two-line box, while null keeps the field single-line.
                    AddTextField(this,step,64,L["SalonAllergies"].Value,2,2000,"spa-allergies",_allergies,v => _allergies=v);
                    AddTextField(this,step,73,L["SalonPreferences"].Value,2,2000,"spa-preferences",_preferences,v => _preferences=v);
                    AddTextField(this,step,82,L["SalonEmergencyName"].Value,null,128,"spa-ename",_emergencyName,v => _emergencyName=v);
                    AddTextField(this,step,90,L["SalonEmergencyPhone"].Value,null,64,"spa-ephone",_emergencyPhone,v => _emergencyPhone=v);
                }));
                steps.CloseComponent();

                // Step 3 — Dienste
                steps.OpenComponent<MudStep>(98);
                steps.AddAttribute(99,"Title",L["SalonServicesTitle"].Value);
                steps.AddAttribute(100,"ChildContent",(RenderFragment)(step =>
                {
                    foreach(var svc in _allServices)
                    {
                        step.OpenComponent<MudCheckBox<bool>>(101);
                        // Checked state is derived from set membership on each render instead of
                        // being stored per box, so _services is the single source of truth.
                        step.AddAttribute(102,"Value",_services.Contains(svc));
                        step.AddAttribute(103,"ValueChanged",EventCallback.Factory.Create<bool>(this,v => ToggleService(svc,v)));
                        step.AddAttribute(104,"Label",L[$"SpaService_{svc}"].Value);
                        step.AddAttribute(105,"data-testid",$"spa-service-{svc}");
                        step.CloseComponent();
                    }
                }));
                steps.CloseComponent();

                // Step 4 — Toestemming
                steps.OpenComponent<MudStep>(107);
                steps.AddAttribute(108,"Title",L["SalonAgreementsTitle"].Value);
                steps.AddAttribute(109,"ChildContent",(RenderFragment)(step =>
                {
                    step.OpenComponent<MudText>(110);
                    step.AddAttribute(111,"Typo",Typo.body1);
                    step.AddAttribute(112,"ChildContent",(RenderFragment)(t => t.AddContent(113,L["SalonTreatmentStatement"].Value)));
                    step.CloseComponent();
                    AddCheckBox(this,step,115,L["SalonTreatmentCheckbox"].Value,"spa-treatment",_treatmentAccepted,v => _treatmentAccepted=v);
                    step.OpenComponent<MudText>(122);
                    step.AddAttribute(123,"Typo",Typo.body1);
                    step.AddAttribute(124,"Class","mt-4");
                    step.AddAttribute(125,"ChildContent",(RenderFragment)(t => t.AddContent(126,L["SalonPatchTestStatement"].Value)));
                    step.CloseComponent();
                    AddCheckBox(this,step,128,L["SalonPatchTestCheckbox"].Value,"spa-patchtest",_patchTestAccepted,v => _patchTestAccepted=v);
                }));
                steps.CloseComponent();

                // Step 5 — Voorkeur-terapeut
                steps.OpenComponent<MudStep>(135);
                steps.AddAttribute(136,"Title",L["SpaStaffTitle"].Value);
                steps.AddAttribute(137,"ChildContent",(RenderFragment)(step =>
                {
                    // With no staff, only the alert is rendered and no select appears. Any
                    // _preferredStaffId loaded from the intake stays in the field and is still
                    // sent on completion.
                    if(_staff.Count==0)
                    {
                        step.OpenComponent<MudAlert>(138);
                        step.AddAttribute(139,"Severity",Severity.Info);
                        step.AddAttribute(140,"data-testid","spa-staff-empty");
                        step.AddAttribute(141,"ChildContent",(RenderFragment)(t => t.AddContent(142,L["SpaStaffEmpty"].Value)));
                        step.CloseComponent();
                        return;
                    }
                    step.OpenComponent<MudSelect<Guid?>>(143);
                    step.AddAttribute(144,"Label",L["SpaStaffLabel"].Value);
                    step.AddAttribute(145,"Clearable",true);
                    step.AddAttribute(146,"data-testid","spa-staff-select");
                    step.AddAttribute(147,"Value",_preferredStaffId);
                    step.AddAttribute(148,"ValueChanged",EventCallback.Factory.Create<Guid?>(this,v => _preferredStaffId=v));
                    step.AddAttribute(149,"ChildContent",(RenderFragment)(items =>
                    {
                        items.OpenComponent<MudSelectItem<Guid?>>(150);
                        // An explicit null item lets the user choose no preferred therapist from
                        // the list, in addition to clearing the select.
                        items.AddAttribute(151,"Value",(Guid?)null);
                        items.AddAttribute(152,"ChildContent",(RenderFragment)(t => t.AddContent(153,L["SalonStaffNone"].Value)));
                        items.CloseComponent();
                        foreach(var s in _staff)
                        {
                            items.OpenComponent<MudSelectItem<Guid?>>(154);
                            items.AddAttribute(155,"Value",(Guid?)s.UserId);
                            items.AddAttribute(156,"ChildContent",(RenderFragment)(t => t.AddContent(157,s.DisplayName)));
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

    // Shared with the other salon wizards (HairOnboardingPage).
    internal static void AddTextField(object receiver,RenderTreeBuilder b,int seq,string label,int? lines,int maxLength,string testId,string value,Action<string> onChanged)
    {
        b.OpenRegion(seq);
        b.OpenComponent<MudTextField<string>>(0);
        b.AddAttribute(1,"Label",label);
        // Lines is added only when given, so a null value leaves MudTextField's default instead of
        // passing a null attribute.
        if(lines is not null)
            b.AddAttribute(2,"Lines",lines.Value);
        b.AddAttribute(3,"MaxLength",maxLength);
        b.AddAttribute(4,"Class","mt-3");
        b.AddAttribute(5,"data-testid",testId);
        b.AddAttribute(6,"Value",value);
        b.AddAttribute(7,"ValueChanged",EventCallback.Factory.Create<string>(receiver,onChanged));
        b.CloseComponent();
        b.CloseRegion();
    }

    /// <summary>
    /// Same region pattern as AddTextField: inner sequence numbers 0 to 5 are fixed, and the caller
    /// supplies a distinct outer seq for each checkbox.
    /// </summary>
    internal static void AddCheckBox(object receiver,RenderTreeBuilder b,int seq,string label,string testId,bool value,Action<bool> onChanged)
    {
        b.OpenRegion(seq);
        b.OpenComponent<MudCheckBox<bool>>(0);
        b.AddAttribute(1,"Label",label);
        b.AddAttribute(2,"Class","mt-2");
        b.AddAttribute(3,"data-testid",testId);
        b.AddAttribute(4,"Value",value);
        b.AddAttribute(5,"ValueChanged",EventCallback.Factory.Create<bool>(receiver,onChanged));
        b.CloseComponent();
        b.CloseRegion();
    }

    /// <summary>
    /// HashSet add and remove are idempotent, so a repeated check or uncheck event leaves the set
    /// unchanged.
    /// </summary>
    private void ToggleService(SpaService svc,bool on)
    {
        if(on)
            _services.Add(svc);
        else
            _services.Remove(svc);
    }

    private async Task EnsureLoadedAsync(Guid orgId)
    {
        // Second guard for calls that come from a render made before the first load finished.
        if(_loadedOrgId==orgId) return;
        _loadedOrgId=orgId;
        try
        {
            var staff=await Api.GetSpaStaffAsync(orgId);
            // After each await the org may have changed. In that case a newer load owns the
            // fields, so this stale result is dropped.
            if(_loadedOrgId!=orgId) return;
            _staff=staff;
            var intake=await Api.GetSpaIntakeAsync(orgId);
            if(_loadedOrgId!=orgId) return;
            if(intake is not null)
            {
                // The stored DateOnly becomes a DateTime at midnight for the date picker;
                // HandleIntakeAsync converts it back with DateOnly.FromDateTime, dropping the
                // time.
                _dateOfBirth=intake.Profile.DateOfBirth?.ToDateTime(TimeOnly.MinValue);
                _skinType=intake.Profile.SkinType;
                _allergies=intake.Profile.AllergiesNote;
                _preferences=intake.Profile.PreferencesNote;
                _emergencyName=intake.Profile.EmergencyContactName;
                _emergencyPhone=intake.Profile.EmergencyContactPhone;
                // The set is cleared before refilling so services from a previously loaded
                // organization do not carry over.
                _services.Clear();
                foreach(var s in intake.Services)
                    _services.Add(s);
                _treatmentAccepted=intake.TreatmentConsentGranted;
                _patchTestAccepted=intake.PatchTestConsentGranted;
                _preferredStaffId=intake.PreferredPractitionerUserId;
            }
            else
            {
                // With no saved intake, every field is reset, so switching organizations does not
                // show the previous organization's answers.
                _dateOfBirth=null;
                _skinType=null;
                _allergies=null;
                _preferences=null;
                _emergencyName=null;
                _emergencyPhone=null;
                _services.Clear();
                _treatmentAccepted=false;
                _patchTestAccepted=false;
                _preferredStaffId=null;
            }
            // Needed because this runs outside the render cycle that started it; without it the
            // loaded values would appear only after the next user event.
            StateHasChanged();
        }
        catch
        {
            // _loadedOrgId keeps the failed org id, so later renders for the same organization do
            // not start another load; staff fetched before an intake failure remain in _staff.
            Snackbar.Add(L["SpaIntakeLoadError"],Severity.Error);
        }
    }

    private async Task HandleIntakeAsync(Guid orgId)
    {
        // The DTO is built from the fields as they stand at completion; ToList copies the service
        // set into a list for the request.
        var dto=new SpaIntakeUpsertDto(
            new SpaIntakeProfileUpsertDto(
                _dateOfBirth is null ? null : DateOnly.FromDateTime(_dateOfBirth.Value),
                _skinType,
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
            await Api.SaveSpaIntakeAsync(orgId,dto);
        }
        catch
        {
            Snackbar.Add(L["SpaIntakeSaveError"],Severity.Error);
            // After the snackbar, the exception is rethrown so it reaches whatever invoked the
            // OnCompleted callback instead of counting as a successful save.
            throw;
        }
    }
}
