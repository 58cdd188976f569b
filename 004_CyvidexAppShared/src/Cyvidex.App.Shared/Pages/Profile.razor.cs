/*
 * Renders a profile hub page for the current user, building its render tree by hand instead of
 * from Razor markup. OnInitializedAsync loads the user through the me provider and, only when one
 * comes back, counts completed workout sessions and achievements through the API. BuildBody then
 * shows one of three states: a progress bar while loading, a sign-in prompt when no user was
 * loaded, or the full page with a header, three stat cards, eight navigation tiles and action
 * buttons. The onboarding and sign-out handlers set busy flags that disable their buttons while
 * the API call is in flight.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Resources.Pages;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages;

[Route("/profile")]
public class Profile : ComponentBase
{
    /// <summary>
    /// Inline SVG inner markup handed to the components as icon content; AccountCircleIcon appears
    /// only in the sign-in prompt, the rest in tiles and buttons.
    /// </summary>
    private const string AccountCircleIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm0 4c1.93 0 3.5 1.57 3.5 3.5S13.93 13 12 13s-3.5-1.57-3.5-3.5S10.07 6 12 6zm0 14c-2.03 0-4.43-.82-6.14-2.88C7.55 15.8 9.68 15 12 15s4.45.8 6.14 2.12C16.43 19.18 14.03 20 12 20z\"/></g>";
    private const string PersonIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 12c2.21 0 4-1.79 4-4s-1.79-4-4-4-4 1.79-4 4 1.79 4 4 4zm0 2c-2.67 0-8 1.34-8 4v2h16v-2c0-2.66-5.33-4-8-4z\"/>";
    private const string LockIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M18 8h-1V6c0-2.76-2.24-5-5-5S7 3.24 7 6v2H6c-1.1 0-2 .9-2 2v10c0 1.1.9 2 2 2h12c1.1 0 2-.9 2-2V10c0-1.1-.9-2-2-2zm-6 9c-1.1 0-2-.9-2-2s.9-2 2-2 2 .9 2 2-.9 2-2 2zm3.1-9H8.9V6c0-1.71 1.39-3.1 3.1-3.1 1.71 0 3.1 1.39 3.1 3.1v2z\"/>";
    private const string NotificationsIcon = "<path d=\"M12 22c1.1 0 2-.9 2-2h-4c0 1.1.89 2 2 2zm6-6v-5c0-3.07-1.64-5.64-4.5-6.32V4c0-.83-.67-1.5-1.5-1.5s-1.5.67-1.5 1.5v.68C7.63 5.36 6 7.92 6 11v5l-2 2v1h16v-1l-2-2z\"/>";
    private const string GroupsIcon = "<rect fill=\"none\" height=\"24\" width=\"24\"/><g><path d=\"M12,12.75c1.63,0,3.07,0.39,4.24,0.9c1.08,0.48,1.76,1.56,1.76,2.73L18,18H6l0-1.61c0-1.18,0.68-2.26,1.76-2.73 C8.93,13.14,10.37,12.75,12,12.75z M4,13c1.1,0,2-0.9,2-2c0-1.1-0.9-2-2-2s-2,0.9-2,2C2,12.1,2.9,13,4,13z M5.13,14.1 C4.76,14.04,4.39,14,4,14c-0.99,0-1.930,0.21-2.78,0.58C0.48,14.9,0,15.62,0,16.43V18l4.5,0v-1.61C4.5,15.56,4.73,14.78,5.13,14.1z M20,13c1.1,0,2-0.9,2-2c0-1.1-0.9-2-2-2s-2,0.9-2,2C18,12.1,18.9,13,20,13z M24,16.43c0-0.81-0.48-1.53-1.22-1.85 C21.93,14.21,20.99,14,20,14c-0.39,0-0.76,0.04-1.13,0.1c0.4,0.68,0.63,1.46,0.63,2.29V18l4.5,0V16.43z M12,6c1.66,0,3,1.34,3,3 c0,1.66-1.34,3-3,3s-3-1.34-3-3C9,7.34,10.34,6,12,6z\"/></g>";
    private const string CreditCardIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20 4H4c-1.11 0-1.99.89-1.99 2L2 18c0 1.11.89 2 2 2h16c1.11 0 2-.89 2-2V6c0-1.11-.89-2-2-2zm0 14H4v-6h16v6zm0-10H4V6h16v2z\"/>";
    private const string TuneIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17v2h6v-2H3zM3 5v2h10V5H3zm10 16v-2h8v-2h-8v-2h-2v6h2zM7 9v2H3v2h4v2h2V9H7zm14 4v-2H11v2h10zm-6-4h2V7h4V5h-4V3h-2v6z\"/>";
    private const string TrophyIcon = "<rect fill=\"none\" height=\"24\" width=\"24\"/><path d=\"M19,5h-2V3H7v2H5C3.9,5,3,5.9,3,7v1c0,2.55,1.92,4.63,4.39,4.94c0.63,1.5,1.98,2.63,3.61,2.96V19H7v2h10v-2h-4v-3.1 c1.63-0.33,2.98-1.46,3.61-2.96C19.08,12.63,21,10.55,21,8V7C21,5.9,20.1,5,19,5z M5,8V7h2v3.82C5.84,10.4,5,9.3,5,8z M19,8 c0,1.3-0.84,2.4-2,2.82V7h2V8z\"/>";
    private const string PrivacyIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/><path d=\"M12,1L3,5v6c0,5.55,3.84,10.74,9,12c5.16-1.26,9-6.45,9-12V5L12,1L12,1z M11,7h2v2h-2V7z M11,11h2v6h-2V11z\"/></g>";
    private const string CheckCircleIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm-2 15-5-5 1.41-1.41L10 14.17l7.59-7.59L19 8l-9 9z\"/>";
    private const string LogoutIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M17 7l-1.41 1.41L18.17 11H8v2h10.17l-2.58 2.58L17 17l5-5zM4 5h8V3H4c-1.1 0-2 .9-2 2v14c0 1.1.9 2 2 2h8v-2H4V5z\"/>";

    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private NavigationManager Nav { get; set; } = default!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<Resources.Pages.Profile> L { get; set; } = default!;
    [Inject] private IMeProvider Me { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Starts true so the first render, which happens before OnInitializedAsync finishes awaiting,
    /// shows the progress bar rather than the sign-in prompt.
    /// </summary>
    private bool _loading = true;
    /// <summary>
    /// Stays null after loading when the provider returned no user or any call in the load threw.
    /// </summary>
    private MeDto? _me;
    private bool _signingOut;
    private bool _completing;
    /// <summary>
    /// Both counts stay 0 if the user loads but a later API call throws, so the page still renders
    /// with zeros.
    /// </summary>
    private int _totalWorkouts;
    private int _achievementsCount;

    /// <summary>
    /// Sequence numbers are hard-coded constants because the diff matches frames across renders by
    /// them; the PageTitle fragment gets its own builder, so its numbering restarts at 0.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(0, CL["AppTitle"].Value);
            title.AddMarkupContent(1, " — ");
            title.AddContent(2, CL["Profile"].Value);
        }));
        builder.CloseComponent();

        builder.OpenComponent<PageShell>(2);
        builder.AddComponentParameter(3, "Title", CL["Profile"].Value);
        // Passed as a method group, so BuildBody runs again each time PageShell renders its child
        // content.
        builder.AddAttribute(4, "ChildContent", (RenderFragment)BuildBody);
        builder.CloseComponent();
    }

    private void BuildBody(RenderTreeBuilder builder)
    {
        // While loading only the indeterminate bar is emitted and nothing else is built.
        if (_loading)
        {
            builder.OpenComponent<MudProgressLinear>(0);
            builder.AddComponentParameter(1, "Indeterminate", true);
            builder.AddComponentParameter(2, "Color", Color.Primary);
            builder.AddComponentParameter(3, "Class", "mb-4");
            builder.CloseComponent();
            return;
        }

        // Copying into a local lets the closures below capture a value already checked for null.
        var me = _me;
        if (me is null)
        {
            // This branch uses sequence numbers 4 to 7, apart from the bar's 0 to 3 and the main
            // page's 10 and up, so switching state replaces frames instead of patching them.
            builder.OpenComponent<EmptyState>(4);
            builder.AddComponentParameter(5, "Icon", AccountCircleIcon);
            builder.AddComponentParameter(6, "Message", CL["SignInRequired"].Value);
            builder.AddAttribute(7, "Cta", (RenderFragment)(cta =>
            {
                cta.OpenComponent<MudButton>(0);
                cta.AddComponentParameter(1, "Variant", Variant.Filled);
                cta.AddComponentParameter(2, "Color", Color.Primary);
                cta.AddComponentParameter(3, "Href", "/sign-in");
                cta.AddAttribute(4, "ChildContent", (RenderFragment)(text => text.AddContent(0, CL["SignIn"].Value)));
                cta.CloseComponent();
            }));
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudPaper>(10);
        builder.AddComponentParameter(11, "Class", "x-glass pa-6 mb-5");
        builder.AddComponentParameter(12, "Elevation", 0);
        builder.AddAttribute(13, "ChildContent", (RenderFragment)(header => BuildHeader(header, me)));
        builder.CloseComponent();

        builder.OpenComponent<MudGrid>(20);
        builder.AddComponentParameter(21, "Spacing", 3);
        builder.AddComponentParameter(22, "Class", "mb-5");
        builder.AddAttribute(23, "ChildContent", (RenderFragment)(stats =>
        {
            // The value parameter is object, so the ints are boxed and the date arrives
            // pre-formatted; the label and value typography differ only for the date, which uses
            // the smaller h5.
            BuildStatCard(stats, CL["TotalWorkouts"].Value, Typo.button, Typo.h3, _totalWorkouts);
            BuildStatCard(stats, L["AchievementsEarned"].Value, Typo.button, Typo.h3, _achievementsCount);
            // Formats with the current culture as abbreviated month name plus four-digit year.
            BuildStatCard(stats, CL["MemberSince"].Value, Typo.button, Typo.h5, me.User.CreatedAt.ToString("MMM yyyy"));
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudGrid>(30);
        builder.AddComponentParameter(31, "Spacing", 3);
        builder.AddAttribute(32, "ChildContent", (RenderFragment)(tiles =>
        {
            // Each call passes resource keys, not text; BuildTile looks them up in the page
            // localizer. Only the appearance tile leads outside the /profile path.
            BuildTile(tiles, "TileDetails", "TileDetailsDesc", PersonIcon, "/profile/details");
            BuildTile(tiles, "TileSecurity", "TileSecurityDesc", LockIcon, "/profile/security");
            BuildTile(tiles, "TileNotifications", "TileNotificationsDesc", NotificationsIcon, "/profile/notifications");
            BuildTile(tiles, "TileMemberships", "TileMembershipsDesc", GroupsIcon, "/profile/memberships");
            BuildTile(tiles, "TileBilling", "TileBillingDesc", CreditCardIcon, "/profile/billing");
            BuildTile(tiles, "TileAppearance", "TileAppearanceDesc", TuneIcon, "/settings");
            BuildTile(tiles, "TileRecords", "TileRecordsDesc", TrophyIcon, "/profile/records");
            BuildTile(tiles, "TilePrivacy", "TilePrivacyDesc", PrivacyIcon, "/profile/privacy");
        }));
        builder.CloseComponent();

        builder.OpenElement(40, "div");
        builder.AddAttribute(41, "class", "d-flex gap-3 flex-wrap mt-6");
        // The onboarding button is emitted only for users not yet onboarded; its fixed sequence
        // numbers let the diff insert or drop it cleanly.
        if (!me.User.IsOnboarded)
        {
            builder.OpenComponent<MudButton>(42);
            builder.AddComponentParameter(43, "Color", Color.Primary);
            builder.AddComponentParameter(44, "Variant", Variant.Filled);
            // Creating the callback with this as receiver makes Blazor re-render this component
            // after the handler's task completes, which is how the Disabled flag change reaches
            // the button.
            builder.AddComponentParameter(45, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CompleteOnboardingAsync));
            builder.AddComponentParameter(46, "Disabled", _completing);
            builder.AddComponentParameter(47, "StartIcon", CheckCircleIcon);
            builder.AddAttribute(48, "ChildContent", (RenderFragment)(text => text.AddContent(0, CL["OnboardingDoneButton"].Value)));
            builder.CloseComponent();
        }

        builder.OpenComponent<MudButton>(50);
        builder.AddComponentParameter(51, "Variant", Variant.Outlined);
        builder.AddComponentParameter(52, "Color", Color.Error);
        builder.AddComponentParameter(53, "StartIcon", LogoutIcon);
        builder.AddComponentParameter(54, "Disabled", _signingOut);
        builder.AddComponentParameter(55, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SignOutAsync));
        builder.AddAttribute(56, "ChildContent", (RenderFragment)(text => text.AddContent(0, CL["SignOut"].Value)));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Lays out the avatar beside a column with the display name, the email when present and one
    /// chip per role.
    /// </summary>
    private void BuildHeader(RenderTreeBuilder builder, MeDto me)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex align-center gap-4 flex-wrap");

        builder.OpenComponent<MudAvatar>(2);
        builder.AddComponentParameter(3, "Size", Size.Large);
        builder.AddComponentParameter(4, "Color", Color.Primary);
        builder.AddComponentParameter(5, "Style", "width:72px; height:72px; font-size:1.8rem; font-weight:700;");
        // The avatar shows at most two letters from Initials rather than an image.
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(avatar => avatar.AddContent(0, Initials(me.User.DisplayName))));
        builder.CloseComponent();

        builder.OpenElement(7, "div");

        builder.OpenComponent<MudText>(8);
        builder.AddComponentParameter(9, "Typo", Typo.h5);
        builder.AddComponentParameter(10, "Style", "font-weight:700;");
        builder.AddAttribute(11, "ChildContent", (RenderFragment)(text => text.AddContent(0, me.User.DisplayName)));
        builder.CloseComponent();

        // Email is treated as optional; a null, empty or whitespace value omits the line entirely.
        if (!string.IsNullOrWhiteSpace(me.User.Email))
        {
            builder.OpenComponent<MudText>(12);
            builder.AddComponentParameter(13, "Typo", Typo.body2);
            builder.AddComponentParameter(14, "Class", "mud-text-secondary");
            builder.AddAttribute(15, "ChildContent", (RenderFragment)(text => text.AddContent(0, me.User.Email)));
            builder.CloseComponent();
        }

        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "d-flex gap-2 mt-2 flex-wrap");
        // Role labels come from GetRoles as English literals, not through the localizers; a user
        // with no matching flags gets an empty chip row.
        foreach (var role in GetRoles(me.User.Roles))
        {
            builder.OpenComponent<MudChip<string>>(18);
            builder.AddComponentParameter(19, "Size", (Size?)Size.Small);
            builder.AddAttribute(20, "ChildContent", (RenderFragment)(chip => chip.AddContent(0, role)));
            builder.CloseComponent();
        }
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Full width on extra-small screens and 4 of 12 columns from sm up, so the three cards share
    /// one row there.
    /// </summary>
    private static void BuildStatCard(RenderTreeBuilder builder, string label, Typo labelTypo, Typo valueTypo, object value)
    {
        builder.OpenComponent<MudItem>(0);
        builder.AddComponentParameter(1, "xs", 12);
        builder.AddComponentParameter(2, "sm", 4);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<MudCard>(0);
            item.AddComponentParameter(1, "Class", "x-elevated x-glass text-center");
            item.AddComponentParameter(2, "Elevation", 0);
            item.AddComponentParameter(3, "Style", "border-radius:20px;");
            item.AddAttribute(4, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<MudCardContent>(0);
                card.AddAttribute(1, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenComponent<MudText>(0);
                    content.AddComponentParameter(1, "Typo", labelTypo);
                    content.AddComponentParameter(2, "Style", "color:inherit; opacity:0.72;");
                    content.AddAttribute(3, "ChildContent", (RenderFragment)(text => text.AddContent(0, label)));
                    content.CloseComponent();

                    content.OpenComponent<MudText>(4);
                    content.AddComponentParameter(5, "Typo", valueTypo);
                    content.AddComponentParameter(6, "Style", "color:inherit; font-weight:800;");
                    content.AddAttribute(7, "ChildContent", (RenderFragment)(text => text.AddContent(0, value)));
                    content.CloseComponent();
                }));
                card.CloseComponent();
            }));
            item.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Widths of 12, 6 and 4 columns give one, two or three tiles per row; the eight tiles fill
    /// rows of 3, 3 and 2 at md.
    /// </summary>
    private void BuildTile(RenderTreeBuilder builder, string titleKey, string descriptionKey, string icon, string href)
    {
        builder.OpenComponent<MudItem>(0);
        builder.AddComponentParameter(1, "xs", 12);
        builder.AddComponentParameter(2, "sm", 6);
        builder.AddComponentParameter(3, "md", 4);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<ProfileHubTile>(0);
            item.AddComponentParameter(1, "Title", L[titleKey].Value);
            item.AddComponentParameter(2, "Description", L[descriptionKey].Value);
            item.AddComponentParameter(3, "Icon", icon);
            item.AddComponentParameter(4, "Href", href);
            item.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            // The API calls below run only after this returns a user, so a signed-out visitor
            // triggers no further requests.
            _me = await Me.GetMeAsync().ConfigureAwait(false);
            if (_me is not null)
            {
                // Asks for at most 500 sessions, so the completed count covers only those
                // returned; with 600 sessions on the server, only 500 are counted.
                var all = await Api.GetMyWorkoutSessionsAsync(limit: 500).ConfigureAwait(false);
                // Sessions in any status other than Completed are ignored.
                _totalWorkouts = all.Count(s => s.Status == WorkoutStatus.Completed);

                var achievements = await Api.GetMyAchievementsAsync().ConfigureAwait(false);
                _achievementsCount = achievements.Count;
            }
        }
        catch
        {
            // not signed in, dev sign-in disabled, or API unreachable — show CTA
        }
        finally
        {
            // Clears the flag whether the load succeeded or threw, so the page leaves the progress
            // bar in every case and falls through to either the sign-in prompt or the full page.
            _loading = false;
        }
    }

    /// <summary>
    /// Has no catch: if the API call throws, the finally re-enables the button and the exception
    /// propagates, so no toast or navigation happens.
    /// </summary>
    private async Task CompleteOnboardingAsync()
    {
        _completing = true;
        try
        {
            await Api.CompleteOnboardingAsync().ConfigureAwait(false);
            // Clears the provider's cached user so the next GetMeAsync fetches fresh data that
            // reflects the completed onboarding.
            Me.Invalidate();
            Snackbar.Add(CL["OnboardingCompletedToast"], Severity.Success);
            // Navigates without forceLoad, so the app stays loaded and relies on the invalidated
            // provider for the updated user.
            Nav.NavigateTo("/");
        }
        finally
        {
            _completing = false;
        }
    }

    /// <summary>
    /// The busy flag disables the sign-out button during the request; if the request throws, the
    /// finally still clears the flag, but the exception leaves the method before the reload below
    /// runs.
    /// </summary>
    private async Task SignOutAsync()
    {
        _signingOut = true;
        try
        {
            await Api.DevSignOutAsync().ConfigureAwait(false);
        }
        finally
        {
            _signingOut = false;
        }

        // Full reload so every cached signed-in fetch (workouts, chat, checkins,
        // /me) is dropped — the next session must not see the previous user's data.
        Nav.NavigateTo("/", forceLoad: true);
    }

    /// <summary>
    /// Takes the first letter of the first two space-separated words, uppercased: "alpha beta
    /// gamma" gives "AB" and "solo" gives "S". An empty string gives "?". A whitespace-only name
    /// splits into no parts but has length above zero, so it returns its first character, a space.
    /// </summary>
    private static string Initials(string name)
    {
        var parts = name.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        return parts.Length switch
        {
            >= 2 => $"{parts[0][0]}{parts[1][0]}".ToUpperInvariant(),
            _ when name.Length > 0 => name[0].ToString().ToUpperInvariant(),
            _ => "?",
        };
    }

    /// <summary>
    /// Tests each flag separately, so a combined value yields several labels, always in the order
    /// admin, manager, trainer, member.
    /// </summary>
    private static IEnumerable<string> GetRoles(UserRole roles)
    {
        if (roles.HasFlag(UserRole.PlatformAdmin)) yield return "Platform Admin";
        if (roles.HasFlag(UserRole.GymManager)) yield return "Gym Manager";
        if (roles.HasFlag(UserRole.Trainer)) yield return "Trainer";
        if (roles.HasFlag(UserRole.Member)) yield return "Member";
    }
}
