/*
 * Renders the page at /gym/website/enquiries with the same nesting as the editor page: GymGuard
 * wraps ActiveOrgScope, whose templated child content passes its Guid to SiteEnquiriesInbox as
 * OrgId.
 */
using System;
using Microsoft.AspNetCore.Components;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Site;

namespace Cyvidex.App.Shared.Pages.Gym;

// Owner sees enquiries from the public site for the active organisation.
[Route("/gym/website/enquiries")]
public class WebsiteEnquiriesPage : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // Sequence numbers 0 to 5 are fixed literals so Blazor's diffing can match each frame
        // across renders, so each must stay constant at its call site.
        __builder.OpenComponent<GymGuard>(0);
        __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder2 => {
        __builder2.OpenComponent<ActiveOrgScope>(2);
        __builder2.AddAttribute(3, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<System.Guid>)((orgId) => (__builder3) => {
            __builder3.OpenComponent<SiteEnquiriesInbox>(4);
            __builder3.AddComponentParameter(5, "OrgId", orgId);
            __builder3.CloseComponent();
        }
        ));
        __builder2.CloseComponent();
        }
        ));
        __builder.CloseComponent();
    }
}
