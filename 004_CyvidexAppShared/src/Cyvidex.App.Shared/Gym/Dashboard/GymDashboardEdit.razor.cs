/*
 * Opens DashboardEditor for the active org. The editor sits inside ActiveOrgScope and GymGuard,
 * like the other /gym pages. Instead of an OrgId, the editor gets a Scope string built from the
 * org Guid and a fixed ReturnUrl.
 */
using Microsoft.AspNetCore.Components;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Services;

namespace Cyvidex.App.Shared.Pages.Gym;

/// <summary>
/// Blazor's router matches this exact path to this page.
/// </summary>
[Route("/gym/dashboard/edit")]
public class GymDashboardEdit : ComponentBase
{
    [Inject]
    private IActiveGymState ActiveGym
    {
        get; set;
    }


    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<global::Cyvidex.App.Shared.Components.GymGuard>(0);
        __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.OpenComponent<global::Cyvidex.App.Shared.Components.ActiveOrgScope>(2);
            __builder2.AddAttribute(3, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<global::System.Guid>)((orgId) => ((__builder3) => {
                __builder3.OpenComponent<global::Cyvidex.App.Shared.Pages.DashboardEditor>(4);
                // The Guid is formatted in its default hyphenated form. For example,
                // org:00000000-0000-0000-0000-000000000001 results from a Guid whose last digit is
                // 1.
                __builder3.AddComponentParameter(5, "Scope", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>($"org:{orgId}"));
                // A literal path, not derived from the org. Every org therefore gets the same
                // ReturnUrl, /gym.
                __builder3.AddComponentParameter(6, "ReturnUrl", "/gym");
                __builder3.CloseComponent();
            })
            ));
            __builder2.CloseComponent();
        }
        ));
        __builder.CloseComponent();
    }
}
