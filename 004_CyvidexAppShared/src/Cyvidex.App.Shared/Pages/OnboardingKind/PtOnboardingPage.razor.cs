/*
 * Collects a client's personal-training intake for one organization in a five-step wizard: a
 * welcome screen, fitness goals, baseline measurements with emergency contacts, a waiver checkbox
 * and an optional preferred trainer. Rendering gets the active organization id from an
 * ActiveOrgScope wrapper. The first render for a new id starts EnsureLoadedAsync, which fetches
 * that organization's trainer list and any saved intake, copies them into the private fields and
 * re-renders. Each input writes straight back into its field. When the wizard shell fires its
 * completion callback, HandleIntakeAsync packs those fields into an upsert DTO and sends it to the
 * API.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components.Onboarding;
using Cyvidex.App.Shared.Resources.Pages.OnboardingKind;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages.OnboardingKind;

/// <summary>
/// The page answers the fixed path /onboarding/pt and takes no route parameters; the organization
/// comes from the ActiveOrgScope wrapper at render time instead.
/// </summary>
[Route("/onboarding/pt")]
public class PtOnboardingPage : ComponentBase
{
    /// <summary>
    /// Every form field is nullable so that "not answered" stays apart from a real value such as
    /// zero weekly days; nulls pass through to the upsert DTO unchanged.
    /// </summary>
    private FitnessGoal? _goal;
    private ExperienceLevel? _experience;
    private int? _weeklyDays;
    /// <summary>
    /// Held as DateTime because the date picker binds to DateTime?; it is converted to and from
    /// DateOnly at the API boundary.
    /// </summary>
    private DateTime? _dateOfBirth;
    private decimal? _heightCm;
    private decimal? _weightKg;
    private decimal? _bodyFatPct;
    private string? _conditions;
    private string? _emergencyName;
    private string? _emergencyPhone;
    /// <summary>
    /// Defaults to false and is reset to false when no saved intake exists, so the waiver has to be
    /// ticked again for each organization that has no stored consent.
    /// </summary>
    private bool _waiverAccepted;
    /// <summary>
    /// Null means no preference; both the clear button and the "none" item of the trainer select
    /// set it back to null.
    /// </summary>
    private Guid? _preferredTrainerId;
    /// <summary>
    /// Starts as an empty array rather than null, so the trainer step can read Count before any
    /// load finishes and shows the empty-list alert until then.
    /// </summary>
    private IReadOnlyList<PtTrainerPickerDto> _trainers = Array.Empty<PtTrainerPickerDto>();
    /// <summary>
    /// Tracks which organization the fields currently belong to; EnsureLoadedAsync sets it before
    /// its first await and checks it afterwards to drop replies that arrive for an organization
    /// that is no longer shown.
    /// </summary>
    private Guid? _loadedOrgId;

    [Inject]
    private IStringLocalizer<OnboardingPages> L { get; set; } = default!;

    [Inject]
    private ISnackbar Snackbar { get; set; } = default!;

    /// <summary>
    /// Source of the trainer list and the saved intake on load, and the target of the save on
    /// completion.
    /// </summary>
    [Inject]
    private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Builds the whole page by hand; the integer passed to each builder call is the frame sequence
    /// number Blazor uses to match frames between renders, so each one must stay unique and must
    /// not be renumbered across renders.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // The wrapper hands the organization id to the child content, so everything below is built
        // per id and rebuilt whenever the wrapper renders with a different one.
        __builder.OpenComponent<Cyvidex.App.Shared.Components.ActiveOrgScope>(0);
        __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<Guid>)((Guid orgId) => (Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2) => {
            // Rendering runs on every state change, so this comparison keeps a load from starting
            // again while the same organization stays in view.
            if (_loadedOrgId != orgId)
            {
                // Render code cannot await, so the load is started and its task discarded;
                // EnsureLoadedAsync catches its own API failures and calls StateHasChanged itself
                // when the data is in.
                _ = EnsureLoadedAsync(orgId);
            }
            // The shell gets the organization id and kind and owns step navigation; this page only
            // supplies step content and what to do on completion.
            __builder2.OpenComponent<OnboardingWizardShell>(2);
            __builder2.AddComponentParameter(3, "OrgId", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Guid>(orgId));
            __builder2.AddComponentParameter(4, "Kind", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Cyvidex.Domain.Enums.OrganizationKind>(OrganizationKind.PersonalTrainer));
            // Must equal the number of MudStep children added below: welcome, goals, baseline,
            // waiver and trainer make five.
            __builder2.AddComponentParameter(5, "StepCount", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(5));
            // The lambda captures the orgId of this render, so the save goes to the organization
            // that was shown when the wizard was built, not to a later one.
            __builder2.AddComponentParameter(6, "OnCompleted", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, () => HandleIntakeAsync(orgId))));
            // The five steps are added in order, and that order is the order the wizard walks
            // through.
            __builder2.AddAttribute(7, "Steps", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder3) => {
                __builder3.OpenComponent<MudStep>(8);
                __builder3.AddComponentParameter(9, "Title", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(L["PtWelcomeTitle"]));
                __builder3.AddAttribute(10, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder4) => {
                    __builder4.OpenComponent<MudText>(11);
                    __builder4.AddComponentParameter(12, "Typo", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Typo>(Typo.h6));
                    __builder4.AddAttribute(13, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder5) => {
__builder5.AddContent(14, L["PtWelcomeTitle"]);
                    }
                    ));
                    __builder4.CloseComponent();
                    // Literal whitespace between components; it only affects the markup and
                    // carries no data.
                    __builder4.AddMarkupContent(15, "\r\n                ");
                    __builder4.OpenComponent<MudText>(16);
                    __builder4.AddComponentParameter(17, "Typo", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Typo>(Typo.body1));
                    __builder4.AddComponentParameter(18, "Class", "mt-2");
                    __builder4.AddAttribute(19, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder5) => {
__builder5.AddContent(20, L["PtWelcomeNext"]);
                    }
                    ));
                    __builder4.CloseComponent();
                }
                ));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(21, "\r\n\r\n            ");
                __builder3.OpenComponent<MudStep>(22);
                __builder3.AddComponentParameter(23, "Title", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(L["FitnessGoalsTitle"]));
                __builder3.AddAttribute(24, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder4) => {
                    // Each select binds two ways: Value shows the field and ValueChanged writes
                    // the chosen item back, and Clearable lets the user set it back to null.
                    __builder4.OpenComponent<MudSelect<FitnessGoal?>>(25);
                    __builder4.AddComponentParameter(26, "Label", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(L["FitnessGoalLabel"]));
                    __builder4.AddComponentParameter(27, "Clearable", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
                    __builder4.AddComponentParameter(28, "data-testid", "pt-goal");
                    __builder4.AddComponentParameter(29, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<FitnessGoal?>(_goal));
                    // The inferred callback assigns the new value to the field and then triggers a
                    // re-render of this component.
                    __builder4.AddComponentParameter(30, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<FitnessGoal?>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<FitnessGoal?>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _goal = __value, _goal))));
                    __builder4.AddAttribute(31, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder5) => {
                        __builder5.OpenComponent<MudSelectItem<FitnessGoal?>>(32);
                        __builder5.AddComponentParameter(33, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<FitnessGoal?>(FitnessGoal.WeightLoss));
                        __builder5.AddAttribute(34, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder6) => {
__builder6.AddContent(35, L["FitnessGoal_WeightLoss"]);
                        }
                        ));
                        __builder5.CloseComponent();
                        __builder5.AddMarkupContent(36, "\r\n                    ");
                        __builder5.OpenComponent<MudSelectItem<FitnessGoal?>>(37);
                        __builder5.AddComponentParameter(38, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<FitnessGoal?>(FitnessGoal.MuscleGain));
                        __builder5.AddAttribute(39, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder6) => {
__builder6.AddContent(40, L["FitnessGoal_MuscleGain"]);
                        }
                        ));
                        __builder5.CloseComponent();
                        __builder5.AddMarkupContent(41, "\r\n                    ");
                        __builder5.OpenComponent<MudSelectItem<FitnessGoal?>>(42);
                        __builder5.AddComponentParameter(43, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<FitnessGoal?>(FitnessGoal.GeneralFitness));
                        __builder5.AddAttribute(44, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder6) => {
__builder6.AddContent(45, L["FitnessGoal_GeneralFitness"]);
                        }
                        ));
                        __builder5.CloseComponent();
                        __builder5.AddMarkupContent(46, "\r\n                    ");
                        __builder5.OpenComponent<MudSelectItem<FitnessGoal?>>(47);
                        __builder5.AddComponentParameter(48, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<FitnessGoal?>(FitnessGoal.Endurance));
                        __builder5.AddAttribute(49, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder6) => {
__builder6.AddContent(50, L["FitnessGoal_Endurance"]);
                        }
                        ));
                        __builder5.CloseComponent();
                        __builder5.AddMarkupContent(51, "\r\n                    ");
                        __builder5.OpenComponent<MudSelectItem<FitnessGoal?>>(52);
                        __builder5.AddComponentParameter(53, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<FitnessGoal?>(FitnessGoal.Strength));
                        __builder5.AddAttribute(54, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder6) => {
__builder6.AddContent(55, L["FitnessGoal_Strength"]);
                        }
                        ));
                        __builder5.CloseComponent();
                        __builder5.AddMarkupContent(56, "\r\n                    ");
                        __builder5.OpenComponent<MudSelectItem<FitnessGoal?>>(57);
                        __builder5.AddComponentParameter(58, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<FitnessGoal?>(FitnessGoal.Flexibility));
                        __builder5.AddAttribute(59, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder6) => {
__builder6.AddContent(60, L["FitnessGoal_Flexibility"]);
                        }
                        ));
                        __builder5.CloseComponent();
                    }
                    ));
                    __builder4.CloseComponent();
                    __builder4.AddMarkupContent(61, "\r\n                ");
                    __builder4.OpenComponent<MudSelect<ExperienceLevel?>>(62);
                    __builder4.AddComponentParameter(63, "Label", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(L["FitnessExperienceLabel"]));
                    __builder4.AddComponentParameter(64, "Clearable", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
                    __builder4.AddComponentParameter(65, "Class", "mt-3");
                    __builder4.AddComponentParameter(66, "data-testid", "pt-experience");
                    __builder4.AddComponentParameter(67, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<ExperienceLevel?>(_experience));
                    __builder4.AddComponentParameter(68, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<ExperienceLevel?>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<ExperienceLevel?>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _experience = __value, _experience))));
                    __builder4.AddAttribute(69, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder5) => {
                        __builder5.OpenComponent<MudSelectItem<ExperienceLevel?>>(70);
                        __builder5.AddComponentParameter(71, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<ExperienceLevel?>(ExperienceLevel.Beginner));
                        __builder5.AddAttribute(72, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder6) => {
__builder6.AddContent(73, L["FitnessExp_Beginner"]);
                        }
                        ));
                        __builder5.CloseComponent();
                        __builder5.AddMarkupContent(74, "\r\n                    ");
                        __builder5.OpenComponent<MudSelectItem<ExperienceLevel?>>(75);
                        __builder5.AddComponentParameter(76, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<ExperienceLevel?>(ExperienceLevel.Intermediate));
                        __builder5.AddAttribute(77, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder6) => {
__builder6.AddContent(78, L["FitnessExp_Intermediate"]);
                        }
                        ));
                        __builder5.CloseComponent();
                        __builder5.AddMarkupContent(79, "\r\n                    ");
                        __builder5.OpenComponent<MudSelectItem<ExperienceLevel?>>(80);
                        __builder5.AddComponentParameter(81, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<ExperienceLevel?>(ExperienceLevel.Advanced));
                        __builder5.AddAttribute(82, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder6) => {
__builder6.AddContent(83, L["FitnessExp_Advanced"]);
                        }
                        ));
                        __builder5.CloseComponent();
                    }
                    ));
                    __builder4.CloseComponent();
                    __builder4.AddMarkupContent(84, "\r\n                ");
                    // Weekly training days, limited in the control to 0 through 7; zero is a valid
                    // answer and differs from leaving the field empty.
                    __builder4.OpenComponent<MudNumericField<int?>>(85);
                    __builder4.AddComponentParameter(86, "Label", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(L["FitnessWeeklyDaysLabel"]));
                    __builder4.AddComponentParameter(87, "Min", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<System.Int32>>(0));
                    __builder4.AddComponentParameter(88, "Max", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<System.Int32>>(7));
                    __builder4.AddComponentParameter(89, "Class", "mt-3");
                    __builder4.AddComponentParameter(90, "data-testid", "pt-weekly");
                    __builder4.AddComponentParameter(91, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<System.Int32>>(_weeklyDays));
                    __builder4.AddComponentParameter(92, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<int?>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<int?>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _weeklyDays = __value, _weeklyDays))));
                    __builder4.CloseComponent();
                }
                ));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(93, "\r\n\r\n            ");
                __builder3.OpenComponent<MudStep>(94);
                __builder3.AddComponentParameter(95, "Title", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(L["FitnessBaselineTitle"]));
                __builder3.AddAttribute(96, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder4) => {
                    // The date of birth step goes through DateTime? here and becomes DateOnly only
                    // in HandleIntakeAsync.
                    __builder4.OpenComponent<MudDatePicker>(97);
                    __builder4.AddComponentParameter(98, "Label", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(L["FitnessDateOfBirth"]));
                    __builder4.AddComponentParameter(99, "data-testid", "pt-dob");
                    __builder4.AddComponentParameter(100, "Date", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<System.DateTime>>(_dateOfBirth));
                    __builder4.AddComponentParameter(101, "DateChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.Nullable<System.DateTime>>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Nullable<System.DateTime>>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _dateOfBirth = __value, _dateOfBirth))));
                    __builder4.CloseComponent();
                    __builder4.AddMarkupContent(102, "\r\n                ");
                    // Height, weight and body fat are free decimals with no Min or Max on the
                    // control, so any range check has to happen beyond this page.
                    __builder4.OpenComponent<MudNumericField<decimal?>>(103);
                    __builder4.AddComponentParameter(104, "Label", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(L["FitnessHeightCm"]));
                    __builder4.AddComponentParameter(105, "Class", "mt-3");
                    __builder4.AddComponentParameter(106, "data-testid", "pt-height");
                    __builder4.AddComponentParameter(107, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<System.Decimal>>(_heightCm));
                    __builder4.AddComponentParameter(108, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<decimal?>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<decimal?>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _heightCm = __value, _heightCm))));
                    __builder4.CloseComponent();
                    __builder4.AddMarkupContent(109, "\r\n                ");
                    __builder4.OpenComponent<MudNumericField<decimal?>>(110);
                    __builder4.AddComponentParameter(111, "Label", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(L["FitnessWeightKg"]));
                    __builder4.AddComponentParameter(112, "Class", "mt-3");
                    __builder4.AddComponentParameter(113, "data-testid", "pt-weight");
                    __builder4.AddComponentParameter(114, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<System.Decimal>>(_weightKg));
                    __builder4.AddComponentParameter(115, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<decimal?>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<decimal?>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _weightKg = __value, _weightKg))));
                    __builder4.CloseComponent();
                    __builder4.AddMarkupContent(116, "\r\n                ");
                    __builder4.OpenComponent<MudNumericField<decimal?>>(117);
                    __builder4.AddComponentParameter(118, "Label", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(L["FitnessBodyFatPct"]));
                    __builder4.AddComponentParameter(119, "Class", "mt-3");
                    __builder4.AddComponentParameter(120, "data-testid", "pt-bodyfat");
                    __builder4.AddComponentParameter(121, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<System.Decimal>>(_bodyFatPct));
                    __builder4.AddComponentParameter(122, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<decimal?>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<decimal?>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _bodyFatPct = __value, _bodyFatPct))));
                    __builder4.CloseComponent();
                    __builder4.AddMarkupContent(123, "\r\n                ");
                    // Multi-line note box showing three lines, with input capped at 2000
                    // characters by the control.
                    __builder4.OpenComponent<MudTextField<string?>>(124);
                    __builder4.AddComponentParameter(125, "Label", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(L["FitnessConditions"]));
                    __builder4.AddComponentParameter(126, "Lines", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(3));
                    __builder4.AddComponentParameter(127, "MaxLength", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(2000));
                    __builder4.AddComponentParameter(128, "Class", "mt-3");
                    __builder4.AddComponentParameter(129, "data-testid", "pt-conditions");
                    __builder4.AddComponentParameter(130, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String?>(_conditions));
                    __builder4.AddComponentParameter(131, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<string?>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string?>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _conditions = __value, _conditions))));
                    __builder4.CloseComponent();
                    __builder4.AddMarkupContent(132, "\r\n                ");
                    __builder4.OpenComponent<MudTextField<string?>>(133);
                    __builder4.AddComponentParameter(134, "Label", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(L["FitnessEmergencyName"]));
                    // The emergency name is capped at 128 characters and the phone below at 64;
                    // these limits apply only to typing in the control.
                    __builder4.AddComponentParameter(135, "MaxLength", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(128));
                    __builder4.AddComponentParameter(136, "Class", "mt-3");
                    __builder4.AddComponentParameter(137, "data-testid", "pt-ename");
                    __builder4.AddComponentParameter(138, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String?>(_emergencyName));
                    __builder4.AddComponentParameter(139, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<string?>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string?>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _emergencyName = __value, _emergencyName))));
                    __builder4.CloseComponent();
                    __builder4.AddMarkupContent(140, "\r\n                ");
                    __builder4.OpenComponent<MudTextField<string?>>(141);
                    __builder4.AddComponentParameter(142, "Label", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(L["FitnessEmergencyPhone"]));
                    __builder4.AddComponentParameter(143, "MaxLength", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(64));
                    __builder4.AddComponentParameter(144, "Class", "mt-3");
                    __builder4.AddComponentParameter(145, "data-testid", "pt-ephone");
                    __builder4.AddComponentParameter(146, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String?>(_emergencyPhone));
                    __builder4.AddComponentParameter(147, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<string?>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string?>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _emergencyPhone = __value, _emergencyPhone))));
                    __builder4.CloseComponent();
                }
                ));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(148, "\r\n\r\n            ");
                __builder3.OpenComponent<MudStep>(149);
                __builder3.AddComponentParameter(150, "Title", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(L["FitnessWaiverTitle"]));
                __builder3.AddAttribute(151, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder4) => {
                    __builder4.OpenComponent<MudText>(152);
                    __builder4.AddComponentParameter(153, "Typo", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Typo>(Typo.body1));
                    __builder4.AddAttribute(154, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder5) => {
__builder5.AddContent(155, L["FitnessWaiverStatement"]);
                    }
                    ));
                    __builder4.CloseComponent();
                    __builder4.AddMarkupContent(156, "\r\n                ");
                    // The waiver box binds to a plain bool, so it can't be left unanswered; it is
                    // sent as the consent flag on save.
                    __builder4.OpenComponent<MudCheckBox<bool>>(157);
                    __builder4.AddComponentParameter(158, "Label", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(L["FitnessWaiverCheckbox"]));
                    __builder4.AddComponentParameter(159, "Class", "mt-3");
                    __builder4.AddComponentParameter(160, "data-testid", "pt-waiver");
                    __builder4.AddComponentParameter(161, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(_waiverAccepted));
                    __builder4.AddComponentParameter(162, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<bool>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _waiverAccepted = __value, _waiverAccepted))));
                    __builder4.CloseComponent();
                }
                ));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(163, "\r\n\r\n            ");
                __builder3.OpenComponent<MudStep>(164);
                __builder3.AddComponentParameter(165, "Title", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(L["FitnessTrainerTitle"]));
                __builder3.AddAttribute(166, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder4) => {
                    // With no trainers an info alert replaces the select; _preferredTrainerId
                    // keeps whatever the loaded intake held and is still sent on save.
                    if (_trainers.Count == 0)
                    {
                        __builder4.OpenComponent<MudAlert>(167);
                        __builder4.AddComponentParameter(168, "Severity", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Severity>(Severity.Info));
                        __builder4.AddComponentParameter(169, "data-testid", "pt-trainer-empty");
                        __builder4.AddAttribute(170, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder5) => {
__builder5.AddContent(171, L["FitnessTrainerEmpty"]);
                        }
                        ));
                        __builder4.CloseComponent();
                    }
                    else
                    {
                        // Selecting by Guid? lets null stand for "no preference" alongside real
                        // trainer ids.
                        __builder4.OpenComponent<MudSelect<Guid?>>(172);
                        __builder4.AddComponentParameter(173, "Label", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(L["FitnessTrainerLabel"]));
                        __builder4.AddComponentParameter(174, "Clearable", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
                        __builder4.AddComponentParameter(175, "data-testid", "pt-trainer-select");
                        __builder4.AddComponentParameter(176, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<System.Guid>>(_preferredTrainerId));
                        __builder4.AddComponentParameter(177, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.Guid?>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Guid?>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _preferredTrainerId = __value, _preferredTrainerId))));
                        __builder4.AddAttribute(178, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder5) => {
                            __builder5.OpenComponent<MudSelectItem<Guid?>>(179);
                            // default for Guid? is null, so picking this first item clears the
                            // preferred trainer the same way the clear button does.
                            __builder5.AddComponentParameter(180, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Guid?>(default));
                            __builder5.AddAttribute(181, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder6) => {
__builder6.AddContent(182, L["FitnessTrainerNone"]);
                            }
                            ));
                            __builder5.CloseComponent();
                            // One item per trainer in the order the API returned them, each valued
                            // by the trainer's user id and labelled with the display name.
                            foreach (var t in _trainers)
                            {
                                __builder5.OpenComponent<MudSelectItem<Guid?>>(183);
                                __builder5.AddComponentParameter(184, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Guid?>(t.UserId));
                                __builder5.AddAttribute(185, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder6) => {
__builder6.AddContent(186, t.DisplayName);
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
    /// Loads the trainer list, then any saved intake, for one organization and fills the form from
    /// it. Every await is followed by a check that the organization is still the current one, so a
    /// slow reply for an organization the user already left cannot overwrite the newer one's
    /// fields. Example: a load for org A is in flight, the scope switches to B and sets
    /// _loadedOrgId to B, A's trainer list returns, the check fails and the method returns without
    /// touching state.
    /// </summary>
    private async Task EnsureLoadedAsync(Guid orgId)
    {
        // A second call for the organization already marked as loaded or loading returns at once,
        // which covers the repeated calls from rendering.
        if (_loadedOrgId == orgId)
        {
            return;
        }
        // Marked before the first await, so renders that run while the request is pending see a
        // match and do not start a parallel load.
        _loadedOrgId = orgId;
        try
        {
            // The trainer list is fetched first and stored before the intake request, so a stale
            // check after this await only discards the list.
            var trainers = await Api.GetPtOnboardingTrainersAsync(orgId);
            if (_loadedOrgId != orgId)
            {
                return;
            }
            _trainers = trainers;
            // A null result means the organization has no saved intake yet.
            var existing = await Api.GetPtIntakeAsync(orgId);
            if (_loadedOrgId != orgId)
            {
                return;
            }
            if (existing is not null)
            {
                // Copies each saved profile value into its bound field; when the wizard completes
                // these are sent back as the stored values unless the user edits them.
                _goal = existing.Profile.Goal;
                _experience = existing.Profile.ExperienceLevel;
                _weeklyDays = existing.Profile.WeeklyTrainingDays;
                // DateOnly becomes DateTime at midnight, since TimeOnly.MinValue is the start of
                // the day; HandleIntakeAsync turns it back into the same calendar day.
                _dateOfBirth = existing.Profile.DateOfBirth?.ToDateTime(TimeOnly.MinValue);
                _heightCm = existing.Profile.HeightCm;
                _weightKg = existing.Profile.BaselineWeightKg;
                _bodyFatPct = existing.Profile.BaselineBodyFatPct;
                _conditions = existing.Profile.MedicalConditionsNote;
                _emergencyName = existing.Profile.EmergencyContactName;
                _emergencyPhone = existing.Profile.EmergencyContactPhone;
                // The stored consent flag fills the waiver checkbox, and the stored trainer id
                // fills the trainer select.
                _waiverAccepted = existing.ConsentGranted;
                _preferredTrainerId = existing.PreferredTrainerUserId;
            }
            else
            {
                // With no saved intake every field is cleared, so answers typed for an
                // organization shown before do not carry over to this one.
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
                _preferredTrainerId = null;
            }
            // The load ran outside Blazor's own event handling, so the page must be told to
            // re-render to show the filled fields and the trainer list.
            StateHasChanged();
        }
        catch
        {
            // Any failure in either request ends up here; fields keep what they held, and
            // _loadedOrgId stays set, so later renders for the same organization do not try again.
            Snackbar.Add(L["FitnessIntakeLoadError"], Severity.Error);
        }
    }

    /// <summary>
    /// Builds the upsert payload from the current field values and sends it for the given
    /// organization, called by the wizard's completion callback. Null fields are sent as null, so
    /// unanswered questions go to the API as absent values rather than defaults.
    /// </summary>
    private async Task HandleIntakeAsync(Guid orgId)
    {
        // DateOnly.FromDateTime keeps the calendar day and drops the time part; a null date stays
        // null.
        var dateOnly = _dateOfBirth is null ? (DateOnly?)null : DateOnly.FromDateTime(_dateOfBirth.Value);
        // The arguments are positional, so their order must match the DTO constructor: date of
        // birth, goal, experience, weekly days, height, weight, body fat, conditions, emergency
        // name and emergency phone.
        var profile = new PtFitnessProfileUpsertDto(
            dateOnly, _goal, _experience, _weeklyDays,
            _heightCm, _weightKg, _bodyFatPct,
            _conditions, _emergencyName, _emergencyPhone);
        // The waiver flag and trainer choice travel beside the profile in the outer DTO rather
        // than inside it.
        var dto = new PtIntakeUpsertDto(profile, _waiverAccepted, _preferredTrainerId);
        try
        {
            await Api.SavePtIntakeAsync(orgId, dto);
        }
        catch
        {
            // The error message is shown before the exception goes on, so the user is told even
            // when the caller handles the failure.
            Snackbar.Add(L["FitnessIntakeSaveError"], Severity.Error);
            // Rethrowing hands the failure to the code that invoked OnCompleted instead of letting
            // the save appear to succeed.
            throw;
        }
    }
}
