/*
 * Shows its child content only when the signed-in user holds the Trainer or GymManager role and
 * the active gym is a location of the personal-trainer kind. Initialization loads the user once;
 * with no user or neither role it shows a warning snackbar and navigates home. Otherwise Evaluate
 * sets the three flags that BuildRenderTree reads to pick a spinner, the NoOrgOfKind panel or the
 * child content. When the user has such locations but the active gym is another kind, the spinner
 * stays and a five-second one-shot timer starts. An active-gym change can authorize before it
 * fires; otherwise the timer switches to the NoOrgOfKind panel.
 */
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

public class PtAdminGuard : ComponentBase, IDisposable
{
    private const OrganizationKind GuardedKind = OrganizationKind.PersonalTrainer;
    /// <summary>
    /// How long a non-matching active gym is treated as a pending switch before the NoOrgOfKind
    /// panel is shown.
    /// </summary>
    private static readonly TimeSpan TransientMismatchTimeout = TimeSpan.FromSeconds(5);

    private MeDto? _me;
    private bool _loading = true;
    private bool _authorized;
    private bool _noOrgOfKind;
    private ITimer? _transientTimeoutTimer;
    private bool _disposed;

    [Inject]
    private ILogger<PtAdminGuard> Logger { get; set; } = default!;

    [Inject]
    private IStringLocalizer<Common> CL { get; set; } = default!;

    [Inject]
    private IStringLocalizer<Resources.Components.PtAdminGuard> L { get; set; } = default!;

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

    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // _loading starts true, so the render before OnInitializedAsync finishes shows only the
        // spinner.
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

        // After a redirect neither flag is set and loading has ended, so nothing renders.
        if (_authorized)
        {
            builder.AddContent(5, ChildContent);
        }
    }

    protected override void OnInitialized()
    {
        // Subscribed before the awaited user load so an early gym change is not missed; Evaluate
        // ignores it until _me is set.
        GymState.Changed += OnActiveGymChanged;
    }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            MeDto? me = await Me.GetMeAsync();
            if (me is null)
            {
                Snackbar.Add(CL["SignInRequired"], Severity.Warning);
                Nav.NavigateTo("/");
                return;
            }

            UserRole allowedRoles = UserRole.Trainer | UserRole.GymManager;
            // Bitwise test where either flag is enough; for example, a user with only GymManager
            // passes.
            if ((me.User.Roles & allowedRoles) == 0)
            {
                Snackbar.Add(L["PtAccessOnly"], Severity.Warning);
                Nav.NavigateTo("/");
                return;
            }

            _me = me;
            Evaluate();
        }
        finally
        {
            // Once _me is set, Evaluate owns _loading and may leave it true while the timer runs.
            if (_me is null)
                _loading = false;
        }
    }

    private void Evaluate()
    {
        if (_me is null)
            return;

        OrgLocationDto? active = _me.Locations.FirstOrDefault(l => l.Id == GymState.ActiveGymId);
        if (active?.Kind == GuardedKind)
        {
            CancelTransientTimeout();
            _authorized = true;
            _noOrgOfKind = false;
            _loading = false;
            return;
        }

        // Reached when the active gym is missing or of another kind; with no guarded locations at
        // all, waiting cannot help.
        if (_me.Locations.Count(l => l.Kind == GuardedKind) == 0)
        {
            CancelTransientTimeout();
            _authorized = false;
            _noOrgOfKind = true;
            _loading = false;
            return;
        }

        _authorized = false;
        _noOrgOfKind = false;
        _loading = true;
        StartTransientTimeoutIfNotRunning();
    }

    private void StartTransientTimeoutIfNotRunning()
    {
        // Later mismatches keep the first timer, so the five seconds count from the first
        // mismatch.
        if (_transientTimeoutTimer is null)
        {
            _transientTimeoutTimer = Clock.CreateTimer(
                OnTransientTimeoutElapsed,
                null,
                TransientMismatchTimeout,
                Timeout.InfiniteTimeSpan);
        }
    }

    private void CancelTransientTimeout()
    {
        _transientTimeoutTimer?.Dispose();
        _transientTimeoutTimer = null;
    }

    private void OnTransientTimeoutElapsed(object? state)
    {
        // The timer callback runs outside the renderer's context, so the work is marshalled
        // through InvokeAsync and the disposed check is repeated inside.
        if (_disposed)
            return;
        InvokeAsync(() =>
        {
            if (_disposed)
                return;
            // An active-gym change handled in the meantime may already have settled the state.
            if (_authorized || _noOrgOfKind)
                return;
            CancelTransientTimeout();
            _noOrgOfKind = true;
            _loading = false;
            StateHasChanged();
        }).ObserveRenderTask(Logger, "PtAdminGuard.OnTransientTimeoutElapsed");
    }

    private void OnActiveGymChanged()
    {
        if (_disposed)
            return;
        InvokeAsync(() =>
        {
            if (_disposed)
                return;
            Evaluate();
            StateHasChanged();
        }).ObserveRenderTask(Logger, "PtAdminGuard.OnActiveGymChanged");
    }

    public void Dispose()
    {
        _disposed = true;
        GymState.Changed -= OnActiveGymChanged;
        CancelTransientTimeout();
    }
}
