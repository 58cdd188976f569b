using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Cyvidex.App.Shared.Components;

namespace Cyvidex.App.Shared.Pages.Practice;

/// <summary>
/// Practice Setup > Services: fee-range + levels-of-support config in the practice (keeps cyvidex admin out of
/// per-org fee decisions). Org resolved from the active scope.
/// </summary>
[Route("/practice/appointments/service-setup")]
public class PracticeServiceSetup : ComponentBase
{
    /// <summary>
    /// OrgId is whatever Guid ActiveOrgScope passes when it renders its child content. The route
    /// carries no org id, so the URL does not pick which org ServiceSetupView edits.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PracticeGuard>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(guard =>
        {
            guard.OpenComponent<ActiveOrgScope>(2);
            guard.AddAttribute(3, "ChildContent", (RenderFragment<Guid>)(orgId => scope =>
            {
                scope.OpenComponent<ServiceSetupView>(4);
                scope.AddComponentParameter(5, "OrgId", orgId);
                scope.CloseComponent();
            }));
            guard.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
