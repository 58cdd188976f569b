/*
 * A three-step signup wizard that creates a user account, then an organization, then picks a
 * pricing tier and hands off to an external checkout. The whole page is built by hand with a
 * render tree. `_step` chooses which step `RenderStep` draws, and `_busy` disables inputs and
 * shows a spinner while an API call runs. Query parameters read at initialization can preset the
 * organization kind and the tier to preselect. Order matters: `ContinueOrgAsync` must store `_org`
 * before `LoadTiersAsync` and `ContinuePlanAsync` run, because both dereference it with the
 * null-forgiving operator.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Auth;
using Cyvidex.App.Shared.Layout;
using Cyvidex.App.Shared.Services;
using Cyvidex.App.Shared.Resources;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages;

/// <summary>
/// Routable page drawn inside `SignupLayout`. Its markup comes entirely from `BuildRenderTree`
/// below rather than from a template.
/// </summary>
[Route("/signup")]
[Layout(typeof(SignupLayout))]
public class Signup : ComponentBase
{
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<Resources.Pages.Signup> L { get; set; } = default!;

    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private IAuthState Auth { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;
    [Inject] private NavigationManager Nav { get; set; } = default!;

    /// <summary>
    /// Drives the options of the step-1 dropdown, in this order. Each `Key` is looked up in the
    /// page's localizer to get the item text.
    /// </summary>
    private static readonly (OrganizationKind Kind, string Key)[] KindOptions =
    {
        (OrganizationKind.Gym, "Kind-Gym"),
        (OrganizationKind.Practice, "Kind-Practice"),
        (OrganizationKind.Club, "Kind-Club"),
        (OrganizationKind.PersonalTrainer, "Kind-PersonalTrainer"),
        (OrganizationKind.Spa, "Kind-Spa"),
        (OrganizationKind.HairSalon, "Kind-HairSalon"),
        (OrganizationKind.BeautySalon, "Kind-BeautySalon"),
    };

    /// <summary>
    /// Backing values for the text fields. Each one is written by that field's `ValueChanged`
    /// callback and read only when the matching Continue handler calls the API.
    /// </summary>
    private string _email = "";
    private string _password = "";
    private string _displayName = "";
    private string _orgName = "";
    private string _slug = "";

    private OrganizationKind _kind = OrganizationKind.Gym;
    /// <summary>
    /// Holds the organization created in step 1. `ContinueOrgAsync` reuses it instead of creating
    /// another one when the kind and slug are unchanged.
    /// </summary>
    private OnboardingOrgDto? _org;
    private IReadOnlyList<PlatformPriceTierDto> _tiers = Array.Empty<PlatformPriceTierDto>();
    private PlatformPriceTierDto? _selectedTier;
    private BillingCadence _cadence = BillingCadence.Monthly;

    /// <summary>
    /// Advanced only by the Continue handlers after a successful API call, and lowered by the Back
    /// button.
    /// </summary>
    private int _step; // 0=Account, 1=Org, 2=Plan
    private bool _busy;

    /// <summary>
    /// Tier slug taken from the `tier` query parameter. `LoadTiersAsync` matches it against the
    /// loaded tiers.
    /// </summary>
    private string? _preselectTierSlug;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(2, CL["AppTitle"]);
            title.AddContent(3, " — ");
            title.AddContent(4, L["StepAccount"]);
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudContainer>(5);
        builder.AddComponentParameter(6, "MaxWidth", MaxWidth.Small);
        builder.AddComponentParameter(7, "Class", "py-8");
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(container =>
        {
            // Step indicator
            container.OpenElement(9, "div");
            container.AddAttribute(10, "class", "d-flex gap-2 mb-6 justify-center");
            // Draws three progress dots. The current step's dot is 24px wide and the others are
            // 8px, so with `_step` = 1 the middle dot is the wide one, and the CSS transition
            // animates the change.
            for (var i = 0; i < 3; i++)
            {
                var active = _step == i;
                container.OpenElement(11, "div");
                container.AddAttribute(12, "style",
                    $"width: {(active ? 24 : 8)}px; height: 8px; border-radius: 4px; background: {(active ? "var(--mud-palette-primary)" : "rgba(0,0,0,0.15)")}; transition: width 300ms ease;");
                container.CloseElement();
            }
            container.CloseElement();

            container.OpenComponent<MudPaper>(13);
            container.AddComponentParameter(14, "Class", "x-elevated pa-8");
            container.AddComponentParameter(15, "Elevation", 0);
            container.AddComponentParameter(16, "Style", "border-radius: 24px; max-width: 480px; margin: 0 auto;");
            // `RenderStep` is passed as a delegate, so each render of the paper reads the current
            // `_step` and `_busy` values.
            container.AddAttribute(17, "ChildContent", (RenderFragment)RenderStep);
            container.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderStep(RenderTreeBuilder builder)
    {
        // Step 0, the account form. The `return` keeps later steps from also rendering.
        if (_step == 0)
        {
            RenderHeading(builder, 0, L["StepAccount"], "mb-6");
            RenderTextField(builder, 1, L["DisplayName"], InputType.Text, "mb-4", _displayName, v => _displayName = v);
            RenderTextField(builder, 2, L["Email"], InputType.Email, "mb-4", _email, v => _email = v);
            RenderTextField(builder, 3, L["Password"], InputType.Password, "mb-6", _password, v => _password = v);
            // Only the account step uses a full-width Continue button, because there is no Back
            // button beside it.
            RenderContinueButton(builder, 4, "border-radius: 14px; padding: 14px;", true, _busy, ContinueAccountAsync);
            return;
        }

        if (_step == 1)
        {
            RenderHeading(builder, 5, L["StepOrg"], "mb-6");

            // Sequence numbers 0–53 in `RenderStep` are unique across all three steps, so the diff
            // treats each step's elements as distinct.
            builder.OpenComponent<MudSelect<OrganizationKind>>(6);
            builder.AddComponentParameter(7, "Label", L["Vertical"].Value);
            builder.AddComponentParameter(8, "Variant", Variant.Outlined);
            builder.AddComponentParameter(9, "Class", "mb-4");
            builder.AddComponentParameter(10, "Disabled", _busy);
            builder.AddComponentParameter(11, "Value", _kind);
            // Changing the selection only updates `_kind`. It reaches the API when
            // `ContinueOrgAsync` runs.
            builder.AddComponentParameter(12, "ValueChanged",
                EventCallback.Factory.Create<OrganizationKind>(this, v => _kind = v));
            builder.AddAttribute(13, "ChildContent", (RenderFragment)(items =>
            {
                foreach (var option in KindOptions)
                {
                    items.OpenComponent<MudSelectItem<OrganizationKind>>(14);
                    items.AddComponentParameter(15, "Value", option.Kind);
                    items.AddAttribute(16, "ChildContent", (RenderFragment)(text => text.AddContent(17, L[option.Key])));
                    items.CloseComponent();
                }
            }));
            builder.CloseComponent();

            RenderTextField(builder, 18, L["OrgName"], InputType.Text, "mb-4", _orgName, v => _orgName = v);
            RenderTextField(builder, 19, L["Slug"], InputType.Text, "mb-6", _slug, v => _slug = v);

            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "d-flex gap-3");
            RenderBackButton(builder, 22);
            RenderContinueButton(builder, 23, "border-radius: 14px; padding: 14px; flex: 2;", false, _busy, ContinueOrgAsync);
            builder.CloseElement();
            return;
        }

        // Any `_step` other than 0 or 1 renders the plan step.
        RenderHeading(builder, 24, L["StepPlan"], "mb-4");

        builder.OpenElement(25, "div");
        builder.AddAttribute(26, "class", "d-flex gap-2 mb-6");
        RenderCadenceButton(builder, 27, BillingCadence.Monthly, L["Cadence-Monthly"]);
        RenderCadenceButton(builder, 28, BillingCadence.Annual, L["Cadence-Annual"]);
        builder.CloseElement();

        // An empty tier list shows an indeterminate bar instead of cards. This is also what
        // appears if the pricing call returned no tiers.
        if (_tiers.Count == 0)
        {
            builder.OpenComponent<MudProgressLinear>(29);
            builder.AddComponentParameter(30, "Indeterminate", true);
            builder.AddComponentParameter(31, "Color", Color.Primary);
            builder.AddComponentParameter(32, "Class", "mb-4");
            builder.CloseComponent();
        }
        else
        {
            foreach (var tier in _tiers)
            {
                // Selection is compared by `Id`, so a card is highlighted when its tier shares the
                // selected tier's `Id`.
                var selected = _selectedTier?.Id == tier.Id;
                builder.OpenComponent<MudPaper>(33);
                builder.AddComponentParameter(34, "Class", "pa-4 mb-3 cursor-pointer " + (selected ? "mud-theme-primary" : ""));
                builder.AddComponentParameter(35, "Elevation", selected ? 4 : 1);
                builder.AddComponentParameter(36, "Style", "border-radius: 14px;");
                // Clicking a card only sets `_selectedTier`. Creating the callback with `this` as
                // receiver makes the component re-render so the highlight and the Continue button
                // update.
                builder.AddComponentParameter(37, "onclick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, () => _selectedTier = tier));
                builder.AddAttribute(38, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenElement(39, "div");
                    content.AddAttribute(40, "class", "d-flex justify-space-between align-center");

                    content.OpenComponent<MudText>(41);
                    content.AddComponentParameter(42, "Typo", Typo.subtitle1);
                    content.AddComponentParameter(43, "Style", "font-weight:700;");
                    content.AddAttribute(44, "ChildContent", (RenderFragment)(text => text.AddContent(45, tier.Name)));
                    content.CloseComponent();

                    content.OpenComponent<MudText>(46);
                    content.AddComponentParameter(47, "Typo", Typo.body1);
                    // Always shows the monthly price, whatever `_cadence` is. For example, 0 cents
                    // shows "Free" and 1999 cents with currency "EUR" shows "EUR 19.99/mo"; the
                    // decimal is formatted with the current culture.
                    content.AddAttribute(48, "ChildContent", (RenderFragment)(text => text.AddContent(49,
                        tier.MonthlyPriceCents == 0
                            ? "Free"
                            : $"{tier.Currency} {tier.MonthlyPriceCents / 100m:F2}/mo")));
                    content.CloseComponent();

                    content.CloseElement();
                }));
                builder.CloseComponent();
            }
        }

        builder.OpenElement(50, "div");
        builder.AddAttribute(51, "class", "d-flex gap-3 mt-4");
        RenderBackButton(builder, 52);
        // Continue stays disabled until a tier is selected, which also guards `ContinuePlanAsync`.
        RenderContinueButton(builder, 53, "border-radius: 14px; padding: 14px; flex: 2;", false, _busy || _selectedTier is null, ContinuePlanAsync);
        builder.CloseElement();
    }

    /// <summary>
    /// Wrapping the markup in a region lets every helper restart its sequence numbers at 0. The
    /// caller's `sequence` argument keeps separate calls apart in the diff.
    /// </summary>
    private static void RenderHeading(RenderTreeBuilder builder, int sequence, string text, string cssClass)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudText>(0);
        builder.AddComponentParameter(1, "Typo", Typo.h5);
        builder.AddComponentParameter(2, "Style", "font-weight:800;");
        builder.AddComponentParameter(3, "Class", cssClass);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(content => content.AddContent(5, text)));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Shared by all text inputs. `setValue` writes the matching backing field, and `_busy`
    /// disables the field during API calls.
    /// </summary>
    private void RenderTextField(RenderTreeBuilder builder, int sequence, string label, InputType inputType,
        string cssClass, string value, Action<string> setValue)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudTextField<string>>(0);
        builder.AddComponentParameter(1, "Label", label);
        builder.AddComponentParameter(2, "Variant", Variant.Outlined);
        builder.AddComponentParameter(3, "InputType", inputType);
        builder.AddComponentParameter(4, "Class", cssClass);
        builder.AddComponentParameter(5, "Disabled", _busy);
        builder.AddComponentParameter(6, "Value", value);
        // Tying the callback to `this` makes Blazor re-render the page after each value change.
        builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private void RenderContinueButton(RenderTreeBuilder builder, int sequence, string style, bool fullWidth,
        bool disabled, Func<Task> onClick)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudButton>(0);
        builder.AddComponentParameter(1, "Variant", Variant.Filled);
        builder.AddComponentParameter(2, "Color", Color.Primary);
        builder.AddComponentParameter(3, "FullWidth", fullWidth);
        builder.AddComponentParameter(4, "Style", style);
        builder.AddComponentParameter(5, "Disabled", disabled);
        builder.AddComponentParameter(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(content =>
        {
            // The spinner depends on `_busy` alone, not on which button was clicked. Each step
            // renders only one Continue button.
            if (_busy)
            {
                content.OpenComponent<MudProgressCircular>(8);
                content.AddComponentParameter(9, "Indeterminate", true);
                content.AddComponentParameter(10, "Size", Size.Small);
                content.AddComponentParameter(11, "Class", "mr-2");
                content.CloseComponent();
            }
            content.AddContent(12, L["Continue"]);
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private void RenderBackButton(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudButton>(0);
        builder.AddComponentParameter(1, "Variant", Variant.Outlined);
        builder.AddComponentParameter(2, "Color", Color.Default);
        builder.AddComponentParameter(3, "Style", "border-radius: 14px; padding: 14px; flex: 1;");
        builder.AddComponentParameter(4, "Disabled", _busy);
        // Lowers `_step` without any API call. The button is rendered only in steps 1 and 2, so
        // the lowest step it can reach is 0, even for a logged-in user.
        builder.AddComponentParameter(5, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _step--));
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(content => content.AddContent(7, L["Back"])));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private void RenderCadenceButton(RenderTreeBuilder builder, int sequence, BillingCadence cadence, string label)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudButton>(0);
        builder.AddComponentParameter(1, "Variant", _cadence == cadence ? Variant.Filled : Variant.Outlined);
        builder.AddComponentParameter(2, "Color", Color.Primary);
        builder.AddComponentParameter(3, "Style", "border-radius: 10px; flex: 1;");
        // Cadence buttons only set `_cadence`. The filled variant marks the current one, and the
        // value is used only when checkout starts.
        builder.AddComponentParameter(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _cadence = cadence));
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(content => content.AddContent(6, label)));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Reads `kind` and `tier` from the current URL. For example, `?kind=spa` parses
    /// case-insensitively to `Spa`, while an unparseable value leaves the `Gym` default.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // Parse query params from URL
        var uri = Nav.Uri;
        var kindParam = GetQueryParam(uri, "kind");
        if (!string.IsNullOrEmpty(kindParam) && Enum.TryParse<OrganizationKind>(kindParam, true, out var parsedKind))
            _kind = parsedKind;

        // Stays null when the URL has no `tier` parameter, and `LoadTiersAsync` then falls back to
        // the first tier.
        _preselectTierSlug = GetQueryParam(uri, "tier");

        // If already logged in, skip account step
        if (Auth.IsLoggedIn)
            _step = 1;

        // The method does no real awaiting, so initialization completes synchronously.
        await Task.CompletedTask;
    }

    /// <summary>
    /// A false result from signup is reported as an existing account, and the wizard stays on step
    /// 0. The `finally` resets `_busy` even if the call throws.
    /// </summary>
    private async Task ContinueAccountAsync()
    {
        _busy = true;
        try
        {
            var ok = await Api.SignupAsync(new OnboardingSignupDto(_email, _password, _displayName));
            if (!ok)
            {
                Snackbar.Add(L["AccountExists"], Severity.Warning);
                return;
            }
            // Login runs after a successful signup and before advancing, so later API calls run
            // after `Auth.LoginAsync` has completed.
            await Auth.LoginAsync();
            _step++;
        }
        finally { _busy = false; }
    }

    private async Task ContinueOrgAsync()
    {
        _busy = true;
        try
        {
            // Reuses `_org` when kind and slug both match, for example after going Back from the
            // plan step and continuing again. A change to the organization name alone does not
            // create a new organization.
            var org = _org is { } made && made.Kind == _kind && made.Slug == _slug
                ? made
                : await Api.CreateOnboardingOrgAsync(new OnboardingOrgCreateDto(_kind, _orgName, _slug));
            // A null result leaves the user on step 1 without a message.
            if (org is null) return;
            _org = org;
            await LoadTiersAsync();
            _step++;
        }
        finally { _busy = false; }
    }

    private async Task LoadTiersAsync()
    {
        // Pricing is requested for the kind of the stored organization, not the current dropdown
        // value. The two match here because `_org` was just set.
        _tiers = await Api.GetPlatformPricingAsync(_org!.Kind, false);
        // Preselects the tier whose slug matches the query value, ignoring case. Otherwise it
        // picks the first tier, or null when the list is empty.
        _selectedTier = (!string.IsNullOrEmpty(_preselectTierSlug)
            ? _tiers.FirstOrDefault(t => string.Equals(t.Slug, _preselectTierSlug, StringComparison.OrdinalIgnoreCase))
            : null) ?? _tiers.FirstOrDefault();
    }

    /// <summary>
    /// Splits everything after the first '?' on '&amp;', skips pairs without '=', and returns the
    /// unescaped value of the first key that matches ignoring case. For example,
    /// `/signup?Kind=Spa&amp;tier=pro` with key `kind` gives "Spa". It returns null when there is
    /// no query or no match.
    /// </summary>
    private static string? GetQueryParam(string url, string key)
    {
        var idx = url.IndexOf('?');
        if (idx < 0) return null;
        var query = url.AsSpan(idx + 1);
        foreach (var pair in query.ToString().Split('&'))
        {
            var eqIdx = pair.IndexOf('=');
            if (eqIdx < 0) continue;
            var k = Uri.UnescapeDataString(pair[..eqIdx]);
            if (string.Equals(k, key, StringComparison.OrdinalIgnoreCase))
                return Uri.UnescapeDataString(pair[(eqIdx + 1)..]);
        }
        return null;
    }

    private async Task ContinuePlanAsync()
    {
        // Guards direct calls, since the button already disables itself without a selection.
        if (_selectedTier is null) return;

        // Free tier — skip checkout
        if (_selectedTier.MonthlyPriceCents == 0)
        {
            // A free tier needs no checkout, so it goes straight to the app root without touching
            // `_busy`.
            Nav.NavigateTo("/");
            return;
        }

        _busy = true;
        try
        {
            // Sends the organization id, tier id and chosen cadence. The API returns the checkout
            // URL, or null when checkout is not available.
            var checkoutUrl = await Api.StartCheckoutAsync(
                new OnboardingCheckoutDto(_org!.OrgId, _selectedTier.Id, _cadence));
            if (checkoutUrl is null)
            {
                // With no URL the user stays on the plan step and is shown an informational
                // message.
                Snackbar.Add(L["CheckoutUnavailable"], Severity.Info);
                return;
            }
            // Let the browser do the external redirect to checkout
            Nav.NavigateTo(checkoutUrl, forceLoad: true);
        }
        finally { _busy = false; }
    }
}
