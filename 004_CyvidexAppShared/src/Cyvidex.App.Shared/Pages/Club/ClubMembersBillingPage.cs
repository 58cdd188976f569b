/*
 * Routes the members-billing page, which wraps OrgMemberBilling in ClubGuard and ActiveOrgScope
 * and holds no state of its own.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Admin;

namespace Cyvidex.App.Shared.Pages.Club;

[Route("/club/members-billing")]
public class ClubMembersBillingPage : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ClubGuard>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(guard =>
        {
            guard.OpenComponent<ActiveOrgScope>(0);
            // ActiveOrgScope invokes this template with the organisation id, and the page passes
            // that id to OrgMemberBilling as OrgId; the page itself never looks up the
            // organisation.
            guard.AddAttribute(1, "ChildContent", (RenderFragment<Guid>)(orgId => scope =>
            {
                scope.OpenComponent<OrgMemberBilling>(0);
                scope.AddComponentParameter(1, "OrgId", orgId);
                scope.CloseComponent();
            }));
            guard.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
