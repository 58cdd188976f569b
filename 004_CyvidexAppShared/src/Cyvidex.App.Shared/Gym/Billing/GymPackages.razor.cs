/*
 * Mounts PackagesConfigView for the org that ActiveOrgScope supplies, with both nested inside
 * GymGuard. The org Guid passes down through a RenderFragment<Guid> lambda into the view's OrgId
 * parameter, so the page itself holds no state.
 */
using Microsoft.AspNetCore.Components;
using Cyvidex.App.Shared.Components;

namespace Cyvidex.App.Shared.Pages.Gym;

/// <summary>
/// Org packages config at /gym/appointments/packages, on the /gym shell.
/// Mounts for the active org via <see cref="ActiveOrgScope"/>. Reuses the
/// component <see cref="PackagesConfigView"/>.
/// </summary>
[Route("/gym/appointments/packages")]
public class GymPackages : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<global::Cyvidex.App.Shared.Components.GymGuard>(0);
        __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.OpenComponent<global::Cyvidex.App.Shared.Components.ActiveOrgScope>(2);
            // The lambda returns a fresh fragment for each Guid it receives, so a different org
            // Guid renders the view again with the new OrgId.
            __builder2.AddAttribute(3, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<global::System.Guid>)((orgId) => ((__builder3) => {
                __builder3.OpenComponent<global::Cyvidex.App.Shared.Components.PackagesConfigView>(4);
                // OrgId is the only parameter this page sets on PackagesConfigView.
                __builder3.AddComponentParameter(5, "OrgId", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Guid>(orgId));
                __builder3.CloseComponent();
            })
            ));
            __builder2.CloseComponent();
        }
        ));
        // The Open and Close calls nest as GymGuard, then ActiveOrgScope, then the view.
        // Reordering them would change which component wraps which.
        __builder.CloseComponent();
    }
}
