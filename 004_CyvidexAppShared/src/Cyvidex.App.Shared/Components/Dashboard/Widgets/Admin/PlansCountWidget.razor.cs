/*
 * Shows counts of training plans and nutrition plans for the organization from the cascaded
 * dashboard scope, inside a card. OnInitializedAsync fetches admin stats once. Blazor renders
 * while that await is pending and again when it completes, so a skeleton appears until _stats is
 * set. BuildRenderTree wraps BuildContent in the card, and BuildContent draws the title and then
 * either the skeleton or two figures built by BuildStat.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Dashboard.Widgets.Admin;

public class PlansCountWidget : ComponentBase
{
    [CascadingParameter]
    public DashboardScopeContextValue? Scope { get; set; }

    [Inject]
    private ILogger<PlansCountWidget> Logger { get; set; } = default!;
    [Inject]
    private Services.ICyvidexApiClient Api { get; set; } = default!;
    /// <summary>
    /// Null until the fetch succeeds. A thrown exception also leaves it null, so the skeleton is
    /// what renders in that case.
    /// </summary>
    private AdminStatsDto? _stats;

    protected override async Task OnInitializedAsync()
    {
        // With no cascaded Scope, null is passed as the org id. Any exception is caught here, so
        // initialization completes and the debug log still runs.
        try { _stats = await Api.GetAdminStatsAsync(Scope?.OrgId); } catch { }
        Logger.LogDebug("Dashboard.Widget.PlansCount org={Org}", Scope?.OrgId);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudCard>(0);
        builder.AddComponentParameter(1, "Class", "x-elevated h-100");
        builder.AddComponentParameter(2, "Elevation", 0);
        builder.AddComponentParameter(3, "Style", "border-radius:16px");
        builder.AddComponentParameter(4, "data-testid", "widget-PlansCount");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<MudCardContent>(0);
            // Passed as a method group, so BuildContent runs on each render of the card content
            // and reads the current _stats.
            card.AddAttribute(1, "ChildContent", (RenderFragment)BuildContent);
            card.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(0);
        builder.AddComponentParameter(1, "Typo", Typo.subtitle2);
        builder.AddComponentParameter(2, "Class", "mud-text-secondary mb-2");
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(title =>
            title.AddContent(0, WidgetPresentation.Title("PlansCount", null, Scope?.OrgKind))));
        builder.CloseComponent();

        // The early return keeps the stats markup out while loading. The skeleton uses sequences
        // 4–5 and the stats use 6 onward, so the diff treats the two branches as different frames.
        if (_stats is null)
        {
            builder.OpenComponent<MudSkeleton>(4);
            builder.AddComponentParameter(5, "Width", "60%");
            builder.CloseComponent();
            return;
        }

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "d-flex gap-4");
        BuildStat(builder, 8, _stats.TrainingPlansCount, "Training");
        BuildStat(builder, 9, _stats.NutritionPlansCount, "Nutrition");
        builder.CloseElement();
    }

    /// <summary>
    /// value is typed object so any count type can be passed, and AddContent renders its text.
    /// OpenRegion gives the inner frames their own sequence space keyed by the outer sequence (8 or
    /// 9), so both calls can reuse 0–8 without colliding.
    /// </summary>
    private static void BuildStat(RenderTreeBuilder builder, int sequence, object value, string label)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.OpenComponent<MudText>(1);
        builder.AddComponentParameter(2, "Typo", Typo.h4);
        builder.AddComponentParameter(3, "Style", "font-weight:800");
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(text => text.AddContent(0, value)));
        builder.CloseComponent();
        builder.OpenComponent<MudText>(5);
        builder.AddComponentParameter(6, "Typo", Typo.caption);
        builder.AddComponentParameter(7, "Class", "mud-text-secondary");
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(text => text.AddContent(0, label)));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseRegion();
    }
}
