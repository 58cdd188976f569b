/*
 * Five routed pages under /hair that differ only in the inner view they render:
 * ResourcesConfigView, ServicesConfigView, PackagesConfigView, MemberPackagesView and
 * AdminScheduleView. Each builds the same three-level tree, guard then scope then view, and
 * forwards the Guid from ActiveOrgScope as the view's OrgId. None keeps fields or overrides
 * lifecycle methods, so any per-organisation state lives in the inner views and in what the scope
 * supplies. Adding a page means copying one class, changing the route and the view type, and
 * keeping the sequence numbers as literals.
 */
#nullable enable
namespace Cyvidex.App.Shared.Pages.Hair;

using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Admin;

// =====================================================================
// Hair-salon landing pages. Each one is just a route wrapping an
// existing scheduler admin view in the salon admin guard and the
// active organisation scope.
// =====================================================================

[Route("/hair/resources")]
public class HairSalonResources : ComponentBase
{
    /// <summary>
    /// Builds guard, scope and ResourcesConfigView in that order; the nesting decides which wrapper
    /// is outermost, so swapping the two outer Open calls would put the scope outside the guard.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<HairSalonAdminGuard>(0);
        __builder.AddAttribute(1, "ChildContent", (RenderFragment
        )((global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2) => {
            __builder2.OpenComponent<ActiveOrgScope>(2);
            // The Guid argument is whatever ActiveOrgScope passes when it invokes this template;
            // the page never reads or stores it anywhere else.
            __builder2.AddAttribute(3, "ChildContent", (RenderFragment<Guid>)((orgId) => (__builder3) => {
                __builder3.OpenComponent<global::Cyvidex.App.Shared.Components.ResourcesConfigView>(4);
                __builder3.AddComponentParameter(5, "OrgId", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Guid>(orgId));
                __builder3.CloseComponent();
            }
            ));
            __builder2.CloseComponent();
        }
        ));
        __builder.CloseComponent();
    }
}

/// <summary>
/// Same tree as HairSalonResources but with ServicesConfigView at /hair/services; its sequence
/// numbers restart at 0 because they are scoped to this BuildRenderTree method.
/// </summary>
[Route("/hair/services")]
public class HairSalonServices : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<HairSalonAdminGuard>(0);
        __builder.AddAttribute(1, "ChildContent", (RenderFragment
        )((global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2) => {
            __builder2.OpenComponent<ActiveOrgScope>(2);
            // RenderFragment<Guid> is a delegate returning a RenderFragment, hence the two
            // lambdas: the outer takes orgId, the inner writes frames into __builder3.
            __builder2.AddAttribute(3, "ChildContent", (RenderFragment<Guid>)((orgId) => (__builder3) => {
                __builder3.OpenComponent<global::Cyvidex.App.Shared.Components.ServicesConfigView>(4);
                __builder3.AddComponentParameter(5, "OrgId", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Guid>(orgId));
                __builder3.CloseComponent();
            }
            ));
            __builder2.CloseComponent();
        }
        ));
        __builder.CloseComponent();
    }
}

/// <summary>
/// /hair/packages renders PackagesConfigView for the scoped organisation.
/// </summary>
[Route("/hair/packages")]
public class HairSalonPackages : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<HairSalonAdminGuard>(0);
        __builder.AddAttribute(1, "ChildContent", (RenderFragment
        )((global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2) => {
            __builder2.OpenComponent<ActiveOrgScope>(2);
            __builder2.AddAttribute(3, "ChildContent", (RenderFragment<Guid>)((orgId) => (__builder3) => {
                __builder3.OpenComponent<global::Cyvidex.App.Shared.Components.PackagesConfigView>(4);
                // OrgId is the only parameter passed; no other values reach PackagesConfigView
                // from here.
                __builder3.AddComponentParameter(5, "OrgId", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Guid>(orgId));
                __builder3.CloseComponent();
            }
            ));
            __builder2.CloseComponent();
        }
        ));
        __builder.CloseComponent();
    }
}

/// <summary>
/// /hair/member-packages renders MemberPackagesView with the scoped OrgId.
/// </summary>
[Route("/hair/member-packages")]
public class HairSalonMemberPackages : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<HairSalonAdminGuard>(0);
        __builder.AddAttribute(1, "ChildContent", (RenderFragment
        )((global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2) => {
            __builder2.OpenComponent<ActiveOrgScope>(2);
            __builder2.AddAttribute(3, "ChildContent", (RenderFragment<Guid>)((orgId) => (__builder3) => {
                __builder3.OpenComponent<global::Cyvidex.App.Shared.Components.MemberPackagesView>(4);
                // TypeCheck<Guid> returns orgId unchanged; it only pins the argument's type to
                // Guid.
                __builder3.AddComponentParameter(5, "OrgId", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Guid>(orgId));
                __builder3.CloseComponent();
            }
            ));
            __builder2.CloseComponent();
        }
        ));
        __builder.CloseComponent();
    }
}

/// <summary>
/// /hair/appointments shows AdminScheduleView for the Guid that ActiveOrgScope provides.
/// </summary>
[Route("/hair/appointments")]
public class HairSalonAppointments : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<HairSalonAdminGuard>(0);
        __builder.AddAttribute(1, "ChildContent", (RenderFragment
        )((global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2) => {
            __builder2.OpenComponent<ActiveOrgScope>(2);
            __builder2.AddAttribute(3, "ChildContent", (RenderFragment<Guid>)((orgId) => (__builder3) => {
                __builder3.OpenComponent<global::Cyvidex.App.Shared.Components.AdminScheduleView>(4);
                __builder3.AddComponentParameter(5, "OrgId", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Guid>(orgId));
                __builder3.CloseComponent();
            }
            ));
            __builder2.CloseComponent();
        }
        ));
        // Closing the guard last ends the outermost frame; each CloseComponent pairs with the
        // nearest unclosed OpenComponent.
        __builder.CloseComponent();
    }
}
