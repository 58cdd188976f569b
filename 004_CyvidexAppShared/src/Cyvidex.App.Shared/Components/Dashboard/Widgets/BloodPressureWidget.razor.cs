/*
 * Loads blood-pressure readings from the last 30 days once at initialization and shows the most
 * recent one as systolic/diastolic in mmHg, plus the average over the whole window when there is
 * more than one reading. OnInitializedAsync sets _latest, the two averages and _count together.
 * BuildRenderTree renders the empty card whenever _latest is null, which covers the time before
 * loading finishes, a failed load and an empty window. The accent falls back to the error color
 * when WidgetPresentation.AccentColor returns Color.Default.
 */
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Dashboard.Widgets;

/// <summary>The latest blood-pressure reading of the last 30 days with its 30-day average; an empty card when there is none.</summary>
public class BloodPressureWidget : ComponentBase
{
    [Parameter] public JsonElement? Config { get; set; }

    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Pages.Dashboard> L { get; set; } = default!;
    [Inject] private ILogger<BloodPressureWidget> Logger { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Null until a load returns at least one reading; it alone decides between the empty card and
    /// the full card.
    /// </summary>
    private BloodPressureReadingDto? _latest;
    /// <summary>
    /// Means over every reading in the window, the latest one included.
    /// </summary>
    private double _avgSystolic;
    private double _avgDiastolic;
    private int _count;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var title = WidgetPresentation.Title("BloodPressure", Config, null);
        var icon = WidgetPresentation.Icon("BloodPressure", Config);
        var accent = WidgetPresentation.AccentColor(Config);
        var color = accent == Color.Default ? Color.Error : accent;
        // The pattern match copies _latest into reading, so the fragments below work with a
        // non-null value.
        if (_latest is not { } reading)
        {
            builder.OpenComponent<WidgetEmptyCard>(0);
            builder.AddComponentParameter(1, "Icon", icon);
            builder.AddComponentParameter(2, "Color", color);
            builder.AddComponentParameter(3, "Title", title);
            builder.AddComponentParameter(4, "Message", L["NoReadingsYet"].Value);
            builder.AddComponentParameter(5, "TestKey", "blood-pressure");
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudCard>(10);
        builder.AddComponentParameter(11, "Class", "x-elevated x-lift h-100");
        builder.AddComponentParameter(12, "Elevation", 0);
        builder.AddComponentParameter(13, "Style", "border-radius:20px;");
        builder.AddComponentParameter(14, "data-testid", "widget-blood-pressure");
        builder.AddAttribute(15, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<MudCardContent>(16);
            card.AddAttribute(17, "ChildContent", (RenderFragment)(content =>
            {
                content.AddContent(18, WidgetPresentation.Header(icon, color, title));

                content.OpenComponent<MudText>(28);
                content.AddComponentParameter(29, "Typo", Typo.h5);
                content.AddComponentParameter(30, "Style", "font-weight:800;");
                content.AddComponentParameter(31, "data-testid", "widget-blood-pressure-value");
                content.AddAttribute(32, "ChildContent", (RenderFragment)(value =>
                {
                    // Written as systolic/diastolic with the unit in a smaller inline MudText
                    // after it, for example "120/80 mmHg".
                    value.AddContent(33, $"{reading.Systolic:0}/{reading.Diastolic:0}");
                    value.OpenComponent<MudText>(34);
                    value.AddComponentParameter(35, "Typo", Typo.subtitle2);
                    value.AddComponentParameter(36, "Inline", true);
                    value.AddComponentParameter(37, "Style", "opacity:.6;");
                    value.AddAttribute(38, "ChildContent", (RenderFragment)(unit => unit.AddContent(39, " mmHg")));
                    value.CloseComponent();
                }));
                content.CloseComponent();

                // With one reading the average equals the latest value, so the line appears only
                // from two readings on.
                if (_count > 1)
                {
                    content.OpenComponent<MudText>(40);
                    content.AddComponentParameter(41, "Typo", Typo.body2);
                    content.AddComponentParameter(42, "Style", "opacity:.8;");
                    content.AddAttribute(43, "ChildContent", (RenderFragment)(t =>
                        t.AddContent(44, string.Format(L["BloodPressureAverage"].Value, $"{_avgSystolic:0}/{_avgDiastolic:0}", _count))));
                    content.CloseComponent();
                }

                content.OpenComponent<MudText>(45);
                content.AddComponentParameter(46, "Typo", Typo.caption);
                content.AddComponentParameter(47, "Style", "opacity:.6;");
                content.AddAttribute(48, "ChildContent", (RenderFragment)(t =>
                {
                    t.OpenComponent<LocalTime>(49);
                    t.AddComponentParameter(50, "Value", reading.MeasuredAt);
                    t.AddComponentParameter(51, "Format", "g");
                    t.CloseComponent();
                }));
                content.CloseComponent();
            }));
            card.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            // The window starts 30 days before the current UTC instant, not at local midnight.
            var readings = await Api.GetBloodPressureAsync(since: DateTimeOffset.UtcNow.AddDays(-30)).ConfigureAwait(false);
            // An empty list changes none of the fields, so the empty card stays.
            if (readings.Count > 0)
            {
                // MaxBy picks the reading with the latest MeasuredAt, whatever order the API
                // returned them in.
                _latest = readings.MaxBy(r => r.MeasuredAt);
                _avgSystolic = readings.Average(r => r.Systolic);
                _avgDiastolic = readings.Average(r => r.Diastolic);
                _count = readings.Count;
            }
        }
        catch (Exception ex)
        {
            // A failure leaves every field at its default and only logs a warning, so the user
            // sees the empty card.
            Logger.LogWarning(ex, "Dashboard.Tiles.BloodPressure: load failed");
        }
    }
}
