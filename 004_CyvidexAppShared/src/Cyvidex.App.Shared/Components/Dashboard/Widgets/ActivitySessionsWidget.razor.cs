/*
 * Shows the member's five newest activity sessions, loaded once from the API when the component
 * initializes. Each row shows a label, a localized date and a compact duration. While loading, the
 * card shows the header and a skeleton. Once loading ends with no sessions, whether none exist or
 * the call failed, it renders WidgetEmptyCard instead. Title, icon and accent come from
 * WidgetPresentation, and Info is used when the config sets no accent.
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

/// <summary>The member's five most recent synced activity sessions (exercise, sleep, mindfulness) with date and duration.</summary>
public class ActivitySessionsWidget : ComponentBase
{
    [Parameter] public JsonElement? Config { get; set; }

    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Pages.Dashboard> L { get; set; } = default!;
    [Inject] private ILogger<ActivitySessionsWidget> Logger { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    private List<HealthActivitySessionDto> _sessions = [];
    private bool _loading = true;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var title = WidgetPresentation.Title("ActivitySessions", Config, null);
        var icon = WidgetPresentation.Icon("ActivitySessions", Config);
        var accent = WidgetPresentation.AccentColor(Config);
        // Color.Default from AccentColor means no usable accent was configured, so Info is used
        // instead.
        var color = accent == Color.Default ? Color.Info : accent;
        // Checked only after loading, so the spinner phase never flashes the empty card.
        if (!_loading && _sessions.Count == 0)
        {
            builder.OpenComponent<WidgetEmptyCard>(0);
            builder.AddComponentParameter(1, "Icon", icon);
            builder.AddComponentParameter(2, "Color", color);
            builder.AddComponentParameter(3, "Title", title);
            builder.AddComponentParameter(4, "Message", L["NoActivitySessionsYet"].Value);
            builder.AddComponentParameter(5, "TestKey", "activity-sessions");
            builder.CloseComponent();
            return;
        }

        // This branch uses sequence numbers from 10 upward, apart from the 0 to 5 used by the
        // empty-card branch.
        builder.OpenComponent<MudCard>(10);
        builder.AddComponentParameter(11, "Class", "x-elevated h-100 d-flex flex-column");
        builder.AddComponentParameter(12, "Elevation", 0);
        builder.AddComponentParameter(13, "Style", "border-radius:20px;overflow:hidden;");
        builder.AddComponentParameter(14, "data-testid", "widget-activity-sessions");
        builder.AddAttribute(15, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<MudCardContent>(16);
            card.AddComponentParameter(17, "Class", "flex-grow-1");
            card.AddComponentParameter(18, "Style", "min-height:0;overflow-y:auto;");
            card.AddAttribute(19, "ChildContent", (RenderFragment)(content =>
            {
                content.AddContent(20, WidgetPresentation.Header(icon, color, title));

                // The header stays visible while loading. Only the list area is replaced by a
                // skeleton.
                if (_loading)
                {
                    content.OpenComponent<MudSkeleton>(30);
                    content.AddComponentParameter(31, "Width", "80%");
                    content.CloseComponent();
                    return;
                }

                foreach (var session in _sessions)
                {
                    content.OpenElement(32, "div");
                    content.AddAttribute(33, "class", "d-flex align-center gap-2 py-1");
                    content.OpenComponent<MudText>(34);
                    content.AddComponentParameter(35, "Typo", Typo.body2);
                    content.AddComponentParameter(36, "Class", "flex-grow-1");
                    content.AddComponentParameter(37, "Style", "font-weight:600;");
                    // Label prefers the session's own title over a generic kind name.
                    content.AddAttribute(38, "ChildContent", (RenderFragment)(t => t.AddContent(39, Label(session))));
                    content.CloseComponent();
                    content.OpenComponent<MudText>(40);
                    content.AddComponentParameter(41, "Typo", Typo.caption);
                    content.AddComponentParameter(42, "Class", "mud-text-secondary");
                    content.AddAttribute(43, "ChildContent", (RenderFragment)(t =>
                    {
                        // StartAt is handed to LocalTime with a short month-and-day format.
                        t.OpenComponent<LocalTime>(44);
                        t.AddComponentParameter(45, "Value", session.StartAt);
                        t.AddComponentParameter(46, "Format", "MMM d");
                        t.CloseComponent();
                        t.AddContent(47, " · " + Duration(session.DurationSeconds));
                    }));
                    content.CloseComponent();
                    content.CloseElement();
                }
            }));
            card.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            // Fetches all sessions, then keeps the five with the latest StartAt, newest first.
            var sessions = await Api.GetActivitySessionsAsync().ConfigureAwait(false);
            _sessions = sessions.OrderByDescending(s => s.StartAt).Take(5).ToList();
        }
        catch (Exception ex)
        {
            // A failure is only logged. The list stays empty, so the widget ends up showing the
            // empty card.
            Logger.LogWarning(ex, "Dashboard.Tiles.ActivitySessions: load failed");
        }
        finally
        {
            // Cleared on success and on failure, so the skeleton never stays up.
            _loading = false;
        }
    }

    /// <summary>
    /// Any kind other than Sleep or Mindfulness is labeled as exercise.
    /// </summary>
    private string Label(HealthActivitySessionDto session) =>
        !string.IsNullOrWhiteSpace(session.Title) ? session.Title : session.Kind switch
        {
            HealthActivityKind.Sleep => L["ActivityKindSleep"].Value,
            HealthActivityKind.Mindfulness => L["ActivityKindMindfulness"].Value,
            _ => L["ActivityKindExercise"].Value,
        };

    /// <summary>
    /// Formats hours and minutes only, and drops leftover seconds. For example, 5400 gives "1h
    /// 30m", 2700 gives "45m", 59 gives "0m", and 90000 gives "25h 0m" because TotalHours is not
    /// capped at 24.
    /// </summary>
    private static string Duration(int seconds)
    {
        var t = TimeSpan.FromSeconds(seconds);
        return t.TotalHours >= 1 ? $"{(int)t.TotalHours}h {t.Minutes}m" : $"{t.Minutes}m";
    }
}
