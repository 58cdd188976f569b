/*
 * Renders the package configuration page at the practice appointments route, using the same
 * nesting as the other practice pages: PracticeGuard, then ActiveOrgScope, then
 * PackagesConfigView.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Cyvidex.App.Shared.Components;

namespace Cyvidex.App.Shared.Pages.Practice;

/// <summary>
/// Praxis-Paketkonfiguration: Inhalt <see cref="PackagesConfigView"/> mit der Praxis-org
/// (aus <see cref="ActiveOrgScope"/>), hinter PracticeGuard.
/// </summary>
[Route("/practice/appointments/packages")]
public class PracticePackages : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PracticeGuard>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(guard =>
        {
            guard.OpenComponent<ActiveOrgScope>(2);
            // ActiveOrgScope calls this template with the org id; the lambda returns a fragment
            // that opens PackagesConfigView with that id as OrgId.
            guard.AddAttribute(3, "ChildContent", (RenderFragment<Guid>)(orgId => content =>
            {
                content.OpenComponent<PackagesConfigView>(4);
                content.AddComponentParameter(5, "OrgId", orgId);
                content.CloseComponent();
            }));
            guard.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
