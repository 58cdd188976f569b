using Microsoft.AspNetCore.Components;
using Cyvidex.App.Shared.Components;

namespace Cyvidex.App.Shared.Pages.Hair;

// Hairdresser-salon worker management, admin only — distinct
// route prefix hair/* keeps the hairdressing control panel in
// its own domain.
//
// Tier="hair" isolates the worker list to the hair tier,
// NOT sharing the combined pool with /beauty/workers.
//
// Guarded by HairSalonAdminGuard.

[Route("/hair/workers")]
public class HairSalonWorkers : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // Sequence numbers are literals tied to each call's position. If they changed between
        // renders, diffing would treat the frames as new.
        __builder.OpenComponent<Cyvidex.App.Shared.Components.HairSalonAdminGuard>(0);
        __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
        {
            __builder2.OpenComponent<Cyvidex.App.Shared.Components.WellnessWorkersView>(2);
            // "hair" goes with HairSalonAdminGuard. The beauty worker page passes "beauty" to this
            // same view.
            __builder2.AddComponentParameter(3, "Tier", "hair");
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }
}
