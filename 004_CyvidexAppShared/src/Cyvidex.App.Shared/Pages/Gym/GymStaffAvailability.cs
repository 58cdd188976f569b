/*
 * Serves /gym/appointments/availability by placing StaffAvailabilityView inside ActiveOrgScope and
 * GymGuard. The org id that ActiveOrgScope supplies is forwarded unchanged as OrgId, and the page
 * keeps no state.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Resources;

namespace Cyvidex.App.Shared.Pages.Gym;

[Route("/gym/appointments/availability")]
public class GymStaffAvailability : ComponentBase
{
	protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
	{
		builder.OpenComponent<GymGuard>(0);
		builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2) =>
		{
			__builder2.OpenComponent<ActiveOrgScope>(2);
			// The template's Guid parameter comes from ActiveOrgScope and is the only source of
			// the view's OrgId. If ActiveOrgScope never invokes the template,
			// StaffAvailabilityView is not built.
			__builder2.AddAttribute(3, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<Guid>)((Guid orgId) => new Microsoft.AspNetCore.Components.RenderFragment((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder3) =>
			{
				__builder3.OpenComponent<StaffAvailabilityView>(4);
				__builder3.AddComponentParameter(5, "OrgId", (object?)orgId);
				__builder3.CloseComponent();
			})));
			__builder2.CloseComponent();
		}));
		builder.CloseComponent();
	}
}
