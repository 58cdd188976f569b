using Microsoft.AspNetCore.Components;
using Cyvidex.App.Shared.Components;

namespace Cyvidex.App.Shared.Pages.Hair;

// Hairdresser-salon client management, admin only. Own URL
// prefix /hair/* for the hairdressing control panel.
//
// Tier="hair" isolates the client list to the hair tier,
// NOT sharing the combined pool with /beauty/clients.
//
// Guarded by HairSalonAdminGuard.

[Route("/hair/clients")]
public class HairSalonClients : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // The hair guard wraps this page. The beauty client page puts BeautySalonAdminGuard around
        // the same view, so the guard and Tier together keep the two panels apart.
        __builder.OpenComponent<Cyvidex.App.Shared.Components.HairSalonAdminGuard>(0);
        __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
        {
            __builder2.OpenComponent<Cyvidex.App.Shared.Components.WellnessClientsView>(2);
            // Tier must stay "hair" to keep this list apart from /beauty/clients.
            __builder2.AddComponentParameter(3, "Tier", "hair");
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }
}
