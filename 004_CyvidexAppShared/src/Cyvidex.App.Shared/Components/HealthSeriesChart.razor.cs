/*
 * Renders one hourly health metric series as a titled MudBlazor card that holds a chart. A display
 * entry looked up by the series type sets the header icon, label and unit. Its aggregation picks
 * both the chart type and the per-hour field that is plotted: Sum gives bars of each hour's Sum,
 * and any other aggregation gives a line of each hour's Avg. OnParametersSet resolves the palette
 * into the shared options object that every render passes to the chart.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Cyvidex.App.Shared.Theming;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components;

/// <summary>
/// A MudBlazor chart card for one <see cref="HealthMetricSeriesDto"/>. Label, unit, icon and
/// aggregation strategy come from <see cref="HealthSeriesRegistry.For"/>; summed series render
/// as bars, averaged ones as lines.
/// </summary>
public class HealthSeriesChart : ComponentBase
{
    /// <summary>
    /// Chart options shared across renders; the palette is applied on every parameter pass.
    /// </summary>
    private readonly ChartOptions _chartOptions = new();

    /// <summary>
    /// When this is null, or Hours has fewer than two entries, the card renders nothing at all.
    /// </summary>
    [Parameter] public HealthMetricSeriesDto? Series { get; set; }

    /// <summary>Palette from <see cref="Theming.ChartPalette"/>; defaults to a default build.</summary>
    [Parameter] public string[]? Palette { get; set; }

    /// <summary>
    /// Defaults to a clamp() expression rather than a fixed pixel count so the chart scales
    /// with the viewport height.
    /// </summary>
    [Parameter] public string ChartHeight { get; set; } = "clamp(200px, 26vh, 340px)";

    /// <summary>
    /// Runs before each parameter-driven render, so a new palette, or a switch back to null, takes
    /// effect on the next render. Without a Palette, the fallback palette is rebuilt on each pass.
    /// </summary>
    protected override void OnParametersSet()
        => _chartOptions.ChartPalette = Palette ?? ChartPalette.Build(null, false);

    /// <summary>
    /// Renders nothing until the series has at least two hourly points.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        var series = Series;
        if (series == null || series.Hours.Count < 2)
        {
            // Returning before any Open call leaves the render tree empty, so no card frame
            // appears either.
            return;
        }

        // The aggregation read here drives two choices below that must agree: a summed series is
        // drawn as bars of Sum, and any other series as a line of Avg.
        var display = HealthSeriesRegistry.For(series.Type);
        var chartType = display.Aggregation == HealthSeriesAggregation.Sum
            ? ChartType.Bar
            : ChartType.Line;

        // Missing hour values become 0.0 instead of being dropped, which keeps values aligned
        // one-to-one with labels. For example, Sum values 120, null and 80 plot as 120, 0 and 80.
        var values = display.Aggregation == HealthSeriesAggregation.Sum
            ? series.Hours.Select(h => h.Sum ?? 0.0).ToArray()
            : series.Hours.Select(h => h.Avg ?? 0.0).ToArray();

        // Each hour start is converted to local time before 24-hour formatting, so 14:00 UTC shows
        // as 16:00 at an offset of +2. Labels keep the same order as values.
        var labels = series.Hours.Select(h => h.HourStartUtc.LocalDateTime.ToString("HH:mm")).ToArray();

        // Legend name for the single series. Label "L" with unit "U" gives "L (U)", and an empty
        // or null unit leaves just "L".
        var sizeHdr = string.IsNullOrEmpty(display.Unit)
            ? display.Label
            : $"{display.Label} ({display.Unit})";

        var chartSeries = new List<ChartSeries<double>>
        {
            new() { Name = sizeHdr, Data = values }
        };

        // Sequence numbers are constant per source position and the renderer's diff matches frames
        // by them, so each number should stay fixed and a new frame should get its own unused
        // number.
        __builder.OpenComponent<MudCard>(0);
        __builder.AddComponentParameter(1, "Class", "x-glass x-lift pa-3");
        __builder.AddComponentParameter(2, "Elevation", 0);
        // The test id embeds the series type's enum name, which gives one stable id per metric.
        __builder.AddComponentParameter(3, "data-testid", $"health-series-chart-{series.Type}");
        __builder.AddAttribute(4, "ChildContent", (RenderFragment)(__builder2 =>
        {
            __builder2.OpenComponent<MudCardContent>(5);
            __builder2.AddAttribute(6, "ChildContent", (RenderFragment)(__builder3 =>
            {
                __builder3.OpenElement(7, "div");
                __builder3.AddAttribute(8, "class", "d-flex align-center gap-2 mb-3");

                __builder3.OpenComponent<MudIcon>(9);
                __builder3.AddComponentParameter(10, "Icon", display.Icon);
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(11, "\r\n                ");

                __builder3.OpenComponent<MudText>(12);
                __builder3.AddComponentParameter(13, "Typo", MudBlazor.Typo.subtitle1);
                __builder3.AddComponentParameter(14, "Style", "font-weight:600;");
                __builder3.AddAttribute(15, "ChildContent", (RenderFragment)(__builder4 => __builder4.AddContent(16, display.Label)));
                __builder3.CloseComponent();

                // The unit caption is left out for an empty unit, matching the legend name built
                // above.
                if (!string.IsNullOrEmpty(display.Unit))
                {
                    __builder3.OpenComponent<MudText>(17);
                    __builder3.AddComponentParameter(18, "Typo", MudBlazor.Typo.caption);
                    __builder3.AddComponentParameter(19, "Style", "opacity:0.6;");
                    __builder3.AddAttribute(20, "ChildContent", (RenderFragment)(__builder4 =>
                    {
                        __builder4.AddContent(21, "(");
                        __builder4.AddContent(22, display.Unit);
                        __builder4.AddContent(23, ")");
                    }));
                    __builder3.CloseComponent();
                }

                __builder3.CloseElement();
                __builder3.AddMarkupContent(24, "\r\n            ");

                __builder3.OpenComponent<MudChart<double>>(25);
                __builder3.AddComponentParameter(26, "ChartType", chartType);
                __builder3.AddComponentParameter(27, "ChartSeries", chartSeries);
                __builder3.AddComponentParameter(28, "ChartLabels", labels);
                __builder3.AddComponentParameter(29, "Width", "100%");
                // ChartHeight is a CSS size string. With the default clamp the chart stays between
                // 200 and 340 pixels tall: 26% of an 800px viewport is 208px, which falls inside
                // that range.
                __builder3.AddComponentParameter(30, "Height", ChartHeight);
                // The same options instance is passed on every render, so the palette set in
                // OnParametersSet reaches the chart without building new options.
                __builder3.AddComponentParameter(31, "ChartOptions", _chartOptions);
                __builder3.CloseComponent();
            }));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }
}
