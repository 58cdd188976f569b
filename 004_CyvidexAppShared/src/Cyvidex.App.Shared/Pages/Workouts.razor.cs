/*
 * Renders the workouts list page as a hand-built Blazor render tree: it loads the signed-in user's
 * workout sessions once, lets the user narrow them by status with a row of chips, and shows each
 * session as a clickable card. OnInitializedAsync swaps the chip labels for localized text,
 * fetches up to 100 sessions into _all and clears _loading whether or not the fetch succeeds. On
 * each render, BuildRenderTree reads _loading, _activeFilter and the computed _filtered list, and
 * it builds three kinds of content in turn: loading placeholders, an empty state, or the session
 * cards. Chip clicks go through SetFilter, which only changes _activeFilter. The card, the
 * empty-state button and the floating action button all navigate through Nav.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Navigation;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages;

[Route("/workouts")]
public class Workouts : ComponentBase
{
    /// <summary>
    /// Inner SVG markup with no outer svg element, passed as a string icon both to the empty state
    /// and to the set-count row on every card.
    /// </summary>
    private const string WorkoutIcon =
        "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20.57 14.86L22 13.43 20.57 12 17 15.57 8.43 7 12 3.43 10.57 2 9.14 3.43 7.71 2 5.57 4.14 4.14 2.71 2.71 4.14l1.43 1.43L2 7.71l1.43 1.43L2 10.57 3.43 12 7 8.43 15.57 17 12 20.57 13.43 22l1.43-1.43L16.29 22l2.14-2.14 1.43 1.43 1.43-1.43-1.43-1.43L22 16.29z\"/>";

    /// <summary>
    /// SVG markup for the duration row, which a card shows only when its session has a duration.
    /// </summary>
    private const string DurationIcon =
        "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><rect height=\"2\" width=\"6\" x=\"9\" y=\"1\"/><path d=\"M19.03,7.39l1.42-1.42c-0.43-0.51-0.9-0.99-1.41-1.41l-1.42,1.42C16.07,4.74,14.12,4,12,4c-4.97,0-9,4.03-9,9 c0,4.97,4.02,9,9,9s9-4.03,9-9C21,10.88,20.26,8.93,19.03,7.39z M13,14h-2V8h2V14z\"/></g></g>";

    /// <summary>
    /// SVG markup for the plus icon on the floating action button.
    /// </summary>
    private const string AddIcon =
        "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z\"/>";

    /// <summary>
    /// All navigation on this page goes through this service: the empty-state button, the floating
    /// button, and card clicks and key presses.
    /// </summary>
    [Inject]
    private NavigationManager Nav { get; set; } = default!;

    /// <summary>
    /// Shared strings used here for the page title, the "Sets" caption and the start-new-workout
    /// button label.
    /// </summary>
    [Inject]
    private IStringLocalizer<Common> CL { get; set; } = default!;

    /// <summary>
    /// Page-specific strings for the filter chips, the status chips on cards and the empty-state
    /// message.
    /// </summary>
    [Inject]
    private IStringLocalizer<Cyvidex.App.Shared.Resources.Pages.Workouts> L { get; set; } = default!;

    /// <summary>
    /// Called only once, from OnInitializedAsync, to load the sessions.
    /// </summary>
    [Inject]
    private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Maps a filter key to its chip label, and chips are rendered by enumerating this dictionary.
    /// The keys must match the cases in _filtered, or a chip will fall through to showing every
    /// session. The English values are fallbacks that OnInitializedAsync overwrites with localized
    /// text.
    /// </summary>
    private readonly Dictionary<string, string> _filters = new()
    {
        ["all"]        = "All",
        ["completed"]  = "Completed",
        ["planned"]    = "Planned",
        ["inprogress"] = "In Progress",
        ["abandoned"]  = "Abandoned",
    };

    /// <summary>
    /// Every fetched session, kept unfiltered. It stays empty if the fetch throws.
    /// </summary>
    private List<WorkoutSessionDto> _all = [];
    /// <summary>
    /// Starts true so that the render made while the fetch is still pending shows the progress bar
    /// and skeleton cards, not the empty state.
    /// </summary>
    private bool _loading = true;
    private string _activeFilter = "all";

    /// <summary>
    /// Recomputed and reallocated on each access, and a render reads it twice (the Count check and
    /// the foreach). Filtering is done here in memory over the fetched sessions. "all", or any key
    /// not listed, returns _all itself rather than a copy, so a session whose status is none of the
    /// four cases appears only under that key.
    /// </summary>
    private List<WorkoutSessionDto> _filtered => _activeFilter switch
    {
        "completed"  => _all.Where(s => s.Status == WorkoutStatus.Completed).ToList(),
        "planned"    => _all.Where(s => s.Status == WorkoutStatus.Planned).ToList(),
        "inprogress" => _all.Where(s => s.Status == WorkoutStatus.InProgress).ToList(),
        "abandoned"  => _all.Where(s => s.Status == WorkoutStatus.Abandoned).ToList(),
        _             => _all
    };

    /// <summary>
    /// Sequence numbers are fixed per source location so that the renderer's diff can match frames
    /// between renders. Inside loops the same numbers repeat on each pass, which is expected. The
    /// gaps in the numbering are harmless, but two different call sites must never share a number.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        // The browser tab title is built as the app title, a dash, then the localized page name.
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(2, CL["AppTitle"].Value);
            title.AddMarkupContent(3, " — ");
            title.AddContent(4, CL["Workouts"].Value);
        }));
        builder.CloseComponent();

        builder.OpenComponent<PageShell>(6);
        builder.AddComponentParameter(7, "Title", CL["Workouts"].Value);
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(content =>
        {
            // While loading, a progress bar is shown above the chips, and the grid below shows
            // placeholders.
            if (_loading)
            {
                content.OpenComponent<MudProgressLinear>(9);
                content.AddComponentParameter(10, "Indeterminate", true);
                content.AddComponentParameter(11, "Color", MudBlazor.Color.Primary);
                content.AddComponentParameter(12, "Class", "mb-4");
                content.CloseComponent();
            }

            content.OpenElement(13, "div");
            content.AddAttribute(14, "class", "d-flex gap-2 flex-wrap mb-5");
            // One chip per filter entry. The chip for the current key is filled with the primary
            // color, and the others are outlined with the default color.
            foreach (var filter in _filters)
            {
                var active = _activeFilter == filter.Key;
                content.OpenComponent<MudChip<string>>(15);
                content.AddComponentParameter(16, "Color", (MudBlazor.Color?)(active ? MudBlazor.Color.Primary : MudBlazor.Color.Default));
                content.AddComponentParameter(17, "Variant", (Variant?)(active ? Variant.Filled : Variant.Outlined));
                // Each pass of the foreach gets its own filter variable, so each chip's lambda
                // keeps its own key. The callback's receiver is this component, so a click
                // re-renders the page with the new filter.
                content.AddComponentParameter(18, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetFilter(filter.Key)));
                content.AddComponentParameter(19, "Size", (Size?)Size.Small);
                content.AddAttribute(20, "ChildContent", (RenderFragment)(chip => chip.AddContent(21, filter.Value)));
                content.CloseComponent();
            }
            content.CloseElement();

            // The empty state needs both loading finished and zero matching sessions. A failed
            // fetch, or a filter that matches nothing while other sessions exist, therefore also
            // shows the "NoWorkoutsYet" message with its start button.
            if (!_loading && _filtered.Count == 0)
            {
                content.OpenComponent<EmptyState>(22);
                content.AddComponentParameter(23, "Icon", WorkoutIcon);
                content.AddComponentParameter(24, "Message", L["NoWorkoutsYet"].Value);
                content.AddAttribute(25, "Cta", (RenderFragment)(cta =>
                {
                    cta.OpenComponent<MudButton>(26);
                    cta.AddComponentParameter(27, "Variant", Variant.Filled);
                    cta.AddComponentParameter(28, "Color", MudBlazor.Color.Primary);
                    // The call-to-action goes to the same new-workout route as the floating
                    // button.
                    cta.AddComponentParameter(29, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Nav.NavigateTo("/workouts/new")));
                    cta.AddAttribute(30, "ChildContent", (RenderFragment)(label => label.AddContent(31, CL["StartNewWorkout"].Value)));
                    cta.CloseComponent();
                }));
                content.CloseComponent();
            }
            else
            {
                content.OpenComponent<MudGrid>(32);
                content.AddComponentParameter(33, "Spacing", 3);
                content.AddAttribute(34, "ChildContent", (RenderFragment)(grid =>
                {
                    // This branch is reached only while loading, because the check above sends
                    // loading renders to the grid. It draws placeholders, and the return skips the
                    // session loop.
                    if (_loading)
                    {
                        // Six placeholder cards use the same breakpoints as real cards (12/6/4/3
                        // columns), so the layout does not jump when the data arrives.
                        for (var i = 0; i < 6; i++)
                        {
                            grid.OpenComponent<MudItem>(35);
                            grid.AddComponentParameter(36, "xs", 12);
                            grid.AddComponentParameter(37, "sm", 6);
                            grid.AddComponentParameter(38, "md", 4);
                            grid.AddComponentParameter(39, "lg", 3);
                            grid.AddAttribute(40, "ChildContent", (RenderFragment)(item =>
                            {
                                item.OpenComponent<MudCard>(41);
                                item.AddComponentParameter(42, "Class", "x-elevated");
                                item.AddComponentParameter(43, "Elevation", 0);
                                item.AddComponentParameter(44, "Style", "border-radius: 20px;");
                                item.AddAttribute(45, "ChildContent", (RenderFragment)(card =>
                                {
                                    card.OpenComponent<MudCardContent>(46);
                                    card.AddAttribute(47, "ChildContent", (RenderFragment)(cardContent =>
                                    {
                                        cardContent.OpenComponent<MudSkeleton>(48);
                                        cardContent.AddComponentParameter(49, "Height", "20px");
                                        cardContent.AddComponentParameter(50, "Class", "mb-2");
                                        cardContent.CloseComponent();

                                        cardContent.OpenComponent<MudSkeleton>(52);
                                        cardContent.AddComponentParameter(53, "Height", "16px");
                                        cardContent.AddComponentParameter(54, "Width", "60%");
                                        cardContent.AddComponentParameter(55, "Class", "mb-3");
                                        cardContent.CloseComponent();

                                        cardContent.OpenComponent<MudSkeleton>(57);
                                        cardContent.AddComponentParameter(58, "Height", "24px");
                                        cardContent.AddComponentParameter(59, "Width", "40%");
                                        cardContent.CloseComponent();
                                    }));
                                    card.CloseComponent();
                                }));
                                item.CloseComponent();
                            }));
                            grid.CloseComponent();
                        }
                        return;
                    }

                    // Real session cards use the same grid breakpoints as the placeholders. The
                    // "x-lift" class and the pointer cursor are set only here, where the card
                    // responds to clicks.
                    foreach (var session in _filtered)
                    {
                        grid.OpenComponent<MudItem>(60);
                        grid.AddComponentParameter(61, "xs", 12);
                        grid.AddComponentParameter(62, "sm", 6);
                        grid.AddComponentParameter(63, "md", 4);
                        grid.AddComponentParameter(64, "lg", 3);
                        grid.AddAttribute(65, "ChildContent", (RenderFragment)(item =>
                        {
                            item.OpenComponent<MudCard>(66);
                            item.AddComponentParameter(67, "Class", "x-elevated x-lift");
                            item.AddComponentParameter(68, "Elevation", 0);
                            item.AddComponentParameter(69, "Style", "border-radius: 20px; cursor: pointer;");
                            // The card is given a button role and a tab index, together with the
                            // keydown handler below, so it can be focused and activated from the
                            // keyboard as well as by click.
                            item.AddComponentParameter(70, "role", "button");
                            item.AddComponentParameter(71, "tabindex", "0");
                            item.AddComponentParameter(72, "data-testid", "workout-row");
                            // session is the foreach variable of this pass, so each card opens its
                            // own session's detail route.
                            item.AddComponentParameter(73, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Nav.NavigateTo(AppRoutes.Workouts.Detail(session.Id))));
                            item.AddComponentParameter(74, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, (KeyboardEventArgs e) =>
                            {
                                // Enter and Space (the key value " ") open the detail route. Other
                                // keys do nothing.
                                if (e.Key == "Enter" || e.Key == " ")
                                {
                                    Nav.NavigateTo(AppRoutes.Workouts.Detail(session.Id));
                                }
                            }));
                            item.AddAttribute(75, "ChildContent", (RenderFragment)(card =>
                            {
                                card.OpenComponent<MudCardContent>(76);
                                card.AddAttribute(77, "ChildContent", (RenderFragment)(cardContent =>
                                {
                                    cardContent.OpenElement(78, "div");
                                    cardContent.AddAttribute(79, "class", "d-flex align-center justify-space-between mb-2");

                                    cardContent.OpenComponent<MudText>(80);
                                    cardContent.AddComponentParameter(81, "Typo", Typo.subtitle1);
                                    cardContent.AddComponentParameter(82, "Style", "font-weight: 600;");
                                    // The heading is the start date with an abbreviated month
                                    // name, a day without a leading zero and a four-digit year,
                                    // formatted in the current culture. If StartedAt is null, a
                                    // dash is shown.
                                    cardContent.AddAttribute(83, "ChildContent", (RenderFragment)(text =>
                                        text.AddContent(84, session.StartedAt?.ToString("MMM d, yyyy") ?? "—")));
                                    cardContent.CloseComponent();

                                    cardContent.OpenComponent<MudChip<string>>(86);
                                    cardContent.AddComponentParameter(87, "Size", (Size?)Size.Small);
                                    // The chip color comes from StatusColor, while the label comes
                                    // from StatusLabel.
                                    cardContent.AddComponentParameter(88, "Color", (MudBlazor.Color?)StatusColor(session.Status));
                                    cardContent.AddComponentParameter(89, "Variant", (Variant?)Variant.Outlined);
                                    cardContent.AddAttribute(90, "ChildContent", (RenderFragment)(chip =>
                                        chip.AddContent(91, StatusLabel(session.Status))));
                                    cardContent.CloseComponent();

                                    cardContent.CloseElement();

                                    cardContent.OpenElement(93, "div");
                                    cardContent.AddAttribute(94, "class", "d-flex gap-3 flex-wrap");

                                    cardContent.OpenElement(95, "div");
                                    cardContent.AddAttribute(96, "class", "d-flex align-center gap-1");
                                    cardContent.OpenComponent<MudIcon>(97);
                                    cardContent.AddComponentParameter(98, "Icon", WorkoutIcon);
                                    cardContent.AddComponentParameter(99, "Size", Size.Small);
                                    cardContent.AddComponentParameter(100, "Class", "mud-text-secondary");
                                    cardContent.CloseComponent();
                                    cardContent.OpenComponent<MudText>(102);
                                    cardContent.AddComponentParameter(103, "Typo", Typo.caption);
                                    cardContent.AddComponentParameter(104, "Class", "mud-text-secondary");
                                    cardContent.AddAttribute(105, "ChildContent", (RenderFragment)(text =>
                                    {
                                        // The caption is the set count, a space, then the
                                        // localized "Sets" word. A session with three sets reads
                                        // as "3" followed by that word.
                                        text.AddContent(106, session.Sets.Count);
                                        text.AddContent(107, " ");
                                        text.AddContent(108, CL["Sets"].Value);
                                    }));
                                    cardContent.CloseComponent();
                                    cardContent.CloseElement();

                                    // The duration row is omitted when there is no value. A value
                                    // of 0 still renders, as "0m".
                                    if (session.DurationSeconds.HasValue)
                                    {
                                        cardContent.OpenElement(109, "div");
                                        cardContent.AddAttribute(110, "class", "d-flex align-center gap-1");
                                        cardContent.OpenComponent<MudIcon>(111);
                                        cardContent.AddComponentParameter(112, "Icon", DurationIcon);
                                        cardContent.AddComponentParameter(113, "Size", Size.Small);
                                        cardContent.AddComponentParameter(114, "Class", "mud-text-secondary");
                                        cardContent.CloseComponent();
                                        cardContent.OpenComponent<MudText>(116);
                                        cardContent.AddComponentParameter(117, "Typo", Typo.caption);
                                        cardContent.AddComponentParameter(118, "Class", "mud-text-secondary");
                                        cardContent.AddAttribute(119, "ChildContent", (RenderFragment)(text =>
                                            text.AddContent(120, FormatDuration(session.DurationSeconds.Value))));
                                        cardContent.CloseComponent();
                                        cardContent.CloseElement();
                                    }

                                    cardContent.CloseElement();
                                }));
                                card.CloseComponent();
                            }));
                            item.CloseComponent();
                        }));
                        grid.CloseComponent();
                    }
                }));
                content.CloseComponent();
            }

            // The floating button is rendered in every state (loading, empty or populated) and is
            // fixed to the bottom-right corner of the viewport.
            content.OpenComponent<MudFab>(121);
            content.AddComponentParameter(122, "Color", MudBlazor.Color.Primary);
            content.AddComponentParameter(123, "StartIcon", AddIcon);
            content.AddComponentParameter(124, "Style", "position: fixed; bottom: 24px; right: 24px; z-index: 1000;");
            content.AddComponentParameter(125, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Nav.NavigateTo("/workouts/new")));
            content.AddComponentParameter(126, "data-testid", "workout-fab");
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The first render happens while the fetch is awaited and shows the loading state.
    /// ComponentBase renders again once this task completes, and that render shows the results or
    /// the empty state.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // These keys already exist, so the assignments only replace labels and the filter set
        // stays at five entries. This happens before the await so that the first render already
        // shows the localized labels.
        _filters["all"] = L["AllWorkouts"].Value;
        _filters["completed"] = L["CompletedWorkouts"].Value;
        _filters["planned"] = L["PlannedWorkouts"].Value;
        _filters["inprogress"] = L["InProgressWorkouts"].Value;
        _filters["abandoned"] = L["AbandonedWorkouts"].Value;

        try
        {
            // At most 100 sessions are requested. Because filtering is client-side, every filter
            // works only within this fetched batch.
            var result = await Api.GetMyWorkoutSessionsAsync(limit: 100).ConfigureAwait(false);
            _all = result.ToList();
        }
        catch
        {
            // Ignore if the API call fails
        }
        finally
        {
            // Runs on success and on failure, so the page never stays stuck in the loading state.
            // When the call failed, _all is still empty, and the empty state follows.
            _loading = false;
        }
    }

    /// <summary>
    /// Only assigns the key. The re-render comes from the event callback, and the filtering itself
    /// happens in _filtered on the next render.
    /// </summary>
    private void SetFilter(string key) => _activeFilter = key;

    /// <summary>
    /// Whole hours plus leftover minutes once the duration reaches an hour, and minutes alone below
    /// that; leftover seconds are dropped. For example, 5400 gives "1h 30m", 90000 (25 hours) gives
    /// "25h 0m", 125 gives "2m" and 59 gives "0m".
    /// </summary>
    private static string FormatDuration(int seconds)
    {
        var t = TimeSpan.FromSeconds(seconds);
        return t.TotalHours >= 1 ? $"{(int)t.TotalHours}h {t.Minutes}m" : $"{t.Minutes}m";
    }

    /// <summary>
    /// Reuses the filter-chip strings as status labels, so a card's chip reads the same as its
    /// filter chip. A status outside the four cases shows its enum name.
    /// </summary>
    private string StatusLabel(WorkoutStatus s) =>
        s switch
        {
            WorkoutStatus.Completed  => L["CompletedWorkouts"].Value,
            WorkoutStatus.InProgress => L["InProgressWorkouts"].Value,
            WorkoutStatus.Planned    => L["PlannedWorkouts"].Value,
            WorkoutStatus.Abandoned  => L["AbandonedWorkouts"].Value,
            _                        => s.ToString()
        };

    /// <summary>
    /// Planned has no case of its own, so it shares the Default color with any unlisted status.
    /// </summary>
    private static MudBlazor.Color StatusColor(WorkoutStatus status) => status switch
    {
        WorkoutStatus.Completed  => MudBlazor.Color.Success,
        WorkoutStatus.InProgress => MudBlazor.Color.Warning,
        WorkoutStatus.Abandoned  => MudBlazor.Color.Error,
        _                        => MudBlazor.Color.Default
    };
}
