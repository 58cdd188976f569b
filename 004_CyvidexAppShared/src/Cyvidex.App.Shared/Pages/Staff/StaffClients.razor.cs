/*
 * Routes both client-list URLs to one page that only places StaffClientsBody inside
 * StaffSurfaceGuard as its child content. It passes no parameters and holds no state of its own.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Cyvidex.App.Shared.Components;

namespace Cyvidex.App.Shared.Pages.Staff;

[Route("/stylist/clients")]
[Route("/practitioner/clients")]
public class StaffClients : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<StaffSurfaceGuard>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(guard =>
        {
            guard.OpenComponent<StaffClientsBody>(2);
            guard.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
