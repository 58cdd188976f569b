using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Admin;

namespace Cyvidex.App.Shared.Pages.Spa;

/// <summary>
/// Spa org-admin region page — org billing, scoped to the caller's active org and
/// guarded by the spa admin guard, so an org admin can reach it.
/// </summary>
[Route("/spa/subscription")]
public class SpaBillingPage : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SpaAdminGuard>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(guard =>
        {
            guard.OpenComponent<ActiveOrgScope>(2);
            // As on the schedule page, the guard wraps the org scope. OrgBilling takes its OrgId
            // only from the RenderFragment<Guid> argument and never resolves it itself.
            guard.AddAttribute(3, "ChildContent", (RenderFragment<Guid>)(orgId => scope =>
            {
                scope.OpenComponent<OrgBilling>(4);
                scope.AddComponentParameter(5, "OrgId", orgId);
                scope.CloseComponent();
            }));
            guard.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
