/*
 * Renders the website enquiries route by nesting HairSalonAdminGuard around ActiveOrgScope. The
 * Guid that ActiveOrgScope supplies to its template is passed as OrgId to SiteEnquiriesInbox, so
 * the inbox is scoped to that organization, and the page stores nothing itself.
 */
namespace Cyvidex.App.Shared.Pages.Hair;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Site;

/// <summary>
/// Enquiries inbox page. Admin gate wrapping SiteEnquiriesInbox, under the
/// active-org prerequisite.
/// </summary>
[Route("/hair/website/enquiries")]
public class HairWebsiteEnquiriesPage: ComponentBase
{
	protected override void BuildRenderTree(RenderTreeBuilder __builder)
	{
		__builder.OpenComponent<HairSalonAdminGuard>(0);
		__builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
__builder2.OpenComponent<ActiveOrgScope>(2);
// ActiveOrgScope invokes this template with the org id, and the returned fragment renders
// SiteEnquiriesInbox for that id alone.
__builder2.AddAttribute(3, "ChildContent", (RenderFragment<System.Guid>)((orgId) => (__builder3) => {
__builder3.OpenComponent<SiteEnquiriesInbox>(4);
__builder3.AddComponentParameter(5, "OrgId", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Guid>(orgId));
__builder3.CloseComponent();
}));
__builder2.CloseComponent();
}));
		__builder.CloseComponent();
	}
}
