/*
 * Routes a page that wraps a member-packages view in ClubGuard and ActiveOrgScope and holds no
 * state of its own.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Cyvidex.App.Shared.Components;

namespace Cyvidex.App.Shared.Pages.Club;

[Route("/club/appointments/member-packages")]
public class ClubMemberPackages : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ClubGuard>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(guard =>
        {
            guard.OpenComponent<ActiveOrgScope>(0);
            // A RenderFragment<Guid> makes this content a template: ActiveOrgScope supplies the
            // organisation id when it invokes it, and that id is forwarded as the view's OrgId.
            guard.AddAttribute(1, "ChildContent", (RenderFragment<Guid>)(orgId => scope =>
            {
                scope.OpenComponent<MemberPackagesView>(0);
                scope.AddComponentParameter(1, "OrgId", orgId);
                scope.CloseComponent();
            }));
            guard.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
