/*
 * Holds no state and builds a three-level component tree. The org id reaches StaffAvailabilityView
 * only through ActiveOrgScope's templated child content.
 */
using System;
using System.Security.Claims;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages.Spa;

/// <summary>
/// Spa → Admin → Staff availability. Renders the shared
/// StaffAvailabilityView for the active org (ActiveOrgScope), gated by
/// SpaAdminGuard.
/// </summary>
[Route("/spa/availability")]
public class SpaStaffAvailability : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SpaAdminGuard>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(guard =>
        {
            guard.OpenComponent<ActiveOrgScope>(2);
            // ActiveOrgScope invokes this RenderFragment<Guid> with an org id. The inner lambda
            // renders the view for that id, so the view is created only when the scope renders its
            // child content.
            guard.AddAttribute(3, "ChildContent", (RenderFragment<Guid>)(orgId => scope =>
            {
                scope.OpenComponent<StaffAvailabilityView>(4);
                scope.AddComponentParameter(5, "OrgId", orgId);
                scope.CloseComponent();
            }));
            guard.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
