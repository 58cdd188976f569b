/*
 * Shows the latest value of one body metric by passing a label, unit, icon and value to
 * BodyMetricTile. The metric comes from the config "key", parsed case-insensitively into
 * HealthMetricType with Weight as the fallback. The metric picks both the unit in BuildRenderTree
 * and which field of the latest-values DTO OnInitializedAsync keeps, so the two switches must list
 * the same cases.
 */
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Dashboard.Widgets;

/// <summary>The latest reading of one body metric (config "key": weight, body fat, resting heart rate, sleep or hydration).</summary>
public class BodyMetricWidget : ComponentBase
{
    [Parameter] public JsonElement? Config { get; set; }

    [Inject] private ILogger<BodyMetricWidget> Logger { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    private BodyMetricLatestValueDto? _value;

    /// <summary>
    /// Recomputed on every read: {"key":"bodyfat"} gives BodyFat; a missing key, a non-string
    /// value, a non-object config or an unknown name gives Weight.
    /// </summary>
    private HealthMetricType Metric =>
        Config is { ValueKind: JsonValueKind.Object } c && c.TryGetProperty("key", out var k) && k.ValueKind == JsonValueKind.String
            && Enum.TryParse<HealthMetricType>(k.GetString(), ignoreCase: true, out var m)
            ? m
            : HealthMetricType.Weight;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "data-testid", "widget-body-metric");
        builder.AddAttribute(2, "class", "h-100");
        builder.OpenComponent<BodyMetricTile>(3);
        builder.AddComponentParameter(4, "Label", WidgetPresentation.Title("BodyMetric", Config, null));
        builder.AddComponentParameter(5, "Unit", Metric switch
        {
            HealthMetricType.BodyFat => "%",
            HealthMetricType.RestingHeartRate => "bpm",
            HealthMetricType.Sleep => "h",
            HealthMetricType.Hydration => "L",
            _ => "kg",
        });
        builder.AddComponentParameter(6, "Icon", WidgetPresentation.Icon("BodyMetric", Config));
        builder.AddComponentParameter(7, "Value", _value);
        builder.AddComponentParameter(8, "AllowEmpty", true);
        builder.CloseComponent();
        builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            var latest = await Api.GetBodyMetricsLatestAsync().ConfigureAwait(false);
            // A null response, or a null field for the chosen metric, leaves _value null; the tile
            // is still rendered, with AllowEmpty set to true.
            _value = latest is null ? null : Metric switch
            {
                HealthMetricType.BodyFat => latest.BodyFatPct,
                HealthMetricType.RestingHeartRate => latest.RestingHeartRate,
                HealthMetricType.Sleep => latest.SleepHours,
                HealthMetricType.Hydration => latest.WaterLiters,
                _ => latest.Weight,
            };
        }
        catch (Exception ex)
        {
            // On failure _value stays null, and the metric is logged alongside the exception.
            Logger.LogWarning(ex, "Dashboard.Tiles.BodyMetric: load failed ({Metric})", Metric);
        }
    }
}
