/*
 * Blazor page at /platform/analytics that shows four platform report cards (revenue, gym signups,
 * plan adoption and member retention) inside PlatformGuard and PageShell. OnInitializedAsync
 * fetches the four reports in parallel and turns them into chart series and labels. Until that
 * finishes, _loading keeps the body showing four skeleton placeholders. Each card then draws a
 * chart or table when its report has data, and an EmptyState otherwise. A theme subscription
 * rebuilds the shared chart palette and re-renders the page; Dispose removes that subscription.
 */
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using MudBlazor.Charts;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.App.Shared.Theming;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages.Platform;

[Route("/platform/analytics")]
public class PlatformAnalytics : ComponentBase, IDisposable
{
    /// <summary>
    /// Inline SVG inner markup strings, handed to EmptyState as its Icon parameter for each card's
    /// no-data state.
    /// </summary>
    private const string BarChartIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><rect height=\"11\" width=\"4\" x=\"4\" y=\"9\"/><rect height=\"7\" width=\"4\" x=\"16\" y=\"13\"/><rect height=\"16\" width=\"4\" x=\"10\" y=\"4\"/></g></g>";
    private const string FitnessIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20.57 14.86L22 13.43 20.57 12 17 15.57 8.43 7 12 3.43 10.57 2 9.14 3.43 7.71 2 5.57 4.14 4.14 2.71 2.71 4.14l1.43 1.43L2 7.71l1.43 1.43L2 10.57 3.43 12 7 8.43 15.57 17 12 20.57 13.43 22l1.43-1.43L16.29 22l2.14-2.14 1.43 1.43 1.43-1.43-1.43-1.43L22 16.29z\"/>";
    private const string AssignmentIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 3h-4.18C14.4 1.84 13.3 1 12 1c-1.3 0-2.4.84-2.82 2H5c-1.1 0-2 .9-2 2v14c0 1.1.9 2 2 2h14c1.1 0 2-.9 2-2V5c0-1.1-.9-2-2-2zm-7 0c.55 0 1 .45 1 1s-.45 1-1 1-1-.45-1-1 .45-1 1-1zm2 14H7v-2h7v2zm3-4H7v-2h10v2zm0-4H7V7h10v2z\"/>";
    private const string PeopleIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M16 11c1.66 0 2.99-1.34 2.99-3S17.66 5 16 5c-1.66 0-3 1.34-3 3s1.34 3 3 3zm-8 0c1.66 0 2.99-1.34 2.99-3S9.66 5 8 5C6.34 5 5 6.34 5 8s1.34 3 3 3zm0 2c-2.33 0-7 1.17-7 3.5V19h14v-2.5c0-2.33-4.67-3.5-7-3.5zm8 0c-.29 0-.62.02-.97.05 1.16.84 1.97 1.97 1.97 3.45V19h6v-2.5c0-2.33-4.67-3.5-7-3.5z\"/>";
    /// <summary>
    /// Shared by the skeletons and the card papers, so the placeholders have the same corner radius
    /// as the cards that replace them.
    /// </summary>
    private const string CardStyle = "border-radius: 16px;";

    /// <summary>
    /// Starts true so the first render, which happens before the awaited fetches complete, shows
    /// skeletons. It is cleared only after all four reports are fetched and converted.
    /// </summary>
    private bool _loading = true;
    /// <summary>
    /// Series and label arrays start empty rather than null, so MudChart never receives null. Each
    /// pair is replaced only when its report has entries.
    /// </summary>
    private List<ChartSeries<double>> _revenueSeries = new();
    private string[] _revenueLabels = Array.Empty<string>();
    private List<ChartSeries<double>> _signupSeries = new();
    private string[] _signupLabels = Array.Empty<string>();
    private List<ChartSeries<double>> _adoptionSeries = new();
    private string[] _adoptionLabels = Array.Empty<string>();

    /// <summary>
    /// Raw reports, null until fetched. The render methods test these, not the series, to choose
    /// between a chart and an empty state.
    /// </summary>
    private RevenueTrendDto? _revenue;
    private GymSignupReportDto? _signups;
    private PlanAdoptionReportDto? _adoption;
    private RetentionReportDto? _retention;

    /// <summary>
    /// One options instance is passed to every chart. Theme changes mutate its palette in place, so
    /// all charts pick up the new colours on the next render.
    /// </summary>
    private readonly ChartOptions _chartOptions = new();

