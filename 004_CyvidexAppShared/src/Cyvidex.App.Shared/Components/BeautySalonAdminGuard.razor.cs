/*
 * Shows its child content only to a user who has the platform-admin or beauty-salon-admin role and
 * whose active location is a beauty salon. On init it loads the current user, and if there is no
 * user or no such role it warns and navigates home. Evaluate then checks the active gym id against
 * the user's locations. A matching salon authorizes. No salon at all sets the no-org flag. Any
 * other mismatch keeps loading and starts a five-second one-shot timer that sets the no-org flag
 * if nothing resolves it first.
 */
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components;

public partial class BeautySalonAdminGuard : IDisposable
{
    private const OrganizationKind GuardedKind = OrganizationKind.BeautySalon;

    private MeDto?     _me;
    private bool       _loading = true;
    private bool       _authorized;
    private bool       _noOrgOfKind;
    private ITimer?    _transientTimeoutTimer;
    private bool       _disposed;
    private static readonly TimeSpan TransientMismatchTimeout = TimeSpan.FromSeconds(5);

    [Parameter] public RenderFragment? ChildContent { get; set; }

    [Inject] private ILogger<BeautySalonAdminGuard>   Logger { get; set; } = default!;
    [Inject] private IStringLocalizer<Resources.Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<Resources.Components.BeautySalonAdminGuard> L { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private NavigationManager Nav { get; set; } = default!;
    [Inject] private TimeProvider Clock { get; set; } = default!;
    [Inject] private IActiveGymState GymState { get; set; } = default!;
    [Inject] private IMeProvider Me { get; set; } = default!;

    protected override void OnInitialized()
    {
        // Dispose removes this handler. Changes that arrive before _me is set only re-render,
        // because Evaluate returns early while _me is null.
        GymState.Changed += OnActiveGymChanged;
    }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            var me = await Me.GetMeAsync(CancellationToken.None);
            if (me is null)
            {
                Snackbar.Add(CL["SignInRequired"], Severity.Warning);
                Nav.NavigateTo("/", forceLoad: false);
                return;
            }

            const UserRole adminRoles = UserRole.PlatformAdmin | UserRole.BeautySalonAdmin;
            // Either flag is enough. The result is zero only when the user holds neither role.
            if ((me.User.Roles & adminRoles) == 0)
            {
                Snackbar.Add(L["BeautySalonAccessOnly"], Severity.Warning);
                Nav.NavigateTo("/", forceLoad: false);
                return;
            }

            _me = me;
            Evaluate();
        }
        finally
        {
            // When _me was never set (redirect or exception), loading is cleared here. Otherwise
            // Evaluate has already set _loading, and it may deliberately leave it true during a
            // pending mismatch.
            if (_me is null)
            {
                _loading = false;
            }
        }
    }

    private void Evaluate()
    {
        if (_me is null) return;

        var matchingOrgExists = _me.Locations.Any(l => l.Id == GymState.ActiveGymId);
        // First is safe here because Any just confirmed a location with the active id exists.
        if (matchingOrgExists && _me.Locations.First(l => l.Id == GymState.ActiveGymId).Kind == GuardedKind)
        {
            CancelTransientTimeout();
            _authorized   = true;
            _noOrgOfKind  = false;
            _loading      = false;
            return;
        }

        var hasAnyOfKind = _me.Locations.Any(l => l.Kind == GuardedKind);
        if (!hasAnyOfKind)
        {
            CancelTransientTimeout();
            _authorized   = false;
            _noOrgOfKind  = true;
            _loading      = false;
            return;
        }

        // The user owns a salon, but the active location is not one. Loading stays true until a
        // gym change re-evaluates or the timeout fires.
        _authorized  = false;
        _noOrgOfKind = false;
        _loading     = true;
        StartTransientTimeoutIfNotRunning();
    }

    private void StartTransientTimeoutIfNotRunning()
    {
        // Only one timer runs at a time, so repeated mismatches do not restart the five-second
        // window.
        if (_transientTimeoutTimer is not null) return;
        _transientTimeoutTimer = Clock.CreateTimer(
            OnTransientTimeoutElapsed, null, TransientMismatchTimeout, Timeout.InfiniteTimeSpan);
    }

    private void CancelTransientTimeout()
    {
        _transientTimeoutTimer?.Dispose();
        _transientTimeoutTimer = null;
    }

    private void OnTransientTimeoutElapsed(object? state)
    {
        // The timer callback may run off the renderer's thread. _disposed is checked again inside
        // because Dispose can run before the dispatched work does.
        if (_disposed) return;
        InvokeAsync(() =>
        {
            if (_disposed) return;
            // A gym change may already have settled the state during the wait.
            if (_authorized || _noOrgOfKind) return;
            CancelTransientTimeout();
            _noOrgOfKind = true;
            _loading     = false;
            StateHasChanged();
        }).ObserveRenderTask(Logger, "BeautySalonAdminGuard.OnTransientTimeoutElapsed");
    }

    private void OnActiveGymChanged()
    {
        if (_disposed) return;
        InvokeAsync(() =>
        {
            if (_disposed) return;
            Evaluate();
            StateHasChanged();
        }).ObserveRenderTask(Logger, "BeautySalonAdminGuard.OnActiveGymChanged");
    }

    public void Dispose()
    {
        _disposed = true;
        GymState.Changed -= OnActiveGymChanged;
        CancelTransientTimeout();
    }
}
