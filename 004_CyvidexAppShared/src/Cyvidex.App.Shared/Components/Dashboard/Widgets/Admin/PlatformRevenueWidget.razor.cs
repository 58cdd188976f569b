/*
 * Renders a line chart of platform revenue inside a card, using a palette that follows the theme's
 * dark-mode setting. OnInitializedAsync builds the palette, subscribes to Theme.Changed, fetches
 * the revenue points and turns them into chart labels and a single series. BuildContent then picks
 * a skeleton, the chart, or a no-data message. OnThemeChanged rebuilds the palette and requests a
 * re-render, and Dispose removes that handler.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using MudBlazor;
using MudBlazor.Charts;
using Cyvidex.Shared.Dtos;
using Cyvidex.App.Shared.Theming;

namespace Cyvidex.App.Shared.Components.Dashboard.Widgets.Admin;

public class PlatformRevenueWidget : ComponentBase, IDisposable
{
    [CascadingParameter]
    public DashboardScopeContextValue? Scope { get; set; }

    [Inject]
    private IThemeProvider Theme { get; set; } = default!;
    [Inject]
    private ILogger<PlatformRevenueWidget> Logger { get; set; } = default!;
    [Inject]
    private Services.ICyvidexApiClient Api { get; set; } = default!;
    /// <summary>
    /// Starts true so the first render, which Blazor runs before the awaited fetch completes, shows
    /// the skeleton.
    /// </summary>
    private bool _loading = true;
    private RevenueTrendDto? _revenue;

    /// <summary>
    /// _series and _labels stay empty unless the fetch returns at least one point. They are built
    /// once here and handed to the chart on every render.
    /// </summary>
    private List<ChartSeries<double>> _series = new();
    private string[] _labels = Array.Empty<string>();
    /// <summary>
    /// A single options instance shared with the chart; OnThemeChanged replaces its palette in
    /// place.
    /// </summary>
    private readonly ChartOptions _chartOptions = new();

    protected override async Task OnInitializedAsync()
    {
        _chartOptions.ChartPalette = ChartPalette.Build(Scope?.Kind, Theme.IsDarkMode);
        // Paired with the removal in Dispose; without it the theme provider would keep invoking
        // this handler after the component is gone.
        Theme.Changed += OnThemeChanged;
        // Errors are swallowed, and finally clears _loading either way, so a failed fetch falls
        // through to the no-data text rather than the skeleton.
        try
        {
            _revenue = await Api.GetPlatformRevenueAsync(12);
            // A null response, null Points or an empty list all skip this block, leaving the chart
            // data empty.
            if (_revenue?.Points is { Count: > 0 })
            {
                // Labels and data are projected from the same Points sequence, so index i in each
                // refers to the same point. Each Week is shown as month/day.
                _labels = _revenue.Points.Select(p => p.Week.ToString("MM/dd")).ToArray();
                _series = new List<ChartSeries<double>>
                {
                    new ChartSeries<double>
                    {
                        // Amounts arrive in cents and are charted in whole currency units: 12345
                        // cents becomes 123.45.
                        Name = "Platform Revenue",
                        Data = _revenue.Points.Select(p => p.AmountCents / 100.0).ToArray()
                    }
                };
            }
        }
        catch { /* no data */ }
        finally { _loading = false; }
        Logger.LogDebug("Dashboard.Widget.PlatformRevenue");
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudCard>(0);
        builder.AddComponentParameter(1, "Class", "x-elevated h-100");
        builder.AddComponentParameter(2, "Elevation", 0);
        builder.AddComponentParameter(3, "Style", "border-radius:16px");
        builder.AddComponentParameter(4, "data-testid", "widget-PlatformRevenue");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<MudCardContent>(0);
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
            title.AddContent(0, WidgetPresentation.Title("PlatformRevenue", null, Scope?.OrgKind))));
        builder.CloseComponent();

        if (_loading)
        {
            builder.OpenComponent<MudSkeleton>(4);
            builder.AddComponentParameter(5, "Height", "220px");
            builder.AddComponentParameter(6, "SkeletonType", SkeletonType.Rectangle);
            builder.CloseComponent();
            return;
        }

        // Same test as in OnInitializedAsync, so the chart renders only when _series and _labels
        // were filled.
        if (_revenue?.Points is { Count: > 0 })
        {
            builder.OpenComponent<MudChart<double>>(7);
            builder.AddComponentParameter(8, "ChartType", ChartType.Line);
            builder.AddComponentParameter(9, "ChartSeries", _series);
            builder.AddComponentParameter(10, "ChartLabels", _labels);
            builder.AddComponentParameter(11, "Width", "100%");
            builder.AddComponentParameter(12, "Height", "220px");
            builder.AddComponentParameter(13, "ChartOptions", _chartOptions);
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudText>(14);
        builder.AddComponentParameter(15, "Typo", Typo.body2);
        builder.AddComponentParameter(16, "Class", "mud-text-secondary");
        builder.AddAttribute(17, "ChildContent", (RenderFragment)(text => text.AddContent(0, "No revenue data.")));
        builder.CloseComponent();
    }

    private void OnThemeChanged()
    {
        _chartOptions.ChartPalette = ChartPalette.Build(Scope?.Kind, Theme.IsDarkMode);
        // The event may be raised outside the renderer's context, so StateHasChanged is marshalled
        // through InvokeAsync. The returned task is passed to ObserveRenderTask with the logger
        // and a tag rather than awaited.
        RenderTaskObservationExtensions.ObserveRenderTask(InvokeAsync(StateHasChanged), Logger, "PlatformRevenueWidget.OnThemeChanged");
    }

    public void Dispose()
    {
        Theme.Changed -= OnThemeChanged;
    }
}
