using Microsoft.AspNetCore.Components;

namespace Cyvidex.App.Shared.Pages.Staff;

/// <summary>
/// Staff/services page for stylists and practitioners. The page body is rendered inside
/// the staff surface guard, so it only appears for staff accounts.
/// </summary>
[Route("/stylist/services")]
[Route("/practitioner/services")]
public class StaffServices : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // The guard receives the body as its ChildContent fragment, so StaffServicesBody is only
        // built when the guard chooses to render it.
        __builder.OpenComponent<Cyvidex.App.Shared.Components.StaffSurfaceGuard>(0);
        __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
        {
            // Sequence numbers stay fixed literals so renders diff consistently.
            __builder2.OpenComponent<StaffServicesBody>(2);
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }
}
