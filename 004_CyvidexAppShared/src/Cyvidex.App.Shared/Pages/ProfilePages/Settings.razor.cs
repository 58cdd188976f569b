/*
 * Builds the settings page as a hand-written render tree. It renders a browser title, then a
 * PageShell holding a MudGrid of five cards (app mode, theme, language, notifications, connected
 * services), then a back link to /profile. The app-mode dropdown shows _selectedMode. That field
 * is read from IExperienceModeState during initialization and refreshed whenever the state raises
 * Changed. Picking an option writes it back through SetAsync. The Changed subscription made in
 * OnInitializedAsync is removed in Dispose, so the page must be disposed for the handler to be
 * detached.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Navigation;
using Cyvidex.App.Shared.Localization;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Theming;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using CommonResources = Cyvidex.App.Shared.Resources.Common;
using SettingsResources = Cyvidex.App.Shared.Resources.Pages.ProfilePages.Settings;

namespace Cyvidex.App.Shared.Pages.ProfilePages
{
    /// <summary>
    /// User settings: app mode, theme, language, notifications and connected
    /// services. Reached from the Profile page.
    /// </summary>
    [Route("/settings")]
    public class Settings : ComponentBase, IDisposable
    {
        /// <summary>
        /// SVG markup, not a named icon constant. MudSelect draws it as the adornment of the
        /// app-mode dropdown.
        /// </summary>
        private const string AppModeIcon =
            "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M4 8h4V4H4v4zm6 12h4v-4h-4v4zm-6 0h4v-4H4v4zm0-6h4v-4H4v4zm6 0h4v-4h-4v4zm6-10v4h4V4h-4zm-6 4h4V4h-4v4zm6 6h4v-4h-4v4zm0 6h4v-4h-4v4z\"/>";

        /// <summary>
        /// SVG markup handed to EmptyState as its Icon in the notifications card.
        /// </summary>
        private const string NotificationsIcon =
            "<path d=\"M12 22c1.1 0 2-.9 2-2h-4c0 1.1.89 2 2 2zm6-6v-5c0-3.07-1.64-5.64-4.5-6.32V4c0-.83-.67-1.5-1.5-1.5s-1.5.67-1.5 1.5v.68C7.63 5.36 6 7.92 6 11v5l-2 2v1h16v-1l-2-2z\"/>";

        private const string ConnectedServicesIcon =
            "<g><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g><g><g><path d=\"M20,5V4c0-0.55-0.45-1-1-1h-2c-0.55,0-1,0.45-1,1v1h-1v4c0,0.55,0.45,1,1,1h1v7c0,1.1-0.9,2-2,2s-2-0.9-2-2V7 c0-2.21-1.79-4-4-4S5,4.79,5,7v7H4c-0.55,0-1,0.45-1,1v4h1v1c0,0.55,0.45,1,1,1h2c0.55,0,1-0.45,1-1v-1h1v-4c0-0.55-0.45-1-1-1H7 V7c0-1.1,0.9-2,2-2s2,0.9,2,2v10c0,2.21,1.79,4,4,4s4-1.79,4-4v-7h1c0.55,0,1-0.45,1-1V5H20z\"/></g></g>";

        /// <summary>
        /// Sets the order of the app-mode dropdown entries. Each LabelKey is looked up in the
        /// page's own localizer L when the entry renders. A kind missing from this list cannot be
        /// picked here, though _selectedMode can still hold it if the state service reports it.
        /// </summary>
        private static readonly (OrganizationKind Kind, string LabelKey)[] ModeOptions =
        {
            (OrganizationKind.Gym, "AppModeGym"),
            (OrganizationKind.PersonalTrainer, "AppModePersonalTrainer"),
            (OrganizationKind.Practice, "AppModePractice"),
            (OrganizationKind.Club, "AppModeClub"),
            (OrganizationKind.Spa, "AppModeSpa"),
            (OrganizationKind.HairSalon, "AppModeHairSalon"),
            (OrganizationKind.BeautySalon, "AppModeBeautySalon"),
        };

        [Inject] private ILogger<Settings> Logger { get; set; } = default!;
        [Inject] private IExperienceModeState ExperienceMode { get; set; } = default!;

        [Inject] IStringLocalizer<CommonResources> CL { get; set; } = default!;
        [Inject] IStringLocalizer<SettingsResources> L { get; set; } = default!;

        /// <summary>
        /// Holds default(OrganizationKind) until OnInitializedAsync copies CurrentMode into it.
        /// </summary>
        private OrganizationKind _selectedMode;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The document title is built from three pieces, giving "AppTitle — Settings" in the
            // current culture.
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
            {
                title.AddContent(2, CL["AppTitle"].Value);
                title.AddMarkupContent(3, " — ");
                title.AddContent(4, CL["Settings"].Value);
            }));
            builder.CloseComponent();

            builder.OpenComponent<PageShell>(5);
            builder.AddComponentParameter(6, "Title", (string)CL["Settings"]);
            // The method group is converted to a RenderFragment so the grid and back link render
            // inside PageShell's content.
            builder.AddAttribute(7, "ChildContent", (RenderFragment)RenderPageContent);
            builder.CloseComponent();
        }

        private void RenderPageContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudGrid>(0);
            builder.AddComponentParameter(1, "Spacing", 4);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(grid =>
            {
                // Region numbers 3 to 7 keep each card apart during diffing, since every
                // RenderCard call reuses the same inner sequence numbers 0 to 16. The title class
                // differs per card, which changes the spacing under each heading.
                RenderCard(grid, 3, L["AppModeLabel"], "mb-2", RenderAppModeBody);
                RenderCard(grid, 4, L["ThemeLabel"], "mb-4",
                    SwitcherRow<ThemeSwitcher>(CL["ToggleTheme"], "Switch between light and dark mode"));
                RenderCard(grid, 5, L["LanguageLabel"], "mb-4",
                    SwitcherRow<LanguageSwitcher>(CL["Language"], "Select your preferred language"));
                RenderCard(grid, 6, L["NotificationsLabel"], "mb-3",
                    EmptyStateBody(NotificationsIcon, L["NotificationsPlaceholder"].Value));
                RenderCard(grid, 7, L["ConnectedServices"], "mb-3",
                    EmptyStateBody(ConnectedServicesIcon, L["ConnectedServicesPlaceholder"].Value));
            }));
            builder.CloseComponent();

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "mt-5");
            builder.OpenComponent<PageBackLink>(10);
            builder.AddComponentParameter(11, "Href", "/profile");
            builder.AddComponentParameter(12, "Label", (string)CL["Profile"]);
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Wraps one card in a region so its fixed sequence numbers are scoped to that region. The
        /// card spans the full width at xs and half the width from md up, so at md and above the
        /// five cards flow two per row.
        /// </summary>
        private static void RenderCard(RenderTreeBuilder builder, int region, string title, string titleClass, RenderFragment body)
        {
            builder.OpenRegion(region);
            builder.OpenComponent<MudItem>(0);
            builder.AddComponentParameter(1, "xs", 12);
            builder.AddComponentParameter(2, "md", 6);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudCard>(4);
                item.AddComponentParameter(5, "Class", "x-elevated");
                item.AddComponentParameter(6, "Elevation", 0);
                item.AddComponentParameter(7, "Style", "border-radius: 20px;");
                item.AddAttribute(8, "ChildContent", (RenderFragment)(card =>
                {
                    card.OpenComponent<MudCardContent>(9);
                    card.AddAttribute(10, "ChildContent", (RenderFragment)(content =>
                    {
                        content.OpenComponent<MudText>(11);
                        content.AddComponentParameter(12, "Typo", Typo.h6);
                        content.AddComponentParameter(13, "Class", titleClass);
                        content.AddAttribute(14, "ChildContent", (RenderFragment)(text => text.AddContent(15, title)));
                        content.CloseComponent();
                        // The body fragment renders directly after the heading, inside the same
                        // MudCardContent.
                        content.AddContent(16, body);
                    }));
                    card.CloseComponent();
                }));
                item.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private void RenderAppModeBody(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudText>(0);
            builder.AddComponentParameter(1, "Typo", Typo.body2);
            builder.AddComponentParameter(2, "Class", "mud-text-secondary mb-4");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(text => text.AddContent(4, L["AppModeDescription"].Value)));
            builder.CloseComponent();

            builder.OpenComponent<MudSelect<OrganizationKind>>(5);
            // Value plus ValueChanged is two-way binding wired by hand. The select shows
            // _selectedMode, and a user choice calls OnModeChangedAsync.
            builder.AddComponentParameter(6, "Value", _selectedMode);
            builder.AddComponentParameter(7, "ValueChanged",
                EventCallback.Factory.Create<OrganizationKind>(this, OnModeChangedAsync));
            builder.AddComponentParameter(8, "Variant", Variant.Outlined);
            builder.AddComponentParameter(9, "Dense", true);
            builder.AddComponentParameter(10, "AdornmentIcon", AppModeIcon);
            builder.AddComponentParameter(11, "AdornmentColor", Color.Primary);
            builder.AddComponentParameter(12, "data-testid", "settings-app-mode");
            builder.AddAttribute(13, "ChildContent", (RenderFragment)(items =>
            {
                // Every item uses sequence number 14 and has no key. Blazor therefore matches
                // items by position, which is stable because ModeOptions is a fixed static array.
                foreach (var option in ModeOptions)
                {
                    items.OpenComponent<MudSelectItem<OrganizationKind>>(14);
                    items.AddComponentParameter(15, "Value", option.Kind);
                    items.AddAttribute(16, "ChildContent", (RenderFragment)(label => label.AddContent(17, L[option.LabelKey].Value)));
                    items.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Lays out a label and a caption hint on the left with the switcher component on the
        /// right, via justify-space-between. The switcher is opened with no parameters, so it has
        /// to manage its own state.
        /// </summary>
        private static RenderFragment SwitcherRow<TSwitcher>(string label, string hint) where TSwitcher : IComponent => builder =>
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex align-center justify-space-between");
            builder.OpenElement(2, "div");
            builder.OpenComponent<MudText>(3);
            builder.AddComponentParameter(4, "Typo", Typo.body1);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(text => text.AddContent(6, label)));
            builder.CloseComponent();
            builder.OpenComponent<MudText>(7);
            builder.AddComponentParameter(8, "Typo", Typo.caption);
            builder.AddComponentParameter(9, "Class", "mud-text-secondary");
            builder.AddAttribute(10, "ChildContent", (RenderFragment)(text => text.AddContent(11, hint)));
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenComponent<TSwitcher>(12);
            builder.CloseComponent();
            builder.CloseElement();
        };

        private static RenderFragment EmptyStateBody(string icon, string message) => builder =>
        {
            builder.OpenComponent<EmptyState>(0);
            builder.AddComponentParameter(1, "Icon", icon);
            builder.AddComponentParameter(2, "Message", message);
            builder.CloseComponent();
        };

        /// <summary>
        /// If InitializeAsync throws, the exception is logged as a warning and swallowed, so the
        /// page still renders. _selectedMode then takes whatever CurrentMode returns after the
        /// failure. The log text names Gym, but the code does not set that value itself.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                await ExperienceMode.InitializeAsync();
            }
            catch (Exception ex)
            {
                Logger.LogWarning(
                    ex,
                    "Settings.AppMode.UI: experience-mode hydration failed; defaulting to {FallbackMode}.",
                    OrganizationKind.Gym);
            }

            _selectedMode = ExperienceMode.CurrentMode;
            // The subscription happens after the first read, so a change raised during
            // InitializeAsync is not missed. Dispose must remove this handler.
            ExperienceMode.Changed += OnExperienceModeChanged;
        }

        /// <summary>
        /// Runs whenever the state service raises Changed, including changes made outside this
        /// page, and keeps the dropdown in step with the shared mode.
        /// </summary>
        private void OnExperienceModeChanged()
        {
            _selectedMode = ExperienceMode.CurrentMode;
            // Changed may fire outside the renderer's synchronization context, so StateHasChanged
            // is marshalled through InvokeAsync. The handler returns void, so the resulting task
            // is not awaited. Instead it is handed to ObserveRenderTask with the logger and a
            // label.
            InvokeAsync(StateHasChanged).ObserveRenderTask(Logger, "Settings.OnExperienceModeChanged");
        }

        private async Task OnModeChangedAsync(OrganizationKind kind)
        {
            // The field is updated before awaiting SetAsync, so the select keeps the new value
            // while the call runs. If SetAsync throws, the field keeps the new value, the
            // information log is skipped and the exception leaves this method.
            _selectedMode = kind;
            await ExperienceMode.SetAsync(kind);

            Logger.LogInformation(
                "Settings.AppMode.UI: experience mode changed to {Mode}.",
                kind);
        }

        /// <summary>
        /// Dispose detaches the handler. This stops the state service from keeping a reference to
        /// this page and from calling StateHasChanged on it after it has been disposed.
        /// </summary>
        public void Dispose()
        {
            ExperienceMode.Changed -= OnExperienceModeChanged;
        }
    }
}
