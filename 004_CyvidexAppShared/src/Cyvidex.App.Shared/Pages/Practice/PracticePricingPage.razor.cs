using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Admin;

namespace Cyvidex.App.Shared.Pages.Practice;

/// <summary>
/// Practice-member entry point for the org's pricing & deposits page.
/// Mirrors Admin/OrgPricing/[Id] but lets the practice member manage
/// their own org without going through the super-admin console.
/// </summary>
[Route("/practice/pricing")]
public class PracticePricingPage : ComponentBase
{
    /// <summary>
    /// PracticeGuard wraps ActiveOrgScope, which wraps OrgPricing. The org id is the Guid that
    /// ActiveOrgScope passes to its child content, not a route value, so the route takes no
    /// parameter.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PracticeGuard>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(guard =>
        {
            guard.OpenComponent<ActiveOrgScope>(2);
            guard.AddAttribute(3, "ChildContent", (RenderFragment<Guid>)(orgId => scope =>
            {
                scope.OpenComponent<OrgPricing>(4);
                scope.AddComponentParameter(5, "OrgId", orgId);
                scope.CloseComponent();
            }));
            guard.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
