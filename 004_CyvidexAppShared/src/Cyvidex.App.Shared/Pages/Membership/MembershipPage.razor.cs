/*
 * Renders the page at /membership as a browser title, then an ActiveOrgScope. That scope's
 * templated child content takes an organization Guid and hands it, as OrgId, to a billing
 * component and a day-pass component inside a PageShell. The page keeps no state of its own; the
 * organization comes only from the Guid that ActiveOrgScope supplies to its template.
 */
namespace Cyvidex.App.Shared.Pages.Membership
{
    [Microsoft.AspNetCore.Components.Route("/membership")]
    public class MembershipPage : Microsoft.AspNetCore.Components.ComponentBase
    {
        [Microsoft.AspNetCore.Components.Inject]
        private Microsoft.Extensions.Localization.IStringLocalizer<Cyvidex.App.Shared.Resources.Common> CL { get; set; }

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
        {
            builder.OpenComponent<Microsoft.AspNetCore.Components.Web.PageTitle>(0);
            // The browser title joins the app name and the page name with a dash. The strings are
            // read from the shared localizer each time this fragment renders.
            builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(title =>
            {
                title.AddContent(2, CL["AppTitle"].Value);
                title.AddMarkupContent(3, " — ");
                title.AddContent(4, CL["NavMyMembership"].Value);
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(5, "\r\n\r\n");
            builder.OpenComponent<Cyvidex.App.Shared.Components.ActiveOrgScope>(6);
            // Because the child content is a RenderFragment<Guid>, it is a template: whatever Guid
            // ActiveOrgScope invokes it with is passed unchanged to both member components below.
            builder.AddAttribute(7, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<System.Guid>)(orgId => shell =>
            {
                shell.OpenComponent<Cyvidex.App.Shared.Components.PageShell>(8);
                shell.AddComponentParameter(9, "Title", CL["NavMyMembership"].Value);
                shell.AddAttribute(10, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(content =>
                {
                    content.OpenComponent<Cyvidex.App.Shared.Components.Member.MemberOrgBilling>(11);
                    content.AddComponentParameter(12, "OrgId", orgId);
                    content.CloseComponent();
                    content.AddMarkupContent(13, "\r\n        ");
                    content.OpenComponent<Cyvidex.App.Shared.Components.Member.MemberDayPasses>(14);
                    content.AddComponentParameter(15, "OrgId", orgId);
                    content.CloseComponent();
                }));
                shell.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
#pragma warning restore 1591
