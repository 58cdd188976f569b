/*
 * Renders the `/orgs` page. It sets the browser title from two localized strings, then places two
 * pieces inside `AllOrgsGuard`'s child content: a right-aligned icon button linking to
 * `/orgs/edit`, and a `Dashboard` with Scope "orgs". Whether the button and dashboard appear
 * depends on what `AllOrgsGuard` does with that content. `CL` is filled by injection before
 * rendering, so `BuildRenderTree` can read it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Resources;
namespace Cyvidex.App.Shared.Pages.Orgs {
    [Route("/orgs")]
    public class AllOrgsDashboard : ComponentBase {
        /// <summary>
        /// The integer arguments are sequence numbers that Blazor's diffing matches across renders,
        /// so each must stay fixed for its call site and rise in source order.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder) {
            __builder.OpenComponent<PageTitle>(0);
            __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                // With both keys resolved, the title reads "AppTitle — AllOrganizations", joined
                // by the em dash markup.
                __builder2.AddContent(2, CL["AppTitle"]);
                __builder2.AddMarkupContent(3, " — ");
                __builder2.AddContent(4, CL["AllOrganizations"]);
            }
            ));
            __builder.CloseComponent();
            __builder.AddMarkupContent(5, "\r\n\r\n");
            __builder.OpenComponent<AllOrgsGuard>(6);
            __builder.AddAttribute(7, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenElement(8, "div");
                __builder2.AddAttribute(9, "class", "d-flex justify-end gap-2 mb-2");
                __builder2.OpenComponent<MudBlazor.MudIconButton>(10);
                // The Icon value is SVG path markup passed through as a literal string.
                __builder2.AddComponentParameter(11, "Icon", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(("<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 3h8v8H3zm10 0h8v8h-8zM3 13h8v8H3zm15 0h-2v3h-3v2h3v3h2v-3h3v-2h-3z\"/>")));
                // This Href targets the route of `AllOrgsDashboardEdit`, so the button opens the
                // editor for this same dashboard.
                __builder2.AddComponentParameter(12, "Href", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(("/orgs/edit")));
                __builder2.AddComponentParameter(13, "data-testid", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<object>(("edit-allorgs-dashboard")));
                __builder2.AddComponentParameter(14, "aria-label", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<object>(("Dashboard anpassen")));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(15, "\r\n    ");
                __builder2.OpenComponent<Dashboard>(16);
                // The edit page passes this same Scope "orgs" to `DashboardEditor`, so the two
                // values must change together.
                __builder2.AddComponentParameter(17, "Scope", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(("orgs")));
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
        }
        /// <summary>
        /// The `default!` initializer only silences the nullable warning, since injection assigns
        /// `CL` before the first render.
        /// </summary>
        [Inject]
        private IStringLocalizer<Common> CL { get; set; } = default!;
    }
}
