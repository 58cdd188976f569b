/*
 * Renders the salon service setup route by nesting HairSalonAdminGuard around ActiveOrgScope. The
 * Guid that ActiveOrgScope supplies to its template is passed as OrgId to ServiceSetupView, and
 * the page holds no state of its own.
 */
namespace Cyvidex.App.Shared.Pages.Hair;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Cyvidex.App.Shared.Components;

/// <summary>
/// Salon admin service setup page. Admin gate wrapping the service setup
/// view, under the active-org prerequisite.
/// </summary>
[Route("/hair/service-setup")]
public class HairSalonServiceSetup: ComponentBase
{
	protected override void BuildRenderTree(RenderTreeBuilder __builder)
	{
		__builder.OpenComponent<HairSalonAdminGuard>(0);
		__builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
__builder2.OpenComponent<ActiveOrgScope>(2);
// The template's only input is the org id from ActiveOrgScope. ServiceSetupView receives nothing
// else from this page.
__builder2.AddAttribute(3, "ChildContent", (RenderFragment<System.Guid>)((orgId) => (__builder3) => {
__builder3.OpenComponent<ServiceSetupView>(4);
__builder3.AddComponentParameter(5, "OrgId", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Guid>(orgId));
__builder3.CloseComponent();
}));
__builder2.CloseComponent();
}));
		__builder.CloseComponent();
	}
}
