/*
 * Shows its child content only to club-admin users whose active location is a club. On
 * initialization it loads the current user. A missing user, or one without the ClubAdmin role,
 * gets a warning snackbar and is sent to the root page. Otherwise Evaluate chooses among three
 * outcomes: authorized, no club at all, or a mismatch where the user has clubs but the active
 * location is not one. A mismatch is treated as transient: the spinner stays up and a one-shot
 * 5-second timer starts, and if no active-gym change settles it by then, the no-club view is
 * shown.
 */
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.Domain.Enums;
using Cyvidex.App.Shared.Navigation;
using Cyvidex.App.Shared.Resources.Components;
using Cyvidex.App.Shared.Services;
using Cyvidex.App.Shared.Resources;
using Cyvidex.Shared.Dtos;
using Microsoft.AspNetCore.Components.Rendering;

namespace Cyvidex.App.Shared.Components;

public class ClubGuard : ComponentBase, IDisposable
{
    private const OrganizationKind GuardedKind = OrganizationKind.Club;
    /// <summary>
    /// The timer is one-shot: it fires once after this delay and does not repeat.
    /// </summary>
    private static readonly TimeSpan TransientMismatchTimeout = TimeSpan.FromSeconds(5);

    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    [Inject]
    private ILogger<ClubGuard> Logger { get; set; } = default!;

    [Inject]
    private IStringLocalizer<Cyvidex.App.Shared.Resources.Common> CL { get; set; } = default!;

    [Inject]
    private IStringLocalizer<Cyvidex.App.Shared.Resources.Components.ClubGuard> L { get; set; } = default!;

    [Inject]
    private ISnackbar Snackbar { get; set; } = default!;

    [Inject]
    private NavigationManager Nav { get; set; } = default!;

    [Inject]
    private TimeProvider Clock { get; set; } = default!;

    [Inject]
    private IActiveGymState GymState { get; set; } = default!;

    [Inject]
    private IMeProvider Me { get; set; } = default!;

    [Inject]
    private ICyvidexApiClient Api { get; set; } = default!;

    private MeDto? _me;
    /// <summary>
    /// Starts true so the spinner shows until the first evaluation or a redirect clears it.
    /// </summary>
    private bool _loading = true;
    private bool _authorized;
    private bool _noOrgOfKind;
    private ITimer? _transientTimeoutTimer;
    private bool _disposed;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // Precedence is loading, then no club, then authorized. When none holds, for example after
        // a redirect, nothing is rendered.
        if (_loading)
        {
            __builder.OpenComponent<MudProgressCircular>(0);
            __builder.AddComponentParameter(1, "Indeterminate", true);
            __builder.AddComponentParameter(2, "Color", Color.Primary);
            __builder.AddComponentParameter(3, "Class", "d-block mx-auto my-8");
            __builder.CloseComponent();
        }
        else if (_noOrgOfKind)
        {
            __builder.OpenComponent<NoOrgOfKind>(4);
            __builder.CloseComponent();
        }
        else if (_authorized)
        {
            __builder.AddContent(5, ChildContent);
        }
    }

    protected override void OnInitialized()
    {
        // The subscription happens before the user is loaded. An early change event is harmless
        // because Evaluate returns while _me is still null.
        GymState.Changed += OnActiveGymChanged;
    }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            var me = await Me.GetMeAsync();
            if (me is null)
            {
                Snackbar.Add(CL["SignInRequired"], Severity.Warning);
                Nav.NavigateTo("/");
                return;
            }

            var clubRoles = UserRole.ClubAdmin;
            // Roles is a flag set, so any overlap with the ClubAdmin bit grants entry.
            if ((me.User.Roles & clubRoles) == 0)
            {
                Snackbar.Add(L["ClubAccessOnly"], Severity.Warning);
                Nav.NavigateTo("/");
                return;
            }

            _me = me;
            Evaluate();
        }
        finally
        {
            // Clears the spinner when the user never loaded, whether because of a redirect or
            // because GetMeAsync threw. When the user did load, Evaluate owns _loading, so a
            // mismatch keeps the spinner.
            if (_me is null)
                _loading = false;
        }
    }

    private void Evaluate()
    {
        if (_me is null)
            return;

        // If ActiveGymId matches no location, active is null and the code falls through to the
        // club-count check.
        var active = _me.Locations.FirstOrDefault(l => l.Id == GymState.ActiveGymId);
        if (active?.Kind == GuardedKind)
        {
            CancelTransientTimeout();
            _authorized = true;
            _noOrgOfKind = false;
            _loading = false;
            return;
        }

        if (_me.Locations.Count(l => l.Kind == GuardedKind) == 0)
        {
            CancelTransientTimeout();
            _authorized = false;
            _noOrgOfKind = true;
            _loading = false;
            return;
        }

        // Mismatch: the user has at least one club, but the active location is not one, or it was
        // not found.
        _authorized = false;
        _noOrgOfKind = false;
        _loading = true;
        StartTransientTimeoutIfNotRunning();
    }

    private void StartTransientTimeoutIfNotRunning()
    {
        // The timer is not restarted if it is already running, so repeated mismatches do not push
        // back the 5-second deadline.
        if (_transientTimeoutTimer is null)
            _transientTimeoutTimer = Clock.CreateTimer(OnTransientTimeoutElapsed, null, TransientMismatchTimeout, Timeout.InfiniteTimeSpan);
    }

    private void CancelTransientTimeout()
    {
        _transientTimeoutTimer?.Dispose();
        _transientTimeoutTimer = null;
    }

    /// <summary>
    /// The callback runs on a timer thread. That is why it re-enters the component through
    /// InvokeAsync and checks _disposed both before and inside the queued work.
    /// </summary>
    private void OnTransientTimeoutElapsed(object? state)
    {
        if (_disposed) return;
        RenderTaskObservationExtensions.ObserveRenderTask(InvokeAsync(() =>
        {
            if (_disposed) return;
            // If an active-gym change already settled the state, the timeout does nothing.
            if (_authorized || _noOrgOfKind) return;
            CancelTransientTimeout();
            _noOrgOfKind = true;
            _loading = false;
            StateHasChanged();
        }), Logger, "ClubGuard.OnTransientTimeoutElapsed");
    }

    private void OnActiveGymChanged()
    {
        if (_disposed) return;
        RenderTaskObservationExtensions.ObserveRenderTask(InvokeAsync(() =>
        {
            if (_disposed) return;
            Evaluate();
            StateHasChanged();
        }), Logger, "ClubGuard.OnActiveGymChanged");
    }

    public void Dispose()
    {
        // The flag is set first so callbacks already queued on the renderer see it and return.
        _disposed = true;
        GymState.Changed -= OnActiveGymChanged;
        CancelTransientTimeout();
    }
}
