/*
 * Dashboard card that fetches an admin revenue series once, turns it into MudBlazor line-chart
 * labels and one data series, and rebuilds the chart palette whenever the injected theme reports a
 * change. OnInitializedAsync fills _revenue, _labels and _series and then clears _loading.
 * BuildCardBody uses that state to pick a skeleton, the chart or an empty message. The theme
 * handler subscribed during initialization is only removed in Dispose.
 */
using System.Text.Json;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using MudBlazor.Charts;
using Cyvidex.App.Shared.Services;
using Cyvidex.App.Shared.Theming;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Dashboard.Widgets.Admin;

public class RevenueTrendWidget : ComponentBase, IDisposable
{
    private RevenueTrendDto? _revenue;
    /// <summary>
    /// Starts true so the first render, which happens before the API call completes, shows the
    /// skeleton; only the finally block clears it.
    /// </summary>
    private bool _loading = true;
    private List<ChartSeries<double>> _series = new();
    private string[] _labels = Array.Empty<string>();
    /// <summary>
    /// One options instance is passed to the chart on every render and changed in place when the
    /// palette is rebuilt, so the field itself never needs reassigning.
    /// </summary>
    private readonly ChartOptions _chartOptions = new();

    [CascadingParameter] public DashboardScopeContextValue? Scope { get; set; }
    [Parameter] public JsonElement? Config { get; set; }

    [Inject] private IThemeProvider Theme { get; set; } = null!;
    [Inject] private ILogger<RevenueTrendWidget> Logger { get; set; } = null!;
    [Inject] private ICyvidexApiClient Api { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudCard>(0);
        builder.AddComponentParameter(1, "Class", "x-elevated h-100");
        builder.AddComponentParameter(2, "Elevation", 0);
        builder.AddComponentParameter(3, "Style", "border-radius:16px");
        builder.AddComponentParameter(4, "data-testid", "widget-RevenueTrend");
        builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<MudCardContent>(6);
            card.AddComponentParameter(7, "ChildContent", (RenderFragment)BuildCardBody);
            card.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildCardBody(RenderTreeBuilder body)
    {
        body.OpenComponent<MudText>(8);
        body.AddComponentParameter(9, "Typo", Typo.subtitle2);
        body.AddComponentParameter(10, "Class", "mud-text-secondary mb-2");
        body.AddComponentParameter(11, "ChildContent", (RenderFragment)(title =>
            title.AddContent(12, WidgetPresentation.Title("RevenueTrend", null, Scope?.OrgKind))));
        body.CloseComponent();

        if (_loading)
        {
            body.OpenComponent<MudSkeleton>(13);
            body.AddComponentParameter(14, "Height", "220px");
            body.AddComponentParameter(15, "SkeletonType", SkeletonType.Rectangle);
            body.CloseComponent();
            return;
        }

        // Uses the same test that guards filling _labels and _series, so the chart renders only
        // with arrays built from a non-empty response; a null result or a failed call falls
        // through to the empty message.
        if (_revenue is { Points.Count: > 0 })
        {
            body.OpenComponent<MudChart<double>>(16);
            body.AddComponentParameter(17, "ChartType", ChartType.Line);
            body.AddComponentParameter(18, "ChartSeries", _series);
            body.AddComponentParameter(19, "ChartLabels", _labels);
            body.AddComponentParameter(20, "Width", "100%");
            body.AddComponentParameter(21, "Height", "220px");
            body.AddComponentParameter(22, "ChartOptions", _chartOptions);
            body.CloseComponent();
            return;
        }

        body.OpenComponent<MudText>(23);
        body.AddComponentParameter(24, "Typo", Typo.body2);
        body.AddComponentParameter(25, "Class", "mud-text-secondary");
        body.AddComponentParameter(26, "ChildContent", (RenderFragment)(empty =>
            empty.AddContent(27, "No revenue data.")));
        body.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        _chartOptions.ChartPalette = ChartPalette.Build(Scope?.Kind, Theme.IsDarkMode);
        Theme.Changed += OnThemeChanged;
        try
        {
            // Config and the value 12 are both handed to WidgetPresentation.RangeWeeks to choose
            // the range; a null Scope sends a null org id.
            _revenue = await Api.GetAdminRevenueAsync(
                Scope?.OrgId,
                WidgetPresentation.RangeWeeks(Config, 12));

            if (_revenue is { Points.Count: > 0 })
            {
                // Each point's Week becomes a month/day label, e.g. month 3 day 4 gives "03/04";
                // the year is not shown.
                _labels = _revenue.Points.Select(p => p.Week.ToString("MM/dd")).ToArray();
                _series = new List<ChartSeries<double>>
                {
                    new()
                    {
                        // Amounts arrive in cents and are divided by 100.0, e.g. 123456 cents
                        // plots as 1234.56; labels and data come from the same Points sequence, so
                        // their indexes line up.
                        Name = "Revenue",
                        Data = _revenue.Points.Select(p => (double)p.AmountCents / 100.0).ToArray()
                    }
                };
            }
        }
        catch
        {
            // Non-fatal; card shows empty / "No revenue data" message.
        }
        finally
        {
            // Runs on both success and failure, so once the call settles the card leaves the
            // skeleton.
            _loading = false;
        }

        Logger.LogDebug("Dashboard.Widget.RevenueTrend org={Org}", Scope?.OrgId);
    }

    private void OnThemeChanged()
    {
        _chartOptions.ChartPalette = ChartPalette.Build(Scope?.Kind, Theme.IsDarkMode);
        // The theme event may be raised outside the renderer's context, so StateHasChanged is
        // dispatched through InvokeAsync, and the returned task goes to ObserveRenderTask with a
        // caller label instead of being awaited.
        InvokeAsync(StateHasChanged).ObserveRenderTask(Logger, $"{nameof(RevenueTrendWidget)}.{nameof(OnThemeChanged)}");
    }

    public void Dispose() => Theme.Changed -= OnThemeChanged;
}
