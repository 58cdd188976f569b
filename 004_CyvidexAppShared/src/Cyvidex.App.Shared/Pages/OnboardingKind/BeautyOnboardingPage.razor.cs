/*
 * Renders a five-step intake wizard for a beauty salon organization and keeps the client's answers
 * in private fields that the step controls read and write through two-way bindings. Once the
 * active organization id reaches the render pass, EnsureLoadedAsync fetches the practitioner list
 * and any saved intake from the API client and copies them into those fields. When the wizard
 * shell raises its completion callback, HandleIntakeAsync packs the same fields into an upsert DTO
 * and sends it back for that organization. The fields are the only state shared by rendering,
 * loading and saving. _loadedOrgId gates loading, so a fetch starts only when the organization id
 * differs from the last one loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Onboarding;
using Cyvidex.App.Shared.Resources.Pages.OnboardingKind;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using MudBlazor;

namespace Cyvidex.App.Shared.Pages.OnboardingKind;

/// <summary>
/// Beauty / Medical Spa onboarding. A 5-step MudStepper wizard built on the shared
/// <see cref="OnboardingWizardShell"/>: welcome → about (client profile + skin type) →
/// services → agreements (treatment + patch test consent) → preferred practitioner. The intake is
/// loaded from and saved through the API client.
/// </summary>
[Route("/onboarding/beauty")]
public class BeautyOnboardingPage : ComponentBase
{
    /// <summary>
    /// Every member of the BeautyService enum, read once and shared by all instances of the page.
    /// The services step draws one checkbox per entry, so adding an enum member adds a checkbox
    /// without touching this page, but it also needs a matching "BeautyService_{member}"
    /// localization entry.
    /// </summary>
    private static readonly BeautyService[] _allServices = Enum.GetValues<BeautyService>();

    /// <summary>
    /// Services the client has ticked. A set makes toggling idempotent: ticking a service already
    /// present, or unticking one that is absent, leaves it unchanged. Saving copies it with ToList,
    /// so the order sent follows the set's enumeration order, not the enum's declaration order.
    /// </summary>
    private readonly HashSet<BeautyService> _services = new();

    // Practitioner list loaded from the API for the onboarding client-preference picker — no mock data.
    private IReadOnlyList<SalonStaffPickerDto> _staff = [];

    // Loads the practitioner roster + the persisted intake for the wizard's org once the cascading org id
    // resolves, so the wizard's picks prefill on return.
    private Guid? _loadedOrgId;

    // ── Step 1 (About) selections ──────────────────────────────────────────
    private DateTime? _dateOfBirth;
    /// <summary>
    /// Null means no skin type chosen. The About-step select is clearable and writes null back
    /// here, a missing saved intake resets it to null, and null is sent as-is on save.
    /// </summary>
    private SkinType? _skinType;
    /// <summary>
    /// Allergies and preferences start null and stay null until typed into or filled from a saved
    /// intake; their text fields cap input at 2000 characters each.
    /// </summary>
    private string _allergies;
    private string _preferences;
    /// <summary>
    /// Emergency contact name and phone follow the same null-until-set rule; their text fields cap
    /// input at 128 and 64 characters.
    /// </summary>
    private string _emergencyName;
    private string _emergencyPhone;

    // ── Step 3 (Agreements) acceptance toggles ─────────────────────────────
    private bool _treatmentAccepted;
    /// <summary>
    /// Both consent flags default to false and are reset to false when the API returns no saved
    /// intake, so a new client starts with neither box ticked; they are sent unchanged on save.
    /// </summary>
    private bool _patchTestAccepted;

    // ── Step 4 (Preferred practitioner) selection ──────────────────────────
    private Guid? _preferredStaffId;

    /// <summary>
    /// Resolves every title, label and error message by string key, including keys built at run
    /// time from service names. A key with no resource entry comes back as the key text itself.
    /// </summary>
    [Inject]
    private IStringLocalizer<OnboardingPages> L { get; set; }

    /// <summary>
    /// Used only to show the load and save failure messages.
    /// </summary>
    [Inject]
    private ISnackbar Snackbar { get; set; }

    /// <summary>
    /// Source of the staff list and the saved intake, and target of the save; every call passes the
    /// organization id from the scope.
    /// </summary>
    [Inject]
    private ICyvidexApiClient Api { get; set; }

    /// <summary>
    /// Builds the page as one ActiveOrgScope whose child content takes the organization id and
    /// renders the wizard inside it. The integer passed first to each builder call is the Blazor
    /// sequence number that identifies that position when renders are diffed. Each one must stay
    /// constant from render to render, so an inserted control gets a number of its own rather than
    /// renumbering the others.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // Everything below is the scope's child content, a fragment parameterized by the Guid the
        // scope hands in, so orgId is available to the load check, the shell parameters and the
        // completion callback.
        __builder.OpenComponent<global::Cyvidex.App.Shared.Components.ActiveOrgScope>(0);
        __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<global::System.Guid>)((orgId) => (__builder2) => {
            // Starts loading during render without awaiting it. EnsureLoadedAsync sets
            // _loadedOrgId before its first await, so re-renders that happen while the fetch is in
            // flight see a match and do not start a second fetch. Its failures are caught inside
            // the method, so the discarded task carries no exception.
            if (this._loadedOrgId != orgId) EnsureLoadedAsync(orgId);
            __builder2.OpenComponent<global::Cyvidex.App.Shared.Components.Onboarding.OnboardingWizardShell>(2);
            __builder2.AddComponentParameter(3, "OrgId", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Guid>(orgId));
            __builder2.AddComponentParameter(4, "Kind", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Cyvidex.Domain.Enums.OrganizationKind>(OrganizationKind.BeautySalon));
            // Five steps, one per MudStep placed in Steps below. Adding or removing a step means
            // changing this count as well.
            __builder2.AddComponentParameter(5, "StepCount", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(5));
            // The callback closes over the orgId of the render that created it, so completion
            // saves the intake for that organization.
            __builder2.AddComponentParameter(6, "OnCompleted", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, () => HandleIntakeAsync(orgId))));
            __builder2.AddAttribute(7, "Steps", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                __builder3.OpenComponent<global::MudBlazor.MudStep>(8);
                // The welcome title is used both as the step title and as the heading inside the
                // step.
                __builder3.AddComponentParameter(9, "Title", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(L["BeautyWelcomeTitle"]));
                __builder3.AddAttribute(10, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                    __builder4.OpenComponent<global::MudBlazor.MudText>(11);
                    __builder4.AddComponentParameter(12, "Typo", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Typo>(global::MudBlazor.Typo.h6));
                    __builder4.AddAttribute(13, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                        __builder5.AddContent(14, L["BeautyWelcomeTitle"]);
                    }
                    ));
                    __builder4.CloseComponent();
                    __builder4.AddMarkupContent(15, "\r\n                ");
                    __builder4.OpenComponent<global::MudBlazor.MudText>(16);
                    __builder4.AddComponentParameter(17, "Typo", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Typo>(global::MudBlazor.Typo.body1));
                    __builder4.AddComponentParameter(18, "Class", "mt-2");
                    __builder4.AddAttribute(19, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                        __builder5.AddContent(20, L["BeautyWelcomeNext"]);
                    }
                    ));
                    __builder4.CloseComponent();
                }
                ));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(21, "\r\n\r\n            ");
                __builder3.OpenComponent<global::MudBlazor.MudStep>(22);
                __builder3.AddComponentParameter(23, "Title", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(L["BeautyAboutTitle"]));
                // About step: each control binds Value to a field and ValueChanged to an
                // assignment into that field. The EventCallback is created with this page as
                // receiver, so Blazor re-renders the page after each change and the control
                // reflects the new value.
                __builder3.AddAttribute(24, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                    __builder4.OpenComponent<global::MudBlazor.MudDatePicker>(25);
                    __builder4.AddComponentParameter(26, "Label", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(L["SalonDateOfBirth"]));
                    __builder4.AddComponentParameter(27, "data-testid", "beauty-dob");
                    __builder4.AddComponentParameter(28, "Date", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<System.DateTime>>(_dateOfBirth));
                    __builder4.AddComponentParameter(29, "DateChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<System.Nullable<System.DateTime>>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Nullable<global::System.DateTime>>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _dateOfBirth = __value, _dateOfBirth))));
                    __builder4.CloseComponent();
                    __builder4.AddMarkupContent(30, "\r\n                ");
                    // The select's value type is nullable SkinType so Clearable can set it to
                    // null. Its items list five members by hand, so a new SkinType member will not
                    // appear here unless an item is added for it.
                    __builder4.OpenComponent<global::MudBlazor.MudSelect<System.Nullable<global::Cyvidex.Domain.Enums.SkinType>>>(31);
                    __builder4.AddComponentParameter(32, "Label", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(L["SalonSkinTypeLabel"]));
                    __builder4.AddComponentParameter(33, "Clearable", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
                    __builder4.AddComponentParameter(34, "Class", "mt-3");
                    __builder4.AddComponentParameter(35, "data-testid", "beauty-skintype");
                    __builder4.AddComponentParameter(36, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<global::Cyvidex.Domain.Enums.SkinType>>(_skinType));
                    __builder4.AddComponentParameter(37, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<System.Nullable<global::Cyvidex.Domain.Enums.SkinType>>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Nullable<global::Cyvidex.Domain.Enums.SkinType>>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _skinType = __value, _skinType))));
                    __builder4.AddAttribute(38, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                        __builder5.OpenComponent<global::MudBlazor.MudSelectItem<System.Nullable<global::Cyvidex.Domain.Enums.SkinType>>>(39);
                        __builder5.AddComponentParameter(40, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<global::Cyvidex.Domain.Enums.SkinType>>(new System.Nullable<global::Cyvidex.Domain.Enums.SkinType>(SkinType.Normal)));
                        __builder5.AddAttribute(41, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                            __builder6.AddContent(42, L["SkinType_Normal"]);
                        }
                        ));
                        __builder5.CloseComponent();
                        __builder5.AddMarkupContent(43, "\r\n                    ");
                        __builder5.OpenComponent<global::MudBlazor.MudSelectItem<System.Nullable<global::Cyvidex.Domain.Enums.SkinType>>>(44);
                        __builder5.AddComponentParameter(45, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<global::Cyvidex.Domain.Enums.SkinType>>(new System.Nullable<global::Cyvidex.Domain.Enums.SkinType>(SkinType.Dry)));
                        __builder5.AddAttribute(46, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                            __builder6.AddContent(47, L["SkinType_Dry"]);
                        }
                        ));
                        __builder5.CloseComponent();
                        __builder5.AddMarkupContent(48, "\r\n                    ");
                        __builder5.OpenComponent<global::MudBlazor.MudSelectItem<System.Nullable<global::Cyvidex.Domain.Enums.SkinType>>>(49);
                        __builder5.AddComponentParameter(50, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<global::Cyvidex.Domain.Enums.SkinType>>(new System.Nullable<global::Cyvidex.Domain.Enums.SkinType>(SkinType.Oily)));
                        __builder5.AddAttribute(51, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                            __builder6.AddContent(52, L["SkinType_Oily"]);
                        }
                        ));
                        __builder5.CloseComponent();
                        __builder5.AddMarkupContent(53, "\r\n                    ");
                        __builder5.OpenComponent<global::MudBlazor.MudSelectItem<System.Nullable<global::Cyvidex.Domain.Enums.SkinType>>>(54);
                        __builder5.AddComponentParameter(55, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<global::Cyvidex.Domain.Enums.SkinType>>(new System.Nullable<global::Cyvidex.Domain.Enums.SkinType>(SkinType.Combination)));
                        __builder5.AddAttribute(56, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                            __builder6.AddContent(57, L["SkinType_Combination"]);
                        }
                        ));
                        __builder5.CloseComponent();
                        __builder5.AddMarkupContent(58, "\r\n                    ");
                        __builder5.OpenComponent<global::MudBlazor.MudSelectItem<System.Nullable<global::Cyvidex.Domain.Enums.SkinType>>>(59);
                        __builder5.AddComponentParameter(60, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<global::Cyvidex.Domain.Enums.SkinType>>(new System.Nullable<global::Cyvidex.Domain.Enums.SkinType>(SkinType.Sensitive)));
                        __builder5.AddAttribute(61, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                            __builder6.AddContent(62, L["SkinType_Sensitive"]);
                        }
                        ));
                        __builder5.CloseComponent();
                    }
                    ));
                    __builder4.CloseComponent();
                    __builder4.AddMarkupContent(63, "\r\n                ");
                    // Two-line text field. MaxLength 2000 limits what can be typed; the stored
                    // value is whatever the field last reported, or null if never edited.
                    __builder4.OpenComponent<global::MudBlazor.MudTextField<string>>(64);
                    __builder4.AddComponentParameter(65, "Label", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(L["SalonAllergies"]));
                    __builder4.AddComponentParameter(66, "Lines", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(2));
                    __builder4.AddComponentParameter(67, "MaxLength", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(2000));
                    __builder4.AddComponentParameter(68, "Class", "mt-3");
                    __builder4.AddComponentParameter(69, "data-testid", "beauty-allergies");
                    __builder4.AddComponentParameter(70, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(_allergies));
                    __builder4.AddComponentParameter(71, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<System.String>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _allergies = __value, _allergies))));
                    __builder4.CloseComponent();
                    __builder4.AddMarkupContent(72, "\r\n                ");
                    __builder4.OpenComponent<global::MudBlazor.MudTextField<string>>(73);
                    __builder4.AddComponentParameter(74, "Label", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(L["SalonPreferences"]));
                    __builder4.AddComponentParameter(75, "Lines", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(2));
                    __builder4.AddComponentParameter(76, "MaxLength", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(2000));
                    __builder4.AddComponentParameter(77, "Class", "mt-3");
                    __builder4.AddComponentParameter(78, "data-testid", "beauty-preferences");
                    __builder4.AddComponentParameter(79, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(_preferences));
                    __builder4.AddComponentParameter(80, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<System.String>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _preferences = __value, _preferences))));
                    __builder4.CloseComponent();
                    __builder4.AddMarkupContent(81, "\r\n                ");
                    __builder4.OpenComponent<global::MudBlazor.MudTextField<string>>(82);
                    __builder4.AddComponentParameter(83, "Label", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(L["SalonEmergencyName"]));
                    __builder4.AddComponentParameter(84, "MaxLength", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(128));
                    __builder4.AddComponentParameter(85, "Class", "mt-3");
                    __builder4.AddComponentParameter(86, "data-testid", "beauty-ename");
                    __builder4.AddComponentParameter(87, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(_emergencyName));
                    __builder4.AddComponentParameter(88, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<System.String>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _emergencyName = __value, _emergencyName))));
                    __builder4.CloseComponent();
                    __builder4.AddMarkupContent(89, "\r\n                ");
                    __builder4.OpenComponent<global::MudBlazor.MudTextField<string>>(90);
                    __builder4.AddComponentParameter(91, "Label", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(L["SalonEmergencyPhone"]));
                    __builder4.AddComponentParameter(92, "MaxLength", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(64));
                    __builder4.AddComponentParameter(93, "Class", "mt-3");
                    __builder4.AddComponentParameter(94, "data-testid", "beauty-ephone");
                    __builder4.AddComponentParameter(95, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(_emergencyPhone));
                    __builder4.AddComponentParameter(96, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<System.String>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _emergencyPhone = __value, _emergencyPhone))));
                    __builder4.CloseComponent();
                }
                ));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(97, "\r\n\r\n            ");
                __builder3.OpenComponent<global::MudBlazor.MudStep>(98);
                __builder3.AddComponentParameter(99, "Title", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(L["SalonServicesTitle"]));
                __builder3.AddAttribute(100, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                    // One checkbox per enum member. Every pass through the loop reuses the same
                    // sequence numbers, which Blazor accepts inside loops and matches by position.
                    // Each box's Value is recomputed from the set on every render. Because foreach
                    // gives each iteration its own svc, every ValueChanged lambda toggles its own
                    // service.
                    foreach (var svc in _allServices)
                    {
                        __builder4.OpenComponent<global::MudBlazor.MudCheckBox<System.Boolean>>(101);
                        __builder4.AddComponentParameter(102, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(_services.Contains(svc)));
                        __builder4.AddComponentParameter(103, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<System.Boolean>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Boolean>(this, (bool v) => ToggleService(svc, v))));
                        // The label key and the test id both embed the member name: a member named
                        // X uses the key "BeautyService_X" and the test id "beauty-service-X".
                        __builder4.AddComponentParameter(104, "Label", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(L[$"BeautyService_{svc}"]));
                        __builder4.AddComponentParameter(105, "data-testid", $"beauty-service-{svc}");
                        __builder4.CloseComponent();
                    }
                }
                ));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(106, "\r\n\r\n            ");
                __builder3.OpenComponent<global::MudBlazor.MudStep>(107);
                __builder3.AddComponentParameter(108, "Title", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(L["SalonAgreementsTitle"]));
                __builder3.AddAttribute(109, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                    __builder4.OpenComponent<global::MudBlazor.MudText>(110);
                    __builder4.AddComponentParameter(111, "Typo", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Typo>(global::MudBlazor.Typo.body1));
                    __builder4.AddAttribute(112, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                        __builder5.AddContent(113, L["SalonTreatmentStatement"]);
                    }
                    ));
                    __builder4.CloseComponent();
                    __builder4.AddMarkupContent(114, "\r\n                ");
                    // Treatment consent checkbox bound two-way to _treatmentAccepted; the
                    // statement text above it is the localized wording the client agrees to.
                    __builder4.OpenComponent<global::MudBlazor.MudCheckBox<System.Boolean>>(115);
                    __builder4.AddComponentParameter(116, "Label", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(L["SalonTreatmentCheckbox"]));
                    __builder4.AddComponentParameter(117, "Class", "mt-2");
                    __builder4.AddComponentParameter(118, "data-testid", "beauty-treatment");
                    __builder4.AddComponentParameter(119, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(_treatmentAccepted));
                    __builder4.AddComponentParameter(120, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<System.Boolean>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _treatmentAccepted = __value, _treatmentAccepted))));
                    __builder4.CloseComponent();
                    __builder4.AddMarkupContent(121, "\r\n                ");
                    __builder4.OpenComponent<global::MudBlazor.MudText>(122);
                    __builder4.AddComponentParameter(123, "Typo", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Typo>(global::MudBlazor.Typo.body1));
                    __builder4.AddComponentParameter(124, "Class", "mt-4");
                    __builder4.AddAttribute(125, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                        __builder5.AddContent(126, L["SalonPatchTestStatement"]);
                    }
                    ));
                    __builder4.CloseComponent();
                    __builder4.AddMarkupContent(127, "\r\n                ");
                    // Patch-test consent checkbox, bound the same way to _patchTestAccepted.
                    __builder4.OpenComponent<global::MudBlazor.MudCheckBox<System.Boolean>>(128);
                    __builder4.AddComponentParameter(129, "Label", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(L["SalonPatchTestCheckbox"]));
                    __builder4.AddComponentParameter(130, "Class", "mt-2");
                    __builder4.AddComponentParameter(131, "data-testid", "beauty-patchtest");
                    __builder4.AddComponentParameter(132, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(_patchTestAccepted));
                    __builder4.AddComponentParameter(133, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<System.Boolean>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _patchTestAccepted = __value, _patchTestAccepted))));
                    __builder4.CloseComponent();
                }
                ));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(134, "\r\n\r\n            ");
                __builder3.OpenComponent<global::MudBlazor.MudStep>(135);
                __builder3.AddComponentParameter(136, "Title", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(L["BeautyStaffTitle"]));
                __builder3.AddAttribute(137, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                    // _staff starts as an empty list and is only replaced after a successful
                    // fetch. The info alert therefore shows while loading, after a failed load,
                    // and when the organization has no practitioners. A _preferredStaffId
                    // prefilled from a saved intake is kept and saved again even while the select
                    // is hidden.
                    if (_staff.Count == 0)
                    {
                        __builder4.OpenComponent<global::MudBlazor.MudAlert>(138);
                        __builder4.AddComponentParameter(139, "Severity", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Severity>(global::MudBlazor.Severity.Info));
                        __builder4.AddComponentParameter(140, "data-testid", "beauty-staff-empty");
                        __builder4.AddAttribute(141, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            __builder5.AddContent(142, L["BeautyStaffEmpty"]);
                        }
                        ));
                        __builder4.CloseComponent();
                    }
                    else
                    {
                        __builder4.OpenComponent<global::MudBlazor.MudSelect<System.Nullable<System.Guid>>>(143);
                        __builder4.AddComponentParameter(144, "Label", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(L["BeautyStaffLabel"]));
                        __builder4.AddComponentParameter(145, "Clearable", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
                        __builder4.AddComponentParameter(146, "data-testid", "beauty-staff-select");
                        __builder4.AddComponentParameter(147, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<System.Guid>>(_preferredStaffId));
                        __builder4.AddComponentParameter(148, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<System.Nullable<System.Guid>>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Nullable<global::System.Guid>>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _preferredStaffId = __value, _preferredStaffId))));
                        __builder4.AddAttribute(149, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            // The first item has a null value and the "none" label, so the client
                            // can explicitly choose no preference. Clearing the select also resets
                            // the value to null.
                            __builder5.OpenComponent<global::MudBlazor.MudSelectItem<System.Nullable<System.Guid>>>(150);
                            __builder5.AddComponentParameter(151, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<System.Guid>>(new System.Nullable<System.Guid>()));
                            __builder5.AddAttribute(152, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                __builder6.AddContent(153, L["SalonStaffNone"]);
                            }
                            ));
                            __builder5.CloseComponent();
                            foreach (var s in _staff)
                            {
                                __builder5.OpenComponent<global::MudBlazor.MudSelectItem<System.Nullable<System.Guid>>>(154);
                                // Items carry the practitioner's UserId, which is what
                                // _preferredStaffId holds and what is saved as the preferred
                                // practitioner; only DisplayName is shown.
                                __builder5.AddComponentParameter(155, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<System.Guid>>(new System.Nullable<global::System.Guid>(s.UserId)));
                                __builder5.AddAttribute(156, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                    __builder6.AddContent(157, s.DisplayName);
                                }
                                ));
                                __builder5.CloseComponent();
                            }
                        }
                        ));
                        __builder4.CloseComponent();
                    }
                }
                ));
                __builder3.CloseComponent();
            }
            ));
            __builder2.CloseComponent();
        }
        ));
        __builder.CloseComponent();
    }

    /// <summary>
    /// Called by each service checkbox with its new checked state: true adds the service to the set
    /// and false removes it.
    /// </summary>
    private void ToggleService(BeautyService svc, bool on)
    {
        if (on)
        {
            _services.Add(svc);
            return;
        }
        _services.Remove(svc);
    }

    /// <summary>
    /// Loads the staff list, then the saved intake, for one organization and copies them into the
    /// wizard's fields. The caller starts it from render without awaiting it, so it re-renders
    /// itself when done and reports errors through the snackbar instead of throwing.
    /// </summary>
    private async Task EnsureLoadedAsync(Guid orgId)
    {
        // Repeats the render-time check so a second call for the same organization returns at
        // once.
        if (_loadedOrgId == orgId) return;
        // Recorded before the first await: renders that run during the fetch see the id as loaded,
        // and the checks after each await compare against it.
        _loadedOrgId = orgId;
        try
        {
            var staff = await Api.GetBeautyStaffAsync(orgId, default);
            // Drops stale results. If the organization changes from A to B while A's staff request
            // is pending, _loadedOrgId becomes B, so A's response fails this check and is never
            // written over B's data.
            if (_loadedOrgId != orgId) return;
            _staff = staff;
            // The intake is requested only after the staff list succeeded. If the staff call
            // throws, no intake is fetched and the form fields keep their previous values.
            var intake = await Api.GetBeautyIntakeAsync(orgId, default);
            if (_loadedOrgId != orgId) return;
            if (intake is not null)
            {
                // The API stores a DateOnly while the date picker works with DateTime, so the date
                // becomes midnight of that day. HandleIntakeAsync reverses this with
                // DateOnly.FromDateTime, which drops the time, so the round trip keeps the same
                // calendar date.
                _dateOfBirth = intake.Profile.DateOfBirth?.ToDateTime(TimeOnly.MinValue);
                _skinType = intake.Profile.SkinType;
                _allergies = intake.Profile.AllergiesNote;
                _preferences = intake.Profile.PreferencesNote;
                _emergencyName = intake.Profile.EmergencyContactName;
                _emergencyPhone = intake.Profile.EmergencyContactPhone;
                // Cleared before refilling so the saved services replace any earlier picks instead
                // of merging with them.
                _services.Clear();
                foreach (var svc in intake.Services)
                {
                    _services.Add(svc);
                }
                _treatmentAccepted = intake.TreatmentConsentGranted;
                _patchTestAccepted = intake.PatchTestConsentGranted;
                _preferredStaffId = intake.PreferredPractitionerUserId;
            }
            else
            {
                // No saved intake: every field is reset so answers loaded for a previous
                // organization do not carry over into this one's form.
                _dateOfBirth = null;
                _skinType = null;
                _allergies = null;
                _preferences = null;
                _emergencyName = null;
                _emergencyPhone = null;
                _services.Clear();
                _treatmentAccepted = false;
                _patchTestAccepted = false;
                _preferredStaffId = null;
            }
            // Needed because this method was started from render rather than from an event
            // callback, so Blazor will not re-render on its own once the data has arrived.
            StateHasChanged();
        }
        catch
        {
            Snackbar.Add(L["BeautyIntakeLoadError"], Severity.Error);
        }
    }

    /// <summary>
    /// Runs when the wizard shell raises OnCompleted. It converts the form fields into an upsert
    /// DTO and saves it for the organization captured when the callback was built.
    /// </summary>
    private async Task HandleIntakeAsync(Guid orgId)
    {
        // Drops the time part for the API's DateOnly; a null picker value stays null.
        DateOnly? dateOfBirth = _dateOfBirth.HasValue ? DateOnly.FromDateTime(_dateOfBirth.Value) : null;
        // Positional construction: profile, then services, treatment consent, patch-test consent
        // and preferred practitioner. The argument order must match the DTO constructors'
        // parameters, because every profile value and both consent flags share a type with a
        // neighbour.
        var dto = new BeautyIntakeUpsertDto(
            new BeautyIntakeProfileUpsertDto(dateOfBirth, _skinType, _allergies, _preferences, _emergencyName, _emergencyPhone),
            _services.ToList(),
            _treatmentAccepted,
            _patchTestAccepted,
            _preferredStaffId);
        try
        {
            // Passes a default cancellation token, so the save cannot be cancelled from this page.
            await Api.SaveBeautyIntakeAsync(orgId, dto, default);
        }
        catch
        {
            Snackbar.Add(L["BeautyIntakeSaveError"], Severity.Error);
            // After the error message, the exception is rethrown so whoever invoked the
            // OnCompleted callback also sees that the save failed.
            throw;
        }
    }
}
