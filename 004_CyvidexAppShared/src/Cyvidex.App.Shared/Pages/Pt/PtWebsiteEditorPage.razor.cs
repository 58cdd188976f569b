/*
 * Puts the WebsiteEditor component on the website route, inside PtAdminGuard and ActiveOrgScope,
 * and passes it the organization id that the scope provides.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Site;

namespace Cyvidex.App.Shared.Pages.Pt;

/// <summary>
/// /pt/website — owner/admin website editor. Owner/ClubAdmin-only.
/// </summary>
[Route("/pt/website")]
public class PtWebsiteEditorPage : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder) {
        // The guard is outermost, so neither the scope nor the editor renders unless the guard
        // renders its child content.
        __builder.OpenComponent<PtAdminGuard>(0);
        __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.OpenComponent<ActiveOrgScope>(2);
            // The org id here is whatever Guid ActiveOrgScope hands its template, and it is
            // forwarded unchanged to WebsiteEditor as OrgId.
            __builder2.AddAttribute(3, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<Guid>)((orgId) => (__builder3) => {
                __builder3.OpenComponent<WebsiteEditor>(4);
                __builder3.AddComponentParameter(5, "OrgId", orgId);
                __builder3.CloseComponent();
            }));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }
}
