using Microsoft.AspNetCore.Components;
using Cyvidex.App.Shared.Components;

namespace Cyvidex.App.Shared.Pages.Beauty;

// Beautician-salon worker management, admin only — own URL
// prefix /beauty/* keeps the beauty control panel in its own
// domain.
//
// Tier="beauty" isolates the worker list to the beauty tier,
// NOT sharing the combined pool with /hair/workers.
//
// Guarded by BeautySalonAdminGuard.

[Route("/beauty/workers")]
public class BeautySalonWorkers : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // Every OpenComponent needs a matching CloseComponent. The worker view sits inside the
        // guard's ChildContent, never beside it.
        __builder.OpenComponent<Cyvidex.App.Shared.Components.BeautySalonAdminGuard>(0);
        __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
        {
            // The full name picks the component, not the same-named string-catalog marker in
            // Resources.Components.
            __builder2.OpenComponent<Cyvidex.App.Shared.Components.WellnessWorkersView>(2);
            __builder2.AddComponentParameter(3, "Tier", "beauty");
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }
}
