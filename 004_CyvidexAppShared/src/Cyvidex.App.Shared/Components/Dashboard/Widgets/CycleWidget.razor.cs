/*
 * Loads cycle entries from the last 90 days once, keeps the newest entry for the footer line, and
 * works out when the latest run of menstruation-flow entries began. BuildRenderTree shows the
 * empty card while _latest is null, which holds before loading ends, after a failure and when the
 * window is empty. When a period start was found, it also shows the cycle day and the start date.
 * The footer names the entry type through EntryLabel, its category and its start date.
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

/// <summary>Cycle tile: the current cycle day counted from the last period's first day, and the latest synced cycle entry.</summary>
public class CycleWidget : ComponentBase
{
    [Parameter] public JsonElement? Config { get; set; }

    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Pages.Dashboard> L { get; set; } = default!;
    [Inject] private ILogger<CycleWidget> Logger { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    private CycleEntryDto? _latest;
    /// <summary>
    /// Stays null when the window has no flow entries, and then the cycle-day lines are left out.
    /// </summary>
    private DateTimeOffset? _periodStart;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var title = WidgetPresentation.Title("Cycle", Config, null);
        var icon = WidgetPresentation.Icon("Cycle", Config);
        var accent = WidgetPresentation.AccentColor(Config);
        var color = accent == Color.Default ? Color.Secondary : accent;
        if (_latest is not { } entry)
        {
            builder.OpenComponent<WidgetEmptyCard>(0);
            builder.AddComponentParameter(1, "Icon", icon);
            builder.AddComponentParameter(2, "Color", color);
            builder.AddComponentParameter(3, "Title", title);
            builder.AddComponentParameter(4, "Message", L["NoCycleDataYet"].Value);
            builder.AddComponentParameter(5, "TestKey", "cycle");
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudCard>(10);
        builder.AddComponentParameter(11, "Class", "x-elevated x-lift h-100");
        builder.AddComponentParameter(12, "Elevation", 0);
        builder.AddComponentParameter(13, "Style", "border-radius:20px;");
        builder.AddComponentParameter(14, "data-testid", "widget-cycle");
        builder.AddAttribute(15, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<MudCardContent>(16);
            card.AddAttribute(17, "ChildContent", (RenderFragment)(content =>
            {
                content.AddContent(18, WidgetPresentation.Header(icon, color, title));

                if (_periodStart is { } start)
                {
                    // Day 1 is the local date the period started: a start three local days before
                    // today gives 3 + 1 = 4.
                    var day = DateOnly.FromDateTime(DateTime.Today).DayNumber - DateOnly.FromDateTime(start.ToLocalTime().Date).DayNumber + 1;
                    content.OpenComponent<MudText>(28);
                    content.AddComponentParameter(29, "Typo", Typo.h5);
                    content.AddComponentParameter(30, "Style", "font-weight:800;");
                    content.AddComponentParameter(31, "data-testid", "widget-cycle-day");
                    content.AddAttribute(32, "ChildContent", (RenderFragment)(t => t.AddContent(33, string.Format(L["CycleDay"].Value, day))));
                    content.CloseComponent();
                    content.OpenComponent<MudText>(34);
                    content.AddComponentParameter(35, "Typo", Typo.body2);
                    content.AddComponentParameter(36, "Style", "opacity:.8;");
                    content.AddAttribute(37, "ChildContent", (RenderFragment)(t =>
                        t.AddContent(38, string.Format(L["LastPeriodStarted"].Value, start.ToLocalTime().ToString("d")))));
                    content.CloseComponent();
                }

                content.OpenComponent<MudText>(39);
                content.AddComponentParameter(40, "Typo", Typo.caption);
                content.AddComponentParameter(41, "Style", "opacity:.6;");
                content.AddAttribute(42, "ChildContent", (RenderFragment)(t =>
                {
                    t.AddContent(43, $"{EntryLabel(entry.Type)}: {CycleEntryCategory.LabelFor(entry.Type, entry.CategoryCode)} · ");
                    t.OpenComponent<LocalTime>(44);
                    t.AddComponentParameter(45, "Value", entry.StartAt);
                    t.AddComponentParameter(46, "Format", "d");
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
            // The 90-day window bounds how far back a period start can be found; flow entries
            // older than that are never seen.
            var entries = await Api.GetCycleAsync(from: DateTimeOffset.UtcNow.AddDays(-90)).ConfigureAwait(false);
            // Newest first, so the first element is the latest entry and the flow scan below walks
            // backwards in time.
            var ordered = entries.OrderByDescending(e => e.StartAt).ToList();
            _latest = ordered.FirstOrDefault();

            var flow = ordered.Where(e => e.Type == CycleEntryType.MenstruationFlow).ToList();
            if (flow.Count > 0)
            {
                var start = flow[0].StartAt;
                foreach (var e in flow.Skip(1))
                {
                    // Walks back while each earlier flow entry is at most one calendar day, taken
                    // in each entry's own offset, before the current start; same-day duplicates
                    // give 0 and continue. Flow on days D, D-1, D-2 and D-6 yields D-2, because
                    // the step from D-2 to D-6 is 4 days.
                    if ((start.Date - e.StartAt.Date).TotalDays > 1)
                    {
                        break;
                    }
                    start = e.StartAt;
                }
                _periodStart = start;
            }
        }
        catch (Exception ex)
        {
            // On failure both fields stay null, so the empty card is shown.
            Logger.LogWarning(ex, "Dashboard.Tiles.Cycle: load failed");
        }
    }

    /// <summary>
    /// Ovulation tests and cervical mucus get their own labels; every other entry type, flow
    /// included, is labelled as period.
    /// </summary>
    private string EntryLabel(CycleEntryType type) => type switch
    {
        CycleEntryType.OvulationTest => L["CycleOvulationTest"].Value,
        CycleEntryType.CervicalMucus => L["CycleCervicalMucus"].Value,
        _ => L["CyclePeriod"].Value,
    };
}
