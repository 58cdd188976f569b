/*
 * Sends a signed-in user to the setup wizard for their active location while that location has no
 * OnboardedAt value. The check runs once after the first render, and again each time the
 * active-gym state raises Changed. It reads the current path, returns early for excluded prefixes,
 * and acts only when RouteContext resolves the path to the Default or Onboarding tier. It then
 * finds the active location in the /me data and redirects to the wizard route chosen by that
 * location's kind.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using Cyvidex.App.Shared.Navigation;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Onboarding;

public partial class OnboardingGate
{
    // Auth / sign-in / onboarding / signup pages never run the gate, even when /me
    // says the gym is un-onboarded — that would lock users out of completing the
    // wizard or signing in.
    private static readonly string[] ExcludedPrefixes =
        ["/onboarding", "/Account", "/signup", "/claim"];

    [Inject] private ILogger<OnboardingGate> Logger { get; set; } = default!;
    [Inject] private IMeProvider Me { get; set; } = default!;
    [Inject] private IActiveGymState GymState { get; set; } = default!;
    [Inject] private NavigationManager Nav { get; set; } = default!;

    protected override void OnInitialized()
    {
        // This subscription is paired with the unsubscribe in Dispose.
        GymState.Changed += OnChanged;
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            await CheckAndRedirectAsync();
        }
    }

    private void OnChanged()
    {
        // InvokeAsync runs the check on the component's dispatcher, since Changed may be raised
        // from another context. The task is passed to ObserveRenderTask with a label rather than
        // awaited.
        InvokeAsync(CheckAndRedirectAsync).ObserveRenderTask(Logger, "OnboardingGate.OnChanged");
    }

    private async Task CheckAndRedirectAsync()
    {
        // ToBaseRelativePath gives the path without a leading slash, for example "settings" for
        // the base URI plus "settings". The slash is added back so it can match the prefixes and
        // the wizard routes.
        var rel = Nav.ToBaseRelativePath(Nav.Uri);
        if (!rel.StartsWith('/'))
        {
            rel = "/" + rel;
        }
        if (IsExcluded(rel))
        {
            return;
        }

        switch (RouteContext.Resolve(rel).Tier)
        {
            case Tier.Default:
            case Tier.Onboarding:
                var me = await Me.GetMeAsync();
                // Each early return means there is nothing to decide: no /me data, no active gym,
                // the active id is not in the user's locations, or onboarding is already done.
                if (me is null) return;
                var activeId = GymState.ActiveGymId;
                if (!activeId.HasValue) return;
                var loc = me.Locations.FirstOrDefault(l => l.Id == activeId.Value);
                if (loc is null) return;
                if (loc.OnboardedAt.HasValue) return;

                var target = KindToRoute(loc.Kind);
                if (rel.Equals(target, StringComparison.OrdinalIgnoreCase) ||
                    rel.StartsWith(target + "/", StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }

                try
                {
                    // A NavigationException thrown by NavigateTo is caught so it does not leave
                    // the check.
                    Nav.NavigateTo(target, forceLoad: false);
                }
                catch (NavigationException)
                {
                }
                break;
        }
    }

    private static bool IsExcluded(string rel)
    {
        foreach (var p in ExcludedPrefixes)
        {
            // The match is a case-insensitive prefix, so "/account/login" and "/onboarding/gym/2"
            // are both excluded.
            if (rel.StartsWith(p, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }
        return false;
    }

    private static string KindToRoute(OrganizationKind kind)
        => kind switch
        {
            OrganizationKind.Gym => "/onboarding/gym",
            OrganizationKind.Practice => "/onboarding/practice",
            OrganizationKind.Club => "/onboarding/club",
            OrganizationKind.PersonalTrainer => "/onboarding/pt",
            OrganizationKind.Spa => "/onboarding/spa",
            OrganizationKind.HairSalon => "/onboarding/hair",
            OrganizationKind.BeautySalon => "/onboarding/beauty",
            _ => "/onboarding/gym",
        };

    public void Dispose()
    {
        // Detaching stops the state service from calling back into a disposed component.
        GymState.Changed -= OnChanged;
    }
}
