using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Site;

namespace Cyvidex.App.Shared.Pages.Spa;

/// <summary>
/// Standalone Spa enquiries inbox (/spa/website/enquiries). Gates by the
/// same SpaAdminGuard as the website editor; renders the shared
/// SiteEnquiriesInbox against the active org (ActiveOrgScope).
/// </summary>
[Route("/spa/website/enquiries")]
public class SpaWebsiteEnquiriesPage : ComponentBase
{
    /// <summary>
    /// Shares SpaAdminGuard with the website editor, so whoever can edit the site can also read its
    /// enquiries.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SpaAdminGuard>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(guard =>
        {
            guard.OpenComponent<ActiveOrgScope>(2);
            // The inbox gets a non-nullable org id from the ActiveOrgScope template, not from
            // IActiveGymState directly.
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