    [Inject] private ILogger<PlatformAnalytics> Logger { get; set; } = null!;
    [Inject] private IThemeProvider Theme { get; set; } = null!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = null!;
    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Pages.Platform.PlatformAnalytics> L { get; set; } = null!;
    [Inject] private ICyvidexApiClient Api { get; set; } = null!;

    /// <summary>
    /// PlatformGuard wraps PageShell, which wraps the body. Sequence numbers restart at 0 inside
    /// each lambda because every RenderFragment has its own sequence scope.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PlatformGuard>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(guard =>
        {
            guard.OpenComponent<PageShell>(0);
            guard.AddComponentParameter(1, "Title", CL["Analytics"].Value);
            guard.AddComponentParameter(2, "Subtitle", L["AnalyticsSubtitle"].Value);
            guard.AddAttribute(3, "ChildContent", (RenderFragment)RenderBody);
            guard.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderBody(RenderTreeBuilder builder)
    {
        if (_loading)
        {
            // Four skeletons sized like the cards: 12 columns on xs and 6 on md, which gives a 2x2
            // grid on medium screens.
            builder.OpenComponent<MudGrid>(0);
            builder.AddComponentParameter(1, "Spacing", 3);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(grid =>
            {
                for (var i = 0; i < 4; i++)
                {
                    grid.OpenComponent<MudItem>(0);
                    grid.AddComponentParameter(1, "xs", 12);
                    grid.AddComponentParameter(2, "md", 6);
                    grid.AddAttribute(3, "ChildContent", (RenderFragment)(item =>
                    {
                        item.OpenComponent<MudSkeleton>(0);
                        item.AddComponentParameter(1, "Height", "280px");
                        item.AddComponentParameter(2, "SkeletonType", SkeletonType.Rectangle);
                        item.AddComponentParameter(3, "Style", CardStyle);
                        item.CloseComponent();
                    }));
                    grid.CloseComponent();
                }
            }));
            builder.CloseComponent();
            return;
        }

        // Sequence numbers 3 to 5 differ from the skeleton branch's 0 to 2, so the diff treats the
        // loaded grid as a different frame from the skeleton grid.
        builder.OpenComponent<MudGrid>(3);
        builder.AddComponentParameter(4, "Spacing", 3);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(grid =>
        {
            // Card order fixes the grid layout: revenue and signups on the first row, adoption and
            // retention on the second at md width.
            grid.AddContent(0, Card(L["PlatformRevenue"].Value, RenderRevenue));
            grid.AddContent(1, Card(CL["GymSignups"].Value, RenderSignups));
            grid.AddContent(2, Card(L["PlanAdoption"].Value, RenderAdoption));
            grid.AddContent(3, Card(L["MemberRetention"].Value, RenderRetention));
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Static because it captures only its arguments. It renders the title as a secondary subtitle,
    /// then the supplied content, inside an elevated paper in a responsive grid item.
    /// </summary>
    private static RenderFragment Card(string title, RenderFragment content) => builder =>
    {
        builder.OpenComponent<MudItem>(0);
        builder.AddComponentParameter(1, "xs", 12);
        builder.AddComponentParameter(2, "md", 6);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<MudPaper>(0);
            item.AddComponentParameter(1, "Class", "pa-4");
            item.AddComponentParameter(2, "Elevation", 2);
            item.AddComponentParameter(3, "Style", CardStyle);
            item.AddAttribute(4, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudText>(0);
                paper.AddComponentParameter(1, "Typo", Typo.subtitle1);
                paper.AddComponentParameter(2, "Class", "mb-3 mud-text-secondary");
                paper.AddAttribute(3, "ChildContent", (RenderFragment)(text => text.AddContent(0, title)));
                paper.CloseComponent();
                paper.AddContent(4, content);
            }));
            item.CloseComponent();
        }));
        builder.CloseComponent();
    };

    /// <summary>
    /// Common chart setup for the three charted cards; only the chart type, series and labels vary.
    /// </summary>
    private void RenderChart(RenderTreeBuilder builder, ChartType type, List<ChartSeries<double>> series, string[] labels)
    {
        builder.OpenComponent<MudChart<double>>(0);
        builder.AddComponentParameter(1, "ChartType", type);
        builder.AddComponentParameter(2, "ChartSeries", series);
        builder.AddComponentParameter(3, "ChartLabels", labels);
        builder.AddComponentParameter(4, "Width", "100%");
        builder.AddComponentParameter(5, "Height", "260px");
        builder.AddComponentParameter(6, "ChartOptions", (IChartOptions)_chartOptions);
        builder.CloseComponent();
    }

    private static void RenderEmptyState(RenderTreeBuilder builder, string icon, string message)
    {
        builder.OpenComponent<EmptyState>(10);
        builder.AddComponentParameter(11, "Icon", icon);
        builder.AddComponentParameter(12, "Message", message);
        builder.CloseComponent();
    }

    private void RenderRevenue(RenderTreeBuilder builder)
    {
        // Same condition OnInitializedAsync uses to fill _revenueSeries, so the chart is drawn
        // only when real series data exists.
        if (_revenue is { Points.Count: > 0 })
        {
            RenderChart(builder, ChartType.Line, _revenueSeries, _revenueLabels);
            return;
        }

        RenderEmptyState(builder, BarChartIcon, CL["NoRevenueData"].Value);
    }

    private void RenderSignups(RenderTreeBuilder builder)
    {
        if (_signups is { Points.Count: > 0 })
        {
            RenderChart(builder, ChartType.Bar, _signupSeries, _signupLabels);
            return;
        }

        RenderEmptyState(builder, FitnessIcon, CL["NoSignupsData"].Value);
    }

    private void RenderAdoption(RenderTreeBuilder builder)
    {
        // Either plan list having entries counts as data for this card.
        if (_adoption is not null && (_adoption.TrainingPlans.Count > 0 || _adoption.NutritionPlans.Count > 0))
        {
            RenderChart(builder, ChartType.Bar, _adoptionSeries, _adoptionLabels);
            return;
        }

        RenderEmptyState(builder, AssignmentIcon, CL["NoPlansYet"].Value);
    }

    private void RenderRetention(RenderTreeBuilder builder)
    {
        // Retention is drawn as a heat-map table: one row per cohort with its start week and size,
        // then four retained-count cells shaded by retention ratio.
        if (_retention is { Cohorts.Count: > 0 })
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "overflow-x: auto;");
            builder.OpenElement(2, "table");
            builder.AddAttribute(3, "style", "width: 100%; border-collapse: collapse; font-size: 0.75rem;");

            builder.OpenElement(4, "thead");
            builder.OpenElement(5, "tr");
            builder.OpenElement(6, "th");
            builder.AddAttribute(7, "style", "text-align: left; padding: 4px;");
            builder.AddContent(8, L["CohortWeek"].Value);
            builder.CloseElement();
            builder.OpenElement(9, "th");
            builder.AddAttribute(10, "style", "padding: 4px;");
            builder.AddContent(11, L["Cohort"].Value);
            builder.CloseElement();
            // The week headers are fixed markup, and their count matches the four iterations of
            // the per-cohort loop below.
            builder.AddMarkupContent(12, "<th style=\"padding: 4px;\">W+1</th>");
            builder.AddMarkupContent(13, "<th style=\"padding: 4px;\">W+2</th>");
            builder.AddMarkupContent(14, "<th style=\"padding: 4px;\">W+3</th>");
            builder.AddMarkupContent(15, "<th style=\"padding: 4px;\">W+4</th>");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(16, "tbody");
            // At most 12 cohort rows are shown, in the order the report lists them.
            foreach (var cohort in _retention.Cohorts.Take(12))
            {
                builder.OpenElement(17, "tr");
                builder.OpenElement(18, "td");
                builder.AddAttribute(19, "style", "padding: 4px;");
                // In "MM/dd", '/' is the date-separator placeholder, so the separator shown
                // follows the current culture.
                builder.AddContent(20, cohort.CohortWeek.ToString("MM/dd"));
                builder.CloseElement();
                builder.OpenElement(21, "td");
                builder.AddAttribute(22, "style", "padding: 4px; text-align: center;");
                builder.AddContent(23, cohort.Size);
                builder.CloseElement();
                for (var week = 0; week < 4; week++)
                {
                    // Weeks missing from RetainedByWeek display as 0 instead of throwing on an
                    // out-of-range index.
                    var retained = week < cohort.RetainedByWeek.Count ? cohort.RetainedByWeek[week] : 0;
                    // A zero-size cohort yields ratio 0 rather than dividing by zero. Example:
                    // size 40 with 30 retained gives 0.75, so alpha is "0.75" and the text is
                    // white. With 10 retained the ratio is 0.25 and the text colour is inherited.
                    var ratio = cohort.Size > 0 ? (double)retained / cohort.Size : 0d;
                    // Invariant culture keeps '.' as the decimal separator. A comma-decimal
                    // culture would produce "0,75" and break the rgba() value.
                    var alpha = ratio.ToString("F2", CultureInfo.InvariantCulture);
                    var textColor = ratio > 0.5 ? "white" : "inherit";
                    builder.OpenElement(24, "td");
                    builder.AddAttribute(25, "style", "padding: 4px; text-align: center; background-color: rgba(107,63,160," + alpha + "); color: " + textColor + "; border-radius: 4px;");
                    builder.AddContent(26, retained);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            return;
        }

        RenderEmptyState(builder, PeopleIcon, L["NoRetentionData"].Value);
    }

    protected override async Task OnInitializedAsync()
    {
        // The palette is built before the first render, so the charts start in the current light
        // or dark mode.
        _chartOptions.ChartPalette = ChartPalette.Build(kind: null, isDark: Theme.IsDarkMode);
        // Paired with the unsubscribe in Dispose.
        Theme.Changed += OnThemeChanged;

        // Fetch everything in parallel - revenue + signups + adoption + retention.
        // Still a single render once all are in.
        var revenueTask = Api.GetPlatformRevenueAsync(weeks: 12);
        // All four calls start before any await, so they run concurrently. If any one throws, the
        // exception propagates from WhenAll and _loading stays true.
        var signupsTask = Api.GetPlatformGymSignupsAsync(weeks: 12);
        var adoptionTask = Api.GetPlatformPlanAdoptionAsync();
        var retentionTask = Api.GetAdminRetentionAsync(weeks: 12);
        await Task.WhenAll(revenueTask, signupsTask, adoptionTask, retentionTask);

        // The tasks have already completed, so these awaits only unwrap their results.
        _revenue = await revenueTask;
        _signups = await signupsTask;
        _adoption = await adoptionTask;
        _retention = await retentionTask;

        if (_revenue is { Points.Count: > 0 })
        {
            // Labels and data are built from the same Points sequence, so index i of each refers
            // to the same week.
            _revenueLabels = _revenue.Points.Select(p => p.Week.ToString("MM/dd")).ToArray();
            // AmountCents is divided by 100.0 in floating point, so 12345 cents plots as 123.45.
            _revenueSeries = new List<ChartSeries<double>>
            {
                new()
                {
                    Name = CL["Revenue"].Value,
                    Data = _revenue.Points.Select(p => p.AmountCents / 100.0).ToArray(),
                },
            };
        }

        if (_signups is { Points.Count: > 0 })
        {
            _signupLabels = _signups.Points.Select(p => p.Week.ToString("MM/dd")).ToArray();
            _signupSeries = new List<ChartSeries<double>>
            {
                new() { Name = CL["GymSignups"].Value, Data = _signups.Points.Select(p => (double)p.NewGyms).ToArray() },
            };
        }

        if (_adoption is not null)
        {
            // Only the first five training plans feed the chart. A name longer than 12 characters
            // is cut to 12 and followed by an ellipsis, so a 15-character name shows as its first
            // 12 plus "…".
            var tp = _adoption.TrainingPlans.Take(5).ToList();
            if (tp.Count > 0)
            {
                _adoptionLabels = tp.Select(p => p.PlanName.Length > 12 ? p.PlanName[..12] + "…" : p.PlanName).ToArray();
                _adoptionSeries = new List<ChartSeries<double>>
                {
                    new() { Name = CL["TrainingPlans"].Value, Data = tp.Select(p => (double)p.ActiveUsers).ToArray() },
                };
            }
        }

        _loading = false;
    }

    /// <summary>
    /// The palette is mutated on the shared options object. Re-rendering goes through InvokeAsync
    /// so it runs on the renderer's dispatcher whichever thread raised Changed. The returned task
    /// is handed to ObserveRenderTask with the logger and a tag.
    /// </summary>
    private void OnThemeChanged()
    {
        _chartOptions.ChartPalette = ChartPalette.Build(kind: null, isDark: Theme.IsDarkMode);
        InvokeAsync(StateHasChanged).ObserveRenderTask(Logger, "PlatformAnalytics.OnThemeChanged");
    }

    /// <summary>
    /// Unsubscribes so the theme provider no longer holds this component or triggers re-renders
    /// after disposal.
    /// </summary>
    public void Dispose() => Theme.Changed -= OnThemeChanged;
}
