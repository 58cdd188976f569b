/*
 * Fetches workout sessions from the API client once, on initialization, and renders up to five of
 * them in a dashboard card built by hand with RenderTreeBuilder instead of Razor markup.
 * OnInitializedAsync fills _sessions and clears _loading. BuildRenderTree wraps the card in a
 * MudPaper whose content comes from BuildCard, which shows either an empty state with a
 * start-workout button or a list. BuildSessionList emits one clickable item per session, and
 * BuildSessionRow draws each row using the helpers that map a status to a color and an icon and
 * seconds to a short duration.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System.Text.Json;
using Cyvidex.App.Shared.Navigation;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Dashboard.Widgets;

/// <summary>
/// Shows the member's five most recent workout sessions with status and duration.
/// </summary>
public class RecentActivityWidget : ComponentBase
{
    [Parameter] public JsonElement? Config { get; set; }

    [Inject] private NavigationManager Nav { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Holds at most five sessions after loading, and stays empty if the fetch fails.
    /// </summary>
    private List<WorkoutSessionDto> _sessions = new();
    /// <summary>
    /// True until the fetch finishes or fails; BuildCard uses it to hold back the empty state while
    /// loading.
    /// </summary>
    private bool _loading = true;

    protected override async Task OnInitializedAsync()
    {
        // Any exception from the call is swallowed so the dashboard still renders; _sessions then
        // stays empty, and the empty state appears once the finally block clears _loading.
        try
        {
            // Asks for up to 30 sessions but keeps only the first five, in the order the API
            // returns them; a shorter result is kept whole.
            var sessions = await Api.GetMyWorkoutSessionsAsync(limit: 30).ConfigureAwait(false);
            _sessions = sessions.Take(5).ToList();
        }
        catch { /* widget is non-critical */ }
        finally { _loading = false; }
    }

    // ── layout ────────────────────────────────────────────────────────────────

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers here and in the nested fragments are fixed literals, so Blazor's diff
        // can match each frame to its source position across renders; the fragments keep counting
        // upward from this method's numbers.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "data-testid", "widget-recent-activity");
        builder.AddAttribute(2, "class", "h-100");
        builder.OpenComponent<MudPaper>(3);
        builder.AddComponentParameter(4, "Class", "x-glass pa-5 d-flex flex-column");
        builder.AddComponentParameter(5, "Elevation", 0);
        builder.AddComponentParameter(6, "Style", "border-radius: 20px; overflow: hidden;");
        // The body is passed as a RenderFragment, so BuildCard runs when MudPaper renders its
        // child content and reads _sessions and _loading at that moment.
        builder.AddAttribute(7, "ChildContent", (RenderFragment)BuildCard);
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void BuildCard(RenderTreeBuilder builder)
    {
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "d-flex align-center justify-space-between mb-3 flex-shrink-0");
        builder.OpenComponent<MudText>(10);
        builder.AddComponentParameter(11, "Typo", Typo.h6);
        builder.AddAttribute(12, "ChildContent", (RenderFragment)(title => title.AddContent(13, "Recent activity")));
        builder.CloseComponent();
        builder.OpenComponent<MudButton>(15);
        builder.AddComponentParameter(16, "Variant", Variant.Text);
        builder.AddComponentParameter(17, "Color", Color.Primary);
        builder.AddComponentParameter(18, "Href", "/workouts");
        builder.AddComponentParameter(19, "EndIcon", MudBlazor.Icons.Material.Filled.ChevronRight);
        builder.AddComponentParameter(20, "Size", Size.Small);
        builder.AddAttribute(21, "ChildContent", (RenderFragment)(label => label.AddMarkupContent(22, "View all")));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "class", "flex-grow-1");
        builder.AddAttribute(26, "style", "overflow-y: auto; min-height: 0;");
        // The empty state needs both an empty list and a finished load; while loading, the else
        // branch renders a MudList with no items instead of showing "No activity yet".
        if (_sessions.Count == 0 && !_loading)
        {
            builder.OpenComponent<EmptyState>(27);
            builder.AddComponentParameter(28, "Icon", MudBlazor.Icons.Material.Filled.FitnessCenter);
            builder.AddComponentParameter(29, "Message", "No activity yet");
            // Cta is a RenderFragment slot, so the button is built by a separate method during
            // EmptyState's own render.
            builder.AddAttribute(30, "Cta", (RenderFragment)BuildStartWorkoutButton);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<MudList<WorkoutSessionDto>>(37);
            builder.AddComponentParameter(38, "Dense", true);
            builder.AddAttribute(39, "ChildContent", (RenderFragment)BuildSessionList);
            builder.CloseComponent();
        }
        builder.CloseElement();
    }

    private void BuildStartWorkoutButton(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(31);
        builder.AddComponentParameter(32, "Variant", Variant.Filled);
        builder.AddComponentParameter(33, "Color", Color.Primary);
        // Navigates in code through NavigationManager, while the header's View all button uses
        // Href.
        builder.AddComponentParameter(34, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Nav.NavigateTo("/workouts/new")));
        builder.AddAttribute(35, "ChildContent", (RenderFragment)(label => label.AddMarkupContent(36, "Start workout")));
        builder.CloseComponent();
    }

    private void BuildSessionList(RenderTreeBuilder builder)
    {
        // Emits one list item per stored session, at most five; the same sequence numbers repeat
        // on each pass, and Blazor matches the items by position.
        foreach (var session in _sessions)
        {
            builder.OpenComponent<MudListItem<WorkoutSessionDto>>(40);
            builder.AddComponentParameter(41, "Value", session);
            // The lambda captures the loop's session, which C# makes a fresh variable on each
            // pass, so each item opens the detail route for its own Id.
            builder.AddComponentParameter(42, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Nav.NavigateTo(AppRoutes.Workouts.Detail(session.Id))));
            builder.AddAttribute(43, "ChildContent", (RenderFragment)(row => BuildSessionRow(row, session)));
            builder.CloseComponent();
        }
    }

    private void BuildSessionRow(RenderTreeBuilder builder, WorkoutSessionDto session)
    {
        builder.OpenElement(44, "div");
        builder.AddAttribute(45, "class", "d-flex align-center w-100 gap-3");

        builder.OpenComponent<MudAvatar>(46);
        // The avatar and the chip both take StatusColor, so a row's icon circle and its status
        // chip always share one color.
        builder.AddComponentParameter(47, "Color", StatusColor(session.Status));
        builder.AddComponentParameter(48, "Size", Size.Small);
        builder.AddAttribute(49, "ChildContent", (RenderFragment)(avatar =>
        {
            avatar.OpenComponent<MudIcon>(50);
            avatar.AddComponentParameter(51, "Icon", StatusIcon(session.Status));
            avatar.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenElement(53, "div");
        builder.AddAttribute(54, "class", "flex-grow-1");
        builder.OpenComponent<MudText>(55);
        builder.AddComponentParameter(56, "Typo", Typo.body2);
        builder.AddComponentParameter(57, "Style", "font-weight: 600;");
        builder.AddAttribute(58, "ChildContent", (RenderFragment)(date =>
        {
            // A session with no StartedAt shows an em dash in place of the date; otherwise
            // LocalTime formats the date as a short month and day.
            if (session.StartedAt is DateTimeOffset startedAt)
            {
                date.OpenComponent<LocalTime>(59);
                date.AddComponentParameter(60, "Value", startedAt);
                date.AddComponentParameter(61, "Format", "MMM d");
                date.CloseComponent();
                return;
            }
            date.AddMarkupContent(62, "—");
        }));
        builder.CloseComponent();
        builder.OpenComponent<MudText>(64);
        builder.AddComponentParameter(65, "Typo", Typo.caption);
        builder.AddComponentParameter(66, "Class", "mud-text-secondary");
        builder.AddAttribute(67, "ChildContent", (RenderFragment)(details =>
        {
            // Sets.Count is read without a null check, so Sets must be non-null for every session.
            details.AddContent(68, session.Sets.Count);
            details.AddMarkupContent(69, " sets");
            // The duration is appended only when DurationSeconds has a value, giving for example
            // "4 sets · 1h 2m" or just "4 sets".
            if (session.DurationSeconds.HasValue)
            {
                details.OpenElement(70, "span");
                details.AddMarkupContent(71, " · ");
                details.AddContent(72, FormatDuration(session.DurationSeconds.Value));
                details.CloseElement();
            }
        }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenComponent<MudChip<string>>(74);
        builder.AddComponentParameter(75, "Size", (Size?)Size.Small);
        builder.AddComponentParameter(76, "Color", (Color?)StatusColor(session.Status));
        builder.AddComponentParameter(77, "Variant", (Variant?)Variant.Outlined);
        // AddContent renders the enum value's name as the chip text.
        builder.AddAttribute(78, "ChildContent", (RenderFragment)(chip => chip.AddContent(79, session.Status)));
        builder.CloseComponent();

        builder.CloseElement();
    }

    // ── helpers ───────────────────────────────────────────────────────────────

    private static string FormatDuration(int seconds)
    {
        // TotalHours is not capped at a day, so 90000 seconds gives "25h 0m"; 3725 seconds gives
        // TotalHours 1.03 and "1h 2m", 125 seconds gives "2m", and 45 seconds rounds down to "0m".
        var t = TimeSpan.FromSeconds(seconds);
        return t.TotalHours >= 1 ? $"{(int)t.TotalHours}h {t.Minutes}m" : $"{t.Minutes}m";
    }

    /// <summary>
    /// Any status other than the three named ones falls back to the default color.
    /// </summary>
    private static Color StatusColor(WorkoutStatus status) => status switch
    {
        WorkoutStatus.Completed  => Color.Success,
        WorkoutStatus.InProgress => Color.Warning,
        WorkoutStatus.Abandoned  => Color.Error,
        _                        => Color.Default,
    };

    /// <summary>
    /// Any other status gets the schedule icon, which goes with the default color from StatusColor.
    /// </summary>
    private static string StatusIcon(WorkoutStatus status) => status switch
    {
        WorkoutStatus.Completed  => MudBlazor.Icons.Material.Filled.CheckCircle,
        WorkoutStatus.InProgress => MudBlazor.Icons.Material.Filled.PlayCircle,
        WorkoutStatus.Abandoned  => MudBlazor.Icons.Material.Filled.Cancel,
        _                        => MudBlazor.Icons.Material.Filled.Schedule,
    };
}
