/*
 * Hosts WebsiteEditor at the practice website route, wrapped first in PracticeGuard and then in
 * ActiveOrgScope. ActiveOrgScope's RenderFragment<Guid> child content receives the org id and
 * forwards it as the editor's OrgId parameter. The page has no fields, injections or lifecycle
 * code, so all editing behaviour sits in WebsiteEditor.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Site;

namespace Cyvidex.App.Shared.Pages.Practice;

/// <summary>
/// Practice-member page for editing the org's public website. Org resolved
/// from the active scope.
/// </summary>
[Route("/practice/website")]
public class PracticeWebsiteEditorPage : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PracticeGuard>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(guard =>
        {
            guard.OpenComponent<ActiveOrgScope>(2);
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
