using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;

namespace Cyvidex.App.Shared.Components;

/// <summary>
/// Lets ChildContent through only for Trainer or PracticeAdmin users whose active gym is a Practice
/// location. A user with no Practice location sees NoOrgOfKind. A temporary mismatch keeps the
/// spinner for up to TransientMismatchTimeout.
/// </summary>
public class PracticeGuard : ComponentBase, IDisposable
{
    [Parameter] public RenderFragment? ChildContent { get; set; }

    [Inject] private ILogger<PracticeGuard> Logger { get; set; } = default!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<Resources.Components.PracticeGuard> L { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private NavigationManager Nav { get; set; } = default!;
    [Inject] private TimeProvider Clock { get; set; } = default!;
    [Inject] private IActiveGymState GymState { get; set; } = default!;
    [Inject] private IMeProvider Me { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    private bool _loading = true;
    private bool _authorized;
    private bool _noOrgOfKind;
    private Cyvidex.Shared.Dtos.MeDto? _me;
    private System.Threading.ITimer? _transientTimeoutTimer;
    private bool _disposed;

    /// <summary>
    /// Kind this surface requires the active gym to have.
    /// </summary>
    private const OrganizationKind GuardedKind = OrganizationKind.Practice;

    /// <summary>
    /// Grace window for a transient mismatch between the user's locations
    /// and the active gym. When the gate fails but a qualifying location
    /// exists, the guard waits this long before showing the
    /// "no organization of this kind" notice.
    /// </summary>
    private static readonly System.TimeSpan TransientMismatchTimeout =
        System.TimeSpan.FromSeconds(5);

    /// <summary>
    /// Each branch uses its own fixed sequence numbers so the renderer can diff them. When none of
    /// the three flags is set, nothing is rendered.
    /// </summary>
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
    {
        // This subscribes before the async load. A gym change that arrives before _me is set
        // reaches Evaluate, which returns early on a null _me.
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

            // Either role is enough. For example, Roles = Trainer gives a non-zero AND with the
            // mask.
            const UserRole requiredMask = UserRole.Trainer | UserRole.PracticeAdmin;
            var hasAny = (me.User.Roles & requiredMask) != 0;

            if (!hasAny)
            {
                Snackbar.Add(L["PracticeAccessOnly"], Severity.Warning);
                Nav.NavigateTo("/");
                return;
            }

            _me = me;

            // Evaluate sets _loading itself. The finally below leaves _loading alone once _me is
            // set, so a transient mismatch keeps the spinner.
            Evaluate();
        }
        finally
        {
            // When no user was resolved (redirect or exception), leave
            // _loading=false so the render falls through to nothing
            // instead of being stuck on the spinner.
            if (_me is null) _loading = false;
        }
    }

    /// <summary>
    /// Authorized when the active gym is of the guarded kind; "no
    /// organization of this kind" when the user has none. Otherwise the
    /// mismatch is treated as transient: the spinner stays and the
    /// 5 s timeout is armed.
    /// </summary>
    private void Evaluate()
    {
        if (_me is null) return;

        // If no location matches ActiveGymId, active is null and the check falls through to the
        // qualification scan below.
        var active = _me.Locations.FirstOrDefault(l => l.Id == GymState.ActiveGymId);
        if (active?.Kind == GuardedKind)
        {
            CancelTransientTimeout();
            _authorized = true;
            _noOrgOfKind = false;
            _loading = false;
            return;
        }

        var anyQualified = false;

        foreach (var l in _me.Locations)
            if (l.Kind == GuardedKind)
            {
                anyQualified = true;
                break;
            }

        if (!anyQualified)
        {
            CancelTransientTimeout();
            _authorized = false;
            _noOrgOfKind = true;
            _loading = false;
            return;
        }

        // The user has a Practice location, but it is not the active one. Keep waiting, because
        // the active gym may still switch.
        _authorized = false;
        _noOrgOfKind = false;
        _loading = true;
        StartTransientTimeoutIfNotRunning();
    }

    /// <summary>
    /// Arms the 5 s grace window. Idempotent — the window starts on the
    /// first mismatch and stays put across repeated Evaluate calls until
    /// cancelled by a conclusive Evaluate or fired by itself.
    /// </summary>
    private void StartTransientTimeoutIfNotRunning()
    {
        // A period of InfiniteTimeSpan makes this a one-shot timer. If the mismatch persists for 5
        // s, it fires once.
        _transientTimeoutTimer ??= Clock.CreateTimer(
            OnTransientTimeoutElapsed,
            null,
            TransientMismatchTimeout,
            System.Threading.Timeout.InfiniteTimeSpan);
    }

    /// <summary>
    /// Discards the pending timeout outright and clears the field, so a
    /// later mismatch can arm a fresh window via
    /// <see cref="StartTransientTimeoutIfNotRunning"/>.
    /// </summary>
    private void CancelTransientTimeout()
    {
        _transientTimeoutTimer?.Dispose();
        _transientTimeoutTimer = null;
    }

    private void OnTransientTimeoutElapsed(object? state)
    {
        if (_disposed) return;

        // The timer callback runs without the renderer's sync context,
        // so marshal the state change onto it via InvokeAsync.
        InvokeAsync(() =>
        {
            if (_disposed) return;

            // An Evaluate may already have reached a conclusive state.
            if (_authorized || _noOrgOfKind) return;

            // The user still sees NoOrgOfKind even though a Practice location exists. A later gym
            // change can still reach Evaluate and authorize.
            CancelTransientTimeout();
            _noOrgOfKind = true;
            _loading = false;
            StateHasChanged();
        }).ObserveRenderTask(Logger, "PracticeGuard.OnTransientTimeoutElapsed");
    }

    private void OnActiveGymChanged()
    {
        // The event may be raised off the renderer's sync context, so
        // marshal onto it and re-evaluate.
        if (_disposed) return;

        InvokeAsync(() =>
        {
            if (_disposed) return;
            Evaluate();
            StateHasChanged();
        }).ObserveRenderTask(Logger, "PracticeGuard.OnActiveGymChanged");
    }

    public void Dispose()
    {
        // The flag is set first so that callbacks already queued on the renderer bail out instead
        // of touching state after disposal.
        _disposed = true;
        GymState.Changed -= OnActiveGymChanged;
        CancelTransientTimeout();
    }
}
