/*
 * Shows one workout session, picked by the GUID in the route. OnInitializedAsync fetches the
 * session once through the API client and then clears `_loading`, whether or not the fetch worked.
 * BuildRenderTree reads those two fields to choose one of three views: a loading placeholder, an
 * error empty state linking back to the workout list, or the full session. The full session view
 * has a header card with a status chip and stats, the sets grouped by exercise name, optional
 * notes, and navigation actions. FormatDuration and StatusColor are pure helpers that the full
 * view calls while rendering.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Resources;
using AppPages = Cyvidex.App.Shared.Resources.Pages.WorkoutDetails;
using Cyvidex.App.Shared.Components.Navigation;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages.WorkoutDetails;

/// <summary>
/// The `guid` route constraint means only URLs whose last segment parses as a GUID reach this page.
/// Any other URL is left to other routes.
/// </summary>
[Route("/workouts/{Id:guid}")]
public class WorkoutDetail : ComponentBase {
    /// <summary>
    /// These constants hold raw SVG inner markup. They are passed unchanged as the `Icon` parameter
    /// of EmptyState and MudIcon in the views below.
    /// </summary>
    private const string ErrorIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M11 15h2v2h-2zm0-8h2v6h-2zm.99-5C6.47 2 2 6.48 2 12s4.47 10 9.99 10C17.52 22 22 17.52 22 12S17.52 2 11.99 2zM12 20c-4.42 0-8-3.58-8-8s3.58-8 8-8 8 3.58 8 8-3.58 8-8 8z\"/>";
    private const string DumbbellIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20.57 14.86L22 13.43 20.57 12 17 15.57 8.43 7 12 3.43 10.57 2 9.14 3.43 7.71 2 5.57 4.14 4.14 2.71 2.71 4.14l1.43 1.43L2 7.71l1.43 1.43L2 10.57 3.43 12 7 8.43 15.57 17 12 20.57 13.43 22l1.43-1.43L16.29 22l2.14-2.14 1.43 1.43 1.43-1.43-1.43-1.43L22 16.29z\"/>";
    private const string CheckCircleIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm-2 15-5-5 1.41-1.41L10 14.17l7.59-7.59L19 8l-9 9z\"/>";

    /// <summary>
    /// Dependency injection fills the injected properties before OnInitializedAsync runs. The
    /// `null!` initialisers only silence nullable warnings until then.
    /// </summary>
    [Inject]
    private NavigationManager Nav { get; set; } = null!;

    [Inject]
    private IStringLocalizer<Cyvidex.App.Shared.Resources.Common> CL { get; set; } = null!;

    [Inject]
    private IStringLocalizer<AppPages.WorkoutDetail> L { get; set; } = null!;

    [Inject]
    private ICyvidexApiClient Api { get; set; } = null!;

    /// <summary>
    /// Bound from the `{Id:guid}` route segment. It is read once, when the session is fetched
    /// during initialisation.
    /// </summary>
    [Parameter]
    public Guid Id { get; set; }

    /// <summary>
    /// Starts as true, so the first render, which happens while the fetch is still awaited, shows
    /// the loading view instead of the error view.
    /// </summary>
    private bool _loading = true;
    /// <summary>
    /// Stays null when the API returns null or throws. BuildRenderTree treats both cases the same
    /// way and shows the error empty state.
    /// </summary>
    private WorkoutSessionDto? _session;

    protected override async Task OnInitializedAsync() {
        try {
            // This is the only place the session is loaded. It happens once per component
            // instance, so a later change to `Id` on the same instance does not fetch again.
            _session = await Api.GetWorkoutSessionAsync(Id).ConfigureAwait(false);
        } catch {
            // Swallow; empty state is rendered below.
        } finally {
            // Running in `finally` clears the loading flag after a result, a null, or an
            // exception. Without it, a failed call would leave the progress bar on screen forever.
            _loading = false;
        }
    }

    /// <summary>
    /// Each integer literal is a fixed sequence number that identifies its source position to the
    /// renderer's diff. Inside loops the same numbers repeat on every iteration, which is how
    /// repeated content is expressed. Changing or reordering these numbers changes how frames are
    /// matched between renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder) {
        builder.OpenComponent<PageTitle>(0);
        // The browser title is built from the common app title, a dash separator, and this page's
        // localized name.
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => {
            title.AddContent(2, CL["AppTitle"].Value);
            title.AddMarkupContent(3, " — ");
            title.AddContent(4, L["WorkoutDetail"].Value);
        }));
        builder.CloseComponent();

        // While loading, the page shows an indeterminate bar and skeleton cards. The early return
        // means nothing that depends on `_session` is reached before the fetch has finished.
        if (_loading) {
            builder.OpenComponent<MudProgressLinear>(5);
            builder.AddComponentParameter(6, "Indeterminate", true);
            builder.AddComponentParameter(7, "Color", Color.Primary);
            builder.AddComponentParameter(8, "Class", "mb-4");
            builder.CloseComponent();
            builder.OpenComponent<MudGrid>(10);
            builder.AddComponentParameter(11, "Spacing", 3);
            builder.AddAttribute(12, "ChildContent", (RenderFragment)(grid => {
                // Always three placeholder rows. The count does not depend on how many exercises
                // the session will turn out to have.
                for (var i = 0; i < 3; i++) {
                    grid.OpenComponent<MudItem>(13);
                    grid.AddComponentParameter(14, "xs", 12);
                    grid.AddAttribute(15, "ChildContent", (RenderFragment)(item => {
                        item.OpenComponent<MudSkeleton>(16);
                        item.AddComponentParameter(17, "Height", "80px");
                        item.CloseComponent();
                    }));
                    grid.CloseComponent();
                }
            }));
            builder.CloseComponent();
            return;
        }

        // This branch is reached only after loading is over. A null session here means the API
        // returned nothing or threw, and the user gets a generic error message with a button back
        // to the list.
        if (_session == null) {
            builder.OpenComponent<EmptyState>(18);
            builder.AddComponentParameter(19, "Icon", ErrorIcon);
            builder.AddComponentParameter(20, "Message", CL["ErrorOccurred"].Value);
            builder.AddAttribute(21, "Cta", (RenderFragment)(cta => {
                cta.OpenComponent<MudButton>(22);
                cta.AddComponentParameter(23, "Variant", Variant.Outlined);
                cta.AddComponentParameter(24, "Href", "/workouts");
                cta.AddAttribute(25, "ChildContent", (RenderFragment)(label => {
                    label.AddContent(26, CL["BackToWorkouts"].Value);
                }));
                cta.CloseComponent();
            }));
            builder.CloseComponent();
            return;
        }

        // Copying the checked field into a local gives the nested fragments a non-null value. They
        // then use the session that passed the null check above instead of reading the field
        // again.
        var session = _session;
        builder.OpenComponent<PageShell>(27);
        // The date is formatted with the current culture: full month name, day without a leading
        // zero, and four-digit year. A session without a start time shows a dash instead.
        builder.AddComponentParameter(28, "Title", session.StartedAt?.ToString("MMMM d, yyyy") ?? "—");
        builder.AddAttribute(29, "ChildContent", (RenderFragment)(shell => {
            shell.OpenComponent<MudPaper>(30);
            shell.AddComponentParameter(31, "Class", "x-glass pa-6 mb-5");
            shell.AddComponentParameter(32, "Elevation", 0);
            shell.AddComponentParameter(33, "Style", "border-radius: 24px;");
            shell.AddAttribute(34, "ChildContent", (RenderFragment)(header => {
                header.OpenElement(35, "div");
                header.AddAttribute(36, "class", "d-flex align-center justify-space-between mb-2 flex-wrap gap-2");
                header.OpenComponent<MudChip<string>>(37);
                // The status chip's colour comes from StatusColor, so a status that is not mapped
                // there falls back to the default colour.
                header.AddComponentParameter(38, "Color", (Color?)StatusColor(session.Status));
                header.AddComponentParameter(39, "Size", (Size?)Size.Small);
                header.AddAttribute(40, "ChildContent", (RenderFragment)(chip => {
                    // The enum value is written through the object overload of AddContent, so the
                    // chip shows the member's name as text.
                    chip.AddContent(41, session.Status);
                }));
                header.CloseComponent();
                header.CloseElement();

                header.OpenElement(43, "div");
                header.AddAttribute(44, "class", "d-flex gap-4 flex-wrap mt-3");
                // Duration and RPE appear only when the session has them. The set count in between
                // is always shown, even when it is zero.
                if (session.DurationSeconds.HasValue) {
                    header.OpenElement(45, "div");
                    header.OpenComponent<MudText>(46);
                    header.AddComponentParameter(47, "Typo", Typo.caption);
                    header.AddComponentParameter(48, "Style", "opacity:0.72; color:inherit;");
                    header.AddAttribute(49, "ChildContent", (RenderFragment)(text => {
                        text.AddContent(50, CL["Duration"].Value);
                    }));
                    header.CloseComponent();
                    header.OpenComponent<MudText>(52);
                    header.AddComponentParameter(53, "Typo", Typo.h6);
                    header.AddComponentParameter(54, "Style", "color:inherit;");
                    header.AddAttribute(55, "ChildContent", (RenderFragment)(text => {
                        // The raw seconds are turned into an hours-and-minutes string by
                        // FormatDuration.
                        text.AddContent(56, FormatDuration(session.DurationSeconds.Value));
                    }));
                    header.CloseComponent();
                    header.CloseElement();
                }

                header.OpenElement(57, "div");
                header.OpenComponent<MudText>(58);
                header.AddComponentParameter(59, "Typo", Typo.caption);
                header.AddComponentParameter(60, "Style", "opacity:0.72; color:inherit;");
                header.AddAttribute(61, "ChildContent", (RenderFragment)(text => {
                    text.AddContent(62, CL["Sets"].Value);
                }));
                header.CloseComponent();
                header.OpenComponent<MudText>(64);
                header.AddComponentParameter(65, "Typo", Typo.h6);
                header.AddComponentParameter(66, "Style", "color:inherit;");
                header.AddAttribute(67, "ChildContent", (RenderFragment)(text => {
                    text.AddContent(68, session.Sets.Count);
                }));
                header.CloseComponent();
                header.CloseElement();

                if (session.PerceivedExertion.HasValue) {
                    header.OpenElement(69, "div");
                    header.OpenComponent<MudText>(70);
                    header.AddComponentParameter(71, "Typo", Typo.caption);
                    header.AddComponentParameter(72, "Style", "opacity:0.72; color:inherit;");
                    header.AddAttribute(73, "ChildContent", (RenderFragment)(text => {
                        text.AddContent(74, CL["RPE"].Value);
                    }));
                    header.CloseComponent();
                    header.OpenComponent<MudText>(76);
                    header.AddComponentParameter(77, "Typo", Typo.h6);
                    header.AddComponentParameter(78, "Style", "color:inherit;");
                    header.AddAttribute(79, "ChildContent", (RenderFragment)(text => {
                        // The nullable value is written directly, followed by a fixed " / 10"
                        // suffix. For example, 7 renders as "7 / 10".
                        text.AddContent(80, session.PerceivedExertion);
                        text.AddContent(81, " / 10");
                    }));
                    header.CloseComponent();
                    header.CloseElement();
                }
                header.CloseElement();
            }));
            shell.CloseComponent();

            // A session with no sets shows an empty state instead of the grid. The header card
            // above is still rendered.
            if (session.Sets.Count == 0) {
                shell.OpenComponent<EmptyState>(82);
                shell.AddComponentParameter(83, "Icon", DumbbellIcon);
                shell.AddComponentParameter(84, "Message", L["NoWorkoutsYet"].Value);
                shell.CloseComponent();
            } else {
                // GroupBy keeps the order in which each exercise name first appears. For example,
                // sets named A, B, A become group A with two sets followed by group B. ToList runs
                // the grouping once, before the fragment enumerates it.
                var grouped = session.Sets.GroupBy(s => s.ExerciseNameSnapshot).ToList();
                shell.OpenComponent<MudGrid>(85);
                shell.AddComponentParameter(86, "Spacing", 3);
                shell.AddAttribute(87, "ChildContent", (RenderFragment)(grid => {
                    foreach (var group in grouped) {
                        grid.OpenComponent<MudItem>(88);
                        grid.AddComponentParameter(89, "xs", 12);
                        grid.AddAttribute(90, "ChildContent", (RenderFragment)(item => {
                            item.OpenComponent<MudCard>(91);
                            item.AddComponentParameter(92, "Class", "x-elevated");
                            item.AddComponentParameter(93, "Elevation", 0);
                            item.AddComponentParameter(94, "Style", "border-radius: 20px;");
                            item.AddAttribute(95, "ChildContent", (RenderFragment)(card => {
                                card.OpenComponent<MudCardContent>(96);
                                card.AddAttribute(97, "ChildContent", (RenderFragment)(content => {
                                    content.OpenComponent<MudText>(98);
                                    content.AddComponentParameter(99, "Typo", Typo.subtitle1);
                                    content.AddComponentParameter(100, "Style", "font-weight: 600;");
                                    content.AddComponentParameter(101, "Class", "mb-3");
                                    content.AddAttribute(102, "ChildContent", (RenderFragment)(text => {
                                        // The group key is the exercise name snapshot stored on
                                        // the set, so every set under one heading shares exactly
                                        // that string.
                                        text.AddContent(103, group.Key);
                                    }));
                                    content.CloseComponent();
                                    // Within one exercise card, sets are listed by their `Order`
                                    // value, not by their position in the session's list.
                                    foreach (var workoutSet in group.OrderBy(s => s.Order)) {
                                        content.OpenElement(104, "div");
                                        content.AddAttribute(105, "class", "d-flex align-center gap-3 py-1 border-bottom");
                                        content.OpenComponent<MudText>(106);
                                        content.AddComponentParameter(107, "Typo", Typo.caption);
                                        content.AddComponentParameter(108, "Class", "mud-text-secondary");
                                        content.AddComponentParameter(109, "Style", "min-width:28px;");
                                        content.AddAttribute(110, "ChildContent", (RenderFragment)(text => {
                                            text.AddMarkupContent(111, "#");
                                            // The label is a "#" followed by the set's `Order`, so
                                            // set 3 shows as "#3".
                                            text.AddContent(112, workoutSet.Order);
                                        }));
                                        content.CloseComponent();
                                        content.OpenComponent<MudText>(114);
                                        content.AddComponentParameter(115, "Typo", Typo.body2);
                                        content.AddAttribute(116, "ChildContent", (RenderFragment)(text => {
                                            // Actual reps win over target reps, and 0 is shown if
                                            // both are missing. For example, Actual null and
                                            // Target 8 renders "8 reps".
                                            text.AddContent(117, workoutSet.ActualReps ?? workoutSet.TargetReps ?? 0);
                                            text.AddMarkupContent(118, " reps");
                                            // The weight follows the same fallback, actual first
                                            // and then target. The pattern match adds the "× … kg"
                                            // span only when one of them has a value, so
                                            // bodyweight-style sets show reps alone.
                                            var weight = workoutSet.ActualWeightKg ?? workoutSet.TargetWeightKg;
                                            if (weight is decimal kg) {
                                                text.OpenElement(119, "span");
                                                text.AddMarkupContent(120, " × ");
                                                text.AddContent(121, kg);
                                                text.AddContent(122, " kg");
                                                text.CloseElement();
                                            }
                                        }));
                                        content.CloseComponent();
                                        // The success icon marks only sets that have a completion
                                        // time. Unfinished sets get no marker at all.
                                        if (workoutSet.CompletedAt.HasValue) {
                                            content.OpenComponent<MudIcon>(123);
                                            content.AddComponentParameter(124, "Icon", CheckCircleIcon);
                                            content.AddComponentParameter(125, "Color", Color.Success);
                                            content.AddComponentParameter(126, "Size", Size.Small);
                                            content.AddComponentParameter(127, "Class", "ml-auto");
                                            content.CloseComponent();
                                        }
                                        content.CloseElement();
                                    }
                                }));
                                card.CloseComponent();
                            }));
                            item.CloseComponent();
                        }));
                        grid.CloseComponent();
                    }
                }));
                shell.CloseComponent();
            }

            // Notes that are null, empty, or whitespace only are skipped, so no empty notes panel
            // appears.
            if (!string.IsNullOrWhiteSpace(session.Notes)) {
                shell.OpenComponent<MudPaper>(128);
                shell.AddComponentParameter(129, "Class", "x-glass pa-4 mt-4");
                shell.AddComponentParameter(130, "Elevation", 0);
                shell.AddComponentParameter(131, "Style", "border-radius: 16px;");
                shell.AddAttribute(132, "ChildContent", (RenderFragment)(notes => {
                    notes.OpenComponent<MudText>(133);
                    notes.AddComponentParameter(134, "Typo", Typo.caption);
                    notes.AddComponentParameter(135, "Class", "mud-text-secondary");
                    notes.AddAttribute(136, "ChildContent", (RenderFragment)(text => {
                        text.AddContent(137, CL["Notes"].Value);
                    }));
                    notes.CloseComponent();
                    notes.OpenComponent<MudText>(139);
                    notes.AddComponentParameter(140, "Typo", Typo.body2);
                    notes.AddComponentParameter(141, "Class", "mt-1");
                    notes.AddAttribute(142, "ChildContent", (RenderFragment)(text => {
                        text.AddContent(143, session.Notes);
                    }));
                    notes.CloseComponent();
                }));
                shell.CloseComponent();
            }

            // The back link is always present. The resume button is added next to it only for
            // sessions still in progress.
            shell.OpenElement(144, "div");
            shell.AddAttribute(145, "class", "d-flex gap-3 mt-5");
            shell.OpenComponent<PageBackLink>(146);
            shell.AddComponentParameter(147, "Href", "/workouts");
            shell.AddComponentParameter(148, "Label", CL["BackToWorkouts"].Value);
            shell.CloseComponent();
            if (session.Status == Domain.Enums.WorkoutStatus.InProgress) {
                shell.OpenComponent<MudButton>(149);
                shell.AddComponentParameter(150, "Variant", Variant.Filled);
                shell.AddComponentParameter(151, "Color", Color.Primary);
                // Creating the callback with `this` as receiver ties the click to this component.
                // The handler only navigates to the active-workout route and does not touch
                // `_session`.
                shell.AddComponentParameter(152, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Nav.NavigateTo("/workouts/active")));
                shell.AddAttribute(153, "ChildContent", (RenderFragment)(label => {
                    label.AddContent(154, L["ResumeWorkout"].Value);
                }));
                shell.CloseComponent();
            }
            shell.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// TotalHours is used for the hour count instead of Hours, so durations over a day keep
    /// counting up. For example, 90000 seconds gives "25h 0m". Leftover seconds are dropped: 3900
    /// gives "1h 5m", 125 gives "2m", and 59 gives "0m".
    /// </summary>
    private static string FormatDuration(int seconds) {
        var span = TimeSpan.FromSeconds(seconds);
        return span.TotalHours >= 1 ? $"{(int)span.TotalHours}h {span.Minutes}m" : $"{span.Minutes}m";
    }

    /// <summary>
    /// Completed maps to success, InProgress to warning, and Abandoned to error. Any other status
    /// value falls through to the default colour rather than throwing.
    /// </summary>
    private static Color StatusColor(Domain.Enums.WorkoutStatus status) => status switch {
        Domain.Enums.WorkoutStatus.Completed => Color.Success,
        Domain.Enums.WorkoutStatus.InProgress => Color.Warning,
        Domain.Enums.WorkoutStatus.Abandoned => Color.Error,
        _ => Color.Default,
    };
}
