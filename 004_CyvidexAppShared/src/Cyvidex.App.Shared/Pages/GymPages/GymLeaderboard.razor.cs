/*
 * Shows a gym's leaderboard page. It renders a title, a back link to that gym's detail page and a
 * GymLeaderboardPanel, passing the route Id to both. This page holds no state and does not load
 * any data itself.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Navigation;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Navigation;
using GymLeaderboardResources = Cyvidex.App.Shared.Resources.Pages.GymPages.GymLeaderboard;

namespace Cyvidex.App.Shared.Pages.GymPages;

/// <summary>
/// Only GUID-shaped segments match this route, and the value is bound to Id.
/// </summary>
[Route("/gyms/{Id:guid}/leaderboard")]
public class GymLeaderboard : ComponentBase
{
    [Parameter]
    public Guid Id { get; set; }

    [Inject]
    private IStringLocalizer<Common> CL { get; set; } = null!;

    [Inject]
    private IStringLocalizer<GymLeaderboardResources> L { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(2, CL["AppTitle"].Value);
            title.AddContent(3, " — ");
            title.AddContent(4, CL["Leaderboard"].Value);
        }));
        builder.CloseComponent();

        builder.OpenComponent<PageShell>(5);
        builder.AddComponentParameter(6, "Title", CL["Leaderboard"].Value);
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(shell =>
        {
            shell.OpenElement(8, "div");
            shell.AddAttribute(9, "class", "mb-4");
            shell.OpenComponent<PageBackLink>(10);
            // The back link target is built from the same Id, so it returns to the gym whose
            // leaderboard is shown.
            shell.AddComponentParameter(11, "Href", AppRoutes.Gyms.Detail(Id));
            shell.AddComponentParameter(12, "Label", CL["GymDetail"].Value);
            shell.AddComponentParameter(13, "Size", Size.Small);
            shell.CloseComponent();
            shell.CloseElement();

            // This page passes only the gym id; the panel does its own work with it.
            shell.OpenComponent<GymLeaderboardPanel>(14);
            shell.AddComponentParameter(15, "GymId", Id);
            shell.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
