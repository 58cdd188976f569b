/*
 * Renders the My access page as a browser tab title plus a PageShell whose only content is
 * MyAccessCard. The card gets no parameters, so the page itself loads nothing and holds no state.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;

namespace Cyvidex.App.Shared.Pages.My;

// "My access" (/my/access): a member's access — the door credential — shown through the shared access card.
[Route("/my/access")]
public class MyAccess : ComponentBase
{
    [Inject] private IStringLocalizer<Common> L { get; set; } = default!;
    [Inject] private IActiveGymState ActiveGym { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        // The same resource key, MyAccessTitle, is used for both the tab title and the shell
        // heading, so the two always match.
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, L["MyAccessTitle"].Value)));
        builder.CloseComponent();

        builder.OpenComponent<PageShell>(4);
        builder.AddComponentParameter(5, "Title", L["MyAccessTitle"].Value);
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MyAccessCard>(7);
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
