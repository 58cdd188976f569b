using Cyvidex.App.Shared.Components;
using Microsoft.AspNetCore.Components;

namespace Cyvidex.App.Shared.Pages.Spa;

/// <summary>
/// Spa tier client-management page — the shared <see cref="WellnessClientsView"/> for the "spa" tier,
/// behind <see cref="SpaAdminGuard"/>.
/// </summary>
[Route("/spa/clients")]
public class SpaClients : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // Sequence numbers 0–3 let Blazor's diffing match render-tree positions, so they must stay
        // fixed literals that are unique within this method.
        __builder.OpenComponent<SpaAdminGuard>(0);
        // The view is handed to the guard as its ChildContent fragment, so the guard decides
        // whether it renders.
        __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder2 =>
        {
            __builder2.OpenComponent<WellnessClientsView>(2);
            // "Tier" is bound by name at runtime, so a renamed parameter fails only on render.
            __builder2.AddComponentParameter(3, "Tier", "spa");
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }
}

/// <summary>
/// Spa tier therapist-management page — the shared <see cref="WellnessWorkersView"/> for the "spa" tier,
/// behind <see cref="SpaAdminGuard"/>.
/// </summary>
[Route("/spa/workers")]
public class SpaWorkers : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<SpaAdminGuard>(0);
        __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder2 =>
        {
            __builder2.OpenComponent<WellnessWorkersView>(2);
            __builder2.AddComponentParameter(3, "Tier", "spa");
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }
}
