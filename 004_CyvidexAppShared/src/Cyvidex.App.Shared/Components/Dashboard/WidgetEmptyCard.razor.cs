/*
 * Shows a dashboard widget's card when it has no data. The card uses the same header as other
 * widgets, with a secondary-colored message under it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;

namespace Cyvidex.App.Shared.Components.Dashboard;

/// <summary>A dashboard widget's card while it has nothing to show: its icon and title over a short message.</summary>
public class WidgetEmptyCard : ComponentBase
{
    [Parameter] public string Icon { get; set; } = Icons.Material.Filled.Widgets;
    [Parameter] public Color Color { get; set; } = Color.Default;
    [Parameter] public string Title { get; set; } = string.Empty;
    [Parameter] public string? Message { get; set; }
    /// <summary>
    /// Becomes the card's data-testid as "widget-empty-" plus this key.
    /// </summary>
    [Parameter] public string TestKey { get; set; } = "widget";

    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Pages.Dashboard> L { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudCard>(0);
        builder.AddComponentParameter(1, "Class", "x-elevated h-100");
        builder.AddComponentParameter(2, "Elevation", 0);
        builder.AddComponentParameter(3, "Style", "border-radius:20px;");
        builder.AddComponentParameter(4, "data-testid", $"widget-empty-{TestKey}");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<MudCardContent>(6);
            card.AddAttribute(7, "ChildContent", (RenderFragment)(content =>
            {
                // Header fragment shared with the data-bearing widgets, so empty and filled cards
                // keep one title style.
                content.AddContent(8, WidgetPresentation.Header(Icon, Color, Title));

                content.OpenComponent<MudText>(18);
                content.AddComponentParameter(19, "Typo", Typo.body2);
                content.AddComponentParameter(20, "Class", "mud-text-secondary");
                // A null Message falls back to the localized NoDataYet text. An empty string is
                // shown as is.
                content.AddAttribute(21, "ChildContent", (RenderFragment)(t => t.AddContent(22, Message ?? L["NoDataYet"].Value)));
                content.CloseComponent();
            }));
            card.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
