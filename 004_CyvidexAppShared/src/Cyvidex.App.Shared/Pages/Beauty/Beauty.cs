/*
 * Maps ten routes under /beauty to admin pages, and each page builds the same three-level render
 * tree by hand. A page opens BeautySalonAdminGuard and gives it a ChildContent fragment. That
 * fragment opens ActiveOrgScope and gives it a ChildContent template that takes a Guid. When the
 * scope invokes the template with an organization id, the template opens one feature component and
 * passes the id as its OrgId parameter. The pages differ only in their route and that innermost
 * component, and none of them holds state or takes parameters of its own.
 */
using Microsoft.AspNetCore.Components;

namespace Cyvidex.App.Shared.Pages.Beauty;

/// <summary>Salon admin members &amp; billing overview.</summary>
[Route("/beauty/members-billing")]
public class BeautyMembersBillingPage : ComponentBase
{
    /// <summary>
    /// Renders by emitting frames directly through the builder, so every Open call must be matched
    /// by a Close on the same builder, or the render tree is malformed.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // The integers 0 to 5 are sequence numbers that Blazor's diff uses to match frames between
        // renders. They must stay fixed per call site and rise in source order; renumbering them
        // makes the renderer rebuild frames instead of updating them.
        __builder.OpenComponent<Cyvidex.App.Shared.Components.BeautySalonAdminGuard>(0);
        // The fragment is passed as an attribute named ChildContent, so it binds to the guard's
        // parameter of that name. The guard decides whether and when to invoke it, and inside the
        // lambda only __builder2 may be used, not the outer builder.
        __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder2 => {
            // ActiveOrgScope sits inside the guard's content, so it is created only if the guard
            // renders that content.
            __builder2.OpenComponent<Cyvidex.App.Shared.Components.ActiveOrgScope>(2);
            // RenderFragment<Guid> is a template: ActiveOrgScope calls it with a Guid and gets
            // back a fragment. So orgId is whatever value the scope supplies at that render, and
            // this inner lambda runs again each time the scope invokes it.
            __builder2.AddAttribute(3, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<System.Guid>)(orgId => __builder3 =>
            {
                __builder3.OpenComponent<Cyvidex.App.Shared.Components.Admin.OrgMemberBilling>(4);
                // TypeCheck returns orgId unchanged. AddComponentParameter sets it as the
                // component parameter named OrgId; a component without a parameter of that name
                // would throw when its parameters are set.
                __builder3.AddComponentParameter(5, "OrgId", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(orgId));
                // Closing here, inside __builder3, keeps the template's frames balanced before
                // control returns to the scope that invoked it.
                __builder3.CloseComponent();
            }));
            // Closes ActiveOrgScope on __builder2, the builder it was opened on.
            __builder2.CloseComponent();
        }));
        // Closes the guard last, so the outer Open/Close pair encloses everything the page emits.
        __builder.CloseComponent();
    }
}

/// <summary>Salon admin subscription &amp; payments.</summary>
[Route("/beauty/subscription")]
public class BeautyBillingPage : ComponentBase
{
    /// <summary>
    /// Same structure as the members-billing page; only the innermost component differs, so any
    /// change to the wrapper order should be made on every page alike.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<Cyvidex.App.Shared.Components.BeautySalonAdminGuard>(0);
        __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder2 => {
            __builder2.OpenComponent<Cyvidex.App.Shared.Components.ActiveOrgScope>(2);
            __builder2.AddAttribute(3, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<System.Guid>)(orgId => __builder3 =>
            {
                __builder3.OpenComponent<Cyvidex.App.Shared.Components.Admin.OrgBilling>(4);
                // The organization id reaching OrgBilling comes only from ActiveOrgScope, never
                // from the URL, since this route has no parameters.
                __builder3.AddComponentParameter(5, "OrgId", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(orgId));
                __builder3.CloseComponent();
            }));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }
}

/// <summary>Salon admin payment history.</summary>
[Route("/beauty/payments")]
public class BeautyPaymentsPage : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<Cyvidex.App.Shared.Components.BeautySalonAdminGuard>(0);
        __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder2 => {
            __builder2.OpenComponent<Cyvidex.App.Shared.Components.ActiveOrgScope>(2);
            // Payments are shown for whichever organization the scope hands to this template, so
            // switching the active organization changes the data without changing the route.
            __builder2.AddAttribute(3, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<System.Guid>)(orgId => __builder3 =>
            {
                // OrgPayments is opened with sequence 4, matching the other pages; sequence
                // numbers only need to be unique and ordered within this one method.
                __builder3.OpenComponent<Cyvidex.App.Shared.Components.Admin.OrgPayments>(4);
                __builder3.AddComponentParameter(5, "OrgId", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(orgId));
                __builder3.CloseComponent();
            }));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }
}

/// <summary>Salon admin pricing.</summary>
[Route("/beauty/pricing")]
public class BeautyPricingPage : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<Cyvidex.App.Shared.Components.BeautySalonAdminGuard>(0);
        __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder2 => {
            __builder2.OpenComponent<Cyvidex.App.Shared.Components.ActiveOrgScope>(2);
            // The template parameter is named orgId here and on every page; renaming it requires
            // changing the TypeCheck argument below as well.
            __builder2.AddAttribute(3, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<System.Guid>)(orgId => __builder3 =>
            {
                __builder3.OpenComponent<Cyvidex.App.Shared.Components.Admin.OrgPricing>(4);
                __builder3.AddComponentParameter(5, "OrgId", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(orgId));
                __builder3.CloseComponent();
            }));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }
}

