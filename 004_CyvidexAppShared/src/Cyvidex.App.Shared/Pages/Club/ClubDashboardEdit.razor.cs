/*
 * Routes /club/dashboard/edit to DashboardEditor, nested in ClubGuard and ActiveOrgScope. The
 * editor gets the same org:{Guid} scope string that ClubDashboard gives its Dashboard, so both
 * receive identical scope values for the active org.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Services;

namespace Cyvidex.App.Shared.Pages.Club;

[Route("/club/dashboard/edit")]
public class ClubDashboardEdit : ComponentBase
{
    [Inject] private IActiveGymState GymState { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ClubGuard>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(guard =>
        {
            guard.OpenComponent<ActiveOrgScope>(2);
            guard.AddAttribute(3, "ChildContent", (RenderFragment<Guid>)(orgId => content =>
            {
                content.OpenComponent<DashboardEditor>(4);
                content.AddComponentParameter(5, "Scope", $"org:{orgId}");
                // /club is ClubDashboard's route, the page whose edit button links here.
                content.AddComponentParameter(6, "ReturnUrl", "/club");
                content.CloseComponent();
            }));
            guard.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
