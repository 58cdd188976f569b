/*
 * Builds a personal-records page: on initialization it fetches up to 200 completed workout
 * sessions, flattens their sets and keeps one best set per exercise name in _records, and the
 * render tree turns that dictionary into a grid of cards. The best set is the one with the largest
 * weight × reps, where actual values win over target values and missing ones count as zero.
 * _loading is the only other shared state: it is true for the render that happens before the fetch
 * finishes and is cleared whatever the outcome, after which the page shows either an empty state
 * or the grid.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Navigation;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Resources.Pages.ProfilePages;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages.ProfilePages;

/// <summary>
/// /profile/records — Personal Records page.
/// Shows the member's best set per exercise (highest weight × reps from completed workout history).
/// </summary>
[Route("/profile/records")]
public class PersonalRecords : ComponentBase
{
    [Inject] private IStringLocalizer<Common>             CL  { get; set; } = null!;
    [Inject] private IStringLocalizer<Resources.Pages.ProfilePages.PersonalRecords> L { get; set; } = null!;
    [Inject] private ICyvidexApiClient                    Api { get; set; } = null!;

    /// <summary>
    /// Keyed by ExerciseNameSnapshot and replaced as a whole once loading finishes. It starts as an
    /// empty dictionary rather than null, so the render tree can read Count both before the load
    /// and after a failed one.
    /// </summary>
    private Dictionary<string, WorkoutSetDto> _records = new();
    /// <summary>
    /// Starts true so the first render, which runs before OnInitializedAsync completes, shows the
    /// progress bar and not the empty state.
    /// </summary>
    private bool _loading = true;

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder) {
        __builder.OpenComponent<PageTitle>(0);
        __builder.AddAttribute(1, "ChildContent", (RenderFragment)((__builder2) => {
            __builder2.AddContent(2, (string)CL["AppTitle"]);
            __builder2.AddMarkupContent(3, " — ");
            __builder2.AddContent(4, (string)L["PersonalRecordsPage"]);
        }));
        __builder.CloseComponent();
        __builder.AddMarkupContent(5, "\r\n\r\n");
        __builder.OpenComponent<PageShell>(6);
        __builder.AddComponentParameter(7, "Title", (string)L["PersonalRecordsPage"]);
        __builder.AddAttribute(8, "Actions", (RenderFragment)((__builder2) => {
            __builder2.OpenComponent<PageBackLink>(9);
            __builder2.AddComponentParameter(10, "Href", "/profile");
            __builder2.AddComponentParameter(11, "Label", (string)CL["Profile"]);
            __builder2.CloseComponent();
        }));
        __builder.AddAttribute(12, "ChildContent", (RenderFragment)((__builder2) => {
            if (_loading)
            {
                __builder2.OpenComponent<MudProgressLinear>(13);
                __builder2.AddComponentParameter(14, "Indeterminate", true);
                __builder2.AddComponentParameter(15, "Color", Color.Primary);
                __builder2.AddComponentParameter(16, "Class", "mb-4");
                __builder2.CloseComponent();
            }
            // Both conditions are needed: _records is also empty while the fetch is running, so
            // without !_loading the empty state would appear during loading.
            if (!_loading && _records.Count == 0)
            {
                __builder2.OpenComponent<EmptyState>(17);
                __builder2.AddComponentParameter(18, "Icon", Icons.Material.Filled.EmojiEvents);
                __builder2.AddComponentParameter(19, "Message", L["NoRecordsYet"].Value);
                __builder2.AddAttribute(20, "Cta", (RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<MudButton>(21);
                    __builder3.AddComponentParameter(22, "Variant", Variant.Filled);
                    __builder3.AddComponentParameter(23, "Color", Color.Primary);
                    __builder3.AddComponentParameter(24, "Href", "/workouts/new");
                    __builder3.AddAttribute(25, "ChildContent", (RenderFragment)((__builder4) => {
                        __builder4.AddContent(26, (string)CL["StartWorkout"]);
                    }));
                    __builder3.CloseComponent();
                }));
                __builder2.CloseComponent();
                // Returning here leaves the grid out entirely, so a finished load with no records
                // shows only the empty state.
                return;
            }
            __builder2.OpenComponent<MudGrid>(27);
            __builder2.AddComponentParameter(28, "Spacing", 3);
            __builder2.AddAttribute(29, "ChildContent", (RenderFragment)((__builder3) => {
                // Cards are ordered by actual weight alone. Sets with ActualWeightKg 100 and 80
                // appear in that order, and a record with no actual weight sorts as 0 and comes
                // last, whatever target weight it displays.
                foreach (var (exercise, best) in _records.OrderByDescending(r => r.Value.ActualWeightKg.GetValueOrDefault()))
                {
                    __builder3.OpenComponent<MudItem>(30);
                    // On MudGrid's 12-column layout, xs 12, sm 6 and md 4 give one, two and then
                    // three cards per row as the screen widens.
                    __builder3.AddComponentParameter(31, "xs", 12);
                    __builder3.AddComponentParameter(32, "sm", 6);
                    __builder3.AddComponentParameter(33, "md", 4);
                    __builder3.AddAttribute(34, "ChildContent", (RenderFragment)((__builder4) => {
                        __builder4.OpenComponent<MudCard>(35);
                        __builder4.AddComponentParameter(36, "Class", "x-elevated x-lift h-100");
                        __builder4.AddComponentParameter(37, "Elevation", 0);
                        __builder4.AddComponentParameter(38, "Style", "border-radius: 20px;");
                        __builder4.AddAttribute(39, "ChildContent", (RenderFragment)((__builder5) => {
                            __builder5.OpenComponent<MudCardContent>(40);
                            __builder5.AddAttribute(41, "ChildContent", (RenderFragment)((__builder6) => {
                                __builder6.OpenElement(42, "div");
                                __builder6.AddAttribute(43, "class", "d-flex align-center gap-2 mb-2");
                                __builder6.OpenComponent<MudIcon>(44);
                                __builder6.AddComponentParameter(45, "Icon", Icons.Material.Filled.EmojiEvents);
                                __builder6.AddComponentParameter(46, "Color", Color.Warning);
                                __builder6.CloseComponent();
                                __builder6.AddMarkupContent(47, "\r\n                                    ");
                                __builder6.OpenComponent<MudText>(48);
                                __builder6.AddComponentParameter(49, "Typo", Typo.subtitle2);
                                __builder6.AddComponentParameter(50, "Style", "font-weight:700;");
                                __builder6.AddAttribute(51, "ChildContent", (RenderFragment)((__builder7) => {
                                    __builder7.AddContent(52, exercise);
                                }));
                                __builder6.CloseComponent();
                                __builder6.CloseElement();
                                __builder6.AddMarkupContent(53, "\r\n                                ");
                                __builder6.OpenComponent<MudText>(54);
                                __builder6.AddComponentParameter(55, "Typo", Typo.h5);
                                __builder6.AddComponentParameter(56, "Color", Color.Primary);
                                __builder6.AddComponentParameter(57, "Style", "font-weight:800;");
                                __builder6.AddAttribute(58, "ChildContent", (RenderFragment)((__builder7) => {
                                    // Uses the same actual-then-target fallback as the selection
                                    // in OnInitializedAsync. A set with no actual weight and a 60
                                    // kg target shows 60.0. Weight cannot reach the zero default
                                    // because those sets are filtered out, but reps can still show
                                    // 0.
                                    var weight = best.ActualWeightKg ?? best.TargetWeightKg.GetValueOrDefault();
                                    var reps = best.ActualReps ?? best.TargetReps.GetValueOrDefault();
                                    // The weight is formatted with one decimal place under the
                                    // current culture and passed with reps as arguments to the
                                    // localized MaxWeightReps format string.
                                    __builder7.AddContent(59, (string)L["MaxWeightReps", weight.ToString("F1"), reps]);
                                }));
                                __builder6.CloseComponent();
                            }));
                            __builder5.CloseComponent();
                        }));
                        __builder4.CloseComponent();
                    }));
                    __builder3.CloseComponent();
                }
            }));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }

    /// <summary>
    /// Runs once when the component initializes, and the page re-renders when it completes, which
    /// picks up the new _records and the cleared _loading.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            // Fetch a generous number of completed sessions and extract the best set per exercise.
            var sessions = await Api.GetMyWorkoutSessionsAsync(
                WorkoutStatus.Completed, 200).ConfigureAwait(false);

            // Sets from all fetched sessions go into one list, so an exercise's record can come
            // from any of those sessions.
            var allSets = sessions
                .SelectMany(s => s.Sets)
                .ToList();

            // Sets whose weight is missing or not above zero are dropped before grouping by
            // exercise name, and in each group the set with the largest weight × reps wins. For
            // example, 100 kg × 3 scores 300 and 80 kg × 5 scores 400, so the 80 kg set becomes
            // the record. Missing reps score 0. OrderByDescending is stable, so on a tie the
            // earlier set in flattened order is kept. Every group holds at least one set, so First
            // has something to return.
            _records = allSets
                .Where(s => (s.ActualWeightKg ?? s.TargetWeightKg ?? 0) > 0)
                .GroupBy(s => s.ExerciseNameSnapshot)
                .ToDictionary(
                    g => g.Key,
                    g => g.OrderByDescending(s => (double)(s.ActualWeightKg ?? s.TargetWeightKg ?? 0)
                                                  * (s.ActualReps ?? s.TargetReps ?? 0))
                           .First());
        }
        catch
        {
            // Non-critical — page still renders with empty state.
        }
        finally
        {
            // Clearing this in finally ends the progress bar after both a successful load and a
            // swallowed failure. After a failure, _records is still the initial empty dictionary,
            // so the empty state is shown.
            _loading = false;
        }
    }
}
