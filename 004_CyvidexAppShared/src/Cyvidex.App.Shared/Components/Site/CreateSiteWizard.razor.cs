/*
 * Runs a four-step Blazor wizard that collects a page template, a colour preset or custom primary
 * colour, a business name and slogan, and page choices, then provisions an organisation's website
 * in one call. OnParametersSet seeds all working state from the profile once. The hand-built
 * render tree reads that state, and the button handlers move _step between 0 and 3. FinishAsync
 * sends the palette, fonts and texts to the API. ApplyPageSelectionAsync then updates each
 * optional page the user unticked, and OnSiteReady fires after the provisioning call.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Resources.Components.Site;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;
using Cyvidex.Domain.Enums;
using Cyvidex.Sites.Content;
using Cyvidex.Sites.Provisioning;

namespace Cyvidex.App.Shared.Components.Site;

/// <summary>Guided first-site creation — create-first, then refine.</summary>
public class CreateSiteWizard : ComponentBase
{
    /// <summary>
    /// Step indices run 0 to StepCount - 1 and match the four AddStep calls in RenderWizardBody.
    /// Changing this count without adding or removing a step breaks the Next/Finish button logic.
    /// </summary>
    private const int StepCount = 4;

    /// <summary>
    /// Passed to ProvisionOrgWebsiteAsync as the organisation to create the site for.
    /// </summary>
    [Parameter, EditorRequired]
    public Guid OrgId { get; set; }

    /// <summary>
    /// Seeds the blueprint, default preset, business name and slogan once. It also feeds the
    /// contact summary, the profile link and the preview heading on every render.
    /// </summary>
    [Parameter, EditorRequired]
    public OrgProfileDto Profile { get; set; } = default!;

    /// <summary>
    /// Invoked after the provisioning call returns without an HttpRequestException, even when the
    /// response was null.
    /// </summary>
    [Parameter]
    public EventCallback OnSiteReady { get; set; }

    [Inject]
    private IStringLocalizer<Common> CL { get; set; } = default!;

    [Inject]
    private IStringLocalizer<SiteEditor> L { get; set; } = default!;

    [Inject]
    private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Index of the active step, 0..3. Only Back and Next change it.
    /// </summary>
    private int _step;
    /// <summary>
    /// True while FinishAsync is in flight. It disables Back and Finish, shows the spinner, and
    /// makes a second Finish click return early.
    /// </summary>
    private bool _busy;
    private string? _submitError;
    /// <summary>
    /// Makes OnParametersSet seed state only once, so later parameter updates do not overwrite what
    /// the user typed or picked.
    /// </summary>
    private bool _initialized;
    /// <summary>
    /// Stays unassigned until OnParametersSet sees a non-null Profile. The template and pages steps
    /// read its Pages, so Profile must be set before the first render.
    /// </summary>
    private SiteBlueprint _blueprint = default!;
    private bool _useCustomPrimary;
    /// <summary>
    /// Contrast ratio of the custom primary against white, or null while the custom colour is off.
    /// While it is on, it holds whatever TryContrastRatio returned for the current text.
    /// </summary>
    private double? _customContrast;
    /// <summary>
    /// Page keys the user may untick. Every other blueprint page is mandatory, and its checkbox is
    /// disabled and stays ticked.
    /// </summary>
    private static readonly IReadOnlySet<string> OptionalPageKeysSource = new HashSet<string>(StringComparer.Ordinal)
    {
        "blog",
        "courses",
    };

    private IReadOnlySet<string> _optionalPageKeys = OptionalPageKeysSource;
    /// <summary>
    /// One entry per blueprint page key, all seeded true. RenderPagesStep indexes it directly, so a
    /// blueprint page missing from it would throw.
    /// </summary>
    private readonly Dictionary<string, bool> _pageSelections = new(StringComparer.Ordinal);
    /// <summary>
    /// Placeholder until OnParametersSet replaces it with the default key for the profile's kind.
    /// </summary>
    private string _selectedPresetKey = SitePalettePresets.All[0].Key;
    private string _customPrimaryHex = "#2563EB";
    private string _businessName = "";
    private string _slogan = "";

    private SitePalettePreset SelectedPreset => SitePalettePresets.Get(_selectedPresetKey);

    /// <summary>
    /// The custom hex wins only when the toggle is on and the text parses as a colour. A half-typed
    /// value such as "#25" falls back to the preset's primary, so the preview never gets an invalid
    /// colour.
    /// </summary>
    private string EffectivePrimary =>
        _useCustomPrimary && SiteContrastMath.TryFromHex(_customPrimaryHex, out _) ? _customPrimaryHex : SelectedPreset.Palette.Primary;

    /// <summary>
    /// Same rule as EffectivePrimary, applied to the whole palette. It copies the preset palette
    /// with only Primary replaced, and the result is what FinishAsync sends.
    /// </summary>
    private SitePaletteDto EffectivePalette =>
        _useCustomPrimary && SiteContrastMath.TryFromHex(_customPrimaryHex, out _)
            ? SelectedPreset.Palette with { Primary = _customPrimaryHex }
            : SelectedPreset.Palette;

    /// <summary>
    /// Joins the non-blank email, phone and address with " · ". The address is line, postal code
    /// and city joined by ", ", with blanks skipped. Example: email E, blank phone, line A, blank
    /// postal code, city C gives "E · A, C". When all are blank, it shows the localized no-contact
    /// text.
    /// </summary>
    private string ContactSummary
    {
        get
        {
            var parts = new List<string>();
            if (!string.IsNullOrWhiteSpace(Profile.Email))
            {
                parts.Add(Profile.Email);
            }

            if (!string.IsNullOrWhiteSpace(Profile.Phone))
            {
                parts.Add(Profile.Phone);
            }

            var address = string.Join(", ",
                new[] { Profile.AddressLine, Profile.PostalCode, Profile.City }
                    .Where(s => !string.IsNullOrWhiteSpace(s)));
            if (!string.IsNullOrWhiteSpace(address))
            {
                parts.Add(address);
            }

            return parts.Count > 0
                ? string.Join(" · ", parts)
                : L["WizardNoContactYet"];
        }
    }

    /// <summary>
    /// Kinds not listed here fall back to the gym profile route.
    /// </summary>
    private string ProfileRoute => Profile.Kind switch
    {
        OrganizationKind.Gym => "/gym/profile",
        OrganizationKind.PersonalTrainer => "/pt/profile",
        OrganizationKind.Practice => "/practice/profile",
        OrganizationKind.Club => "/club/profile",
        OrganizationKind.Spa => "/spa/profile",
        OrganizationKind.HairSalon => "/hair/profile",
        OrganizationKind.BeautySalon => "/beauty/profile",
        _ => "/gym/profile",
    };

    /// <summary>
    /// Only the business step (index 2) gates advancing, on a non-blank name. Every other step,
    /// including the last, returns true.
    /// </summary>
    private bool CanAdvanceFromCurrentStep => _step switch
    {
        2 => !string.IsNullOrWhiteSpace(_businessName),
        _ => true,
    };

    /// <summary>
    /// A null Profile returns without setting _initialized, so seeding is retried on the next
    /// parameter update.
    /// </summary>
    protected override void OnParametersSet()
    {
        if (_initialized || Profile is null)
        {
            return;
        }

        _initialized = true;
        _blueprint = SiteBlueprints.Get(Profile.Kind);
        _selectedPresetKey = SitePalettePresets.DefaultKeyFor(Profile.Kind);
        // Every blueprint page starts selected. The user can only clear the optional ones later,
        // because mandatory checkboxes are disabled.
        foreach (var page in _blueprint.Pages)
        {
            _pageSelections[page.PageKey] = true;
        }

        _businessName = Profile.Name;
        // A null description becomes "" so the text field and the IsNullOrWhiteSpace checks always
        // get a string.
        _slogan = Profile.Description ?? "";
    }

    /// <summary>
    /// Builds markup by hand instead of from a .razor template. Sequence numbers are fixed per call
    /// site, which lets Blazor diff re-renders reliably.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "Class", "pa-6");
        builder.AddComponentParameter(2, "Elevation", 2);
        builder.AddComponentParameter(3, "Style", "border-radius:16px;");
        builder.AddComponentParameter(4, "data-testid", "create-site-wizard");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)RenderWizardBody);
        builder.CloseComponent();
    }

    private void RenderWizardBody(RenderTreeBuilder builder)
    {
        AddText(builder, 0, Typo.h5, "mb-1", L["WizardHeading"], style: "font-weight:700;");
        AddText(builder, 1, Typo.body2, "mud-text-secondary mb-4", L["WizardIntro"]);

        // ActiveIndex is driven from _step, and ActionContent is given an empty fragment. The
        // buttons rendered below this stepper are therefore the only code here that moves between
        // steps.
        builder.OpenComponent<MudStepper>(2);
        builder.AddComponentParameter(3, "ActiveIndex", _step);
        builder.AddComponentParameter(4, "NonLinear", false);
        builder.AddComponentParameter(5, "ShowResetButton", false);
        builder.AddAttribute(6, "ActionContent", (RenderFragment<MudStepper>)(stepper => actions => { }));
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(steps =>
        {
            AddStep(steps, 0, L["WizardStepTemplate"], RenderTemplateStep);
            AddStep(steps, 1, L["WizardStepLook"], RenderLookStep);
            AddStep(steps, 2, L["WizardStepBusiness"], RenderBusinessStep);
            AddStep(steps, 3, L["WizardStepPages"], RenderPagesStep);
        }));
        builder.CloseComponent();

        if (_submitError != null)
        {
            // Copied into a local so the alert's fragment renders the message current at this
            // render pass.
            var error = _submitError;
            builder.OpenComponent<MudAlert>(8);
            builder.AddComponentParameter(9, "Severity", Severity.Error);
            builder.AddComponentParameter(10, "Class", "mt-3");
            builder.AddComponentParameter(11, "data-testid", "wizard-error");
            builder.AddAttribute(12, "ChildContent", (RenderFragment)(alert => alert.AddContent(0, error)));
            builder.CloseComponent();
        }

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "d-flex gap-2 align-center mt-4 flex-wrap");

        // Back appears from the second step on and is disabled during submission. Its label comes
        // from the common Cancel resource.
        if (_step > 0)
        {
            builder.OpenComponent<MudButton>(15);
            builder.AddComponentParameter(16, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Back));
            builder.AddComponentParameter(17, "Disabled", _busy);
            builder.AddComponentParameter(18, "data-testid", "wizard-back");
            builder.AddAttribute(19, "ChildContent", (RenderFragment)(button => button.AddContent(0, CL["Cancel"])));
            builder.CloseComponent();
        }

        // Next is shown on steps 0–2 and Finish only on step 3, so exactly one forward button is
        // ever rendered.
        if (_step < StepCount - 1)
        {
            builder.OpenComponent<MudButton>(20);
            builder.AddComponentParameter(21, "Color", Color.Primary);
            builder.AddComponentParameter(22, "Variant", Variant.Filled);
            builder.AddComponentParameter(23, "Disabled", !CanAdvanceFromCurrentStep);
            builder.AddComponentParameter(24, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Next));
            builder.AddComponentParameter(25, "data-testid", "wizard-next");
            builder.AddAttribute(26, "ChildContent", (RenderFragment)(button => button.AddContent(0, L["WizardNext"])));
            builder.CloseComponent();
        }

        if (_step == StepCount - 1)
        {
            builder.OpenComponent<MudButton>(27);
            builder.AddComponentParameter(28, "Color", Color.Primary);
            builder.AddComponentParameter(29, "Variant", Variant.Filled);
            // Disabled while busy. CanAdvanceFromCurrentStep is always true on step 3, so in
            // practice only _busy disables it.
            builder.AddComponentParameter(30, "Disabled", _busy || !CanAdvanceFromCurrentStep);
            builder.AddComponentParameter(31, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, FinishAsync));
            builder.AddComponentParameter(32, "data-testid", "wizard-finish");
            builder.AddAttribute(33, "ChildContent", (RenderFragment)(button =>
            {
                if (_busy)
                {
                    button.OpenComponent<MudProgressCircular>(0);
                    button.AddComponentParameter(1, "Size", Size.Small);
                    button.AddComponentParameter(2, "Indeterminate", true);
                    button.AddComponentParameter(3, "Class", "mr-2");
                    button.CloseComponent();
                }

                button.AddContent(4, L["WizardFinish"]);
            }));
            builder.CloseComponent();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Shows a static preview and one chip per blueprint page, using localized labels where
    /// PageLabel knows the key.
    /// </summary>
    private void RenderTemplateStep(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "data-testid", "wizard-step-template");
        AddText(builder, 2, Typo.body2, "mb-3", L["WizardTemplateIntro"]);

        builder.OpenComponent<MudPaper>(3);
        builder.AddComponentParameter(4, "Outlined", true);
        builder.AddComponentParameter(5, "Class", "pa-0");
        builder.AddComponentParameter(6, "Style", "border-radius:12px; overflow:hidden; max-width:420px;");
        builder.AddAttribute(7, "ChildContent", (RenderFragment)RenderBrowserMockup);
        builder.CloseComponent();

        AddText(builder, 8, Typo.subtitle2, "mt-4 mb-2", L["WizardPagesIncluded"]);
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "d-flex flex-wrap gap-2");
        foreach (var page in _blueprint.Pages)
        {
            var label = PageLabel(page.PageKey);
            builder.OpenComponent<MudChip<string>>(11);
            builder.AddComponentParameter(12, "Size", Size.Small);
            builder.AddComponentParameter(13, "Color", Color.Default);
            builder.AddAttribute(14, "ChildContent", (RenderFragment)(chip => chip.AddContent(0, label)));
            builder.CloseComponent();
        }

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Purely decorative browser frame built from inline-styled divs. It reads no component state,
    /// which is why it can be static.
    /// </summary>
    private static void RenderBrowserMockup(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0,
            "<div style=\"background:#e5e7eb; padding:8px 12px; display:flex; gap:6px;\">" +
            "<div style=\"width:10px;height:10px;border-radius:50%;background:#f87171;\"></div>" +
            "<div style=\"width:10px;height:10px;border-radius:50%;background:#fbbf24;\"></div>" +
            "<div style=\"width:10px;height:10px;border-radius:50%;background:#34d399;\"></div></div>");
        builder.AddMarkupContent(1,
            "<div style=\"padding:20px; background:linear-gradient(135deg,#e0e7ff,#fce7f3);\">" +
            "<div style=\"height:14px;width:60%;border-radius:4px;background:rgba(15,23,42,.35);margin-bottom:8px;\"></div>" +
            "<div style=\"height:8px;width:80%;border-radius:4px;background:rgba(15,23,42,.18);margin-bottom:14px;\"></div>" +
            "<div style=\"height:20px;width:100px;border-radius:20px;background:rgba(15,23,42,.55);\"></div></div>");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "style", "padding:16px; display:flex; gap:10px;");
        // All three tiles reuse sequence 4. That is allowed because they sit in the same loop
        // position and have identical content.
        for (var i = 0; i < 3; i++)
        {
            builder.AddMarkupContent(4, "<div style=\"flex:1; height:52px; border-radius:8px; background:#f1f5f9;\"></div>");
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Preset cards, the custom-colour switch and input, an optional contrast warning, and a live
    /// preview built from EffectivePalette and the preset fonts.
    /// </summary>
    private void RenderLookStep(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "data-testid", "wizard-step-look");
        AddText(builder, 2, Typo.body2, "mb-3", L["WizardLookIntro"]);

        builder.OpenComponent<MudGrid>(3);
        builder.AddComponentParameter(4, "Spacing", 2);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)RenderPresetGrid);
        builder.CloseComponent();

        builder.OpenComponent<MudSwitch<bool>>(6);
        builder.AddComponentParameter(7, "Value", _useCustomPrimary);
        builder.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<bool>(this, OnUseCustomPrimaryChanged));
        builder.AddComponentParameter(9, "Label", (string)L["WizardCustomColorToggle"]);
        builder.AddComponentParameter(10, "Color", Color.Primary);
        builder.AddComponentParameter(11, "Class", "mt-4");
        builder.AddComponentParameter(12, "data-testid", "wizard-custom-color-toggle");
        builder.CloseComponent();

        if (_useCustomPrimary)
        {
            builder.OpenComponent<MudTextField<string>>(13);
            builder.AddComponentParameter(14, "Value", _customPrimaryHex);
            builder.AddComponentParameter(15, "ValueChanged", EventCallback.Factory.Create<string>(this, OnCustomPrimaryChangedAsync));
            builder.AddComponentParameter(16, "Label", (string)L["WizardCustomColorLabel"]);
            builder.AddComponentParameter(17, "Placeholder", "#2563EB");
            builder.AddComponentParameter(18, "Immediate", true);
            builder.AddComponentParameter(19, "Class", "mt-2");
            builder.AddComponentParameter(20, "Style", "max-width:220px;");
            builder.AddComponentParameter(21, "data-testid", "wizard-custom-color-input");
            builder.CloseComponent();

            // Warns only when a ratio was computed and is below 4.5. Contrast is measured against
            // white because the preview button at the bottom draws its text in #fff on the primary
            // colour.
            if (_customContrast is { } contrast && contrast < 4.5)
            {
                builder.OpenComponent<MudAlert>(22);
                builder.AddComponentParameter(23, "Severity", Severity.Warning);
                builder.AddComponentParameter(24, "Class", "mt-2");
                builder.AddComponentParameter(25, "data-testid", "wizard-contrast-warning");
                builder.AddAttribute(26, "ChildContent", (RenderFragment)(alert => alert.AddContent(0, L["WizardContrastWarning"])));
                builder.CloseComponent();
            }
        }

        AddText(builder, 27, Typo.subtitle2, "mt-4 mb-2", L["WizardPreviewLabel"]);

        var palette = EffectivePalette;
        var preset = SelectedPreset;
        builder.OpenElement(28, "div");
        builder.AddAttribute(29, "data-testid", "wizard-look-preview");
        // Background and border come from the effective palette, and the button uses
        // EffectivePrimary. The preview therefore tracks the custom colour as soon as it parses.
        builder.AddAttribute(30, "style", $"padding:20px;border-radius:12px;background:{palette.Background};border:1px solid {palette.Border};");
        builder.OpenElement(31, "div");
        builder.AddAttribute(32, "style", $"display:inline-block;padding:8px 18px;border-radius:8px;background:{EffectivePrimary};color:#fff;font-family:'{preset.HeadingFont}',sans-serif;");
        builder.AddContent(33, Profile.Name);
        builder.CloseElement();
        builder.OpenElement(34, "div");
        builder.AddAttribute(35, "style", $"margin-top:10px;font-family:'{preset.BodyFont}',sans-serif;color:{palette.Text};");
        // Falls back to sample text while the slogan is blank, so the preview never shows an empty
        // line.
        builder.AddContent(36, string.IsNullOrWhiteSpace(_slogan) ? L["WizardPreviewSampleText"] : _slogan);
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    private void RenderPresetGrid(RenderTreeBuilder builder)
    {
        foreach (var preset in SitePalettePresets.All)
        {
            // With the custom colour on, no card is marked selected, even the one whose palette is
            // still used for the non-primary colours.
            var selected = !_useCustomPrimary && _selectedPresetKey == preset.Key;
            builder.OpenComponent<MudItem>(0);
            // On MudGrid's 12-column layout, this gives two cards per row on extra-small screens
            // and three from small upward.
            builder.AddComponentParameter(1, "xs", 6);
            builder.AddComponentParameter(2, "sm", 4);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(item => RenderPresetCard(item, preset, selected)));
            builder.CloseComponent();
        }
    }

    private void RenderPresetCard(RenderTreeBuilder builder, SitePalettePreset preset, bool selected)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "Outlined", !selected);
        builder.AddComponentParameter(2, "Elevation", selected ? 4 : 0);
        builder.AddComponentParameter(3, "Class", "pa-3 " + (selected ? "border-solid" : ""));
        builder.AddComponentParameter(4, "Style", "border-radius:12px; cursor:pointer; border:2px solid " + (selected ? "var(--mud-palette-primary)" : "transparent") + ";");
        builder.AddComponentParameter(5, "data-testid", "wizard-preset");
        // Clicking a card selects its preset and also switches the custom colour off, through
        // SelectPreset.
        builder.AddComponentParameter(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectPreset(preset.Key)));
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenElement(0, "div");
            card.AddAttribute(1, "class", "d-flex gap-1 mb-2");
            card.OpenElement(2, "div");
            // Three swatches show the preset's primary, secondary and accent colours, in that
            // order.
            card.AddAttribute(3, "style", "width:20px;height:20px;border-radius:50%;background:" + preset.Palette.Primary + ";");
            card.CloseElement();
            card.OpenElement(4, "div");
            card.AddAttribute(5, "style", "width:20px;height:20px;border-radius:50%;background:" + preset.Palette.Secondary + ";");
            card.CloseElement();
            card.OpenElement(6, "div");
            card.AddAttribute(7, "style", "width:20px;height:20px;border-radius:50%;background:" + preset.Palette.Accent + ";");
            card.CloseElement();
            card.CloseElement();
            AddText(card, 8, Typo.body2, null, L[preset.NameResourceKey]);
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Name and slogan fields with Immediate set, so every keystroke updates the fields and the
    /// Next button's disabled state. Contact data is only summarized here and is edited on the
    /// profile page the link points to.
    /// </summary>
    private void RenderBusinessStep(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "data-testid", "wizard-step-business");
        AddText(builder, 2, Typo.body2, "mb-3", L["WizardBusinessIntro"]);

        builder.OpenComponent<MudTextField<string>>(3);
        builder.AddComponentParameter(4, "Label", (string)L["WizardBusinessName"]);
        builder.AddComponentParameter(5, "Required", true);
        builder.AddComponentParameter(6, "Immediate", true);
        builder.AddComponentParameter(7, "Class", "mb-3");
        builder.AddComponentParameter(8, "data-testid", "wizard-business-name");
        builder.AddComponentParameter(9, "Value", _businessName);
        // The callback's receiver is this component, so Blazor re-renders the wizard after each
        // assignment and CanAdvanceFromCurrentStep is re-evaluated.
        builder.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _businessName = value));
        builder.CloseComponent();

        builder.OpenComponent<MudTextField<string>>(11);
        builder.AddComponentParameter(12, "Label", (string)L["WizardSlogan"]);
        builder.AddComponentParameter(13, "Immediate", true);
        builder.AddComponentParameter(14, "Class", "mb-3");
        builder.AddComponentParameter(15, "data-testid", "wizard-slogan");
        builder.AddComponentParameter(16, "Value", _slogan);
        builder.AddComponentParameter(17, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _slogan = value));
        builder.CloseComponent();

        AddText(builder, 18, Typo.subtitle2, "mt-2 mb-1", L["WizardContactFromProfile"]);
        AddText(builder, 19, Typo.body2, "mud-text-secondary", ContactSummary, testId: "wizard-contact-summary");

        builder.OpenComponent<MudLink>(20);
        builder.AddComponentParameter(21, "Href", ProfileRoute);
        builder.AddComponentParameter(22, "Class", "mt-1 d-inline-block");
        builder.AddComponentParameter(23, "data-testid", "wizard-edit-profile-link");
        builder.AddAttribute(24, "ChildContent", (RenderFragment)(link => link.AddContent(0, L["WizardEditOnProfile"])));
        builder.CloseComponent();

        builder.CloseElement();
    }

    private void RenderPagesStep(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "data-testid", "wizard-step-pages");
        AddText(builder, 2, Typo.body2, "mb-3", L["WizardPagesIntro"]);

        // Each blueprint page gets a checkbox bound to _pageSelections. Only keys in
        // _optionalPageKeys are enabled; the rest render ticked and disabled.
        foreach (var page in _blueprint.Pages)
        {
            var key = page.PageKey;
            var mandatory = !_optionalPageKeys.Contains(key);
            builder.OpenComponent<MudCheckBox<bool>>(3);
            builder.AddComponentParameter(4, "Value", _pageSelections[key]);
            // Captures the per-iteration key so each checkbox writes its own dictionary entry.
            builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => _pageSelections[key] = value));
            builder.AddComponentParameter(6, "Disabled", mandatory);
            builder.AddComponentParameter(7, "Label", PageLabel(key));
            builder.AddComponentParameter(8, "data-testid", "wizard-page-checkbox");
            builder.CloseComponent();
        }

        AddText(builder, 9, Typo.caption, "mud-text-secondary d-block mt-2", L["WizardMandatoryPagesHint"]);
        builder.CloseElement();
    }

    /// <summary>
    /// The region gives each step its own sequence-number space, so the step content can number
    /// from 0 without clashing with siblings.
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

    /// <summary>
    /// Shared helper for MudText. Optional parameters are added only when non-null, and each keeps
    /// a fixed sequence number so diffs stay stable whether or not it is present.
    /// </summary>
    private static void AddText(
        RenderTreeBuilder builder,
        int sequence,
        Typo typo,
        string? cssClass,
        string text,
        string? style = null,
        string? testId = null)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudText>(0);
        builder.AddComponentParameter(1, "Typo", typo);
        if (style != null)
        {
            builder.AddComponentParameter(2, "Style", style);
        }

        if (cssClass != null)
        {
            builder.AddComponentParameter(3, "Class", cssClass);
        }

        if (testId != null)
        {
            builder.AddComponentParameter(4, "data-testid", testId);
        }

        builder.AddAttribute(5, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Unknown keys fall back to the raw key, so a blueprint page without a resource still gets a
    /// visible label.
    /// </summary>
    private string PageLabel(string pageKey) => pageKey switch
    {
        "home" => L["PageKeyHome"],
        "about" => L["PageKeyAbout"],
        "blog" => L["PageKeyBlog"],
        "courses" => L["PageKeyCourses"],
        "team" => L["PageKeyTeam"],
        "contact" => L["PageKeyContact"],
        "legal-imprint" => L["PageKeyLegalImprint"],
        "legal-privacy" => L["PageKeyLegalPrivacy"],
        "legal-terms" => L["PageKeyLegalTerms"],
        _ => pageKey,
    };

    private void SelectPreset(string key)
    {
        _selectedPresetKey = key;
        _useCustomPrimary = false;
    }

    /// <summary>
    /// Turning the custom colour on computes contrast for the current hex immediately, so the
    /// warning can show before any typing. Turning it off clears the value.
    /// </summary>
    private void OnUseCustomPrimaryChanged(bool value)
    {
        _useCustomPrimary = value;
        _customContrast = value ? SiteContrastMath.TryContrastRatio(_customPrimaryHex, "#FFFFFF") : null;
    }

    /// <summary>
    /// Recomputes contrast on every change. Because the input is Immediate, the warning follows
    /// each keystroke.
    /// </summary>
    private Task OnCustomPrimaryChangedAsync(string? value)
    {
        _customPrimaryHex = value!;
        _customContrast = SiteContrastMath.TryContrastRatio(_customPrimaryHex, "#FFFFFF");
        return Task.CompletedTask;
    }

    private void Back()
    {
        if (_step > 0)
        {
            _step--;
        }
    }

    /// <summary>
    /// Repeats the button's render-time conditions, so a stale click cannot move past the last step
    /// or past a blank business name.
    /// </summary>
    private void Next()
    {
        if (_step < StepCount - 1 && CanAdvanceFromCurrentStep)
        {
            _step++;
        }
    }

    /// <summary>
    /// Returns early while a submission is running. The name and slogan are trimmed, and blank
    /// values are sent as null. Only HttpRequestException is turned into the on-screen error; other
    /// exceptions propagate after the finally block resets _busy.
    /// </summary>
    private async Task FinishAsync()
    {
        if (_busy || !CanAdvanceFromCurrentStep)
        {
            return;
        }

        _busy = true;
        _submitError = null;
        try
        {
            var palette = EffectivePalette;
            var preset = SelectedPreset;
            // Fonts always come from the selected preset, even when a custom primary colour
            // replaces the preset's primary.
            var request = new ProvisionSiteRequest(
                null,
                palette,
                preset.HeadingFont,
                preset.BodyFont,
                string.IsNullOrWhiteSpace(_businessName) ? null : _businessName.Trim(),
                string.IsNullOrWhiteSpace(_slogan) ? null : _slogan.Trim());

            var response = await Api.ProvisionOrgWebsiteAsync(OrgId, request);
            // A null response skips the page updates but still reaches OnSiteReady below.
            if (response is not null)
            {
                await ApplyPageSelectionAsync(response.WebsiteId);
            }

            await OnSiteReady.InvokeAsync();
        }
        catch (HttpRequestException)
        {
            _submitError = CL["ErrorOccurred"];
        }
        finally
        {
            _busy = false;
        }
    }

    /// <summary>
    /// Runs after provisioning has succeeded. It reads the created pages, then, for each page whose
    /// key is optional and not ticked (or absent from the selections), sends its current title and
    /// description with false as the last value. Example: with blog unticked and courses ticked,
    /// only the blog page is updated.
    /// </summary>
    private async Task ApplyPageSelectionAsync(Guid websiteId)
    {
        var editor = await Api.GetSiteEditorAsync(websiteId);
        // Without the editor data the page IDs are unknown, so every optional page is left as
        // provisioned.
        if (editor is null)
        {
            return;
        }

        foreach (var page in editor.Pages)
        {
            // Mandatory pages are never touched here, whatever their entry in _pageSelections.
            if (!_optionalPageKeys.Contains(page.Key))
            {
                continue;
            }

            if (_pageSelections.TryGetValue(page.Key, out var wanted) && wanted)
            {
                continue;
            }

            // Each update fails on its own. An HTTP error on one page does not stop the others,
            // and it is not shown to the user.
            try
            {
                await Api.UpdateSitePageAsync(
                    websiteId,
                    page.Id,
                    new UpdatePageRequest(page.Title, page.MetaDescription, false));
            }
            catch (HttpRequestException)
            {
                // Optional hide is best-effort — provisioning already succeeded.
            }
        }
    }
}
