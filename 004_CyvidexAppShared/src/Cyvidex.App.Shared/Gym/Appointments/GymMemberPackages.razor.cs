/*
 * Renders member package assignments by nesting three components: GymGuard on the outside,
 * ActiveOrgScope inside it, and MemberPackagesView innermost. MemberPackagesView gets the Guid
 * that ActiveOrgScope passes to its templated child content. The page keeps no state or parameters
 * of its own, and the org identifier reaches the view only through the RenderFragment<Guid>
 * lambda.
 */
using Microsoft.AspNetCore.Components;
using Cyvidex.App.Shared.Components;

namespace Cyvidex.App.Shared.Pages.Gym;

/// <summary>
/// Per-member package assignments for the active org. Org-scoped via
/// <see cref="ActiveOrgScope"/>. Reuses the component
/// <see cref="MemberPackagesView"/>.
/// </summary>
[Route("/gym/appointments/member-packages")]
public class GymMemberPackages : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // The integer arguments are render-tree sequence numbers. Blazor diffs by them, so each
        // must stay fixed and unique within its builder.
        __builder.OpenComponent<global::Cyvidex.App.Shared.Components.GymGuard>(0);
        __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.OpenComponent<global::Cyvidex.App.Shared.Components.ActiveOrgScope>(2);
            // ActiveOrgScope decides which Guid this fragment receives and when the fragment runs.
            __builder2.AddAttribute(3, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<global::System.Guid>)((orgId) => ((__builder3) => {
                __builder3.OpenComponent<global::Cyvidex.App.Shared.Components.MemberPackagesView>(4);
                __builder3.AddComponentParameter(5, "OrgId", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Guid>(orgId));
                __builder3.CloseComponent();
            })
            ));
            __builder2.CloseComponent();
        }
        ));
        // Every Open call needs a matching Close on the same builder, in reverse order, or the
        // render tree is malformed.
        __builder.CloseComponent();
    }
}
