using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Resources.Layout;
using Cyvidex.App.Shared.Services;
using Cyvidex.App.Shared.Theming;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Layout;

public class MainLayout : LayoutComponentBase, IBrowserViewportObserver, IAsyncDisposable
{
    /// <summary>
    /// The stored value is always exactly "true" or "false", because ToggleDrawer writes only those
    /// two strings.
    /// </summary>
    private const string DrawerStorageKey = "cyvidex.drawerOpen";

    /// <summary>Scope attribute for the layout's isolated stylesheet.</summary>
    private const string CssScope = "b-ftyn7ejeph";

    private const string MenuIcon =
        "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 18h18v-2H3v2zm0-5h18v-2H3v2zm0-7v2h18V6H3z\"/>";

    private const string GroundMarkup =
        "<div class=\"x-ground\" aria-hidden=\"true\" b-ftyn7ejeph></div>\r\n";

    private const string NebulaMarkup =
        "<div class=\"x-nebula\" aria-hidden=\"true\" b-ftyn7ejeph><i class=\"b1\" b-ftyn7ejeph></i><i class=\"b2\" b-ftyn7ejeph></i><i class=\"b3\" b-ftyn7ejeph></i>\r\n    <i class=\"b4\" b-ftyn7ejeph></i><i class=\"b5\" b-ftyn7ejeph></i><i class=\"b6\" b-ftyn7ejeph></i></div>\r\n";

    private const string DustMarkup =
        "<svg class=\"x-dust\" aria-hidden=\"true\" focusable=\"false\" b-ftyn7ejeph><filter id=\"x-cloud\" b-ftyn7ejeph><feTurbulence type=\"fractalNoise\" baseFrequency=\"0.011\" numOctaves=\"5\" seed=\"7\" stitchTiles=\"stitch\" b-ftyn7ejeph></feTurbulence>\r\n        <feColorMatrix type=\"saturate\" values=\"0\" b-ftyn7ejeph></feColorMatrix>\r\n        <feComponentTransfer b-ftyn7ejeph><feFuncA type=\"gamma\" exponent=\"2.6\" amplitude=\"1.4\" b-ftyn7ejeph></feFuncA></feComponentTransfer></filter>\r\n    <rect width=\"100%\" height=\"100%\" filter=\"url(#x-cloud)\" b-ftyn7ejeph></rect></svg>\r\n";

    private const string GrainMarkup =
        "<svg class=\"x-grain\" aria-hidden=\"true\" focusable=\"false\" b-ftyn7ejeph><filter id=\"x-grain-f\" b-ftyn7ejeph><feTurbulence type=\"fractalNoise\" baseFrequency=\"0.85\" numOctaves=\"3\" b-ftyn7ejeph></feTurbulence></filter>\r\n    <rect width=\"100%\" height=\"100%\" filter=\"url(#x-grain-f)\" b-ftyn7ejeph></rect></svg>\r\n\r\n";

    [Inject] private ILogger<MainLayout> Logger { get; set; }
    [Inject] private IStringLocalizer<Common> CL { get; set; }
    [Inject] private IStringLocalizer<Resources.Layout.MainLayout> L { get; set; }
    [Inject] private AuthenticationStateProvider AuthState { get; set; }
    [Inject] private IActiveGymState GymState { get; set; }
    [Inject] private IMeProvider Me { get; set; }
    [Inject] private IStorageBackend Storage { get; set; }
    [Inject] private IPendingNavigationService PendingNav { get; set; }
    [Inject] private IBrowserViewportService Viewport { get; set; }
    [Inject] private NavigationManager Nav { get; set; }
    [Inject] private IThemeProvider Theme { get; set; }

    private bool _drawerOpen;
    private bool _isMobileViewport;
    private MeDto? _me;
    private bool _disposed;

    /// <summary>
    /// Light is used until RefreshTheme runs in OnInitialized.
    /// </summary>
    private MudTheme _currentTheme = CyvidexTheme.Light;

    /// <summary>
    /// Active org accent as inline CSS variables on the outermost shell element,
    /// so they inherit into the app bar, the drawer and the page content.
    /// </summary>
    private string _rootStyle = string.Empty;

