/*
 * Hosts a multi-step setup wizard: Back and Next move a step index within the step count. Finish
 * runs the caller's completion callback, then marks the organisation onboarded and returns home.
 * Skip marks it onboarded without running the callback.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;

namespace Cyvidex.App.Shared.Components.Onboarding;

public partial class OnboardingWizardShell
{
    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Components.Onboarding.OnboardingWizardShell> L { get; set; } = default!;
    [Inject] private IMeProvider Me { get; set; } = default!;
    [Inject] private NavigationManager Nav { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    [Parameter] public Guid OrgId { get; set; }
    [Parameter] public OrganizationKind Kind { get; set; }
    [Parameter] [EditorRequired] public RenderFragment Steps { get; set; } = default!;
    [Parameter] public int StepCount { get; set; } = 1;
    [Parameter] public EventCallback OnCompleted { get; set; }

    private int _step;
    private bool _busy;

    /// <summary>
    /// Clamps the step count to at least 1. With StepCount 0 the step stays at 0, and with
    /// StepCount 3 it ranges from 0 to 2.
    /// </summary>
    private int EffectiveStepCount => Math.Max(1, StepCount);

    private void Back()
    {
        if (_step > 0)
        {
            _step--;
        }
    }

    private void Next()
    {
        if (_step < EffectiveStepCount - 1)
        {
            _step++;
        }
    }

    private async Task FinishAsync()
    {
        // _busy makes a second click while a run is in progress return at once.
        if (_busy) return;
        _busy = true;
        try
        {
            if (OnCompleted.HasDelegate)
            {
                try { await OnCompleted.InvokeAsync(); }
                catch { return; }
            }
            await Api.CompleteOrgOnboardingAsync(OrgId);
            // This runs only after the API call succeeds. If the call throws, neither the
            // invalidation nor the navigation happens.
            Me.Invalidate();
            Nav.NavigateTo("/", forceLoad: false);
        }
        finally { _busy = false; }
    }

    private async Task SkipAsync()
    {
        if (_busy) return;
        _busy = true;
        try
        {
            await Api.CompleteOrgOnboardingAsync(OrgId);
            Me.Invalidate();
            Nav.NavigateTo("/", forceLoad: false);
        }
        finally { _busy = false; }
    }
}
