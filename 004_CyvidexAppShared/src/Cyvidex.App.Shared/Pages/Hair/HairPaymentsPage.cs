/*
 * Puts OrgPayments at /hair/payments, rendered inside HairSalonAdminGuard and ActiveOrgScope, with
 * the scope's Guid passed in as OrgId.
 */
#nullable enable
namespace Cyvidex.App.Shared.Pages.Hair;

using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Admin;

[Route("/hair/payments")]
public class HairPaymentsPage : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<HairSalonAdminGuard>(0);
        __builder.AddAttribute(1, "ChildContent", (RenderFragment
        )((global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2) => {
            __builder2.OpenComponent<ActiveOrgScope>(2);
            // The fragment is a function of the Guid: each time ActiveOrgScope invokes it, a fresh
            // OrgPayments frame gets that value, so a changed Guid reaches the component as a new
            // parameter.
            __builder2.AddAttribute(3, "ChildContent", (RenderFragment<Guid>)((orgId) => (__builder3) => {
                __builder3.OpenComponent<global::Cyvidex.App.Shared.Components.Admin.OrgPayments>(4);
                __builder3.AddComponentParameter(5, "OrgId", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Guid>(orgId));
                __builder3.CloseComponent();
            }
            ));
            // Each Open must be matched by a Close in reverse order; dropping one leaves the
            // render tree unbalanced.
            __builder2.CloseComponent();
        }
        ));
        __builder.CloseComponent();
    }
}
