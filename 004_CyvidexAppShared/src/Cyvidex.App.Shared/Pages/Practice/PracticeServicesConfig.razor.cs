/*
 * Maps the practice appointment-services route to ServicesConfigView, which renders inside
 * PracticeGuard and then ActiveOrgScope.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Cyvidex.App.Shared.Components;

namespace Cyvidex.App.Shared.Pages.Practice;

[Route("/practice/appointments/services")]
public class PracticeServicesConfig : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PracticeGuard>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(guard =>
        {
            guard.OpenComponent<ActiveOrgScope>(2);
            // The Guid argument of this RenderFragment<Guid> is the org id that ActiveOrgScope
            // supplies, and it is forwarded as the view's OrgId; the page itself loads nothing.
            guard.AddAttribute(3, "ChildContent", (RenderFragment<Guid>)(orgId => scope =>
            {
                scope.OpenComponent<ServicesConfigView>(4);
                scope.AddComponentParameter(5, "OrgId", orgId);
                scope.CloseComponent();
            }));
            guard.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
