/*
 * Loads up to 500 of the user's workout sessions once, keeps the completed ones, and shows one
 * number chosen by the config "key". "Streak" gives the streak in days, "TotalWorkouts" the
 * completed total, and anything else the sessions completed since Monday of the current week.
 * _total, the count of completed sessions, decides the empty card whatever the key, while _value
 * holds the number shown. Dates come from CompletedAt, or from StartedAt when that is null,
 * converted to local calendar days.
 */
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Dashboard.Widgets;

/// <summary>One workout number picked by the config "key": sessions this week, the active streak in days, or total workouts.</summary>
public class StatWidget : ComponentBase
{
    [Parameter] public JsonElement? Config { get; set; }

    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Pages.Dashboard> L { get; set; } = default!;
    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Common> CL { get; set; } = default!;
    [Inject] private ILogger<StatWidget> Logger { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    private bool _loading = true;
    private int _total;
    private int _value;

    /// <summary>
    /// Compared case-sensitively in the switches below; a missing or non-string key means
    /// "WeekSessions", and any unlisted string behaves the same way.
    /// </summary>
    private string Key => Config is { ValueKind: JsonValueKind.Object } c && c.TryGetProperty("key", out var k) && k.ValueKind == JsonValueKind.String
        ? k.GetString() ?? "WeekSessions"
        : "WeekSessions";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var title = WidgetPresentation.Title("Stat", Config, null);
        var icon = WidgetPresentation.Icon("Stat", Config);
        var accent = WidgetPresentation.AccentColor(Config);
        // A user with completed workouts but none this week sees 0 rather than the empty card,
        // because the test uses _total and not _value; a failed load leaves _total at 0 and shows
        // the empty card.
        if (!_loading && _total == 0)
        {
            builder.OpenComponent<WidgetEmptyCard>(0);
            builder.AddComponentParameter(1, "Icon", icon);
            builder.AddComponentParameter(2, "Color", accent == Color.Default ? Color.Primary : accent);
            builder.AddComponentParameter(3, "Title", title);
            builder.AddComponentParameter(4, "Message", L["NoWorkoutsYet"].Value);
            builder.AddComponentParameter(5, "TestKey", "stat");
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudCard>(10);
        builder.AddComponentParameter(11, "Class", "x-elevated x-lift h-100");
        builder.AddComponentParameter(12, "Elevation", 0);
        builder.AddComponentParameter(13, "Style", "border-radius:20px;");
        builder.AddComponentParameter(14, "data-testid", "widget-stat");
        builder.AddAttribute(15, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<MudCardContent>(16);
            card.AddAttribute(17, "ChildContent", (RenderFragment)(content =>
            {
                content.AddContent(18, WidgetPresentation.Header(icon, accent == Color.Default ? Color.Primary : accent, title));

                if (_loading)
                {
                    content.OpenComponent<MudSkeleton>(28);
                    content.AddComponentParameter(29, "Width", "40%");
                    content.CloseComponent();
                    return;
                }

                content.OpenComponent<MudText>(30);
                content.AddComponentParameter(31, "Typo", Typo.h4);
                content.AddComponentParameter(32, "Style", "font-weight:800;");
                content.AddComponentParameter(33, "data-testid", "widget-stat-value");
                content.AddAttribute(34, "ChildContent", (RenderFragment)(value =>
                {
                    value.AddContent(35, _value);
                    value.OpenComponent<MudText>(36);
                    value.AddComponentParameter(37, "Typo", Typo.subtitle2);
                    value.AddComponentParameter(38, "Inline", true);
                    value.AddComponentParameter(39, "Style", "opacity:.6;");
                    value.AddAttribute(40, "ChildContent", (RenderFragment)(unit =>
                        unit.AddContent(41, " " + (Key == "Streak" ? L["Days"].Value : CL["Sessions"].Value))));
                    value.CloseComponent();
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
            // Only the sessions returned under limit 500 are counted, so every figure covers at
            // most that many.
            var sessions = await Api.GetMyWorkoutSessionsAsync(limit: 500).ConfigureAwait(false);
            var done = sessions.Where(s => s.Status == WorkoutStatus.Completed).ToList();
            // A set of local days that have a completed session; sessions with neither timestamp
            // drop out through OfType, and several sessions on one day count once.
            var days = done
                .Select(s => s.CompletedAt ?? s.StartedAt)
                .OfType<DateTimeOffset>()
                .Select(d => DateOnly.FromDateTime(d.ToLocalTime().Date))
                .ToHashSet();
            var today = DateOnly.FromDateTime(DateTime.Today);
            // DayOfWeek counts Sunday as 0, so (day + 6) % 7 is the distance back to Monday:
            // Sunday gives 6, Wednesday gives 2.
            var weekStart = today.AddDays(-(((int)today.DayOfWeek + 6) % 7));

            _total = done.Count;
            // The week count counts sessions, not days, so two workouts on one day add 2.
            _value = Key switch
            {
                "Streak" => Streak(days, today),
                "TotalWorkouts" => done.Count,
                _ => done.Count(s => (s.CompletedAt ?? s.StartedAt) is { } d && DateOnly.FromDateTime(d.ToLocalTime().Date) >= weekStart),
            };
        }
        catch (Exception ex)
        {
            Logger.LogWarning(ex, "Dashboard.Tiles.Stat: load failed ({Key})", Key);
        }
        finally
        {
            _loading = false;
        }
    }

    /// <summary>
    /// Counts consecutive days backwards from today, or from yesterday when today has no workout
    /// yet, so a run is not cut to 0 before today's session. With workouts yesterday and the two
    /// days before it but none today, the result is 3; the first missing day ends the count.
    /// </summary>
    private static int Streak(HashSet<DateOnly> days, DateOnly today)
    {
        var day = days.Contains(today) ? today : today.AddDays(-1);
        var streak = 0;
        while (days.Contains(day))
        {
            streak++;
            day = day.AddDays(-1);
        }
        return streak;
    }
}
