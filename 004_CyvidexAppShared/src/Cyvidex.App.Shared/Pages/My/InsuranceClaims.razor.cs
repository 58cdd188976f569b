/*
 * Renders a fixed page with no data loading or state. The browser tab title combines two
 * shared-resource strings, the app title and the nav label, separated by a dash. Page-specific
 * localized title, subtitle and description, plus an inline SVG icon, are passed to MemberStub.
 * The output changes only with the current localization.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Resources;

namespace Cyvidex.App.Shared.Pages.My;

// The member's insurance claims. Not built yet — for now this is the shared "coming soon" placeholder.
[Route("/my/insurance-claims")]
public class InsuranceClaims : ComponentBase
{
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<Resources.Pages.My.InsuranceClaims> L { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers stay constant per source position so Blazor can diff renders, which is
        // why they are hard-coded rather than computed.
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(2, CL["AppTitle"].Value);
            title.AddMarkupContent(3, " — ");
            title.AddContent(4, CL["NavInsuranceClaims"].Value);
        }));
        builder.CloseComponent();

        builder.OpenComponent<MemberStub>(6);
        builder.AddComponentParameter(7, "Title", L["Title"].Value);
        builder.AddComponentParameter(8, "Subtitle", L["Subtitle"].Value);
        builder.AddComponentParameter(9, "Description", L["Description"].Value);
        // The icon is raw SVG markup passed as a string; MemberStub receives it exactly as written
        // here.
        builder.AddComponentParameter(10, "Icon", "<g><rect fill=\"none\" height=\"24\" width=\"24\"/><path d=\"M14,2H6C4.9,2,4.01,2.9,4.01,4L4,20c0,1.1,0.89,2,1.99,2H18c1.1,0,2-0.9,2-2V8L14,2z M15,12h-4v1h3c0.55,0,1,0.45,1,1v3 c0,0.55-0.45,1-1,1h-1v1h-2v-1H9v-2h4v-1h-3c-0.55,0-1-0.45-1-1v-3c0-0.55,0.45-1,1-1h1V9h2v1h2V12z M13,8V3.5L17.5,8H13z\"/></g>");
        builder.CloseComponent();
    }
}
