/*
 * Declares a routed page that fills in no markup of its own. It renders ResourcesConfigView as the
 * ChildContent of AdminGuard and passes the injected active gym's id as OrgId.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Cyvidex.App.Shared.Components;

namespace Cyvidex.App.Shared.Pages.Admin
{
    [Route("/admin/appointments/resources")]
    public class AdminResourcesConfig : ComponentBase
    {
        [Inject] private Cyvidex.App.Shared.Services.IActiveGymState ActiveGym { get; set; } = default!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<AdminGuard>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<ResourcesConfigView>(2);
                // With no active gym, the view receives Guid.Empty. This page does not subscribe
                // to ActiveGym changes, so OrgId is only re-read when something else re-renders
                // the page.
                content.AddComponentParameter(3, "OrgId", ActiveGym.ActiveGymId ?? Guid.Empty);
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
