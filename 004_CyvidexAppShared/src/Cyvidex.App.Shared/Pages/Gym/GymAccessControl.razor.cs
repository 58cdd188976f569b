/*
 * Renders the gym access-control route as three nested wrappers: GymGuard, then ActiveOrgScope,
 * then a PageShell titled from the shared localizer. ActiveOrgScope hands its content template a
 * Guid. That one value goes unchanged as OrgId to each of the five cards stacked in the MudStack,
 * so every card works on the same organization. The page itself keeps no state and loads nothing.
 */
namespace Cyvidex.App.Shared.Pages.Gym;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.AccessControl;
using Cyvidex.App.Shared.Components.Gym;

/// <summary>
/// Access Control settings page. Whole-page gym gate, under the active-org
/// prerequisite.
/// </summary>
[Route("/gym/access-control")]
public class GymAccessControl: ComponentBase
{
	/// <summary>
	/// Shared Common resource localizer. Only the AcxPageTitle key is read from it here.
	/// </summary>
	[Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Common> L { get; set; } = default!;

	protected override void BuildRenderTree(RenderTreeBuilder __builder)
	{
		__builder.OpenComponent<GymGuard>(0);
		__builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
__builder2.OpenComponent<ActiveOrgScope>(2);
// The child content is a RenderFragment<Guid>. ActiveOrgScope calls it with the org id, named gid
// here, and the inner lambda builds the whole card stack for that id.
__builder2.AddAttribute(3, "ChildContent", (RenderFragment<System.Guid>)((gid) => (__builder3) => {
__builder3.OpenComponent<PageShell>(4);
__builder3.AddComponentParameter(5, "Title", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(L["AcxPageTitle"]));
__builder3.AddAttribute(6, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
__builder4.OpenComponent<MudStack>(7);
__builder4.AddComponentParameter(8, "Spacing", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(4));
__builder4.AddAttribute(9, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
__builder5.OpenComponent<ConnectorCard>(10);
// Each card gets the same gid. Adding a card means passing gid to it the same way so it stays on
// the organization the others use.
__builder5.AddComponentParameter(11, "OrgId", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Guid>(gid));
__builder5.CloseComponent();
// Sequence numbers rise with position and must stay fixed for each call site, because Blazor's
// diff matches frames by them. A new card needs its own numbers, not reused ones.
__builder5.AddMarkupContent(12, "\r\n                    ");
__builder5.OpenComponent<MembersAccessCard>(13);
__builder5.AddComponentParameter(14, "OrgId", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Guid>(gid));
__builder5.CloseComponent();
__builder5.AddMarkupContent(15, "\r\n                    ");
__builder5.OpenComponent<AccessEventsCard>(16);
__builder5.AddComponentParameter(17, "OrgId", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Guid>(gid));
__builder5.CloseComponent();
__builder5.AddMarkupContent(18, "\r\n                    ");
__builder5.OpenComponent<GymDayPassOptions>(19);
__builder5.AddComponentParameter(20, "OrgId", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Guid>(gid));
__builder5.CloseComponent();
__builder5.AddMarkupContent(21, "\r\n                    ");
__builder5.OpenComponent<GymDayPassAdmin>(22);
__builder5.AddComponentParameter(23, "OrgId", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Guid>(gid));
__builder5.CloseComponent();
}));
__builder4.CloseComponent();
}));
__builder3.CloseComponent();
}));
__builder2.CloseComponent();
}));
		__builder.CloseComponent();
	}
}
