/*
 * Shows one catalog exercise picked by the route Id and lets the user add it as a new set to their
 * in-progress workout session. OnInitializedAsync loads the exercise and the first in-progress
 * session it gets back, ignores any exception, and then clears _loading. BuildRenderTree reads
 * those fields and shows a progress bar, an error state linking back to the catalog, or the detail
 * view. AddToWorkoutAsync uses the session and exercise cached at load time to post a set, then
 * either opens the active workout page or shows an error snackbar. While that request runs, the
 * _addingSet flag keeps the add button disabled.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Navigation;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;
using ExerciseDetailResources = Cyvidex.App.Shared.Resources.Pages.Exercises.ExerciseDetail;

namespace Cyvidex.App.Shared.Pages.Exercises;

/// <summary>
/// The :guid constraint means only GUID-shaped segments match this route, and the value is bound to
/// Id.
/// </summary>
[Route("/exercises/{Id:guid}")]
public class ExerciseDetail : ComponentBase
{
    /// <summary>
    /// Used both by the error-state button and by the back link in the detail view, so both go to
    /// the same place.
    /// </summary>
    private const string CatalogHref = "/exercises";

    /// <summary>
    /// SVG markup passed as the Icon value of the EmptyState, MudIcon and MudButton components
    /// below.
    /// </summary>
    private const string ErrorIcon =
        "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M11 15h2v2h-2zm0-8h2v6h-2zm.99-5C6.47 2 2 6.48 2 12s4.47 10 9.99 10C17.52 22 22 17.52 22 12S17.52 2 11.99 2zM12 20c-4.42 0-8-3.58-8-8s3.58-8 8-8 8 3.58 8 8-3.58 8-8 8z\"/>";

    private const string FilledStarIcon =
        "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 17.27 18.18 21l-1.64-7.03L22 9.24l-7.19-.61L12 2 9.19 8.63 2 9.24l5.46 4.73L5.82 21z\"/>";

    private const string OtherStarIcon =
        "<g><path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M0 0h24v24H0V0z\" fill=\"none\"/></g><g><path d=\"M12 17.27 18.18 21l-1.64-7.03L22 9.24l-7.19-.61L12 2 9.19 8.63 2 9.24l5.46 4.73L5.82 21 12 17.27z\"/></g>";

    private const string AddIcon =
        "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm5 11h-4v4h-2v-4H7v-2h4V7h2v4h4v2z\"/>";

    [Parameter]
    public Guid Id { get; set; }

    [Inject]
    private NavigationManager Nav { get; set; } = null!;

    [Inject]
    private IStringLocalizer<Common> CL { get; set; } = null!;

    [Inject]
    private IStringLocalizer<ExerciseDetailResources> L { get; set; } = null!;

    [Inject]
    private ICyvidexApiClient Api { get; set; } = null!;

    [Inject]
    private ISnackbar Snackbar { get; set; } = null!;

    /// <summary>
    /// Starts true, so renders that happen before OnInitializedAsync finishes show only the
    /// progress bar.
    /// </summary>
    private bool _loading = true;
    /// <summary>
    /// Stays null if the exercise fetch throws, which makes BuildRenderTree show the error state.
    /// </summary>
    private ExerciseCatalogItemDto? _exercise;
    /// <summary>
    /// Set from _activeSession after load. It stays false if either API call throws, which disables
    /// the add button and shows the no-session hint.
    /// </summary>
    private bool _hasActiveSession;
    private WorkoutSessionDto? _activeSession;
    /// <summary>
    /// True only while AddToWorkoutAsync has a request in flight.
    /// </summary>
    private bool _addingSet;

    /// <summary>
    /// Every frame uses a fixed literal sequence number tied to its place in the source, so the
    /// diff can match frames between renders. Inside the star loop the same numbers repeat on each
    /// pass.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(2, CL["AppTitle"].Value);
            title.AddContent(3, " — ");
            title.AddContent(4, CL["ExerciseCatalog"].Value);
        }));
        builder.CloseComponent();

        // Returns early so nothing below the title is built until loading ends.
        if (_loading)
        {
            builder.OpenComponent<MudProgressLinear>(5);
            builder.AddComponentParameter(6, "Indeterminate", true);
            builder.AddComponentParameter(7, "Color", Color.Primary);
            builder.AddComponentParameter(8, "Class", "mb-4");
            builder.CloseComponent();
            return;
        }

        // Local copy read by all the nested RenderFragment lambdas below.
        var exercise = _exercise;
        if (exercise is null)
        {
            builder.OpenComponent<EmptyState>(9);
            builder.AddComponentParameter(10, "Icon", ErrorIcon);
            builder.AddComponentParameter(11, "Message", CL["ErrorOccurred"].Value);
            builder.AddAttribute(12, "Cta", (RenderFragment)(cta =>
            {
                cta.OpenComponent<MudButton>(13);
                cta.AddComponentParameter(14, "Variant", Variant.Outlined);
                cta.AddComponentParameter(15, "Href", CatalogHref);
                cta.AddAttribute(16, "ChildContent", (RenderFragment)(text =>
                    text.AddContent(17, CL["ExerciseCatalog"].Value)));
                cta.CloseComponent();
            }));
            builder.CloseComponent();
            return;
        }

        // Reached only when an exercise was loaded. The title comes from the exercise name, not
        // from a resource string.
        builder.OpenComponent<PageShell>(18);
        builder.AddComponentParameter(19, "Title", exercise.Name);
        builder.AddAttribute(20, "ChildContent", (RenderFragment)(shell =>
        {
            shell.OpenComponent<MudPaper>(21);
            shell.AddComponentParameter(22, "Class", "x-glass pa-6 mb-5");
            shell.AddComponentParameter(23, "Elevation", 0);
            shell.AddComponentParameter(24, "Style", "border-radius: 24px;");
            shell.AddAttribute(25, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenElement(26, "div");
                paper.AddAttribute(27, "class", "d-flex align-center justify-end flex-wrap gap-2 mb-2");
                paper.OpenComponent<MudChip<string>>(28);
                paper.AddComponentParameter(29, "Size", (Size?)Size.Small);
                paper.AddComponentParameter(30, "Variant", (Variant?)Variant.Filled);
                paper.AddComponentParameter(31, "Color", (Color?)Color.Primary);
                paper.AddAttribute(32, "ChildContent", (RenderFragment)(chip =>
                    chip.AddContent(33, exercise.Category)));
                paper.CloseComponent();
                paper.CloseElement();

                paper.OpenElement(34, "div");
                paper.AddAttribute(35, "class", "d-flex gap-4 flex-wrap mt-3");

                paper.OpenElement(36, "div");
                AddCaption(paper, 37, L["PrimaryMuscle"].Value);
                paper.OpenComponent<MudText>(38);
                paper.AddComponentParameter(39, "Typo", Typo.body1);
                paper.AddComponentParameter(40, "Style", "font-weight:600;");
                paper.AddAttribute(41, "ChildContent", (RenderFragment)(text =>
                    text.AddContent(42, exercise.PrimaryMuscle)));
                paper.CloseComponent();
                paper.CloseElement();

                paper.OpenElement(43, "div");
                AddCaption(paper, 44, L["Equipment"].Value);
                paper.OpenComponent<MudText>(45);
                paper.AddComponentParameter(46, "Typo", Typo.body1);
                paper.AddComponentParameter(47, "Style", "font-weight:600;");
                paper.AddAttribute(48, "ChildContent", (RenderFragment)(text =>
                    text.AddContent(49, exercise.Equipment)));
                paper.CloseComponent();
                paper.CloseElement();

                paper.OpenElement(50, "div");
                AddCaption(paper, 51, L["DefaultRest"].Value);
                paper.OpenComponent<MudText>(52);
                paper.AddComponentParameter(53, "Typo", Typo.body1);
                paper.AddComponentParameter(54, "Style", "font-weight:600;");
                paper.AddAttribute(55, "ChildContent", (RenderFragment)(text =>
                {
                    // The number is followed directly by the localized Seconds text. No separator
                    // is added here.
                    text.AddContent(56, exercise.DefaultRestSeconds);
                    text.AddContent(57, CL["Seconds"].Value);
                }));
                paper.CloseComponent();
                paper.CloseElement();

                paper.CloseElement();

                paper.OpenElement(58, "div");
                paper.AddAttribute(59, "class", "d-flex align-center gap-1 mt-3");
                // Example: with DifficultyLevel 3, stars 1–3 get FilledStarIcon and stars 4–5 get
                // OtherStarIcon. A level of 0 or lower fills none, and 5 or higher fills all five.
                for (var star = 1; star <= 5; star++)
                {
                    paper.OpenComponent<MudIcon>(60);
                    paper.AddComponentParameter(61, "Icon", star <= exercise.DifficultyLevel ? FilledStarIcon : OtherStarIcon);
                    paper.AddComponentParameter(62, "Style", "color: #FCD34D; font-size:1.4rem;");
                    paper.CloseComponent();
                }
                paper.OpenComponent<MudText>(63);
                paper.AddComponentParameter(64, "Typo", Typo.caption);
                paper.AddComponentParameter(65, "Class", "mud-text-secondary");
                paper.AddComponentParameter(66, "Style", "margin-left:4px;");
                paper.AddAttribute(67, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(68, L["Difficulty"].Value);
                    text.AddContent(69, " ");
                    // Gives text such as "Difficulty 3 / 5". The raw level is printed even when it
                    // falls outside 1–5.
                    text.AddContent(70, exercise.DifficultyLevel);
                    text.AddContent(71, " / 5");
                }));
                paper.CloseComponent();
                paper.CloseElement();
            }));
            shell.CloseComponent();

            // The description card is left out when the description is null, empty or only
            // whitespace.
            if (!string.IsNullOrWhiteSpace(exercise.Description))
            {
                shell.OpenComponent<MudPaper>(72);
                shell.AddComponentParameter(73, "Class", "x-glass pa-5 mb-5");
                shell.AddComponentParameter(74, "Elevation", 0);
                shell.AddComponentParameter(75, "Style", "border-radius: 20px;");
                shell.AddAttribute(76, "ChildContent", (RenderFragment)(paper =>
                {
                    paper.OpenComponent<MudText>(77);
                    paper.AddComponentParameter(78, "Typo", Typo.body1);
                    paper.AddAttribute(79, "ChildContent", (RenderFragment)(text =>
                        text.AddContent(80, exercise.Description)));
                    paper.CloseComponent();
                }));
                shell.CloseComponent();
            }

            shell.OpenElement(81, "div");
            shell.AddAttribute(82, "class", "d-flex gap-3 flex-wrap");
            shell.OpenComponent<PageBackLink>(83);
            shell.AddComponentParameter(84, "Href", CatalogHref);
            shell.AddComponentParameter(85, "Label", CL["ExerciseCatalog"].Value);
            shell.CloseComponent();

            shell.OpenComponent<MudButton>(86);
            shell.AddComponentParameter(87, "Variant", Variant.Filled);
            shell.AddComponentParameter(88, "Color", Color.Primary);
            shell.AddComponentParameter(89, "StartIcon", AddIcon);
            // Disabled when there is no in-progress session, and also while a previous click is
            // still being handled, which stops duplicate sets.
            shell.AddComponentParameter(90, "Disabled", !_hasActiveSession || _addingSet);
            // The callback is tied to this component, so it re-renders after the handler runs.
            // That lets the Disabled state follow _addingSet.
            shell.AddComponentParameter(91, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddToWorkoutAsync));
            shell.AddAttribute(92, "ChildContent", (RenderFragment)(text =>
                text.AddContent(93, L["AddToWorkout"].Value)));
            shell.CloseComponent();

            // Explains why the button is disabled when no session was found.
            if (!_hasActiveSession)
            {
                shell.OpenComponent<MudText>(94);
                shell.AddComponentParameter(95, "Typo", Typo.caption);
                shell.AddComponentParameter(96, "Class", "mud-text-secondary");
                shell.AddComponentParameter(97, "Style", "align-self:center;");
                shell.AddAttribute(98, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(99, "(");
                    text.AddContent(100, L["NoActiveSession"].Value);
                    text.AddContent(101, ")");
                }));
                shell.CloseComponent();
            }
            shell.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Wraps the caption in a region so its inner sequence numbers 0–4 have their own scope.
    /// Callers can pass any single sequence number (37, 44 and 51 here) without clashing.
    /// </summary>
    private static void AddCaption(RenderTreeBuilder builder, int sequence, string text)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudText>(0);
        builder.AddComponentParameter(1, "Typo", Typo.caption);
        builder.AddComponentParameter(2, "Class", "mud-text-secondary");
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content => content.AddContent(4, text)));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    protected override async Task OnInitializedAsync()
    {
        // Any exception from either API call is swallowed. The page then renders from whatever
        // fields were set before the failure.
        try
        {
            // The exercise is fetched first. If this throws, the session lookup is skipped.
            _exercise = await Api.GetExerciseAsync(Id).ConfigureAwait(false);
            // Asks for sessions with InProgress status, passing 1 as the second argument. Only the
            // first result is used.
            var sessions = await Api.GetMyWorkoutSessionsAsync(WorkoutStatus.InProgress, 1).ConfigureAwait(false);
            // FirstOrDefault returns null for an empty result, which leaves _hasActiveSession
            // false.
            _activeSession = sessions.FirstOrDefault();
            _hasActiveSession = _activeSession is not null;
        }
        catch
        {
        }
        finally
        {
            // Runs on both success and failure, so the page always leaves the progress state.
            _loading = false;
        }
    }

    /// <summary>
    /// Appends the current exercise to the cached in-progress session as its next set.
    /// </summary>
    private async Task AddToWorkoutAsync()
    {
        // Guards against a call when loading did not produce both a session and an exercise.
        if (_activeSession is null || _exercise is null)
            return;

        // Set before the first await so the re-render during the request shows the button
        // disabled.
        _addingSet = true;
        try
        {
            // Example: a session loaded with 4 sets gives setOrder 5. Sets is read from the
            // session cached at load and is not refetched.
            var setOrder = _activeSession.Sets.Count + 1;
            // Only the exercise identity and its default rest time are filled in. Reps, weight,
            // distance, duration and completion time are left null.
            var dto = new WorkoutSetCreateDto(
                _exercise.Id,
                _exercise.Name,
                setOrder,
                ActualReps: null, TargetReps: null,
                ActualWeightKg: null, TargetWeightKg: null,
                DistanceMeters: null,
                DurationSeconds: null,
                RestSeconds: _exercise.DefaultRestSeconds,
                CompletedAt: null);
            await Api.AddWorkoutSetAsync(_activeSession.Id, dto).ConfigureAwait(false);
            // Reached only if the API call did not throw.
            Nav.NavigateTo("/workouts/active");
        }
        catch
        {
            // Any failure becomes a generic localized error toast, and the user stays on this
            // page.
            Snackbar.Add(CL["ErrorOccurred"].Value, Severity.Error);
        }
        finally
        {
            // Re-enables the button whether the add succeeded or failed.
            _addingSet = false;
        }
    }
}
