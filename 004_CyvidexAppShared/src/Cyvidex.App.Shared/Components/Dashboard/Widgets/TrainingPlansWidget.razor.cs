/*
 * Renders a fixed quick-action tile that links to the training plans page, with an icon, a yellow
 * tile style and text from two localizers. The title comes from the common resources and the
 * description from the dashboard page resources, both looked up on each render. The outer div
 * carries a test id for locating the widget.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using System.Text.Json;
using Cyvidex.App.Shared;
using Cyvidex.App.Shared.Navigation;
using Localization = Cyvidex.App.Shared.Resources.Pages.Dashboard;

namespace Cyvidex.App.Shared.Components.Dashboard.Widgets;

/// <summary>
/// Quick-action tile that navigates to the training plans browse page.
/// </summary>
public class TrainingPlansWidget : ComponentBase
{
    [Parameter] public JsonElement? Config { get; set; }

    [Inject] private Microsoft.Extensions.Localization.IStringLocalizer<Resources.Pages.Dashboard> L { get; set; } = default!;
    [Inject] private Microsoft.Extensions.Localization.IStringLocalizer<Resources.Common> CL { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "data-testid", "widget-training-plans");
        builder.AddAttribute(2, "class", "h-100");
        builder.OpenComponent<QuickActionCard>(3);
        builder.AddComponentParameter(4, "Icon", MudBlazor.Icons.Material.Filled.ListAlt);
        // Value turns each LocalizedString into plain text for the card; with the default
        // localizer, a missing key yields the key name itself.
        builder.AddComponentParameter(5, "Title", CL["TrainingPlans"].Value);
        builder.AddComponentParameter(6, "Description", L["BrowsePlans"].Value);
        builder.AddComponentParameter(7, "Href", "/training-plans");
        builder.AddComponentParameter(8, "Tile", "yellow");
        builder.CloseComponent();
        builder.CloseElement();
    }
}
