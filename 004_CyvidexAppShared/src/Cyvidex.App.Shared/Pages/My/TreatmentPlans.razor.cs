/*
 * Renders /my/treatment-plans as a browser title, made of the app name and the NavTreatmentPlans
 * string, followed by a MemberStub. The MemberStub's title, subtitle and description come from the
 * page's own localizer, and its icon is an inline SVG markup string. The page has no state or
 * lifecycle code, so its output depends only on the two localizers.
 */
namespace Cyvidex.App.Shared.Pages.My
{
    [Microsoft.AspNetCore.Components.Route("/my/treatment-plans")]
    public class TreatmentPlans : Microsoft.AspNetCore.Components.ComponentBase
    {
        [Microsoft.AspNetCore.Components.Inject]
        private Microsoft.Extensions.Localization.IStringLocalizer<Cyvidex.App.Shared.Resources.Common> CL { get; set; }
        [Microsoft.AspNetCore.Components.Inject]
        private Microsoft.Extensions.Localization.IStringLocalizer<Cyvidex.App.Shared.Resources.Pages.My.TreatmentPlans> L { get; set; }

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
        {
            builder.OpenComponent<Microsoft.AspNetCore.Components.Web.PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(title =>
            {
                title.AddContent(2, CL["AppTitle"].Value);
                title.AddMarkupContent(3, " — ");
                title.AddContent(4, CL["NavTreatmentPlans"].Value);
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(5, "\r\n\r\n");
            builder.OpenComponent<Cyvidex.App.Shared.Components.MemberStub>(6);
            // The same Title, Subtitle and Description keys appear in the other MemberStub pages.
            // Only the resource type behind L differs, so each page gets its own wording from
            // identical rendering code.
            builder.AddComponentParameter(7, "Title", L["Title"].Value);
            builder.AddComponentParameter(8, "Subtitle", L["Subtitle"].Value);
            builder.AddComponentParameter(9, "Description", L["Description"].Value);
            builder.AddComponentParameter(10, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 3h-4.18C14.4 1.84 13.3 1 12 1c-1.3 0-2.4.84-2.82 2H5c-1.1 0-2 .9-2 2v14c0 1.1.9 2 2 2h14c1.1 0 2-.9 2-2V5c0-1.1-.9-2-2-2zm-7 0c.55 0 1 .45 1 1s-.45 1-1 1-1-.45-1-1 .45-1 1-1zm2 14H7v-2h7v2zm3-4H7v-2h10v2zm0-4H7V7h10v2z\"/>");
            builder.CloseComponent();
        }
    }
}
#pragma warning restore 1591