    /// <summary>Inline style for the appbar, driven by the org accent variables.</summary>
    private string _appBarStyle = string.Empty;

    /// <summary>Brand suffix shown after the logo: " | {OrgTypeLabel}" for
    /// a resolved active org, "" otherwise.</summary>
    private string _brandOrgSuffix = string.Empty;

    // ---- Route-keyed page container ----------------------------------------
    // Keyed on the path only — NOT query or fragment. Filter/sort/tab/paging
    // changes are query-string driven and must not re-mount the page; only a
    // change of path re-mounts it.

    public Guid Id { get; } = Guid.NewGuid();

    /// <summary>
    /// The viewport service reports at most every 250 ms and only on breakpoint changes.
    /// NotifyBrowserViewportChangeAsync still guards against repeats itself.
    /// </summary>
    public MudBlazor.Services.ResizeOptions ResizeOptions { get; } = new MudBlazor.Services.ResizeOptions
    {
        ReportRate = 250,
        NotifyOnBreakpointOnly = true,
    };

    /// <summary>
    /// Tab bar is rendered ONLY on mobile viewports, on Tier.Default routes.
    /// Onboarding routes keep the focused shell (no drawer, no tabs).
    /// </summary>
    private bool _showTabBar
        => _isMobileViewport && !IsOnboarding &&
           Navigation.RouteContext.Resolve(Nav.ToBaseRelativePath(Nav.Uri)).Tier
               == Navigation.Tier.Default;

    /// <summary>
    /// The route is resolved from the current URI on every access, and a single render reads this
    /// several times.
    /// </summary>
    private bool IsOnboarding =>
        Navigation.RouteContext.Resolve(Nav.ToBaseRelativePath(Nav.Uri)).Tier
            == Navigation.Tier.Onboarding;

    /// <summary>
    /// Sequence numbers must stay the same literal at each call site across renders, because the
    /// renderer diffs frames by them. They are spread across the helper methods, so a new frame
    /// needs an unused number rather than a renumbering.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudThemeProvider>(0);
        builder.AddComponentParameter(1, "Theme", _currentTheme);
        // IsDarkMode is read on every render, while _currentTheme changes only through
        // RefreshTheme.
        builder.AddComponentParameter(2, "IsDarkMode", Theme.IsDarkMode);
        builder.CloseComponent();

