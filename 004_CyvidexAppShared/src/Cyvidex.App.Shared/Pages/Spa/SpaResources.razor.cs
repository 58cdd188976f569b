/*
 * Renders ResourcesConfigView for the route inside ActiveOrgScope, which sits inside
 * SpaAdminGuard. The Guid that ActiveOrgScope passes to its child template is supplied as OrgId.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Cyvidex.App.Shared.Components;
namespace Cyvidex.App.Shared.Pages.Spa;
[Route("/spa/resources")]
public class SpaResources : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SpaAdminGuard>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(guard =>
        {
            guard.OpenComponent<ActiveOrgScope>(2);
            // Sequence numbers continue from the outer builder even though each fragment builds
            // its own frames; they only need to stay stable within one fragment.
            guard.AddAttribute(3, "ChildContent", (RenderFragment<Guid>)(orgId => content =>
            {
                content.OpenComponent<ResourcesConfigView>(4);
                content.AddComponentParameter(5, "OrgId", orgId);
                content.CloseComponent();
            }));
            guard.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
