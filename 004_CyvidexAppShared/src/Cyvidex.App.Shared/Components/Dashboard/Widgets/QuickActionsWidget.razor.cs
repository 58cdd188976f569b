/*
 * Renders a responsive grid of three navigation tiles. Each tile is a QuickActionCard with an
 * icon, a localized title, a shared localized description, a link and a tile name. BuildRenderTree
 * wraps a MudGrid in a div carrying a test id and calls AddActionItem once per tile. Each tile
 * sits in its own render region.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;

namespace Cyvidex.App.Shared.Components.Dashboard.Widgets;

/// <summary>Dashboard Tiles — Quick Actions launchpad tiles.</summary>
public class QuickActionsWidget : ComponentBase
{
    private const string TrainingPlansIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 5v14H5V5h14m1.1-2H3.9c-.5 0-.9.4-.9.9v16.2c0 .4.4.9.9.9h16.2c.4 0 .9-.5.9-.9V3.9c0-.5-.5-.9-.9-.9zM11 7h6v2h-6V7zm0 4h6v2h-6v-2zm0 4h6v2h-6zM7 7h2v2H7zm0 4h2v2H7zm0 4h2v2H7z\"/>";
    private const string NutritionPlansIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M11 9H9V2H7v7H5V2H3v7c0 2.12 1.66 3.84 3.75 3.97V22h2.5v-9.03C11.34 12.84 13 11.12 13 9V2h-2v7zm5-3v8h2.5v8H21V2c-2.76 0-5 2.24-5 4z\"/>";
    private const string ExerciseCatalogIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20.57 14.86L22 13.43 20.57 12 17 15.57 8.43 7 12 3.43 10.57 2 9.14 3.43 7.71 2 5.57 4.14 4.14 2.71 2.71 4.14l1.43 1.43L2 7.71l1.43 1.43L2 10.57 3.43 12 7 8.43 15.57 17 12 20.57 13.43 22l1.43-1.43L16.29 22l2.14-2.14 1.43 1.43 1.43-1.43-1.43-1.43L22 16.29z\"/>";

    [Parameter] public System.Text.Json.JsonElement? Config { get; set; }

    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Pages.Dashboard> L { get; set; } = default!;
    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Common> CL { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "data-testid", "widget-quick-actions");
        builder.OpenComponent<MudGrid>(2);
        builder.AddComponentParameter(3, "Spacing", 3);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(grid =>
        {
            // Call order sets display order; sequences 5, 6 and 7 must stay distinct and constant
            // across renders so the diff matches each tile to its own region.
            AddActionItem(grid, 5, TrainingPlansIcon, CL["TrainingPlans"].Value, "/training-plans", "yellow");
            AddActionItem(grid, 6, NutritionPlansIcon, CL["NutritionPlans"].Value, "/nutrition-plans", "coral");
            AddActionItem(grid, 7, ExerciseCatalogIcon, CL["ExerciseCatalog"].Value, "/exercises", "mint");
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// The region is keyed by sequence, so the inner numbers 0 to 10 restart for each tile without
    /// clashing with sibling tiles.
    /// </summary>
    private void AddActionItem(RenderTreeBuilder builder, int sequence, string icon, string title, string href, string tile)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudItem>(0);
        // MudGrid uses 12 columns, so this gives one tile per row on extra-small screens, two on
        // small and three from medium up.
        builder.AddComponentParameter(1, "xs", 12);
        builder.AddComponentParameter(2, "sm", 6);
        builder.AddComponentParameter(3, "md", 4);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<QuickActionCard>(5);
            item.AddComponentParameter(6, "Icon", icon);
            item.AddComponentParameter(7, "Title", title);
            // Every tile gets the same description text; only title, icon, link and tile name
            // differ.
            item.AddComponentParameter(8, "Description", L["BrowsePlans"].Value);
            item.AddComponentParameter(9, "Href", href);
            item.AddComponentParameter(10, "Tile", tile);
            item.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }
}
