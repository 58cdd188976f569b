using Microsoft.AspNetCore.Components;
using Cyvidex.App.Shared.Components;

namespace Cyvidex.App.Shared.Pages.Gym;

/// <summary>
/// <c>/gym/profile</c> owns no markup of its own: inside the gym guard it lets
/// <see cref="ActiveOrgScope"/> resolve the current organization and hands that
/// id to the <see cref="Components.Admin.OrgProfile"/> component.
/// </summary>
[Route("/gym/profile")]
public class OrgProfilePage : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<Cyvidex.App.Shared.Components.GymGuard>(0);
        __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.OpenComponent<Cyvidex.App.Shared.Components.ActiveOrgScope>(2);
            // ActiveOrgScope supplies the organization id as the fragment argument. Each render
            // passes that id as OrgId, so OrgProfile follows whichever organization the scope
            // resolves.
            __builder2.AddAttribute(3, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<global::System.Guid>)((orgId) => (__builder3) => {
                __builder3.OpenComponent<Cyvidex.App.Shared.Components.Admin.OrgProfile>(4);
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
