/*
 * Wraps a BodyMetricTile in a full-height div, filling its label, unit and icon from
 * HealthSeriesRegistry for the current _series and passing _value as the reading.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Cyvidex.Domain.Enums;

namespace Cyvidex.App.Shared.Components.Dashboard.Widgets;

public partial class MetricWidget
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "data-testid", "widget-metric");
        __builder.AddAttribute(2, "class", "h-100");
        // Resolve tile metadata (label/unit/icon) from the series enum.
        var display = HealthSeriesRegistry.For(_series);
        __builder.OpenComponent<Cyvidex.App.Shared.Components.BodyMetricTile
>(3);
        __builder.AddComponentParameter(4, "Label", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(display.Label));
        __builder.AddComponentParameter(5, "Unit", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(display.Unit));
        __builder.AddComponentParameter(6, "Icon", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(display.Icon));
        // _value is null until a matching row arrives and again after a series change; it is
        // passed as-is, with AllowEmpty set to true.
        __builder.AddComponentParameter(7, "Value", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Cyvidex.Shared.Dtos.BodyMetricLatestValueDto
?>(_value));
        __builder.AddComponentParameter(8, "AllowEmpty", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
        __builder.CloseComponent();
        __builder.CloseElement();
    }
}