/// <summary>Beauty salon profile editor.</summary>
[Route("/beauty/profile")]
public class BeautyProfilePage : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<Cyvidex.App.Shared.Components.BeautySalonAdminGuard>(0);
        __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder2 => {
            __builder2.OpenComponent<Cyvidex.App.Shared.Components.ActiveOrgScope>(2);
            // The profile editor receives the same Guid-based template; if the scope never invokes
            // it, OrgProfile is never created.
            __builder2.AddAttribute(3, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<System.Guid>)(orgId => __builder3 =>
            {
                __builder3.OpenComponent<Cyvidex.App.Shared.Components.Admin.OrgProfile>(4);
                __builder3.AddComponentParameter(5, "OrgId", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(orgId));
                __builder3.CloseComponent();
            }));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }
}

/// <summary>Salon admin appointments.</summary>
[Route("/beauty/appointments")]
public class BeautySalonAppointments : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<Cyvidex.App.Shared.Components.BeautySalonAdminGuard>(0);
        __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder2 => {
            __builder2.OpenComponent<Cyvidex.App.Shared.Components.ActiveOrgScope>(2);
            __builder2.AddAttribute(3, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<System.Guid>)(orgId => __builder3 =>
            {
                // AdminScheduleView lives in Components rather than Components.Admin, unlike the
                // first five pages, but it receives the same OrgId parameter.
                __builder3.OpenComponent<Cyvidex.App.Shared.Components.AdminScheduleView>(4);
                __builder3.AddComponentParameter(5, "OrgId", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(orgId));
                __builder3.CloseComponent();
            }));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }
}

/// <summary>Salon admin member packages.</summary>
[Route("/beauty/member-packages")]
public class BeautySalonMemberPackages : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<Cyvidex.App.Shared.Components.BeautySalonAdminGuard>(0);
        __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder2 => {
            __builder2.OpenComponent<Cyvidex.App.Shared.Components.ActiveOrgScope>(2);
            __builder2.AddAttribute(3, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<System.Guid>)(orgId => __builder3 =>
            {
                // MemberPackagesView receives only OrgId; any filtering by member has to happen
                // inside that component.
                __builder3.OpenComponent<Cyvidex.App.Shared.Components.MemberPackagesView>(4);
                __builder3.AddComponentParameter(5, "OrgId", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(orgId));
                __builder3.CloseComponent();
            }));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }
}

/// <summary>Salon packages management.</summary>
[Route("/beauty/packages")]
public class BeautySalonPackages : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<Cyvidex.App.Shared.Components.BeautySalonAdminGuard>(0);
        __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder2 => {
            __builder2.OpenComponent<Cyvidex.App.Shared.Components.ActiveOrgScope>(2);
            __builder2.AddAttribute(3, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<System.Guid>)(orgId => __builder3 =>
            {
                // PackagesConfigView is created fresh under each scope invocation and is matched
                // across renders by its sequence number 4.
                __builder3.OpenComponent<Cyvidex.App.Shared.Components.PackagesConfigView>(4);
                __builder3.AddComponentParameter(5, "OrgId", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(orgId));
                __builder3.CloseComponent();
            }));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }
}

/// <summary>Salon resources management.</summary>
[Route("/beauty/resources")]
public class BeautySalonResources : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<Cyvidex.App.Shared.Components.BeautySalonAdminGuard>(0);
        __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder2 => {
            __builder2.OpenComponent<Cyvidex.App.Shared.Components.ActiveOrgScope>(2);
            __builder2.AddAttribute(3, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<System.Guid>)(orgId => __builder3 =>
            {
                // ResourcesConfigView receives the organization id the same way; the guard and
                // scope wrappers apply before any of its own logic runs.
                __builder3.OpenComponent<Cyvidex.App.Shared.Components.ResourcesConfigView>(4);
                __builder3.AddComponentParameter(5, "OrgId", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(orgId));
                __builder3.CloseComponent();
            }));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }
}

/// <summary>Salon services management.</summary>
[Route("/beauty/services")]
public class BeautySalonServices : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<Cyvidex.App.Shared.Components.BeautySalonAdminGuard>(0);
        __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder2 => {
            __builder2.OpenComponent<Cyvidex.App.Shared.Components.ActiveOrgScope>(2);
            __builder2.AddAttribute(3, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<System.Guid>)(orgId => __builder3 =>
            {
                // ServicesConfigView completes the set; all ten pages pass exactly one parameter,
                // OrgId, to their feature component.
                __builder3.OpenComponent<Cyvidex.App.Shared.Components.ServicesConfigView>(4);
                __builder3.AddComponentParameter(5, "OrgId", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(orgId));
                __builder3.CloseComponent();
            }));
            __builder2.CloseComponent();
        }));
        // Final Close for the services page; every page ends with its guard closed on the
        // top-level builder.
        __builder.CloseComponent();
    }
}
