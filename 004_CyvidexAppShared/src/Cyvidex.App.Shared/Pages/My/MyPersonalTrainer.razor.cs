/*
 * Holds two pages. MyPersonalTrainer owns /my/pt but renders nothing itself; as soon as it
 * initializes, it navigates to the sessions page with tab=mypt. PracticeAppointments renders a
 * browser title, then a MemberStub filled from its own localizer with a title, subtitle and
 * description, plus an inline SVG markup string as its icon.
 */
namespace Cyvidex.App.Shared.Pages.My
{
    [Microsoft.AspNetCore.Components.Route("/my/pt")]
    public class MyPersonalTrainer : Microsoft.AspNetCore.Components.ComponentBase
    {
        [Microsoft.AspNetCore.Components.Inject]
        private Microsoft.AspNetCore.Components.NavigationManager Nav { get; set; }
        /// <summary>
        /// replace: true swaps out the current history entry, so Back does not return to /my/pt and
        /// redirect again. forceLoad: false keeps this a client-side navigation with no full
        /// reload.
        /// </summary>
        protected override void OnInitialized() =>
            Nav.NavigateTo("/sessions?tab=mypt", forceLoad: false, replace: true);
    }
}
#pragma warning restore 1591

namespace Cyvidex.App.Shared.Pages.My
{
    [Microsoft.AspNetCore.Components.Route("/my/practice-appointments")]
    public class PracticeAppointments : Microsoft.AspNetCore.Components.ComponentBase
    {
        [Microsoft.AspNetCore.Components.Inject]
        private Microsoft.Extensions.Localization.IStringLocalizer<Cyvidex.App.Shared.Resources.Common> CL { get; set; }
        [Microsoft.AspNetCore.Components.Inject]
        private Microsoft.Extensions.Localization.IStringLocalizer<Cyvidex.App.Shared.Resources.Pages.My.PracticeAppointments> L { get; set; }

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
        {
            builder.OpenComponent<Microsoft.AspNetCore.Components.Web.PageTitle>(0);
            // The title is the app name, a dash, and the NavTherapySchedule string from the shared
            // localizer.
            builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(title =>
            {
                title.AddContent(2, CL["AppTitle"].Value);
                title.AddMarkupContent(3, " — ");
                title.AddContent(4, CL["NavTherapySchedule"].Value);
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(5, "\r\n\r\n");
            builder.OpenComponent<Cyvidex.App.Shared.Components.MemberStub>(6);
            // Title, Subtitle and Description come from the page's own resource, L, while the
            // browser title uses the shared CL.
            builder.AddComponentParameter(7, "Title", L["Title"].Value);
            builder.AddComponentParameter(8, "Subtitle", L["Subtitle"].Value);
            builder.AddComponentParameter(9, "Description", L["Description"].Value);
            builder.AddComponentParameter(10, "Icon", "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M20,6h-4V4c0-1.1-0.9-2-2-2h-4C8.9,2,8,2.9,8,4v2H4C2.9,6,2,6.9,2,8v12c0,1.1,0.9,2,2,2h16c1.1,0,2-0.9,2-2V8 C22,6.9,21.1,6,20,6z M10,4h4v2h-4V4z M16,15h-3v3h-2v-3H8v-2h3v-3h2v3h3V15z\"/></g></g>");
            builder.CloseComponent();
        }
    }
}
#pragma warning restore 1591
