/*
 * Shows the invite page for the token in the route and, for a signed-in user, redeems the invite
 * at once. OnInitializedAsync loads the invite preview, checks for a current user, and calls
 * ClaimAsync when there is one. The private flags it sets (_loading, _preview, _authenticated,
 * _claimed, _claimError) decide which branch BuildRenderTree and its helper methods draw. A
 * missing preview, or any exception while loading, shows the invalid-invite panel. Anonymous
 * visitors get sign-up and sign-in buttons that store the token through PendingInvite and then
 * leave for the login page, with a return URL that points back here.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages;

// The invite landing. Anyone may open it: an anonymous visitor sees the org
// identity plus a sign-up / sign-in CTA; an already-authenticated user is
// claimed straight in. Auth is inverse here, so this page is NOT `[Authorize]`.
[Route("/join/{Token}")]
public class JoinInvite : ComponentBase
{
    private const string ErrorOutlineIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M11 15h2v2h-2zm0-8h2v6h-2zm.99-5C6.47 2 2 6.48 2 12s4.47 10 9.99 10C17.52 22 22 17.52 22 12S17.52 2 11.99 2zM12 20c-4.42 0-8-3.58-8-8s3.58-8 8-8 8 3.58 8 8-3.58 8-8 8z\"/>";
    private const string CheckCircleIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm-2 15-5-5 1.41-1.41L10 14.17l7.59-7.59L19 8l-9 9z\"/>";
    private const string PersonAddIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15 12c2.21 0 4-1.79 4-4s-1.79-4-4-4-4 1.79-4 4 1.79 4 4 4zm-9-2V7H4v3H1v2h3v3h2v-3h3v-2H6zm9 4c-2.67 0-8 1.34-8 4v2h16v-2c0-2.66-5.33-4-8-4z\"/>";

    [Inject] private ICyvidexApiClient Api { get; set; } = default!;
    [Inject] private IMeProvider Me { get; set; } = default!;
    [Inject] private IPendingInviteService PendingInvite { get; set; } = default!;
    [Inject] private IExperienceModeState ExperienceMode { get; set; } = default!;
    [Inject] private IActiveGymState GymState { get; set; } = default!;
    [Inject] private NavigationManager Nav { get; set; } = default!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;

    /// <summary>
    /// Filled from the {Token} route segment and used unchanged in the preview and redeem calls,
    /// the stored pending invite and the return URL.
    /// </summary>
    [Parameter] public string Token { get; set; } = string.Empty;

    /// <summary>
    /// Null both while loading and when the invite could not be previewed, so RenderContent has to
    /// test _loading before it tests this field.
    /// </summary>
    private InvitePreviewDto? _preview;
    /// <summary>
    /// Starts true, so the first render, which happens while OnInitializedAsync is still awaiting,
    /// shows only the progress bar.
    /// </summary>
    private bool _loading = true;
    /// <summary>
    /// Set only when GetMeAsync returns a user; every branch of the claim panel except the
    /// anonymous prompt requires it.
    /// </summary>
    private bool _authenticated;
    /// <summary>
    /// Written only by ClaimAsync; each of its outcomes sets at least one of these two flags.
    /// </summary>
    private bool _claimed;
    private bool _claimError;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Blazor's diffing relies on the sequence numbers being fixed literals at each call site,
        // so any new frame needs its own unused number within its method.
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            // The browser title is the app title, a dash, and the invite title.
            title.AddContent(2, CL["AppTitle"].Value);
            title.AddMarkupContent(3, " — ");
            title.AddContent(4, CL["JoinInviteTitle"].Value);
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(5, "\r\n\r\n");

        builder.OpenComponent<MudContainer>(6);
        builder.AddComponentParameter(7, "MaxWidth", MaxWidth.Small);
        builder.AddComponentParameter(8, "Class", "py-6");
        // Passing RenderContent as a method group means the body is rebuilt from the current flags
        // each time MudContainer renders its child content.
        builder.AddAttribute(9, "ChildContent", (RenderFragment)RenderContent);
        builder.CloseComponent();
    }

    private void RenderContent(RenderTreeBuilder builder)
    {
        // Loading is tested first because _preview is also null while the preview request is
        // pending.
        if (_loading)
        {
            builder.OpenComponent<MudProgressLinear>(10);
            builder.AddComponentParameter(11, "Indeterminate", true);
            builder.AddComponentParameter(12, "Color", Color.Primary);
            builder.AddComponentParameter(13, "Class", "mb-4");
            builder.CloseComponent();
            return;
        }

        if (_preview is null)
        {
            builder.OpenComponent<MudPaper>(14);
            builder.AddComponentParameter(15, "Class", "pa-8 d-flex flex-column align-center");
            builder.AddComponentParameter(16, "Elevation", 0);
            builder.AddComponentParameter(17, "Style", "border-radius: 20px;");
            // The invalid panel only offers a link back to the root; it does not retry the
            // preview.
            builder.AddAttribute(18, "ChildContent", (RenderFragment)RenderInvalidInvite);
            builder.CloseComponent();
            return;
        }

        builder.OpenElement(44, "div");
        builder.AddAttribute(45, "class", "pa-6 mb-4");

        builder.OpenComponent<MudText>(46);
        builder.AddComponentParameter(47, "Typo", Typo.caption);
        builder.AddComponentParameter(48, "Class", "mud-text-secondary");
        builder.AddComponentParameter(49, "Style", "letter-spacing: 0.08em;");
        builder.AddAttribute(50, "ChildContent", (RenderFragment)(text => text.AddContent(51, CL["InviteOverline"].Value)));
        builder.CloseComponent();
        builder.AddMarkupContent(52, "\r\n            ");

        builder.OpenComponent<MudText>(53);
        builder.AddComponentParameter(54, "Typo", Typo.h4);
        builder.AddComponentParameter(55, "Style", "font-weight: 700;");
        builder.AddAttribute(56, "ChildContent", (RenderFragment)(text => text.AddContent(57, HeadlineText)));
        builder.CloseComponent();

        // Neutral invites, and previews without an organization name, show only the headline;
        // otherwise a subheadline adds the organization and the default role if there is one.
        if (!_preview.IsNeutral && !string.IsNullOrEmpty(_preview.OrganizationName))
        {
            builder.OpenComponent<MudText>(58);
            builder.AddComponentParameter(59, "Typo", Typo.body1);
            builder.AddComponentParameter(60, "Class", "mud-text-secondary mt-1");
            builder.AddAttribute(61, "ChildContent", (RenderFragment)(text => text.AddContent(62, SubheadlineText)));
            builder.CloseComponent();
        }

        builder.CloseElement();

        builder.OpenComponent<MudPaper>(63);
        builder.AddComponentParameter(64, "Class", "pa-6");
        builder.AddComponentParameter(65, "Elevation", 0);
        builder.AddComponentParameter(66, "Style", "border-radius: 20px;");
        builder.AddAttribute(67, "ChildContent", (RenderFragment)RenderClaimPanel);
        builder.CloseComponent();
    }

    private void RenderInvalidInvite(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudIcon>(19);
        builder.AddComponentParameter(20, "Icon", ErrorOutlineIcon);
        builder.AddComponentParameter(21, "Color", Color.Warning);
        builder.AddComponentParameter(22, "Size", Size.Large);
        builder.AddComponentParameter(23, "Class", "mb-3");
        builder.CloseComponent();
        builder.AddMarkupContent(24, "\r\n            ");

        builder.OpenComponent<MudText>(25);
        builder.AddComponentParameter(26, "Typo", Typo.h5);
        builder.AddComponentParameter(27, "Class", "mb-2");
        builder.AddAttribute(28, "ChildContent", (RenderFragment)(text => text.AddContent(29, CL["InviteInvalidTitle"].Value)));
        builder.CloseComponent();
        builder.AddMarkupContent(30, "\r\n            ");

        builder.OpenComponent<MudText>(31);
        builder.AddComponentParameter(32, "Typo", Typo.body2);
        builder.AddComponentParameter(33, "Class", "mud-text-secondary text-center mb-4");
        builder.AddComponentParameter(34, "Style", "max-width: 420px;");
        builder.AddAttribute(35, "ChildContent", (RenderFragment)(text => text.AddContent(36, CL["InviteInvalidBody"].Value)));
        builder.CloseComponent();
        builder.AddMarkupContent(37, "\r\n            ");

        builder.OpenComponent<MudButton>(38);
        builder.AddComponentParameter(39, "Variant", Variant.Filled);
        builder.AddComponentParameter(40, "Color", Color.Primary);
        builder.AddComponentParameter(41, "Href", "/");
        builder.AddAttribute(42, "ChildContent", (RenderFragment)(text => text.AddContent(43, CL["BackHome"].Value)));
        builder.CloseComponent();
    }

    private void RenderClaimPanel(RenderTreeBuilder builder)
    {
        // Branches are tested in this order: a successful claim wins even if _claimError is also
        // set, then comes the failure message, then a spinner for a signed-in user with neither
        // flag, and last the anonymous call to action.
        if (_authenticated && _claimed)
        {
            builder.OpenElement(68, "div");
            builder.AddAttribute(69, "class", "d-flex align-center gap-3");
            builder.OpenComponent<MudIcon>(70);
            builder.AddComponentParameter(71, "Icon", CheckCircleIcon);
            builder.AddComponentParameter(72, "Color", Color.Success);
            builder.AddComponentParameter(73, "Size", Size.Large);
            builder.CloseComponent();
            builder.AddMarkupContent(74, "\r\n                    ");
            builder.OpenComponent<MudText>(75);
            builder.AddComponentParameter(76, "Typo", Typo.body1);
            builder.AddAttribute(77, "ChildContent", (RenderFragment)(text => text.AddContent(78, CL["InviteClaimedRedirecting"].Value)));
            builder.CloseComponent();
            builder.CloseElement();
            return;
        }

        if (_authenticated && _claimError)
        {
            builder.OpenElement(79, "div");
            builder.AddAttribute(80, "class", "d-flex align-center gap-3");
            builder.OpenComponent<MudIcon>(81);
            builder.AddComponentParameter(82, "Icon", ErrorOutlineIcon);
            builder.AddComponentParameter(83, "Color", Color.Warning);
            builder.AddComponentParameter(84, "Size", Size.Large);
            builder.CloseComponent();
            builder.AddMarkupContent(85, "\r\n                    ");
            builder.OpenComponent<MudText>(86);
            builder.AddComponentParameter(87, "Typo", Typo.body1);
            builder.AddAttribute(88, "ChildContent", (RenderFragment)(text => text.AddContent(89, CL["InviteClaimFailed"].Value)));
            builder.CloseComponent();
            builder.CloseElement();
            return;
        }

        if (_authenticated)
        {
            builder.OpenComponent<MudProgressLinear>(90);
            builder.AddComponentParameter(91, "Indeterminate", true);
            builder.AddComponentParameter(92, "Color", Color.Primary);
            builder.CloseComponent();
            builder.AddMarkupContent(93, "\r\n                ");
            builder.OpenComponent<MudText>(94);
            builder.AddComponentParameter(95, "Typo", Typo.body2);
            builder.AddComponentParameter(96, "Class", "mud-text-secondary mt-3");
            builder.AddAttribute(97, "ChildContent", (RenderFragment)(text => text.AddContent(98, CL["InviteJoining"].Value)));
            builder.CloseComponent();
            return;
        }

        // Reached only when no current user was found.
        builder.OpenComponent<MudText>(99);
        builder.AddComponentParameter(100, "Typo", Typo.body2);
        builder.AddComponentParameter(101, "Class", "mud-text-secondary mb-4");
        builder.AddAttribute(102, "ChildContent", (RenderFragment)(text => text.AddContent(103, CL["InviteSignUpPrompt"].Value)));
        builder.CloseComponent();
        builder.AddMarkupContent(104, "\r\n                ");

        builder.OpenElement(105, "div");
        builder.AddAttribute(106, "class", "d-flex flex-column gap-2");

        builder.OpenComponent<MudButton>(107);
        builder.AddComponentParameter(108, "Variant", Variant.Filled);
        builder.AddComponentParameter(109, "Color", Color.Primary);
        builder.AddComponentParameter(110, "Size", Size.Large);
        builder.AddComponentParameter(111, "StartIcon", PersonAddIcon);
        // Because the callback is created with this as its receiver, the component re-renders
        // after the handler's task completes.
        builder.AddComponentParameter(112, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SignUpAsync));
        builder.AddComponentParameter(113, "FullWidth", true);
        builder.AddComponentParameter(114, "data-testid", "join-invite-signup");
        builder.AddAttribute(115, "ChildContent", (RenderFragment)(text => text.AddContent(116, CL["InviteSignUpCta"].Value)));
        builder.CloseComponent();
        builder.AddMarkupContent(117, "\r\n                    ");

        builder.OpenComponent<MudButton>(118);
        builder.AddComponentParameter(119, "Variant", Variant.Outlined);
        builder.AddComponentParameter(120, "Color", Color.Primary);
        builder.AddComponentParameter(121, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SignInAsync));
        builder.AddComponentParameter(122, "FullWidth", true);
        builder.AddComponentParameter(123, "data-testid", "join-invite-signin");
        builder.AddAttribute(124, "ChildContent", (RenderFragment)(text => text.AddContent(125, CL["InviteSignInCta"].Value)));
        builder.CloseComponent();

        builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            // Exceptions from the preview and user calls land in the catch below and show the
            // invalid panel; ClaimAsync handles its own failures, so a failed redeem shows the
            // claim-failed message instead.
            _preview = await Api.PreviewInviteAsync(Token).ConfigureAwait(false);
            if (_preview is null)
            {
                // An unknown token skips the user lookup and the claim; finally still clears
                // _loading.
                return;
            }

            var me = await Me.GetMeAsync().ConfigureAwait(false);
            // Any non-null user counts as signed in. The claim runs before _loading is cleared, so
            // the page goes straight from the progress bar to the claimed or failed panel.
            _authenticated = me is not null;
            if (_authenticated)
            {
                await ClaimAsync().ConfigureAwait(false);
            }
        }
        catch
        {
            // Drops a preview that was already loaded when a later call throws, so the page shows
            // the invalid panel and not a half-filled invite.
            _preview = null;
        }
        finally
        {
            // Runs on every path, including the early return, so the progress bar is replaced once
            // initialization ends.
            _loading = false;
        }
    }

    /// <summary>
    /// Redeems the token for the current user and copies the result into client state, then reloads
    /// the root page.
    /// </summary>
    private async Task ClaimAsync()
    {
        try
        {
            var result = await Api.RedeemInviteAsync(Token).ConfigureAwait(false);
            if (result is null)
            {
                // A null result counts as a failure and leaves the pending invite, experience mode
                // and active gym unchanged.
                _claimError = true;
                return;
            }

            // Removes the token saved by SignUpAsync or SignInAsync now that it has been redeemed.
            await PendingInvite.ClearAsync().ConfigureAwait(false);
            // Kind and OrganizationId are each optional; when one is missing, the matching stored
            // state is left as it was.
            if (result.Kind is { } kind)
            {
                await ExperienceMode.SetAsync(kind).ConfigureAwait(false);
            }
            if (result.OrganizationId is { } gymId)
            {
                await GymState.SetAsync(gymId).ConfigureAwait(false);
            }

            // Set before navigating, so any render that happens before the reload shows the
            // redirecting message. forceLoad makes the browser load the root page anew instead of
            // routing inside the running app.
            _claimed = true;
            Nav.NavigateTo("/", forceLoad: true);
        }
        catch
        {
            // Catches failures from the redeem and from the three state updates alike; updates
            // that ran before the failure stay in place.
            _claimError = true;
        }
    }

    /// <summary>
    /// The token is stored before leaving because forceLoad discards this component's state.
    /// Uri.EscapeDataString encodes the whole path as one query value: for example, Token "a b"
    /// gives returnUrl=%2Fjoin%2Fa%20b, so characters in the token cannot split the login query.
    /// The screenHint=signup parameter is the only difference from SignInAsync.
    /// </summary>
    private async Task SignUpAsync()
    {
        await PendingInvite.SetAsync(Token).ConfigureAwait(false);
        var returnUrl = Uri.EscapeDataString("/join/" + Token);
        Nav.NavigateTo($"/Account/Login?returnUrl={returnUrl}&screenHint=signup", forceLoad: true);
    }

    private async Task SignInAsync()
    {
        await PendingInvite.SetAsync(Token).ConfigureAwait(false);
        var returnUrl = Uri.EscapeDataString("/join/" + Token);
        Nav.NavigateTo($"/Account/Login?returnUrl={returnUrl}", forceLoad: true);
    }

    /// <summary>
    /// Empty without a preview; otherwise neutral and organization invites use different localized
    /// headlines, each converted from LocalizedString to its text.
    /// </summary>
    private string HeadlineText
        => _preview is null ? string.Empty : _preview.IsNeutral ? CL["InviteHeadlineNeutral"] : CL["InviteHeadlineOrg"];

    /// <summary>
    /// Joins the name and the role: OrganizationName "Riverside" with DefaultRole Member gives
    /// "Riverside · Member". Without a role the result is the name alone, or empty when there is no
    /// preview or no name.
    /// </summary>
    private string SubheadlineText
        => _preview is { DefaultRole: { } role } ? $"{_preview.OrganizationName} · {role}" : _preview?.OrganizationName ?? string.Empty;
}
