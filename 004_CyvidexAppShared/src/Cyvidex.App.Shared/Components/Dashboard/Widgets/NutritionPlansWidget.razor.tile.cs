/*
 * Renders a coral QuickActionCard linking to /nutrition-plans, with a title from the shared common
 * resources and a description from the dashboard resources; it reads no data and ignores Config.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Cyvidex.App.Shared.Components.Dashboard.Widgets;

public partial class NutritionPlansWidget
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "data-testid", "widget-nutrition-plans");
        __builder.AddAttribute(2, "class", "h-100");
        __builder.OpenComponent<Cyvidex.App.Shared.Components.QuickActionCard
>(3);
        // Icon is inline SVG markup passed as a plain string.
        __builder.AddComponentParameter(4, "Icon", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M11 9H9V2H7v7H5V2H3v7c0 2.12 1.66 3.84 3.75 3.97V22h2.5v-9.03C11.34 12.84 13 11.12 13 9V2h-2v7zm5-3v8h2.5v8H21V2c-2.76 0-5 2.24-5 4z\"/>"));
        // .Value takes the localized text; when no entry matches, IStringLocalizer returns the key
        // itself, so the card would read NutritionPlans.
        __builder.AddComponentParameter(5, "Title", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(CL["NutritionPlans"].Value));
        __builder.AddComponentParameter(6, "Description", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(L["BrowsePlans"].Value));
        __builder.AddComponentParameter(7, "Href", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("/nutrition-plans"));
        __builder.AddComponentParameter(8, "Tile", (object)"coral");
        __builder.CloseComponent();
        __builder.CloseElement();
    }
}
