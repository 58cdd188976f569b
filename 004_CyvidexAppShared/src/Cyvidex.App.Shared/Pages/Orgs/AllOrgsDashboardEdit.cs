/*
 * Renders the `/orgs/edit` page as a `DashboardEditor` wrapped in the same `AllOrgsGuard` used by
 * `/orgs`. It passes Scope "orgs", which matches the dashboard page, and a return route.
 */
using Microsoft.AspNetCore.Components;
using Cyvidex.App.Shared.Components;
namespace Cyvidex.App.Shared.Pages.Orgs {
    [Route("/orgs/edit")]
    public class AllOrgsDashboardEdit : ComponentBase {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder) {
            __builder.OpenComponent<AllOrgsGuard>(0);
            __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenComponent<DashboardEditor>(2);
                __builder2.AddComponentParameter(3, "Scope", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(("orgs")));
                // `ReturnUrl` "/orgs" is `AllOrgsDashboard`'s route, so it must be updated if that
                // route changes.
                __builder2.AddComponentParameter(4, "ReturnUrl", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(("/orgs")));
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
        }
    }
}
