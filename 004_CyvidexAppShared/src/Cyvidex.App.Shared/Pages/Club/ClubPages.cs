/*
 * Routed club portal pages that each render the same three-level tree. ClubGuard is the outer
 * component. ActiveOrgScope sits inside it, and its templated content receives an organization
 * Guid and hands it as OrgId to a single view. Only the view at the bottom differs between pages.
 * ClubSettings is a partial class with no shown route: this part loads club stats through the Api
 * property declared in the other partial and keeps the resulting organization id plus a loading
 * flag.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Admin;
using Cyvidex.App.Shared.Components.Site;

namespace Cyvidex.App.Shared.Pages.Club;

/// <summary>
/// Club portal pages. Each org-scoped page wraps its body in
/// <see cref="ClubGuard"/>, then <see cref="ActiveOrgScope"/>,
/// and passes <c>OrgId</c> to a shared component.
/// </summary>
[Route("/club/appointments/services")]
public class ClubServicesConfig : ComponentBase
{
    /// <summary>
    /// The frame sequence numbers 0 to 5 are literal constants because render-tree diffing matches
    /// frames by these numbers across renders. If they were computed or reused for other frames,
    /// diffing could pair the wrong frames.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<ClubGuard>(0);
        // The guard's content is a plain RenderFragment. This lambda runs only when ClubGuard
        // invokes its ChildContent, so nothing below it is built otherwise.
        __builder.AddAttribute(1, "ChildContent", (RenderFragment)(__builder2 => {
            __builder2.OpenComponent<ActiveOrgScope>(2);
            // ActiveOrgScope takes a RenderFragment<Guid>. The outer lambda receives orgId from
            // the scope and returns the inner fragment, so the view is built with whatever id the
            // scope passes in. The cast gives the lambda that delegate type.
            __builder2.AddAttribute(3, "ChildContent", (RenderFragment<System.Guid>)((System.Guid orgId) => (RenderFragment)(__builder3 => {
                __builder3.OpenComponent<ServicesConfigView>(4);
                // The parameter name "OrgId" is a string and must match the view's parameter
                // property exactly. The Guid is boxed to object for the builder call.
                __builder3.AddComponentParameter(5, "OrgId", (object)(System.Guid)(orgId));
                __builder3.CloseComponent();
            }
            )));
            // Each CloseComponent pairs with the most recent unclosed OpenComponent. The inner
            // scope must close before the guard, or the builder's frame nesting is broken.
            __builder2.CloseComponent();
        }
        ));
        __builder.CloseComponent();
    }
}

/// <summary>
/// Same guard and scope nesting as ClubServicesConfig, with ResourcesConfigView at the bottom of
/// the tree.
/// </summary>
[Route("/club/appointments/resources")]
public class ClubResourcesConfig : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<ClubGuard>(0);
        __builder.AddAttribute(1, "ChildContent", (RenderFragment)(__builder2 => {
            __builder2.OpenComponent<ActiveOrgScope>(2);
            __builder2.AddAttribute(3, "ChildContent", (RenderFragment<System.Guid>)((System.Guid orgId) => (RenderFragment)(__builder3 => {
                __builder3.OpenComponent<ResourcesConfigView>(4);
                __builder3.AddComponentParameter(5, "OrgId", (object)(System.Guid)(orgId));
                __builder3.CloseComponent();
            }
            )));
            __builder2.CloseComponent();
        }
        ));
        __builder.CloseComponent();
    }
}

/// <summary>
/// Same nesting, with PackagesConfigView receiving the scoped organization id.
/// </summary>
[Route("/club/appointments/packages")]
public class ClubPackages : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<ClubGuard>(0);
        __builder.AddAttribute(1, "ChildContent", (RenderFragment)(__builder2 => {
            __builder2.OpenComponent<ActiveOrgScope>(2);
            __builder2.AddAttribute(3, "ChildContent", (RenderFragment<System.Guid>)((System.Guid orgId) => (RenderFragment)(__builder3 => {
                __builder3.OpenComponent<PackagesConfigView>(4);
                __builder3.AddComponentParameter(5, "OrgId", (object)(System.Guid)(orgId));
                __builder3.CloseComponent();
            }
            )));
            __builder2.CloseComponent();
        }
        ));
        __builder.CloseComponent();
    }
}

/// <summary>
/// Same nesting, with OrgPricing receiving the scoped organization id.
/// </summary>
[Route("/club/pricing")]
public class ClubPricingPage : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<ClubGuard>(0);
        __builder.AddAttribute(1, "ChildContent", (RenderFragment)(__builder2 => {
            __builder2.OpenComponent<ActiveOrgScope>(2);
            __builder2.AddAttribute(3, "ChildContent", (RenderFragment<System.Guid>)((System.Guid orgId) => (RenderFragment)(__builder3 => {
                __builder3.OpenComponent<OrgPricing>(4);
                __builder3.AddComponentParameter(5, "OrgId", (object)(System.Guid)(orgId));
                __builder3.CloseComponent();
            }
            )));
            __builder2.CloseComponent();
        }
        ));
        __builder.CloseComponent();
    }
}

/// <summary>
/// Same nesting, with OrgPayments receiving the scoped organization id.
/// </summary>
[Route("/club/payments")]
public class ClubPaymentsPage : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<ClubGuard>(0);
        __builder.AddAttribute(1, "ChildContent", (RenderFragment)(__builder2 => {
            __builder2.OpenComponent<ActiveOrgScope>(2);
            __builder2.AddAttribute(3, "ChildContent", (RenderFragment<System.Guid>)((System.Guid orgId) => (RenderFragment)(__builder3 => {
                __builder3.OpenComponent<OrgPayments>(4);
                __builder3.AddComponentParameter(5, "OrgId", (object)(System.Guid)(orgId));
                __builder3.CloseComponent();
            }
            )));
            __builder2.CloseComponent();
        }
        ));
        __builder.CloseComponent();
    }
}

/// <summary>
/// Same nesting, with OrgProfile receiving the scoped organization id.
/// </summary>
[Route("/club/profile")]
public class ClubProfilePage : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<ClubGuard>(0);
        __builder.AddAttribute(1, "ChildContent", (RenderFragment)(__builder2 => {
            __builder2.OpenComponent<ActiveOrgScope>(2);
            __builder2.AddAttribute(3, "ChildContent", (RenderFragment<System.Guid>)((System.Guid orgId) => (RenderFragment)(__builder3 => {
                __builder3.OpenComponent<OrgProfile>(4);
                __builder3.AddComponentParameter(5, "OrgId", (object)(System.Guid)(orgId));
                __builder3.CloseComponent();
            }
            )));
            __builder2.CloseComponent();
        }
        ));
        __builder.CloseComponent();
    }
}

public partial class ClubSettings : ComponentBase
{
    [Inject] private ILogger<ClubSettings> Logger { get; set; } = default!;

    /// <summary>
    /// Stays null if the stats call returns null, if it has no OrganizationId, or if the call
    /// throws.
    /// </summary>
    private System.Guid? _orgId;
    /// <summary>
    /// Starts true so that the render taking place while the first await is pending sees the
    /// loading state.
    /// </summary>
    private bool _loading = true;

    protected override async Task OnInitializedAsync()
    {
        _loading = true;
        try
        {
            // Api is injected in the other partial file. While this await is pending, the
            // component can render with _loading still true.
            var stats = await Api.GetClubStatsAsync();
            // The null-conditional turns a null stats result into a null id instead of throwing.
            _orgId = stats?.OrganizationId;
            Logger.LogInformation("Club.Settings.Page loaded club settings HasOrg={HasOrg}", _orgId.HasValue);
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Club.Settings.Page failed to load club settings");
            // The exception is logged and then rethrown so it reaches the framework's error
            // handling. The finally block still clears _loading before it propagates.
            throw;
        }
        finally { _loading = false; }
    }
}

/// <summary>
/// Same nesting, with StaffAvailabilityView receiving the scoped organization id.
/// </summary>
[Route("/club/appointments/availability")]
public class ClubStaffAvailability : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<ClubGuard>(0);
        __builder.AddAttribute(1, "ChildContent", (RenderFragment)(__builder2 => {
            __builder2.OpenComponent<ActiveOrgScope>(2);
            __builder2.AddAttribute(3, "ChildContent", (RenderFragment<System.Guid>)((System.Guid orgId) => (RenderFragment)(__builder3 => {
                __builder3.OpenComponent<StaffAvailabilityView>(4);
                __builder3.AddComponentParameter(5, "OrgId", (object)(System.Guid)(orgId));
                __builder3.CloseComponent();
            }
            )));
            __builder2.CloseComponent();
        }
        ));
        __builder.CloseComponent();
    }
}

/// <summary>
/// Same nesting, with ServiceSetupView receiving the scoped organization id.
/// </summary>
[Route("/club/appointments/service-setup")]
public class ClubServiceSetup : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<ClubGuard>(0);
        __builder.AddAttribute(1, "ChildContent", (RenderFragment)(__builder2 => {
            __builder2.OpenComponent<ActiveOrgScope>(2);
            __builder2.AddAttribute(3, "ChildContent", (RenderFragment<System.Guid>)((System.Guid orgId) => (RenderFragment)(__builder3 => {
                __builder3.OpenComponent<ServiceSetupView>(4);
                __builder3.AddComponentParameter(5, "OrgId", (object)(System.Guid)(orgId));
                __builder3.CloseComponent();
            }
            )));
            __builder2.CloseComponent();
        }
        ));
        __builder.CloseComponent();
    }
}

/// <summary>
/// Same nesting, with WebsiteEditor receiving the scoped organization id.
/// </summary>
[Route("/club/website")]
public class ClubWebsiteEditorPage : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<ClubGuard>(0);
        __builder.AddAttribute(1, "ChildContent", (RenderFragment)(__builder2 => {
            __builder2.OpenComponent<ActiveOrgScope>(2);
            __builder2.AddAttribute(3, "ChildContent", (RenderFragment<System.Guid>)((System.Guid orgId) => (RenderFragment)(__builder3 => {
                __builder3.OpenComponent<WebsiteEditor>(4);
                __builder3.AddComponentParameter(5, "OrgId", (object)(System.Guid)(orgId));
                __builder3.CloseComponent();
            }
            )));
            __builder2.CloseComponent();
        }
        ));
        __builder.CloseComponent();
    }
}

/// <summary>
/// Same nesting, with SiteEnquiriesInbox receiving the scoped organization id; the last of the
/// routed club pages.
/// </summary>
[Route("/club/website/enquiries")]
public class ClubWebsiteEnquiriesPage : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<ClubGuard>(0);
        __builder.AddAttribute(1, "ChildContent", (RenderFragment)(__builder2 => {
            __builder2.OpenComponent<ActiveOrgScope>(2);
            __builder2.AddAttribute(3, "ChildContent", (RenderFragment<System.Guid>)((System.Guid orgId) => (RenderFragment)(__builder3 => {
                __builder3.OpenComponent<SiteEnquiriesInbox>(4);
                __builder3.AddComponentParameter(5, "OrgId", (object)(System.Guid)(orgId));
                __builder3.CloseComponent();
            }
            )));
            __builder2.CloseComponent();
        }
        ));
        __builder.CloseComponent();
    }
}
