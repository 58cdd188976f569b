using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.Extensions.Logging;
using Cyvidex.App.Shared.Components.Navigation;
using Cyvidex.App.Shared.Layout.Nav;
using Cyvidex.App.Shared.Navigation;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Layout;

public partial class AppNav : ComponentBase, IDisposable
{
    [Inject] private ILogger<AppNav> Logger { get; set; } = null!;
    [Inject] private IFormFactor FormFactor { get; set; } = null!;
    [Inject] private IExperienceModeState ExperienceMode { get; set; } = null!;
    [Inject] private IActiveGymState GymState { get; set; } = null!;
    [Inject] private IMeProvider Me { get; set; } = null!;
    [Inject] private NavigationManager Nav { get; set; } = null!;

    private MeDto? _me;
    private bool _isWebHost;

    /// <summary>
    /// Recomputed on every read from the current URI, so it always follows the latest navigation.
    /// </summary>
    private Tier CurrentTier => RouteContext.Resolve(Nav.ToBaseRelativePath(Nav.Uri)).Tier;

    // Kind of the org the user is acting in right now, taken from the active gym in
    // /me's location list. Falls back to the experience mode when /me is still loading
    // or the active gym is not in the list.
    private OrganizationKind ActiveKind
    {
        get
        {
            var activeId = GymState.ActiveGymId;
            // No active gym or /me not loaded skips the lookup and uses the experience mode.
            if (activeId is { } id && _me is not null)
            {
                var org = _me.Locations.FirstOrDefault(l => l.Id == id);
                if (org is not null) return org.Kind;
            }
            return ExperienceMode.CurrentMode;
        }
    }

    // The active org handed to NavModeSwitch, looked up in /me's location list.
    // Null when no gym is active, when /me is still loading, or when the active-gym
    // id refers to an org we don't have in our list.
    private OrgLocationDto? _activeOrg
    {
        get
        {
            if (GymState.ActiveGymId is not { } id) return null;
            return _me?.Locations.FirstOrDefault(l => l.Id == id);
        }
    }

    protected override void OnInitialized()
    {
        // Each subscription here must be removed in Dispose, or the source keeps calling into this
        // component after it is gone.
        Nav.LocationChanged += OnLocationChanged;
        GymState.Changed += OnGymChanged;
        ExperienceMode.Changed += OnExperienceModeChanged;
        // Exact ordinal match: any other value, including "web", means not the web host.
        _isWebHost = string.Equals(FormFactor.GetFormFactor(), "Web", StringComparison.Ordinal);
    }

    protected override async Task OnInitializedAsync()
    {
        // Both calls are best-effort: on failure the nav keeps the fallback mode and
        // renders without /me data.
        try { await ExperienceMode.InitializeAsync().ConfigureAwait(false); } catch { }

        // On failure _me stays null, so ActiveKind falls back and _activeOrg returns null.
        try { _me = await Me.GetMeAsync().ConfigureAwait(false); } catch { }
    }

    /// <summary>
    /// InvokeAsync moves the re-render onto the renderer's context, because the event may be raised
    /// from another thread.
    /// </summary>
    private void OnLocationChanged(object? sender, LocationChangedEventArgs e)
        => InvokeAsync(StateHasChanged).ObserveRenderTask(Logger, $"{nameof(AppNav)}.{nameof(OnLocationChanged)}");

    private void OnGymChanged()
        => InvokeAsync(StateHasChanged).ObserveRenderTask(Logger, $"{nameof(AppNav)}.{nameof(OnGymChanged)}");

    private void OnExperienceModeChanged()
        => InvokeAsync(StateHasChanged).ObserveRenderTask(Logger, $"{nameof(AppNav)}.{nameof(OnExperienceModeChanged)}");

    public void Dispose()
    {
        Nav.LocationChanged -= OnLocationChanged;
        GymState.Changed -= OnGymChanged;
        ExperienceMode.Changed -= OnExperienceModeChanged;
    }
}
