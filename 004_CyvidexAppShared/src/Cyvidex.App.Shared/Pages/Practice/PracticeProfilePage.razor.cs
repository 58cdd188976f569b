using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Admin;

namespace Cyvidex.App.Shared.Pages.Practice;

/// <summary>
/// Practice-member entry point for the org Profile page. Mirrors
/// OrgPricingPage but exposes the brand + legal data editor
/// (<see cref="OrgProfile"/>) rather than pricing / deposits.
/// </summary>
[Route("/practice/profile")]
public class PracticeProfilePage : ComponentBase
{
    /// <summary>
    /// This page uses the same wrapper chain as the pricing page, with OrgProfile rendered only as
    /// ActiveOrgScope's child content. Sequence numbers are literal constants so the renderer can
    /// match frames between renders; keep them fixed.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PracticeGuard>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(guard =>
        {
            guard.OpenComponent<ActiveOrgScope>(2);
            guard.AddAttribute(3, "ChildContent", (RenderFragment<Guid>)(orgId => scope =>
            {
                scope.OpenComponent<OrgProfile>(4);
                scope.AddComponentParameter(5, "OrgId", orgId);
                scope.CloseComponent();
            }));
            guard.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
