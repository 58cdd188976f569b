namespace Cyvidex.App.Shared.Pages.Pt;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Admin;

/// <summary>
/// PT‑side billing page — the full <see cref="OrgBilling"/>
/// component bound to the active organization.
/// <para>
/// Access is gated by <see cref="PtAdminGuard"/>; the org ID
/// comes from <see cref="ActiveOrgScope"/>.
/// </para>
/// </summary>
[Route("/pt/subscription")]
public class PtBillingPage : ComponentBase
{
    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // OrgBilling sits inside the guard's child content and is only built when the guard
        // renders that content.
        builder.OpenComponent<PtAdminGuard>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(guard =>
        {
            guard.OpenComponent<ActiveOrgScope>(2);
            // ActiveOrgScope passes the org ID into this template, so OrgBilling is rebuilt with
            // whatever organization the scope currently supplies.
            guard.AddAttribute(3, "ChildContent", (RenderFragment<Guid>)(orgId => scope =>
            {
                scope.OpenComponent<OrgBilling>(4);
                scope.AddComponentParameter(5, "OrgId", orgId);
                scope.CloseComponent();
            }));
            guard.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
