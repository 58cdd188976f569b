/*
 * Serves the stylist and practitioner schedule routes with one page that renders StaffScheduleBody
 * only as the child content of StaffSurfaceGuard.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Cyvidex.App.Shared.Components;

namespace Cyvidex.App.Shared.Pages.Staff;

[Route("/stylist/schedule")]
[Route("/practitioner/schedule")]
public class StaffSchedule : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<StaffSurfaceGuard>(0);
        // The guard receives the body as a render fragment.
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(guard =>
        {
            guard.OpenComponent<StaffScheduleBody>(0);
            guard.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
