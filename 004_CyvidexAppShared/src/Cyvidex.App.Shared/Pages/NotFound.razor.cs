/*
 * Renders the page at /not-found inside MainLayout as a PageShell titled with the localized Title,
 * whose body is a single MudText holding the localized Message.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Layout;
using NotFoundRes = Cyvidex.App.Shared.Resources.Pages.NotFound;

namespace Cyvidex.App.Shared.Pages;

[Route("/not-found")]
[Layout(typeof(MainLayout))]
public class NotFound : ComponentBase
{
    [Inject] private IStringLocalizer<NotFoundRes> L { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageShell>(0);
        builder.AddComponentParameter(1, "Title", L["Title"].Value);
        // Passed as the ChildContent fragment, so the message is looked up in L each time
        // PageShell renders its content.
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudText>(3);
            content.AddAttribute(4, "ChildContent", (RenderFragment)(text => text.AddContent(5, L["Message"].Value)));
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
