using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Services;
using Cyvidex.App.Shared.Resources;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components;

/// <summary>
/// Gates its content to users holding one of the salon roles whose active gym is a
/// hair-salon location. Compares the kind of the user's locations against the active gym.
/// </summary>
public class HairSalonAdminGuard : ComponentBase, IDisposable
{
    [Inject] private ILogger<HairSalonAdminGuard> Logger { get; set; } = default!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Components.HairSalonAdminGuard> L { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private NavigationManager Nav { get; set; } = default!;
    [Inject] private TimeProvider Clock { get; set; } = default!;
    [Inject] private IActiveGymState GymState { get; set; } = default!;

    [Inject] private IMeProvider Me { get; set; } = default!;

    [Parameter] public RenderFragment? ChildContent { get; set; }

    private MeDto? _me;
    private bool _loading = true;
    private bool _authorized;
    private bool _noOrgOfKind;
    private OrganizationKind GuardedKind => OrganizationKind.HairSalon;

    /// <summary>
    /// How long the guard tolerates a kind mismatch before committing to "no salon"
    /// and stopping the loading indicator. The mismatch is normally transient, so a
    /// slightly patient guard avoids flashing the "no salon" state at a valid owner
    /// who simply hasn't been resolved yet. Small enough that a genuine mismatch
    /// still settles promptly.
    /// </summary>
    private static readonly TimeSpan TransientMismatchTimeout = TimeSpan.FromSeconds(5);

    private ITimer? _transientTimeoutTimer;
    private bool _disposed;

    protected override void OnInitialized()
    {
        // Re-evaluate when the operator switches the active gym so the guard's kind
        // check tracks the new value.
        GymState.Changed += OnActiveGymChanged;
    }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            var me = await Me.GetMeAsync();
            if (me is null)
            {
                // Not signed in — send them to root.
                Snackbar.Add(CL["SignInRequired"], Severity.Warning);
                Nav.NavigateTo("/", forceLoad: false);
                return;
            }

            // The salon role admits the user; the per-location kind check follows.
            const UserRole restrictivePage =
                UserRole.HairSalonAdmin;
            // Roles is a flags value, so the bitwise AND is non-zero when HairSalonAdmin is among
            // the user's roles, whatever other roles they also hold.
            if ((me.User.Roles & restrictivePage) == 0)
            {
                Snackbar.Add(L["HairSalonAccessOnly"], Severity.Warning);
                Nav.NavigateTo("/", forceLoad: false);
                return;
            }

            _me = me;
            Evaluate();
        }
        finally
        {
            // Stop the loading indicator when no user was resolved, including on
            // redirect or exception, so the operator can recover by reloading.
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

        // The "current gym" the operator is looking at is the active gym. If it is a
        // location of the guarded kind, the content is shown.
        var active = _me.Locations.FirstOrDefault(l => l.Id == GymState.ActiveGymId);
        // If ActiveGymId matches none of the user's locations, active is null and null?.Kind never
        // equals GuardedKind, so this falls through to the checks below.
        if (active?.Kind == GuardedKind)
        {
            CancelTransientTimeout();
            _authorized = true;
            _noOrgOfKind = false;
            _loading = false;
            return;
        }

        // An empty Locations list also lands here as false, which settles on the "no salon" state.
        var hasAnyKindLocation = _me.Locations.Count(l => l.Kind == GuardedKind) > 0;
        if (!hasAnyKindLocation)
        {
            // Genuine restriction: this account has no locations of this kind at all.
            CancelTransientTimeout();
            _authorized = false;
            _noOrgOfKind = true;
            _loading = false;
            return;
        }

        // Transient mismatch: locations of this kind DO exist, but the active one isn't
        // among them. The active gym update usually catches up within a render or two;
        // if it doesn't, the timeout below still terminates the loading state.
        _authorized = false;
        _noOrgOfKind = false;
        // The spinner stays up while the mismatch is given time to resolve.
        _loading = true;
        StartTransientTimeoutIfNotRunning();
    }

    private void StartTransientTimeoutIfNotRunning()
    {
        // Only one timer runs at a time. Repeated mismatches don't restart it, so the 5 seconds
        // count from the first mismatch.
        if (_transientTimeoutTimer is not null)
        {
            return;
        }

        // A period of InfiniteTimeSpan makes this a one-shot timer. Going through TimeProvider
        // lets a fake clock drive it.
        _transientTimeoutTimer = Clock.CreateTimer(
            OnTransientTimeoutElapsed,
            null,
            TransientMismatchTimeout,
            System.Threading.Timeout.InfiniteTimeSpan);
    }

    private void CancelTransientTimeout()
    {
        // Null-safe, so every settled branch and Dispose can call it unconditionally. Clearing the
        // field lets a later mismatch start a fresh timer.
        _transientTimeoutTimer?.Dispose();
        _transientTimeoutTimer = null;
    }

    private void OnTransientTimeoutElapsed(object? _)
    {
        // The timer fires off the renderer's context. The flag is checked again inside InvokeAsync
        // because Dispose may run before the dispatched work does.
        if (_disposed)
        {
            return;
        }

        InvokeAsync(() =>
        {
            if (_disposed)
            {
                return;
            }

            // Already settled — the mismatch resolved before the timer fired.
            if (_authorized || _noOrgOfKind)
            {
                return;
            }

            CancelTransientTimeout();
            _noOrgOfKind = true;
            _loading = false;
            StateHasChanged();
        }).ObserveRenderTask(Logger, "HairSalonAdminGuard.OnTransientTimeoutElapsed");
    }

    /// <summary>
    /// Changed may be raised from any thread, so evaluation and rendering are marshalled through
    /// InvokeAsync.
    /// </summary>
    private void OnActiveGymChanged()
    {
        if (_disposed)
        {
            return;
        }

        InvokeAsync(() =>
        {
            if (_disposed)
            {
                return;
            }

            Evaluate();
            StateHasChanged();
        }).ObserveRenderTask(Logger, "HairSalonAdminGuard.OnActiveGymChanged");
    }

    public void Dispose()
    {
        // The flag is set first so that callbacks already in flight bail out. Unsubscribing stops
        // GymState from keeping this component reachable.
        _disposed = true;
        GymState.Changed -= OnActiveGymChanged;
        CancelTransientTimeout();
    }

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // Precedence is loading, then "no salon", then content. After a redirect all three are
        // false and nothing renders.
        if (_loading)
        {
            __builder.OpenComponent(0, typeof(MudBlazor.MudProgressCircular));
            __builder.AddComponentParameter(1, "Indeterminate", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(true));
            __builder.AddComponentParameter(2, "Color", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(global::MudBlazor.Color.Primary));
            __builder.AddComponentParameter(3, "Class", "d-block mx-auto my-8");
            __builder.CloseComponent();
            return;
        }

        if (_noOrgOfKind)
        {
            __builder.OpenComponent<Cyvidex.App.Shared.Components.NoOrgOfKind>(4);
            __builder.CloseComponent();
            return;
        }

        if (_authorized)
        {
            __builder.AddContent(5, ChildContent);
        }
    }
}
