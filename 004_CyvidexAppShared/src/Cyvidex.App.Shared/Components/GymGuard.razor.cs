using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components;

public partial class GymGuard : ComponentBase, IDisposable
{
    // The organization kind this guard gates by.
    private const OrganizationKind GuardedKind = OrganizationKind.Gym;

    // How long Evaluate() waits for a mixed-kind Locations list to
    // resolve into an authorized match before falling back to the
    // NoOrgOfKind panel.
    private static readonly TimeSpan TransientMismatchTimeout = TimeSpan.FromSeconds(5);

    // Explicit loading flag rather than relying on `_me is null`.
    private bool _loading = true;
    [Inject] private ILogger<GymGuard> Logger { get; set; } = default!;
    [Inject] private IStringLocalizer<Resources.Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<Resources.Components.GymGuard> L { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private NavigationManager Nav { get; set; } = default!;
    [Inject] private TimeProvider Clock { get; set; } = default!;
    [Inject] private IActiveGymState GymState { get; set; } = default!;
    [Inject] private IMeProvider Me { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    // Nullable on purpose: nested content is optional.
    [Parameter] public RenderFragment? ChildContent { get; set; }

    // Authorization state. `_me` is the loaded GetMeAsync result (null
    // until it resolved for an admin). `_authorized` flips true once the
    // active location has `Kind == Gym`; `_noOrgOfKind` flips true if no
    // location in the user's catalog has the guarded kind.
    private MeDto? _me;
    private bool _authorized;
    private bool _noOrgOfKind;

    // Deferred NoOrgOfKind window: non-null while Evaluate() is waiting
    // for a mixed-kind catalog to resolve into an authorized match.
    // Disposed on every state-resolution path so a stale timer never
    // promotes a panel state after the real state already arrived.
    private ITimer? _transientTimeoutTimer;

    // Set first thing in Dispose(); timer and GymState.Changed callbacks
    // check it and do nothing once the component is torn down.
    private bool _disposed;

    /// <summary>
    /// Subscribed before GetMeAsync is awaited; changes arriving during that wait reach Evaluate,
    /// which returns early until _me is set.
    /// </summary>
    protected override void OnInitialized() =>
        GymState.Changed += OnActiveGymChanged;

    protected override async Task OnInitializedAsync()
    {
        try
        {
            var me = await Me.GetMeAsync();
            if (me is null)
            {
                Snackbar.Add(CL["SignInRequired"], Severity.Warning);
                Nav.NavigateTo("/", forceLoad: false);
                return;
            }

            // The user needs at least one of these roles; any other role set is redirected home.
            const UserRole AdminMask = UserRole.PlatformAdmin | UserRole.GymManager;
            if ((me.User.Roles & AdminMask) == 0)
            {
                Snackbar.Add(L["AdminAccessOnly"], Severity.Warning);
                Nav.NavigateTo("/", forceLoad: false);
                return;
            }

            // _me is set only for admins; Evaluate and the finally block rely on null meaning not
            // admitted.
            _me = me;

            Evaluate();
        }
        finally
        {
            // When _me did not resolve, leave Loading; Evaluate() owns the
            // loading state otherwise.
            if (_me is null)
            {
                _loading = false;
            }
        }
    }

    private void Evaluate()
    {
        if (_me is null)
        {
            return;
        }

        // An ActiveGymId missing from Locations gives null here and falls through to the kind
        // count, so it never authorizes.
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
            // Confirmed no-match: no location in the user's catalog has the
            // guarded kind.
            CancelTransientTimeout();
            _authorized = false;
            _noOrgOfKind = true;
            _loading = false;
            return;
        }

        // Locations of the guarded kind exist but the active one isn't one of
        // them. Keep loading; the timer promotes _noOrgOfKind if no match
        // arrives in time.
        _authorized = false;
        _noOrgOfKind = false;
        _loading = true;
        StartTransientTimeoutIfNotRunning();
    }

    private void StartTransientTimeoutIfNotRunning()
    {
        // Only one timer runs at a time, so repeated mismatching re-evaluations do not restart the
        // window: the 5 second deadline counts from the first mismatch.
        if (_transientTimeoutTimer is null)
        {
            // The infinite period makes the timer fire once, after TransientMismatchTimeout.
            _transientTimeoutTimer = Clock.CreateTimer(
                OnTransientTimeoutElapsed,
                state: null,
                TransientMismatchTimeout,
                Timeout.InfiniteTimeSpan);
        }
    }

    private void CancelTransientTimeout()
    {
        _transientTimeoutTimer?.Dispose();
        _transientTimeoutTimer = null;
    }

    // Timer thread marshals to the render thread via
    // RenderTaskObservationExtensions.ObserveRenderTask.
    // The InvokeAsync body re-checks _disposed as its first statement.
    private void OnTransientTimeoutElapsed(object? state)
    {
        if (_disposed)
        {
            return;
        }

        InvokeAsync(
            () =>
            {
                // Dispose can run between queuing this work and running it, so the earlier check
                // alone is not enough.
                if (_disposed)
                {
                    return;
                }
                // Disposing the timer does not stop a callback already queued, so Evaluate may
                // have reached a final state before this body runs.
                if (_authorized || _noOrgOfKind)
                {
                    // Nothing to promote: a re-evaluation already resolved
                    // into a terminal state.
                    return;
                }
                // Clearing the reference lets a later mismatch start a new window instead of
                // finding a spent timer.
                CancelTransientTimeout();
                _noOrgOfKind = true;
                _loading = false;
                StateHasChanged();
            })
            .ObserveRenderTask(
                Logger,
                $"{nameof(GymGuard)}.{nameof(OnTransientTimeoutElapsed)}");
    }

    // Re-runs the authorization gate against the new ActiveGymId.
    private void OnActiveGymChanged()
    {
        if (_disposed)
        {
            return;
        }

        InvokeAsync(
            () =>
            {
                if (_disposed)
                {
                    return;
                }
                Evaluate();
                // The change comes from outside the render cycle, so a render must be requested
                // explicitly.
                StateHasChanged();
            })
            .ObserveRenderTask(
                Logger,
                $"{nameof(GymGuard)}.{nameof(OnActiveGymChanged)}");
    }

    public void Dispose()
    {
        // Mark disposed first so any in-flight callback sees the flag
        // before mutating render-thread state.
        _disposed = true;
        GymState.Changed -= OnActiveGymChanged;
        CancelTransientTimeout();
    }
}
