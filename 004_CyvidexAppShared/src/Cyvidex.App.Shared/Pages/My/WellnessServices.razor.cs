/*
 * Renders /my/wellness-services as a browser title, made of the app name and the NavBrowseServices
 * string, followed by a MemberStub. The MemberStub takes its title, subtitle and description from
 * the WellnessServices resource through L, and an inline SVG markup string as its icon.
 */
namespace Cyvidex.App.Shared.Pages.My
{
    [Microsoft.AspNetCore.Components.Route("/my/wellness-services")]
    public class WellnessServices : Microsoft.AspNetCore.Components.ComponentBase
    {
        [Microsoft.AspNetCore.Components.Inject]
        private Microsoft.Extensions.Localization.IStringLocalizer<Cyvidex.App.Shared.Resources.Common> CL { get; set; }
        [Microsoft.AspNetCore.Components.Inject]
        private Microsoft.Extensions.Localization.IStringLocalizer<Cyvidex.App.Shared.Resources.Pages.My.WellnessServices> L { get; set; }

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
        {
            builder.OpenComponent<Microsoft.AspNetCore.Components.Web.PageTitle>(0);
            // The title reuses the shared NavBrowseServices key instead of a page-specific one, so
            // changing that shared string also changes this page's title.
            builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(title =>
            {
                title.AddContent(2, CL["AppTitle"].Value);
                title.AddMarkupContent(3, " — ");
                title.AddContent(4, CL["NavBrowseServices"].Value);
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(5, "\r\n\r\n");
            builder.OpenComponent<Cyvidex.App.Shared.Components.MemberStub>(6);
            builder.AddComponentParameter(7, "Title", L["Title"].Value);
            builder.AddComponentParameter(8, "Subtitle", L["Subtitle"].Value);
            builder.AddComponentParameter(9, "Description", L["Description"].Value);
            // The icon is a literal string of SVG child elements rather than a localized value, so
            // it is the same in every culture.
            builder.AddComponentParameter(10, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 5v14H5V5h14m1.1-2H3.9c-.5 0-.9.4-.9.9v16.2c0 .4.4.9.9.9h16.2c.4 0 .9-.5.9-.9V3.9c0-.5-.5-.9-.9-.9zM11 7h6v2h-6V7zm0 4h6v2h-6v-2zm0 4h6v2h-6zM7 7h2v2H7zm0 4h2v2H7zm0 4h2v2H7z\"/>");
            builder.CloseComponent();
        }
    }
}
#pragma warning restore 1591
