/*
 * Renders the page at its route, placing OrgPricing under PtAdminGuard and ActiveOrgScope. The
 * Guid that ActiveOrgScope gives its fragment is forwarded as OrgPricing's OrgId.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Cyvidex.App.Shared.Pages.Pt;

[Route("/pt/pricing")]
public class PtPricingPage : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<Cyvidex.App.Shared.Components.PtAdminGuard>(0);
        __builder.AddAttribute(1, "ChildContent", (RenderFragment)((__builder2) =>
        {
            __builder2.OpenComponent<Cyvidex.App.Shared.Components.ActiveOrgScope>(2);
            // The lambda takes the Guid first and returns the RenderFragment that draws with it.
            // That curried shape is what RenderFragment<Guid> requires.
            __builder2.AddAttribute(3, "ChildContent", (RenderFragment<System.Guid>)((orgId) => (__builder3) =>
            {
                __builder3.OpenComponent<Cyvidex.App.Shared.Components.Admin.OrgPricing>(4);
                __builder3.AddComponentParameter(5, "OrgId", ((object)(orgId)));
                __builder3.CloseComponent();
            }));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }
}
