/*
 * Shows, as a bar chart in a dashboard card, how many active users each of up to five training
 * plans has. OnInitializedAsync builds the chart palette from the scope kind and dark mode,
 * subscribes to theme changes, then fetches plan adoption for the cascaded org and fills the
 * parallel _labels and _series. The render tree shows a skeleton while _loading is true, then
 * either the chart or a no-data message. Theme changes rebuild the palette in the shared
 * _chartOptions and re-render; Dispose removes that subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using MudBlazor;
using MudBlazor.Charts;
using Cyvidex.App.Shared.Services;
using Cyvidex.App.Shared.Theming;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Dashboard.Widgets.Admin;

public class PlanAdoptionWidget : ComponentBase, IDisposable
{
    /// <summary>
    /// Cleared in the finally block, so a failed or empty fetch ends on the no-data text rather
    /// than a lasting skeleton.
    /// </summary>
    private bool _loading = true;
    /// <summary>
    /// Holds one series whose values line up by index with _labels. Both stay empty unless at least
    /// one plan came back.
    /// </summary>
    private List<ChartSeries<double>> _series = new();
    private string[] _labels = Array.Empty<string>();
    /// <summary>
    /// Readonly, so the chart always receives the same instance. OnThemeChanged changes its palette
    /// in place, and the next render passes that same object again.
    /// </summary>
    private readonly ChartOptions _chartOptions = new();

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<MudCard>(0);
        __builder.AddComponentParameter(1, "Class", "x-elevated h-100");
        __builder.AddComponentParameter(2, "Elevation", 0);
        __builder.AddComponentParameter(3, "Style", "border-radius:16px");
        __builder.AddComponentParameter(4, "data-testid", "widget-PlanAdoption");
        __builder.AddAttribute(5, "ChildContent", (RenderFragment)((global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2) =>
        {
            global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder3 = __builder2;
            __builder3.OpenComponent<MudCardContent>(6);
            __builder3.AddAttribute(7, "ChildContent", (RenderFragment)((global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder4) =>
            {
                global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder5 = __builder4;
                __builder5.OpenComponent<MudText>(8);
                __builder5.AddComponentParameter(9, "Typo", Typo.subtitle2);
                __builder5.AddComponentParameter(10, "Class", "mud-text-secondary mb-2");
                __builder5.AddAttribute(11, "ChildContent", (RenderFragment)((global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder6) =>
                {
                    global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder7 = __builder6;
                    __builder7.AddContent(12, WidgetPresentation.Title("PlanAdoption", (System.Text.Json.JsonElement?)null, Scope?.OrgKind));
                }
                ));
                __builder5.CloseComponent();
                if (_loading)
                {
                    __builder4.OpenComponent<MudSkeleton>(13);
                    __builder4.AddComponentParameter(14, "Height", "220px");
                    __builder4.AddComponentParameter(15, "SkeletonType", SkeletonType.Rectangle);
                    __builder4.CloseComponent();
                }
                else
                {
                    // With empty series or labels the chart has nothing to draw, so the message is
                    // shown instead.
                    if (_series.Count > 0 && _labels.Length > 0)
                    {
                        __builder4.OpenComponent<MudChart<double>>(16);
                        __builder4.AddComponentParameter(17, "ChartType", ChartType.Bar);
                        __builder4.AddComponentParameter(18, "ChartSeries", _series);
                        __builder4.AddComponentParameter(19, "ChartLabels", _labels);
                        __builder4.AddComponentParameter(20, "Width", "100%");
                        __builder4.AddComponentParameter(21, "Height", "220px");
                        __builder4.AddComponentParameter(22, "ChartOptions", _chartOptions);
                        __builder4.CloseComponent();
                    }
                    else
                    {
                        __builder4.OpenComponent<MudText>(23);
                        __builder4.AddComponentParameter(24, "Typo", Typo.body2);
                        __builder4.AddComponentParameter(25, "Class", "mud-text-secondary");
                        __builder4.AddAttribute(26, "ChildContent", (RenderFragment)((global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder6) =>
                        {
                            global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder7 = __builder6;
                            __builder7.AddContent(27, "No plan adoption data.");
                        }
                        ));
                        __builder4.CloseComponent();
                    }
                }
            }
            ));
            __builder3.CloseComponent();
        }
        ));
        __builder.CloseComponent();
    }

    [CascadingParameter] public DashboardScopeContextValue? Scope { get; set; }

    [Inject] private IThemeProvider Theme { get; set; } = default!;
    [Inject] private Microsoft.Extensions.Logging.ILogger<PlanAdoptionWidget> Logger { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    protected override async Task OnInitializedAsync()
    {
        _chartOptions.ChartPalette = ChartPalette.Build(Scope?.Kind, Theme.IsDarkMode);
        // Paired with the unsubscribe in Dispose, so the theme provider stops calling into this
        // widget once it is removed.
        Theme.Changed += OnThemeChanged;
        try
        {
            var data = await Api.GetAdminPlanAdoptionAsync(Scope?.OrgId);
            if (data != null)
            {
                // Only the first five plans, in the order the API returns them, are charted.
                var plans = data.TrainingPlans.Take(5).ToList();
                if (plans.Count > 0)
                {
                    // Names longer than 12 characters are cut to 12 plus an ellipsis: "Onboarding
                    // Basics" (17 characters) becomes "Onboarding B…", while "Security" stays as
                    // it is.
                    _labels = plans.Select(p => p.PlanName.Length > 12 ? p.PlanName[..12] + "…" : p.PlanName).ToArray();
                    // ActiveUsers is cast to double because MudChart<double> series take double
                    // data. The single series keeps the same plan order as the labels.
                    _series = new List<ChartSeries<double>>(1)
                    {
                        new() { Name = "Training Plans", Data = plans.Select(p => (double)p.ActiveUsers).ToArray() },
                    };
                }
            }
        }
        catch
        {
            // Widget renders placeholder on error
        }
        finally
        {
            _loading = false;
        }
        // Logged after loading finishes, whether the fetch succeeded, came back empty or threw.
        Logger.LogDebug("Dashboard.Widget.PlanAdoption org={Org}", Scope?.OrgId);
    }

    private void OnThemeChanged()
    {
        _chartOptions.ChartPalette = ChartPalette.Build(Scope?.Kind, Theme.IsDarkMode);
        // InvokeAsync runs StateHasChanged on the renderer's dispatcher, whatever thread raised
        // Changed. The returned task is handed, with the logger and a label, to ObserveRenderTask
        // rather than awaited.
        InvokeAsync(StateHasChanged).ObserveRenderTask(Logger, "PlanAdoptionWidget.OnThemeChanged");
    }

    public void Dispose() => Theme.Changed -= OnThemeChanged;
}