        builder.OpenComponent<MudPopoverProvider>(4);
        builder.CloseComponent();
        builder.OpenComponent<MudDialogProvider>(6);
        builder.CloseComponent();
        builder.OpenComponent<MudSnackbarProvider>(8);
        builder.CloseComponent();

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "x-shell");
        builder.AddAttribute(12, "style", _rootStyle);
        builder.AddAttribute(13, "data-testid", "app-shell");
        // Scoped CSS matches only elements carrying this attribute. The markup constants embed the
        // same attribute name literally, so a change to CssScope must be repeated inside each of
        // those strings.
        builder.AddAttribute(14, CssScope);
        builder.AddMarkupContent(15, GroundMarkup);
        builder.AddMarkupContent(16, NebulaMarkup);
        builder.AddMarkupContent(17, DustMarkup);
        builder.AddMarkupContent(18, GrainMarkup);

        builder.OpenComponent<MudLayout>(19);
        builder.AddAttribute(20, "ChildContent", (RenderFragment)RenderLayout);
        builder.CloseComponent();

        builder.CloseElement();
    }

    private void RenderLayout(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudAppBar>(21);
        builder.AddComponentParameter(22, "Style", _appBarStyle);
        builder.AddComponentParameter(23, "Elevation", 1);
        builder.AddComponentParameter(24, "Dense", true);
        builder.AddAttribute(25, "ChildContent", (RenderFragment)RenderAppBarContent);
        builder.CloseComponent();

        if (!IsOnboarding)
        {
            if (_isMobileViewport)
            {
                // The mobile and desktop drawers use different sequence numbers. Crossing the
                // breakpoint therefore swaps in a new MudDrawer instance instead of changing
                // Variant on the existing one.
                builder.OpenComponent<MudDrawer>(61);
                builder.AddComponentParameter(62, "Variant", DrawerVariant.Temporary);
                builder.AddComponentParameter(63, "Elevation", 1);
                builder.AddComponentParameter(64, "Open", _drawerOpen);
                builder.AddComponentParameter(65, "OpenChanged",
                    EventCallback.Factory.Create<bool>(this, open => _drawerOpen = open));
                builder.AddAttribute(66, "ChildContent", (RenderFragment)(drawer =>
                {
                    drawer.OpenComponent<AppNav>(67);
                    drawer.CloseComponent();
                }));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<MudDrawer>(68);
                // Responsive with Breakpoint.Md matches the desktop branch, which is taken only
                // when the breakpoint is neither Xs nor Sm.
                builder.AddComponentParameter(69, "Variant", DrawerVariant.Responsive);
                builder.AddComponentParameter(70, "Breakpoint", Breakpoint.Md);
                builder.AddComponentParameter(71, "Elevation", 1);
                builder.AddComponentParameter(72, "Open", _drawerOpen);
                builder.AddComponentParameter(73, "OpenChanged",
                    EventCallback.Factory.Create<bool>(this, open => _drawerOpen = open));
                builder.AddAttribute(74, "ChildContent", (RenderFragment)(drawer =>
                {
                    drawer.OpenComponent<AppNav>(75);
                    drawer.CloseComponent();
                }));
                builder.CloseComponent();
            }
        }

        builder.OpenComponent<MudMainContent>(76);
        builder.AddComponentParameter(77, "Class", "mt-4");
        builder.AddAttribute(78, "ChildContent", (RenderFragment)RenderMainContent);
        builder.CloseComponent();

        if (_showTabBar)
        {
            builder.OpenComponent<MobileTabBar>(95);
            builder.AddComponentParameter(96, "Kind", ResolveActiveKind());
            // The "more" tab reuses ToggleDrawer. Because the tab bar appears only on mobile, that
            // toggle is never persisted.
            builder.AddComponentParameter(97, "OnMore", EventCallback.Factory.Create(this, ToggleDrawer));
            builder.CloseComponent();
        }
    }

    private void RenderAppBarContent(RenderTreeBuilder builder)
    {
        if (!IsOnboarding)
        {
            builder.OpenComponent<MudIconButton>(26);
            builder.AddComponentParameter(27, "Icon", MenuIcon);
            builder.AddComponentParameter(28, "Color", Color.Inherit);
            builder.AddComponentParameter(29, "aria-label", L["OpenMenu"]);
            builder.AddComponentParameter(30, "OnClick",
                EventCallback.Factory.Create<MouseEventArgs>(this, ToggleDrawer));
            builder.CloseComponent();
        }

        builder.OpenElement(31, "div");
        builder.AddAttribute(32, "class", "brand-center");
        builder.AddAttribute(33, CssScope);
        builder.OpenComponent<MudLink>(34);
        builder.AddComponentParameter(35, "Href", "/");
        builder.AddComponentParameter(36, "Color", Color.Inherit);
        builder.AddComponentParameter(37, "Underline", Underline.None);
        builder.AddComponentParameter(38, "Class", "d-flex align-center brand");
        builder.AddAttribute(39, "ChildContent", (RenderFragment)RenderBrand);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenComponent<Components.ContextControl>(51);
        builder.CloseComponent();

        builder.OpenComponent<MudSpacer>(53);
        builder.CloseComponent();

        builder.OpenElement(55, "div");
        builder.AddAttribute(56, "class", "d-flex align-center gap-1 appbar-actions");
        builder.AddAttribute(57, CssScope);
        builder.OpenComponent<Components.ActiveOrgUrlSync>(58);
        builder.CloseComponent();
        builder.OpenComponent<Components.ProfileMenu>(60);
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void RenderBrand(RenderTreeBuilder builder)
    {
        builder.OpenElement(40, "img");
        builder.AddAttribute(41, "src", "_content/Cyvidex.App.Shared/img/cyvidex-logo.svg");
        builder.AddAttribute(42, "alt", CL["AppTitle"].Value);
        builder.AddAttribute(43, "class", "brand-logo");
        builder.AddAttribute(44, CssScope);
        builder.CloseElement();

        var suffix = _brandOrgSuffix;
        if (!string.IsNullOrEmpty(suffix))
        {
            builder.OpenComponent<MudText>(45);
            builder.AddComponentParameter(46, "Typo", Typo.h6);
            builder.AddComponentParameter(47, "Class", "brand-text brand-org d-none d-sm-block ms-2");
            // The suffix is captured in a local so the fragment renders the value read during this
            // render.
            builder.AddAttribute(48, "ChildContent", (RenderFragment)(text => text.AddContent(49, suffix)));
            builder.CloseComponent();
        }
    }

    private void RenderMainContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(79, "div");
        // When there is no tab bar, string + null adds nothing, so the class is "x-content " with
        // a trailing space.
        builder.AddAttribute(80, "class", "x-content " + (_showTabBar ? "has-tabbar" : null));
        builder.AddAttribute(81, "data-testid", "page-container");
        builder.AddAttribute(82, CssScope);
        builder.OpenComponent<Components.SentryErrorBoundary>(83);
        builder.AddComponentParameter(84, "Scope", Components.ErrorBoundaryScope.Page);
        builder.AddAttribute(85, "ChildContent", (RenderFragment)RenderPage);
        // Keyed by the current path while rendering, so the render the router makes on navigation already
        // builds the new page under its new key (and a page is not built twice).
        builder.SetKey(RouteKey(Nav.Uri));
        // The key is set while the error boundary opened at 83 is still open, so it keys that
        // frame. A new key disposes and rebuilds the boundary together with the page under it.
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenComponent<Footer>(94);
        builder.CloseComponent();
    }

    private void RenderPage(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Components.Privacy.AccountDeletionBanner>(86);
        builder.CloseComponent();
        builder.OpenComponent<Components.VersionUpdateBanner>(88);
        builder.CloseComponent();
        builder.OpenComponent<Components.Onboarding.OnboardingGate>(90);
        builder.CloseComponent();
        builder.AddContent(92, Body);
    }

    protected override void OnInitialized()
    {
        RefreshTheme();
        RefreshOrgChrome();
        Theme.Changed += OnThemeChanged;
        Nav.LocationChanged += OnLocationChanged;
        GymState.Changed += OnActiveGymChanged;
        // A Login/SignOut changes the session without any navigation; reload
        // the memberships on auth change so the org chrome follows it.
        AuthState.AuthenticationStateChanged += OnAuthenticationStateChanged;
        PendingNav.NavigationRequested += OnPendingNavigation;

        // Drain a navigation requested before the layout subscribed.
        var pending = PendingNav.TakePending();
        if (!string.IsNullOrEmpty(pending))
        {
            // forceLoad makes this a full page load rather than a router navigation. The returned
            // task is discarded, so a failure here is not observed.
            _ = InvokeAsync(() => Nav.NavigateTo(pending, forceLoad: true));
        }
    }

    protected override async Task OnInitializedAsync()
    {
        // Hydrate + accent from the authenticated user's org memberships.
        // Best-effort: a failed fetch leaves the zero brand.
        await LoadMeAndRefreshAsync().ConfigureAwait(false);
    }

    /// <summary>Hard navigation requested through the pending-navigation service.</summary>
    private void OnPendingNavigation(string relativeUrl) =>
        InvokeAsync(() => Nav.NavigateTo(relativeUrl, forceLoad: true)).ObserveRenderTask(Logger,
            "MainLayout.OnPendingNavigation");

    private async Task LoadMeAndRefreshAsync(bool refresh = false)
    {
        try
        {
            // If the fetch fails, _me keeps its previous value and the chrome below is still
            // recomputed from it. No re-render is requested here, so callers that need one must
            // call StateHasChanged themselves.
            _me = await (refresh ? Me.RefreshAsync() : Me.GetMeAsync()).ConfigureAwait(false);
        }
        catch
        {
            // anonymous user or transient backend failure — zero brand stays.
        }
        RefreshOrgChrome();
    }

    /// <summary>Org kind of the active location among the current user's
    /// memberships, else null (zero/global org).</summary>
    private Domain.Enums.OrganizationKind? ResolveActiveKind()
    {
        var activeId = GymState.ActiveGymId;
        if (activeId.HasValue && _me is not null)
        {
            // FirstOrDefault takes the first location whose Id matches. If nothing matches, the
            // method returns null, which gives the zero brand.
            var loc = _me.Locations.FirstOrDefault(l => l.Id == activeId.Value);
            if (loc is not null) return loc.Kind;
        }
        return null;
    }

    /// <summary>(Re)apply org accent + brand suffix from the active org.</summary>
    private void RefreshOrgChrome()
    {
        var kind = ResolveActiveKind();

        // Accent colours for the active org kind (zero brand when none).
        var colors = OrgKindTheme.Resolve(kind, Theme.IsDarkMode);

        // Every value depends on kind and dark mode, so this has to be rebuilt whenever either
        // changes. The result looks like "--org: A; --org-ink: B; --org-viz: C;
        // --brand-logo-filter: D;".
        _rootStyle =
            $"--org: {colors.Background}; " +
            $"--org-ink: {colors.Foreground}; " +
            $"--org-viz: {colors.Accent}; " +
            $"--brand-logo-filter: {OrgKindTheme.LogoFilter(colors)};";
        // This reads the variables set on the shell element above, so the app bar needs no per-org
        // values of its own.
        _appBarStyle =
            $"background-color: var(--org); color: var(--org-ink);";

        // For example, an active gym location gives " | " followed by L["OrgKindGym"]. With no
        // resolvable kind the suffix is "", and RenderBrand then omits the text.
        _brandOrgSuffix = kind is { } k ? $" | {L[OrgKindKey(k)]}" : string.Empty;
    }

    /// <summary>
    /// Any kind not listed, including values added later to the enum, falls back to the gym label
    /// key.
    /// </summary>
    private static string OrgKindKey(Domain.Enums.OrganizationKind kind) => kind switch
    {
        // Api.OrganizationKind → Domain: 0 gym, 1 practice, 2 club, 3 personal-trainer
        Domain.Enums.OrganizationKind.Gym => "OrgKindGym",
        Domain.Enums.OrganizationKind.PersonalTrainer => "OrgKindPersonalTrainer",
        Domain.Enums.OrganizationKind.Practice => "OrgKindPractice",
        Domain.Enums.OrganizationKind.Club => "OrgKindClub",
        Domain.Enums.OrganizationKind.Spa => "OrgKindSpa",
        Domain.Enums.OrganizationKind.HairSalon => "OrgKindHairSalon",
        Domain.Enums.OrganizationKind.BeautySalon => "OrgKindBeautySalon",
        _ => "OrgKindGym",
    };

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Theme setup, drawer hydration and the viewport subscription must run only once per
        // layout instance.
        if (!firstRender)
        {
            return;
        }

        // JS interop is only available after the first render, so the theme
        // is initialized here rather than in OnInitializedAsync.
        try
        {
            await Theme.InitializeAsync();
        }
        catch
        {
            // Best-effort; the theme keeps its default this session.
        }

        // Restore the persisted drawer state, then subscribe to viewport
        // changes; the subscription fires immediately with the current size.
        await HydrateDrawerStateAsync();
        // The drawer state is hydrated first because fireImmediately calls
        // NotifyBrowserViewportChangeAsync straight away. On a mobile breakpoint that call forces
        // the drawer closed, which overrides any stored desktop preference.
        await Viewport.SubscribeAsync(this, fireImmediately: true);
    }

    private async Task HydrateDrawerStateAsync()
    {
        try
        {
            var stored = await Storage.GetAsync(DrawerStorageKey);
            // Accept only the exact values ToggleDrawer() writes, case-sensitively;
            // anything else is treated as "no stored preference" and the
            // default holds.
            var hasStoredPreference =
                string.Equals(stored, "true", StringComparison.Ordinal) ||
                string.Equals(stored, "false", StringComparison.Ordinal);

            if (hasStoredPreference)
            {
                // Rendering after OnAfterRenderAsync is not automatic, so the restored state needs
                // an explicit render.
                _drawerOpen = string.Equals(stored, "true", StringComparison.Ordinal);
                StateHasChanged();
            }
        }
        catch
        {
            // Best-effort; defaults hold when storage is unavailable.
        }
    }

    public Task NotifyBrowserViewportChangeAsync(BrowserViewportEventArgs args)
    {
        // Xs and Sm count as mobile, Md and above as desktop. _isMobileViewport starts false, so a
        // first report at a desktop breakpoint returns early without a render.
        var isMobile = args.Breakpoint is Breakpoint.Xs or Breakpoint.Sm;
        if (isMobile == _isMobileViewport)
        {
            return Task.CompletedTask; // no breakpoint change — don't flood re-renders on resize
        }

        _isMobileViewport = isMobile;
        if (isMobile)
        {
            // Entering mobile: default-closed overlay drawer.
            _drawerOpen = false;
        }

        // The viewport callback can arrive outside the renderer's context, so the re-render is
        // marshalled through InvokeAsync.
        return InvokeAsync(StateHasChanged);
    }

    private async Task ToggleDrawer()
    {
        _drawerOpen = !_drawerOpen;
        // Toggles on mobile are not persisted, so the stored value only ever reflects the desktop
        // drawer.
        if (!_isMobileViewport)
        {
            try
            {
                await Storage.SetAsync(DrawerStorageKey, _drawerOpen ? "true" : "false");
            }
            catch
            {
                // Best-effort persistence; the in-memory state still toggles.
            }
        }
    }

    private void OnThemeChanged() =>
        InvokeAsync(() =>
        {
            RefreshTheme();
            RefreshOrgChrome(); // dark/light flips the accent
            StateHasChanged();
        }).ObserveRenderTask(Logger, "MainLayout.OnThemeChanged");

    private void OnActiveGymChanged()
    {
        if (_disposed) return;
        InvokeAsync(() =>
        {
            // This check runs again inside the queued callback because disposal can happen between
            // queuing and running.
            if (_disposed) return;
            RefreshOrgChrome();
            StateHasChanged();
        }).ObserveRenderTask(Logger, "MainLayout.OnActiveGymChanged");
    }

    private void OnAuthenticationStateChanged(Task<AuthenticationState> stateTask)
    {
        if (_disposed) return;
        // Authenticated → LoadMeAndRefreshAsync() reloads the memberships;
        // anonymous → zero brand. The _disposed checks are a best-effort
        // early-out only; a disposal mid-flight is swallowed below.
        InvokeAsync(async () =>
        {
            if (_disposed) return;
            try
            {
                // ConfigureAwait(true) keeps the continuation on the renderer's context for the
                // StateHasChanged that follows.
                await LoadMeAndRefreshAsync(refresh: true).ConfigureAwait(true);
                if (_disposed) return;
                StateHasChanged();
            }
            catch (ObjectDisposedException)
            {
                // Disposed mid-flight.
            }
        }).ObserveRenderTask(Logger, "MainLayout.OnAuthenticationStateChanged");
    }

    private void OnLocationChanged(object? sender, LocationChangedEventArgs e)
    {
        // Auto-close the mobile overlay drawer when navigating via tabs/links.
        if (_isMobileViewport && _drawerOpen)
        {
            // Only the mobile overlay drawer closes on navigation. The desktop drawer keeps its
            // state.
            _drawerOpen = false;
        }

        // Re-key the page container when the path changes.
        InvokeAsync(StateHasChanged).ObserveRenderTask(Logger, "MainLayout.OnLocationChanged");
    }

    // Path only: no query (filters/sort/tabs/pages), no fragment. Absolute URI
    // → "scheme://host/path".
    private static string RouteKey(string uri) => new Uri(uri).GetLeftPart(UriPartial.Path);

    private void RefreshTheme()
    {
        _currentTheme = Theme.IsDarkMode ? CyvidexTheme.Dark : CyvidexTheme.Light;
    }

    public async ValueTask DisposeAsync()
    {
        // The flag is set before unsubscribing, so any handler already queued through InvokeAsync
        // sees it and returns early.
        _disposed = true;
        Theme.Changed -= OnThemeChanged;
        // Unsubscribe so late events can't render a disposed layout.
        Nav.LocationChanged -= OnLocationChanged;
        PendingNav.NavigationRequested -= OnPendingNavigation;
        GymState.Changed -= OnActiveGymChanged;
        AuthState.AuthenticationStateChanged -= OnAuthenticationStateChanged;
        // The viewport unsubscribe runs last, after all event handlers are detached.
        await Viewport.UnsubscribeAsync(this);
    }
}
