/*
 * Renders the practice subscription page as three nested components: PracticeGuard wraps
 * ActiveOrgScope, and OrgBilling is rendered inside it with the org id that the scope supplies.
 * The page keeps no state of its own.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Admin;
using Cyvidex.App.Shared.Resources;

namespace Cyvidex.App.Shared.Pages.Practice;

/// <summary>
/// Praxis-Abrechnung: <see cref="OrgBilling"/> im Praxis-Kontext (org aus <see cref="ActiveOrgScope"/>).
/// </summary>
[Route("/practice/subscription")]
public class PracticeBillingPage : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PracticeGuard>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(guard =>
        {
            guard.OpenComponent<ActiveOrgScope>(2);
            // Typed as RenderFragment<Guid>, the child content is a template that ActiveOrgScope
            // invokes with the org id.
            guard.AddAttribute(3, "ChildContent", (RenderFragment<Guid>)(orgId => content =>
            {
                content.OpenComponent<OrgBilling>(4);
                content.AddComponentParameter(5, "OrgId", orgId);
                content.CloseComponent();
            }));
            guard.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
