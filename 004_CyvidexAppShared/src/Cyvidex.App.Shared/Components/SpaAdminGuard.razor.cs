/*
 * Gates child content behind a role check and a check on the active location's kind, rendering a
 * spinner, a no-location panel or the content. On init it loads the current user profile. A
 * missing profile, or one without the PlatformAdmin or SpaAdmin flags, gets a snackbar warning and
 * navigation home. Otherwise Evaluate matches the active gym id against the profile's locations
 * and sets the render flags. Gym-change events and a one-shot timer re-run or settle that decision
 * on the renderer's context, and Dispose unsubscribes and stops the timer.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components;

/// <summary>
/// Wraps content that requires a super or platform admin whose ACTIVE gym is a
/// Squash facility.
///
/// Checks two things against the current user's profile:
///   1. User has the SuperAdmin or PlatformAdmin global role.
///   2. The active gym is Squash.
///
/// Transient mismatch guard: if the profile briefly reports a null / non-Squash
/// active gym right after login or a hard reload, keep the loading spinner up for
/// <see cref="TransientMismatchTimeout"/> instead of flashing the "no Squash
/// gym" panel, re-evaluating whenever the active gym changes.
/// </summary>
public class SpaAdminGuard : ComponentBase, IDisposable
{
    private const OrganizationKind GuardedKind = OrganizationKind.Spa;

    [Parameter] public RenderFragment? ChildContent { get; set; }

    [Inject] private ILogger<SpaAdminGuard> Logger { get; set; } = default!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Components.SpaAdminGuard> L { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private NavigationManager Nav { get; set; } = default!;
    [Inject] private TimeProvider Clock { get; set; } = default!;
    [Inject] private IActiveGymState GymState { get; set; } = default!;
    [Inject] private IMeProvider Me { get; set; } = default!;

    private MeDto? _me;
    /// <summary>
    /// Starts true so the first render, made before the profile await finishes, shows the spinner.
    /// </summary>
    private bool _loading = true;
    private bool _authorized;
    private bool _noOrgOfKind;

    private static readonly TimeSpan TransientMismatchTimeout = TimeSpan.FromSeconds(5);
    private ITimer? _transientTimeoutTimer;
    private bool _disposed;

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // Flags are checked in priority order. If none is set, as after a redirect, nothing
        // renders.
        if (_loading)
        {
            __builder.OpenComponent<MudProgressCircular>(0);
            __builder.AddComponentParameter(1, "Indeterminate", true);
            __builder.AddComponentParameter(2, "Color", Color.Primary);
            __builder.AddComponentParameter(3, "Class", "d-block mx-auto my-8");
            __builder.CloseComponent();
            return;
        }

        if (_noOrgOfKind)
        {
            __builder.OpenComponent<NoOrgOfKind>(4);
            __builder.CloseComponent();
            return;
        }

        if (_authorized)
        {
            __builder.AddContent(5, ChildContent);
            return;
        }
    }

    /// <summary>
    /// Subscribing before the profile await catches gym changes made meanwhile; Evaluate ignores
    /// them until _me is set.
    /// </summary>
    protected override void OnInitialized()
        => GymState.Changed += OnActiveGymChanged;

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

            // Roles is a flag set, so either flag is enough: Roles = SpaAdmin gives SpaAdmin &
            // breakGlass = SpaAdmin, which is not None.
            const UserRole breakGlass = UserRole.PlatformAdmin | UserRole.SpaAdmin;
            if ((me.User.Roles & breakGlass) == UserRole.None)
            {
                Snackbar.Add(L["SpaAccessOnly"], Severity.Warning);
                Nav.NavigateTo("/", forceLoad: false);
                return;
            }

            _me = me;
            Evaluate();
        }
        finally
        {
            // Clears loading only when no profile was accepted (redirect or exception); otherwise
            // Evaluate owns _loading and may keep it true while the timer runs.
            if (_me is null) _loading = false;
        }
    }

    private void Evaluate()
    {
        if (_me is null) return;

        // A null or unmatched ActiveGymId gives a null location, whose Kind never equals
        // GuardedKind.
        var activeLocation = _me.Locations.FirstOrDefault(l => l.Id == GymState.ActiveGymId);

        if (activeLocation?.Kind == GuardedKind)
        {
            CancelTransientTimeout();
            _authorized = true;
            _noOrgOfKind = false;
            _loading = false;
            return;
        }

        var hasAnyOfKind = _me.Locations.Any(l => l.Kind == GuardedKind);

        // With no location of the guarded kind at all, waiting cannot help, so the panel shows at
        // once.
        if (!hasAnyOfKind)
        {
            CancelTransientTimeout();
            _authorized = false;
            _noOrgOfKind = true;
            _loading = false;
            return;
        }

        // The user has a location of the guarded kind but it is not active yet, so keep spinning
        // until a change event or the timeout decides.
        _authorized = false;
        _noOrgOfKind = false;
        _loading = true;
        StartTransientTimeoutIfNotRunning();
    }

    private void StartTransientTimeoutIfNotRunning()
    {
        // ??= keeps a running timer, so the 5 seconds count from the first mismatch, not the
        // latest. The infinite period makes it fire once.
        _transientTimeoutTimer ??= Clock.CreateTimer(
            OnTransientTimeoutElapsed, state: null,
            dueTime: TransientMismatchTimeout, period: Timeout.InfiniteTimeSpan);
    }

    private void CancelTransientTimeout()
    {
        _transientTimeoutTimer?.Dispose();
        _transientTimeoutTimer = null;
    }

    private void OnTransientTimeoutElapsed(object? state)
    {
        // Timer callbacks arrive off the renderer's context; InvokeAsync marshals back, and
        // _disposed is rechecked inside because Dispose may run in between.
        if (_disposed) return;
        InvokeAsync(() =>
        {
            if (_disposed) return;
            // A change event may already have settled the state, so the timeout must not override
            // it.
            if (_authorized || _noOrgOfKind) return;
            CancelTransientTimeout();
            _noOrgOfKind = true;
            _loading = false;
            StateHasChanged();
        }).ObserveRenderTask(Logger, "SpaAdminGuard.OnTransientTimeoutElapsed");
    }

    private void OnActiveGymChanged()
    {
        if (_disposed) return;
        InvokeAsync(() =>
        {
            if (_disposed) return;
            // The event is not UI-triggered, so the re-render must be requested explicitly.
            Evaluate();
            StateHasChanged();
        }).ObserveRenderTask(Logger, "SpaAdminGuard.OnActiveGymChanged");
    }

    public void Dispose()
    {
        // Set first so callbacks already queued bail out instead of touching a disposed component.
        _disposed = true;
        GymState.Changed -= OnActiveGymChanged;
        CancelTransientTimeout();
    }
}
