/*
 * Holds no state. It builds a guard, then an org scope, then a child tree, with WebsiteEditor as
 * the innermost component.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Site;

namespace Cyvidex.App.Shared.Pages.Spa;

/// <summary>
/// Standalone Spa editorial page (/spa/website) embedding the shared
/// WebsiteEditor for the active org (ActiveOrgScope).
/// Gated by SpaAdminGuard.
/// </summary>
[Route("/spa/website")]
public class SpaWebsiteEditorPage : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SpaAdminGuard>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(guard =>
        {
            guard.OpenComponent<ActiveOrgScope>(2);
            // The org id arrives as the argument of this RenderFragment<Guid> from ActiveOrgScope.
            // It is forwarded unchanged as WebsiteEditor's OrgId parameter.
            guard.AddAttribute(3, "ChildContent", (RenderFragment<Guid>)(orgId => scope =>
            {
                scope.OpenComponent<WebsiteEditor>(4);
                scope.AddComponentParameter(5, "OrgId", orgId);
                scope.CloseComponent();
            }));
            guard.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
