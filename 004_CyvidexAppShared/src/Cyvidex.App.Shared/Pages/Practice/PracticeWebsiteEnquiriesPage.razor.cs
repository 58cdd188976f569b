/*
 * Hosts SiteEnquiriesInbox at the practice enquiries route, wrapped first in PracticeGuard and
 * then in ActiveOrgScope. ActiveOrgScope's RenderFragment<Guid> child content receives the org id
 * and passes it as the inbox's OrgId parameter. The page holds no state and makes no API calls, so
 * loading and listing the enquiries happen in the inbox component.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Site;

namespace Cyvidex.App.Shared.Pages.Practice;

/// <summary>
/// Practice-member enquiry inbox — the public-site enquiry form's lead destination.
/// </summary>
[Route("/practice/website/enquiries")]
public class PracticeWebsiteEnquiriesPage : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PracticeGuard>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(guard =>
        {
            guard.OpenComponent<ActiveOrgScope>(2);
            guard.AddAttribute(3, "ChildContent", (RenderFragment<Guid>)(orgId => scope =>
            {
                scope.OpenComponent<SiteEnquiriesInbox>(4);
                scope.AddComponentParameter(5, "OrgId", orgId);
                scope.CloseComponent();
            }));
            guard.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
