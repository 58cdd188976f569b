/*
 * Shows the calendar entries returned by GetMyCalendarAsync as two headed lists, upcoming and
 * past, built by hand on a RenderTreeBuilder. OnInitializedAsync fetches the entries once, sorts
 * them by start time, fills the two private lists and then clears the loading flag.
 * BuildRenderTree reads that state to show a progress bar, an empty state or the two lists. Row
 * builds one card per entry, Text builds the heading and placeholder lines, and StatusColor maps
 * each entry's status text to a chip colour.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Calendar;

/// <summary>
/// Renders without markup by overriding BuildRenderTree, so each sequence number below marks a
/// fixed position in the output that Blazor's diffing uses to match content between renders.
/// </summary>
public class UnifiedCalendarView : ComponentBase
{
    /// <summary>
    /// SVG markup passed unchanged as the empty state's Icon parameter.
    /// </summary>
    private const string EmptyIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M19,4h-1V2h-2v2H8V2H6v2H5C3.89,4,3.01,4.9,3.01,6L3,20c0,1.1,0.89,2,2,2h14c1.1,0,2-0.9,2-2V6C21,4.9,20.1,4,19,4z M19,20 H5V10h14V20z M9,14H7v-2h2V14z M13,14h-2v-2h2V14z M17,14h-2v-2h2V14z M9,18H7v-2h2V18z M13,18h-2v-2h2V18z M17,18h-2v-2h2V18z\"/></g>";

    [Inject] private ICyvidexApiClient Api { get; set; } = default!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;

    private readonly List<CalendarEntryDto> _upcoming = [];
    private readonly List<CalendarEntryDto> _past = [];
    /// <summary>
    /// Starts true so that the first render, which happens while the API call is still awaited,
    /// shows the progress bar instead of the empty state.
    /// </summary>
    private bool _loading = true;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (_loading)
        {
            builder.OpenComponent<MudProgressLinear>(0);
            builder.AddAttribute(1, nameof(MudProgressLinear.Indeterminate), true);
            builder.AddAttribute(2, nameof(MudProgressLinear.Color), MudBlazor.Color.Primary);
            builder.CloseComponent();
            return;
        }
        // The empty state appears only when both lists are empty; if just one is empty, its
        // section shows a localized placeholder line instead.
        if (_upcoming.Count == 0 && _past.Count == 0)
        {
            builder.OpenComponent<EmptyState>(3);
            builder.AddAttribute(4, nameof(EmptyState.Icon), EmptyIcon);
            // The attribute value is typed as object, so the cast passes a plain string rather
            // than the localizer's LocalizedString wrapper.
            builder.AddAttribute(5, nameof(EmptyState.Message), (string)CL["ApptNoneYet"]);
            builder.CloseComponent();
            return;
        }
        builder.AddContent(6, Text(Typo.h6, "mt-2 mb-2", CL["ApptUpcoming"]));
        // All upcoming rows share sequence 8 because they come from one position in the loop;
        // Blazor tells them apart by their order.
        if (_upcoming.Count == 0)
            builder.AddContent(7, Text(Typo.body2, "mud-text-secondary mb-4", CL["ApptNoUpcoming"]));
        else
            foreach (var e in _upcoming)
                builder.AddContent(8, Row(e));
        builder.AddContent(9, Text(Typo.h6, "mt-6 mb-2", CL["ApptPast"]));
        if (_past.Count == 0)
        {
            builder.AddContent(10, Text(Typo.body2, "mud-text-secondary", CL["ApptNoPast"]));
            return;
        }
        foreach (var e in _past)
            builder.AddContent(11, Row(e));
    }

    /// <summary>
    /// Builds a fragment that renders one MudText and captures only its arguments, so one helper
    /// serves every heading and placeholder; the LocalizedString arguments convert to string
    /// implicitly.
    /// </summary>
    private static RenderFragment Text(Typo typo, string cssClass, string text) => b =>
    {
        b.OpenComponent<MudText>(0);
        b.AddAttribute(1, nameof(MudText.Typo), typo);
        b.AddAttribute(2, nameof(MudText.Class), cssClass);
        b.AddAttribute(3, nameof(MudText.ChildContent), (RenderFragment)(c => c.AddContent(0, text)));
        b.CloseComponent();
    };

    protected override async Task OnInitializedAsync()
    {
        // Captured once so every entry is compared against the same instant.
        var now = DateTimeOffset.UtcNow;
        // Example: at 12:00, A at 10:00, B at 14:00 and a cancelled C at 16:00 sort to A, B, C; B
        // is upcoming, while A and C go to past because C is cancelled.
        foreach (var e in (await Api.GetMyCalendarAsync()).OrderBy(e => e.StartsAt))
        {
            (!e.IsCancelled && e.StartsAt >= now ? _upcoming : _past).Add(e);
        }
        // Past entries were added oldest first, so reversing puts the most recent at the top. In
        // the example, past becomes C, A, while upcoming stays soonest first. If
        // GetMyCalendarAsync throws, these lines never run and the progress bar stays.
        _past.Reverse();
        _loading = false;
    }

    /// <summary>
    /// The card's data-testid gives tests a fixed selector for every entry row.
    /// </summary>
    private RenderFragment Row(CalendarEntryDto e) => b =>
    {
        b.OpenComponent<MudPaper>(0);
        b.AddAttribute(1, nameof(MudPaper.Outlined), true);
        b.AddAttribute(2, nameof(MudPaper.Class), "pa-3 mb-2");
        b.AddAttribute(3, "data-testid", "calendar-row");
        b.AddAttribute(4, nameof(MudPaper.ChildContent), (RenderFragment)(c =>
        {
            c.OpenElement(0, "div");
            c.AddAttribute(1, "class", "d-flex align-center flex-wrap gap-3");
            c.OpenElement(2, "div");
            c.AddAttribute(3, "class", "flex-grow-1");
            c.OpenComponent<MudText>(4);
            c.AddAttribute(5, nameof(MudText.Typo), Typo.body1);
            // Converts the start to the local time zone before formatting, e.g. "Tue 05 Mar ·
            // 14:30".
            c.AddAttribute(6, nameof(MudText.ChildContent), (RenderFragment)(cc => cc.AddContent(0, e.StartsAt.ToLocalTime().ToString("ddd dd MMM · HH:mm"))));
            c.CloseComponent();
            c.AddMarkupContent(7, "\r\n                    ");
            c.OpenComponent<MudText>(8);
            c.AddAttribute(9, nameof(MudText.Typo), Typo.subtitle2);
            c.AddAttribute(10, nameof(MudText.ChildContent), (RenderFragment)(cc => cc.AddContent(0, e.OrganizationName)));
            c.CloseComponent();
            c.AddMarkupContent(11, "\r\n                    ");
            c.OpenComponent<MudText>(12);
            c.AddAttribute(13, nameof(MudText.Typo), Typo.caption);
            c.AddAttribute(14, nameof(MudText.Class), "mud-text-secondary");
            c.AddAttribute(15, nameof(MudText.ChildContent), (RenderFragment)(cc =>
            {
                cc.AddContent(0, e.Title);
                // A null Subtitle adds an empty string, so the caption is just the title;
                // otherwise it reads like "Checkup · Room 2".
                cc.AddContent(1, e.Subtitle != null ? " · " + e.Subtitle : "");
            }));
            c.CloseComponent();
            c.CloseElement();
            c.AddMarkupContent(16, "\r\n                ");
            c.OpenComponent(17, typeof(MudChip<string>));
            c.AddAttribute(18, nameof(MudChip<string>.Size), MudBlazor.Size.Small);
            c.AddAttribute(19, nameof(MudChip<string>.Color), StatusColor(e));
            c.AddAttribute(20, nameof(MudChip<string>.Variant), MudBlazor.Variant.Outlined);
            // The chip text uses the key "Status" plus the raw status string, so "Scheduled" looks
            // up StatusScheduled.
            c.AddAttribute(21, nameof(MudChip<string>.ChildContent), (RenderFragment)(cc => cc.AddContent(0, CL["Status" + e.Status])));
            c.CloseComponent();
            c.CloseElement();
        }));
        b.CloseComponent();
    };

    /// <summary>
    /// Unknown or null status strings fall to Default, so any other status still gets a neutral
    /// chip.
    /// </summary>
    private static MudBlazor.Color StatusColor(CalendarEntryDto e) => e.Status switch
    {
        "Scheduled" => MudBlazor.Color.Primary,
        "CheckedIn" => MudBlazor.Color.Info,
        "Completed" => MudBlazor.Color.Success,
        "NoShow" => MudBlazor.Color.Error,
        _ => MudBlazor.Color.Default,
    };
}
