/*
 * Hosts StaffAvailabilityView on the availability route, wrapped first in PtAdminGuard and then in
 * ActiveOrgScope, which supplies the organization id the view is given.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using Cyvidex.App.Shared.Components;

namespace Cyvidex.App.Shared.Pages.Pt;

/// <summary>
/// Staff availability configuration page (<c>/pt/appointments/availability</c>).
/// Owner/ClubAdmin-only; hosts the <see cref="StaffAvailabilityView"/> management view.
/// </summary>
[Route("/pt/appointments/availability")]
public class PtStaffAvailability : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder) {
        // Everything below is the guard's child content, so the scope and the view render only
        // where the guard renders that content.
        __builder.OpenComponent<PtAdminGuard>(0);
        __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.OpenComponent<ActiveOrgScope>(2);
            // ActiveOrgScope takes a template with a Guid argument. Each time it invokes the
            // template, the id it passes becomes StaffAvailabilityView's OrgId.
            __builder2.AddAttribute(3, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<Guid>)((orgId) => (__builder3) => {
                __builder3.OpenComponent<StaffAvailabilityView>(4);
                __builder3.AddComponentParameter(5, "OrgId", orgId);
                __builder3.CloseComponent();
            }));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }
}
