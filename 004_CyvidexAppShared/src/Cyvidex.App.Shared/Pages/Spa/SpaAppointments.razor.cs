using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Cyvidex.App.Shared.Components;

namespace Cyvidex.App.Shared.Pages.Spa;

/// <summary>
/// Spa org-admin region page — the schedule view, so an org admin can see their
/// appointments. Guarded by the spa admin guard and scoped to the active org.
/// </summary>
[Route("/spa/appointments")]
public class SpaAppointments : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The org scope sits inside the guard's ChildContent, so the guard decides whether
        // anything below it renders. The schedule only gets the org id that ActiveOrgScope hands
        // down.
        builder.OpenComponent<SpaAdminGuard>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(guard =>
        {
            guard.OpenComponent<ActiveOrgScope>(2);
            guard.AddAttribute(3, "ChildContent", (RenderFragment<Guid>)(orgId => scope =>
            {
                scope.OpenComponent<AdminScheduleView>(4);
                scope.AddComponentParameter(5, "OrgId", orgId);
                scope.CloseComponent();
            }));
            guard.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
