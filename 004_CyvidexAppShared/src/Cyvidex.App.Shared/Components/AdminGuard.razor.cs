using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components;

/// <summary>
/// Wraps the /admin/* pages: the gym admin console of the ACTIVE organization
/// (members, trainers, plans, appointments set-up, settings, support tickets,
/// audit log — the same screens the gym area offers under /gym/*).
///
/// Checks two things against the current user's profile:
///   1. The user administers a gym: the GymManager or PlatformAdmin global role,
///      or the Administrator role in one of their gym locations.
///   2. The active location is a gym.
///
/// A signed-out visitor or a non-admin is sent home with a snackbar, so deep links
/// bounce instead of rendering an empty page. Transient mismatch guard: if the
/// profile briefly reports a null / non-gym active location right after login or a
/// hard reload, the spinner stays up for <see cref="TransientMismatchTimeout"/>
/// instead of flashing the "no gym" panel, re-evaluating whenever the active
/// location changes.
/// </summary>
public class AdminGuard : ComponentBase, IDisposable
{
    // The organization kind the admin console works on.
    private const OrganizationKind GuardedKind = OrganizationKind.Gym;

    // Global roles that open the admin console.
    private const UserRole AdminRoles = UserRole.GymManager | UserRole.PlatformAdmin;

    private static readonly TimeSpan TransientMismatchTimeout = TimeSpan.FromSeconds(5);

    [Parameter] public RenderFragment? ChildContent { get; set; }

    [Inject] private ILogger<AdminGuard> Logger { get; set; } = default!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<Resources.Components.AdminGuard> L { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private NavigationManager Nav { get; set; } = default!;
    [Inject] private TimeProvider Clock { get; set; } = default!;
    [Inject] private IActiveGymState GymState { get; set; } = default!;
    [Inject] private IMeProvider Me { get; set; } = default!;

    private MeDto? _me;
    private bool _loading = true;
    private bool _authorized;
    private bool _noOrgOfKind;
    private ITimer? _transientTimeoutTimer;
    private bool _disposed;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (_loading)
        {
            builder.OpenComponent<MudProgressCircular>(0);
            builder.AddComponentParameter(1, "Indeterminate", true);
            builder.AddComponentParameter(2, "Color", Color.Primary);
            builder.AddComponentParameter(3, "Class", "d-block mx-auto my-8");
            builder.CloseComponent();
            return;
        }

        if (_noOrgOfKind)
        {
            builder.OpenComponent<NoOrgOfKind>(4);
            builder.CloseComponent();
            return;
        }

        if (_authorized)
        {
            builder.AddContent(5, ChildContent);
        }
    }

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

            if (!IsAdmin(me))
            {
                Snackbar.Add(L["AdminAccessOnly"], Severity.Warning);
                Nav.NavigateTo("/", forceLoad: false);
                return;
            }

            _me = me;
            Evaluate();
        }
        finally
        {
            // When _me did not resolve, stop loading; Evaluate() owns the
            // loading state otherwise.
            if (_me is null)
            {
                _loading = false;
            }
        }
    }

    private static bool IsAdmin(MeDto me)
        => (me.User.Roles & AdminRoles) != UserRole.None
           || me.Locations.Any(l => l.Kind == GuardedKind && l.Roles.HasFlag(OrgRole.Administrator));

    private void Evaluate()
    {
        if (_me is null) return;

        var active = _me.Locations.FirstOrDefault(l => l.Id == GymState.ActiveGymId);
        if (active?.Kind == GuardedKind)
        {
            CancelTransientTimeout();
            _authorized = true;
            _noOrgOfKind = false;
            _loading = false;
            return;
        }

        if (!_me.Locations.Any(l => l.Kind == GuardedKind))
        {
            // Confirmed no-match: no location in the user's catalog is a gym.
            CancelTransientTimeout();
            _authorized = false;
            _noOrgOfKind = true;
            _loading = false;
            return;
        }

        // Gyms exist but the active location isn't one of them. Keep loading; the
        // timer promotes _noOrgOfKind if no match arrives in time.
        _authorized = false;
        _noOrgOfKind = false;
        _loading = true;
        StartTransientTimeoutIfNotRunning();
    }

    private void StartTransientTimeoutIfNotRunning()
    {
        _transientTimeoutTimer ??= Clock.CreateTimer(
            OnTransientTimeoutElapsed,
            state: null,
            dueTime: TransientMismatchTimeout,
            period: Timeout.InfiniteTimeSpan);
    }

    private void CancelTransientTimeout()
    {
        _transientTimeoutTimer?.Dispose();
        _transientTimeoutTimer = null;
    }

    private void OnTransientTimeoutElapsed(object? state)
    {
        if (_disposed) return;
        InvokeAsync(() =>
        {
            if (_disposed) return;
            if (_authorized || _noOrgOfKind) return;
            CancelTransientTimeout();
            _noOrgOfKind = true;
            _loading = false;
            StateHasChanged();
        }).ObserveRenderTask(Logger, $"{nameof(AdminGuard)}.{nameof(OnTransientTimeoutElapsed)}");
    }

    // Re-runs the gate against the new ActiveGymId.
    private void OnActiveGymChanged()
    {
        if (_disposed) return;
        InvokeAsync(() =>
        {
            if (_disposed) return;
            Evaluate();
            StateHasChanged();
        }).ObserveRenderTask(Logger, $"{nameof(AdminGuard)}.{nameof(OnActiveGymChanged)}");
    }

    public void Dispose()
    {
        _disposed = true;
        GymState.Changed -= OnActiveGymChanged;
        CancelTransientTimeout();
    }
}
