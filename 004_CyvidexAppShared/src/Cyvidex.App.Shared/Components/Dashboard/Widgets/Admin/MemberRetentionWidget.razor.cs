/*
 * Renders a weekly retention cohort table for the dashboard, with a single API fetch in
 * OnInitializedAsync feeding the fields that BuildRenderTree reads. The _loading flag, not the
 * result, decides when to show the skeleton. Once loading ends, either successfully or not, the
 * card shows a table of up to eight cohorts, or a "no data" message when there is nothing to show.
 * Each cohort row lists its start week, its size and four weekly retention counts. Each count cell
 * is shaded purple in proportion to the share of the cohort retained.
 */
using System.Globalization;
using System.Linq;
using MudBlazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Dashboard.Widgets.Admin;

public class MemberRetentionWidget : Microsoft.AspNetCore.Components.ComponentBase
{
    [CascadingParameter]
    public DashboardScopeContextValue? Scope { get; set; }

    /// <summary>
    /// Passed to WidgetPresentation.RangeWeeks together with 12 to produce the range argument for
    /// the retention request.
    /// </summary>
    [Parameter]
    public System.Text.Json.JsonElement? Config { get; set; }

    [Inject]
    private Microsoft.Extensions.Logging.ILogger<MemberRetentionWidget> Logger { get; set; } = default!;

    [Inject]
    private ICyvidexApiClient Api { get; set; } = default!;

    private RetentionReportDto? _retention;
    /// <summary>
    /// Kept separate from _retention so that a null result after loading, whether empty or failed,
    /// shows the message rather than an endless skeleton.
    /// </summary>
    private bool _loading = true;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudCard>(0);
        builder.AddComponentParameter(1, "Class", "x-elevated h-100 d-flex flex-column");
        builder.AddComponentParameter(2, "Elevation", 0);
        builder.AddComponentParameter(3, "Style", "border-radius:16px; overflow:hidden;");
        builder.AddComponentParameter(4, "data-testid", "widget-MemberRetention");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<MudCardContent>(6);
            card.AddComponentParameter(7, "Class", "flex-grow-1");
            card.AddComponentParameter(8, "Style", "min-height:0; overflow-y:auto;");
            card.AddAttribute(9, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudText>(10);
                content.AddComponentParameter(11, "Typo", Typo.subtitle2);
                content.AddComponentParameter(12, "Class", "mud-text-secondary mb-2");
                content.AddAttribute(13, "ChildContent", (RenderFragment)(title =>
                    title.AddContent(14, WidgetPresentation.Title("MemberRetention", null, Scope?.OrgKind))));
                content.CloseComponent();

                if (_loading)
                {
                    content.OpenComponent<MudSkeleton>(15);
                    content.AddComponentParameter(16, "Height", "180px");
                    content.AddComponentParameter(17, "SkeletonType", SkeletonType.Rectangle);
                    content.CloseComponent();
                    return;
                }

                var retention = _retention;
                // Matches only when the report and its Cohorts list are non-null and the list has
                // at least one entry.
                if (retention?.Cohorts is { Count: > 0 } cohorts)
                {
                    content.OpenElement(18, "div");
                    content.AddAttribute(19, "style", "overflow-x: auto;");
                    content.OpenElement(20, "table");
                    content.AddAttribute(21, "style", "width: 100%; border-collapse: collapse; font-size: 0.75rem;");
                    // The header row is static, so it is emitted as one markup block rather than
                    // as individual frames.
                    content.AddMarkupContent(22,
                        "<thead><tr><th style=\"text-align: left; padding: 4px;\">Week</th>\n" +
                        "<th style=\"padding: 4px;\">Size</th>\n" +
                        "<th style=\"padding: 4px;\">W+1</th>\n" +
                        "<th style=\"padding: 4px;\">W+2</th>\n" +
                        "<th style=\"padding: 4px;\">W+3</th>\n" +
                        "<th style=\"padding: 4px;\">W+4</th></tr></thead>\n");
                    content.OpenElement(23, "tbody");
                    // At most eight cohorts are shown, taken in the order the report lists them.
                    foreach (var cohort in cohorts.Take(8))
                    {
                        content.OpenElement(24, "tr");

                        content.OpenElement(25, "td");
                        content.AddAttribute(26, "style", "padding: 4px;");
                        // In a custom format string '/' is the current culture's date separator,
                        // so the output can differ between cultures.
                        content.AddContent(27, cohort.CohortWeek.ToString("MM/dd"));
                        content.CloseElement();
                        content.AddMarkupContent(28, "\n");
                        content.OpenElement(29, "td");
                        content.AddAttribute(30, "style", "padding: 4px; text-align: center;");
                        content.AddContent(31, cohort.Size);
                        content.CloseElement();

                        // Always emits four week cells; weeks missing from RetainedByWeek show as
                        // 0.
                        for (var week = 0; week < 4; week++)
                        {
                            var retained = week < cohort.RetainedByWeek.Count ? cohort.RetainedByWeek[week] : 0;
                            // Example: Size 20 with 15 retained gives 0.75; a cohort of size 0
                            // gives 0 and avoids division by zero.
                            var ratio = cohort.Size > 0 ? (double)retained / cohort.Size : 0d;
                            // Invariant culture keeps the decimal point as '.', since a comma from
                            // some cultures would break the rgba() value.
                            var alpha = ratio.ToString("F2", CultureInfo.InvariantCulture);
                            // Above half retained the background is dark enough to switch the text
                            // to white; 0.75 gives white and 0.50 keeps the inherited colour.
                            var textColor = ratio > 0.5 ? "white" : "inherit";
                            content.OpenElement(32, "td");
                            content.AddAttribute(33, "style",
                                "padding: 4px; text-align: center; background-color: rgba(107,63,160," + alpha + "); color: " + textColor + "; border-radius: 4px;");
                            content.AddContent(34, retained);
                            content.CloseElement();
                        }

                        content.CloseElement();
                    }
                    // These three calls close the tbody, table and wrapper div, in that order.
                    content.CloseElement();
                    content.CloseElement();
                    content.CloseElement();
                    return;
                }

                // Reached when the report is null, as after a failed request, or has no cohorts.
                content.OpenComponent<MudText>(35);
                content.AddComponentParameter(36, "Typo", Typo.body2);
                content.AddComponentParameter(37, "Class", "mud-text-secondary");
                content.AddAttribute(38, "ChildContent", (RenderFragment)(empty =>
                    empty.AddContent(39, "No retention data.")));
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
            // The org id may be null here and is passed through unchanged.
            var retentionTask = Api.GetAdminRetentionAsync(Scope?.OrgId, WidgetPresentation.RangeWeeks(Config, 12));
            _retention = await retentionTask;
        }
        catch { }
        finally { _loading = false; }
        // Logged whether or not the fetch succeeded.
        Logger.LogDebug("Dashboard.Widget.MemberRetention org={Org}", Scope?.OrgId);
    }
}
