using Microsoft.AspNetCore.Components;
using Cyvidex.App.Shared.Components;

namespace Cyvidex.App.Shared.Pages.Beauty;

// Beautician-salon client management, admin only. Own URL
// prefix /beauty/* for the beauty control panel.
//
// Tier="beauty" isolates the client list to the beauty tier,
// NOT sharing the combined pool with /hair/clients.
//
// Guarded by BeautySalonAdminGuard.

[Route("/beauty/clients")]
public class BeautySalonClients : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // The client view is passed as the guard's ChildContent, so the guard decides whether it
        // renders at all. Sequence numbers 0 to 3 stay fixed so diffing can match frames across
        // renders.
        __builder.OpenComponent<Cyvidex.App.Shared.Components.BeautySalonAdminGuard>(0);
        __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
        {
            __builder2.OpenComponent<Cyvidex.App.Shared.Components.WellnessClientsView>(2);
            // "beauty" keeps this list apart from /hair/clients, which passes "hair" to the same
            // view.
            __builder2.AddComponentParameter(3, "Tier", "beauty");
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }
}
