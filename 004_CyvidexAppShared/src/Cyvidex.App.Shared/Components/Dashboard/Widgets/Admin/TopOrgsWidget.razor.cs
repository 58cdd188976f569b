/*
 * Dashboard card listing organizations from platform-wide stats, ranked by member count and capped
 * at ten rows. OnInitializedAsync fetches once into _stats, which doubles as the loading flag.
 * BuildCardBody then chooses three placeholder skeletons, an empty message or the list.
 * BuildGymRow draws each row as an icon, the gym name and a chip with its member count. A failed
 * fetch is swallowed, so _stats stays null and the skeletons remain.
 */
using System.Text.Json;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Dashboard.Widgets.Admin;

public class TopOrgsWidget : ComponentBase
{
    private PlatformStatsDto? _stats;

    [CascadingParameter] public DashboardScopeContextValue? Scope { get; set; }

    [Inject] private ILogger<TopOrgsWidget> Logger { get; set; } = null!;
    [Inject] private ICyvidexApiClient Api { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudCard>(0);
        builder.AddComponentParameter(1, "Class", "x-elevated h-100 d-flex flex-column");
        builder.AddComponentParameter(2, "Elevation", 0);
        builder.AddComponentParameter(3, "Style", "border-radius:16px; overflow:hidden;");
        builder.AddComponentParameter(4, "data-testid", "widget-TopOrgs");
        builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<MudCardContent>(6);
            // The card is a flex column filling its cell. With flex-grow and min-height:0 the
            // content can shrink below the list's height, and overflow-y:auto then scrolls the
            // list inside the card instead of stretching it.
            card.AddComponentParameter(7, "Class", "flex-grow-1");
            card.AddComponentParameter(8, "Style", "min-height:0; overflow-y:auto;");
            card.AddComponentParameter(9, "ChildContent", (RenderFragment)BuildCardBody);
            card.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildCardBody(RenderTreeBuilder body)
    {
        body.OpenComponent<MudText>(10);
        body.AddComponentParameter(11, "Typo", Typo.subtitle2);
        body.AddComponentParameter(12, "Class", "mud-text-secondary mb-2");
        body.AddComponentParameter(13, "ChildContent", (RenderFragment)(title =>
            title.AddContent(14, WidgetPresentation.Title("TopOrgs", null, Scope?.OrgKind))));
        body.CloseComponent();

        // Three bars of differing widths stand in for list rows until the stats arrive.
        if (_stats is null)
        {
            body.OpenComponent<MudSkeleton>(15);
            body.AddComponentParameter(16, "Width", "80%");
            body.AddComponentParameter(17, "Class", "mb-1");
            body.CloseComponent();
            body.OpenComponent<MudSkeleton>(19);
            body.AddComponentParameter(20, "Width", "70%");
            body.AddComponentParameter(21, "Class", "mb-1");
            body.CloseComponent();
            body.OpenComponent<MudSkeleton>(23);
            body.AddComponentParameter(24, "Width", "75%");
            body.CloseComponent();
            return;
        }

        // A response without a Gyms collection is handled the same as an empty one and shows the
        // no-organizations message.
        var gyms = _stats.Gyms ?? Array.Empty<PlatformGymStatDto>();
        if (gyms.Count == 0)
        {
            body.OpenComponent<MudText>(25);
            body.AddComponentParameter(26, "Typo", Typo.body2);
            body.AddComponentParameter(27, "Class", "mud-text-secondary");
            body.AddComponentParameter(28, "ChildContent", (RenderFragment)(empty =>
                empty.AddContent(29, "No organizations yet.")));
            body.CloseComponent();
            return;
        }

        body.OpenComponent<MudList<PlatformGymStatDto>>(30);
        body.AddComponentParameter(31, "Dense", true);
        body.AddComponentParameter(32, "ChildContent", (RenderFragment)(list =>
        {
            // Sorted descending by MembersCount and then cut to the first ten, so with 12 gyms the
            // two smallest are dropped. OrderByDescending is stable, so gyms with equal counts
            // keep their response order. Each iteration reuses sequence 33, the usual pattern for
            // loop bodies in a render tree.
            foreach (var gym in gyms.OrderByDescending(g => g.MembersCount).Take(10))
            {
                list.OpenComponent<MudListItem<PlatformGymStatDto>>(33);
                list.AddComponentParameter(34, "Dense", (bool?)true);
                list.AddComponentParameter(35, "ChildContent", (RenderFragment)(item => BuildGymRow(item, gym)));
                list.CloseComponent();
            }
        }));
        body.CloseComponent();
    }

    /// <summary>
    /// Takes the gym as an argument and uses no instance state. The wrapper div lays out the icon,
    /// name and count in one row, and the name's flex-grow gives it the free width.
    /// </summary>
    private static void BuildGymRow(RenderTreeBuilder row, PlatformGymStatDto gym)
    {
        row.OpenElement(36, "div");
        row.AddAttribute(37, "class", "d-flex align-center gap-2");

        row.OpenComponent<MudIcon>(38);
        row.AddComponentParameter(39, "Icon", Icons.Material.Filled.FitnessCenter);
        row.AddComponentParameter(40, "Size", Size.Small);
        row.CloseComponent();

        row.OpenComponent<MudText>(42);
        row.AddComponentParameter(43, "Typo", Typo.body2);
        row.AddComponentParameter(44, "Class", "flex-grow-1");
        row.AddComponentParameter(45, "ChildContent", (RenderFragment)(name =>
            name.AddContent(46, gym.GymName)));
        row.CloseComponent();

        row.OpenComponent<MudChip<string>>(48);
        row.AddComponentParameter(49, "Size", (Size?)Size.Small);
        row.AddComponentParameter(50, "Color", (Color?)Color.Primary);
        row.AddComponentParameter(51, "Variant", (Variant?)Variant.Outlined);
        row.AddComponentParameter(52, "ChildContent", (RenderFragment)(members =>
            members.AddContent(53, gym.MembersCount)));
        row.CloseComponent();

        row.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
        // Called with no org argument, so this card's data does not depend on Scope, which only
        // feeds the title.
        try { _stats = await Api.GetPlatformStatsAsync(); }
        catch { }

        Logger.LogDebug("Dashboard.Widget.TopOrgs");
    }
}
