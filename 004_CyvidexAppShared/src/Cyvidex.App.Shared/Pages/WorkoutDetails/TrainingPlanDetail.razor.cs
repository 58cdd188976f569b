/*
 * Renders the detail view of one training plan, chosen by the GUID in the route, and lets the user
 * start a workout session from it. OnInitializedAsync fetches every plan from the API, keeps the
 * one whose Id matches and clears _loading. BuildRenderTree then shows a progress bar, a not-found
 * state, or the plan's summary chips, exercise cards sorted by Order and a start button. The
 * button runs StartFromPlanAsync, which creates an in-progress session tied to this plan and
 * navigates away on success, or fills _errorMessage for the alert. The four private fields are the
 * only state passed between these methods and the render tree.
 */
using System.Threading;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Navigation;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Resources.Pages.WorkoutDetails;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages.WorkoutDetails;

/// <summary>Read-only detail page for a training plan.</summary>
[Route("/training-plans/{Id:guid}")]
public class TrainingPlanDetail : ComponentBase
{
    /// <summary>
    /// Bound from the route segment; the guid constraint means a URL whose segment is not a GUID
    /// never reaches this page.
    /// </summary>
    [Parameter]
    public Guid Id { get; set; }

    [Inject] private NavigationManager Nav { get; set; } = default!;
    /// <summary>
    /// Localizer for the Common resources: the page title, the error and sign-in messages and the
    /// "Exercises" and "Seconds" labels come from here.
    /// </summary>
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    /// <summary>
    /// Localizer for this page's own resource, spelled out in full because the component class has
    /// the same simple name as the resource type.
    /// </summary>
    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Pages.WorkoutDetails.TrainingPlanDetail> L { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Stays null both when the fetch failed and when no plan matched Id; the render tree treats
    /// the two cases the same.
    /// </summary>
    private TrainingPlanDto? _plan;
    /// <summary>
    /// Starts true so the first render, which can happen before OnInitializedAsync completes, shows
    /// the progress bar instead of the not-found state.
    /// </summary>
    private bool _loading = true;
    /// <summary>
    /// Set while a session is being created and used to disable the start button so a second click
    /// cannot post a duplicate session.
    /// </summary>
    private bool _starting;
    /// <summary>
    /// Null or empty hides the error alert; only StartFromPlanAsync assigns it.
    /// </summary>
    private string? _errorMessage;

    /// <summary>
    /// Sequence numbers are fixed literals that increase in source order so the renderer can diff
    /// frames between renders; a new frame needs its own number rather than one reused from another
    /// position.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sets the document title to the app title and "Training plans", joined by a dash.
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(2, CL["AppTitle"].Value);
            title.AddMarkupContent(3, " — ");
            title.AddContent(4, CL["TrainingPlans"].Value);
        }));
        builder.CloseComponent();

        // Loading wins over every other state; returning here skips the page shell.
        if (_loading)
        {
            builder.OpenComponent<MudProgressLinear>(5);
            builder.AddComponentParameter(6, "Indeterminate", true);
            builder.AddComponentParameter(7, "Color", Color.Primary);
            builder.AddComponentParameter(8, "Class", "mb-4");
            builder.CloseComponent();
            return;
        }

        // Copying the field into a local lets the nested render fragments below capture a non-null
        // plan.
        var plan = _plan;
        if (plan is null)
        {
            // Reached after loading when the fetch threw or no plan had a matching Id; the button
            // links back to the plan list.
            builder.OpenComponent<EmptyState>(9);
            builder.AddComponentParameter(10, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M11 15h2v2h-2zm0-8h2v6h-2zm.99-5C6.47 2 2 6.48 2 12s4.47 10 9.99 10C17.52 22 22 17.52 22 12S17.52 2 11.99 2zM12 20c-4.42 0-8-3.58-8-8s3.58-8 8-8 8 3.58 8 8-3.58 8-8 8z\"/>");
            builder.AddComponentParameter(11, "Message", CL["ErrorOccurred"].Value);
            builder.AddAttribute(12, "Cta", (RenderFragment)(cta =>
            {
                cta.OpenComponent<MudButton>(13);
                cta.AddComponentParameter(14, "Variant", Variant.Outlined);
                cta.AddComponentParameter(15, "Href", "/training-plans");
                cta.AddAttribute(16, "ChildContent", (RenderFragment)(label =>
                {
                    label.AddContent(17, CL["TrainingPlans"].Value);
                }));
                cta.CloseComponent();
            }));
            builder.CloseComponent();
            return;
        }

        // Main layout: the plan name and description go to the shell's title and subtitle, and
        // everything else is its child content.
        builder.OpenComponent<PageShell>(18);
        builder.AddComponentParameter(19, "Title", plan.Name);
        builder.AddComponentParameter(20, "Subtitle", plan.Description);
        builder.AddAttribute(21, "ChildContent", (RenderFragment)(shell =>
        {
            shell.OpenComponent<MudPaper>(22);
            shell.AddComponentParameter(23, "Class", "x-glass pa-6 mb-5");
            shell.AddComponentParameter(24, "Elevation", 0);
            shell.AddComponentParameter(25, "Style", "border-radius: 24px;");
            shell.AddAttribute(26, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenElement(27, "div");
                paper.AddAttribute(28, "class", "d-flex gap-3 flex-wrap");

                // First chip shows the exercise count followed by the localized label, e.g. 4
                // exercises render as "4 Exercises".
                paper.OpenComponent<MudChip<string>>(29);
                paper.AddComponentParameter(30, "Size", (Size?)Size.Small);
                paper.AddAttribute(31, "ChildContent", (RenderFragment)(chip =>
                {
                    chip.AddContent(32, plan.Exercises.Count);
                    chip.AddContent(33, " ");
                    chip.AddContent(34, CL["Exercises"].Value);
                }));
                paper.CloseComponent();

                // Whitespace between the two chips so they are spaced like adjacent inline markup.
                paper.AddMarkupContent(35, "\r\n                    ");

                paper.OpenComponent<MudChip<string>>(36);
                paper.AddComponentParameter(37, "Size", (Size?)Size.Small);
                paper.AddAttribute(38, "ChildContent", (RenderFragment)(chip =>
                {
                    // The Visibility value is rendered through its text form, not through a
                    // localized string.
                    chip.AddContent(39, plan.Visibility);
                }));
                paper.CloseComponent();

                paper.CloseElement();
            }));
            shell.CloseComponent();

            // An empty exercise list shows a placeholder instead of the heading and grid.
            if (plan.Exercises.Count == 0)
            {
                shell.OpenComponent<EmptyState>(40);
                shell.AddComponentParameter(41, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20.57 14.86L22 13.43 20.57 12 17 15.57 8.43 7 12 3.43 10.57 2 9.14 3.43 7.71 2 5.57 4.14 4.14 2.71 2.71 4.14l1.43 1.43L2 7.71l1.43 1.43L2 10.57 3.43 12 7 8.43 15.57 17 12 20.57 13.43 22l1.43-1.43L16.29 22l2.14-2.14 1.43 1.43 1.43-1.43-1.43-1.43L22 16.29z\"/>");
                shell.AddComponentParameter(42, "Message", L["NoExercisesYet"].Value);
                shell.CloseComponent();
            }
            else
            {
                shell.OpenComponent<MudText>(43);
                shell.AddComponentParameter(44, "Typo", Typo.h6);
                shell.AddComponentParameter(45, "Class", "mb-3");
                shell.AddAttribute(46, "ChildContent", (RenderFragment)(heading =>
                {
                    heading.AddContent(47, CL["Exercises"].Value);
                }));
                shell.CloseComponent();

                shell.AddMarkupContent(48, "\r\n                ");

                shell.OpenComponent<MudGrid>(49);
                shell.AddComponentParameter(50, "Spacing", 3);
                shell.AddComponentParameter(51, "Class", "mb-5");
                shell.AddAttribute(52, "ChildContent", (RenderFragment)(grid =>
                {
                    // Cards are ordered by Order, not by list position: Order values 3, 1, 2
                    // render as 1, 2, 3. Every iteration reuses the same sequence numbers, so
                    // frames are matched by position between renders.
                    foreach (var ex in plan.Exercises.OrderBy(e => e.Order))
                    {
                        grid.OpenComponent<MudItem>(53);
                        // One card per row on extra-small screens and two per row from the small
                        // breakpoint up.
                        grid.AddComponentParameter(54, "xs", 12);
                        grid.AddComponentParameter(55, "sm", 6);
                        grid.AddAttribute(56, "ChildContent", (RenderFragment)(item =>
                        {
                            item.OpenComponent<MudCard>(57);
                            item.AddComponentParameter(58, "Class", "x-elevated");
                            item.AddComponentParameter(59, "Elevation", 0);
                            item.AddComponentParameter(60, "Style", "border-radius: 16px;");
                            item.AddAttribute(61, "ChildContent", (RenderFragment)(card =>
                            {
                                card.OpenComponent<MudCardContent>(62);
                                card.AddAttribute(63, "ChildContent", (RenderFragment)(content =>
                                {
                                    content.OpenElement(64, "div");
                                    content.AddAttribute(65, "class", "d-flex align-center gap-2");

                                    content.OpenComponent<MudAvatar>(66);
                                    content.AddComponentParameter(67, "Color", Color.Primary);
                                    content.AddComponentParameter(68, "Size", Size.Small);
                                    content.AddAttribute(69, "ChildContent", (RenderFragment)(avatar =>
                                    {
                                        // The avatar shows the exercise's Order value, which need
                                        // not start at 1 or be contiguous.
                                        avatar.AddContent(70, ex.Order);
                                    }));
                                    content.CloseComponent();

                                    content.AddMarkupContent(71, "\r\n                                        ");

                                    content.OpenElement(72, "div");
                                    content.AddAttribute(73, "class", "flex-grow-1");

                                    content.OpenComponent<MudText>(74);
                                    content.AddComponentParameter(75, "Typo", Typo.subtitle2);
                                    content.AddComponentParameter(76, "Style", "font-weight:600;");
                                    content.AddAttribute(77, "ChildContent", (RenderFragment)(name =>
                                    {
                                        name.AddContent(78, ex.ExerciseName);
                                    }));
                                    content.CloseComponent();

                                    content.AddMarkupContent(79, "\r\n                                            ");

                                    content.OpenComponent<MudText>(80);
                                    content.AddComponentParameter(81, "Typo", Typo.caption);
                                    content.AddComponentParameter(82, "Class", "mud-text-secondary");
                                    content.AddAttribute(83, "ChildContent", (RenderFragment)(detail =>
                                    {
                                        // With Sets 3 and Reps 10 this reads "3 sets × 10 reps";
                                        // the words are fixed text, not localized.
                                        detail.AddContent(84, ex.Sets);
                                        detail.AddMarkupContent(85, " sets × ");
                                        detail.AddContent(86, ex.Reps);
                                        detail.AddMarkupContent(87, " reps\r\n");
                                        // The rest span is added only when RestSeconds has a
                                        // value, e.g. 90 appends " · 90", the localized Seconds
                                        // label written straight after the number, and " rest".
                                        if (ex.RestSeconds.HasValue)
                                        {
                                            detail.OpenElement(88, "span");
                                            detail.AddMarkupContent(89, " · ");
                                            detail.AddContent(90, ex.RestSeconds);
                                            detail.AddContent(91, CL["Seconds"].Value);
                                            detail.AddContent(92, " rest");
                                            detail.CloseElement();
                                        }
                                    }));
                                    content.CloseComponent();

                                    content.CloseElement();
                                    content.CloseElement();

                                    // Notes that are null, empty or only whitespace produce no
                                    // text element.
                                    if (!string.IsNullOrWhiteSpace(ex.Notes))
                                    {
                                        content.OpenComponent<MudText>(93);
                                        content.AddComponentParameter(94, "Typo", Typo.caption);
                                        content.AddComponentParameter(95, "Class", "mud-text-secondary mt-2");
                                        content.AddAttribute(96, "ChildContent", (RenderFragment)(notes =>
                                        {
                                            notes.AddContent(97, ex.Notes);
                                        }));
                                        content.CloseComponent();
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

            // Filled only by StartFromPlanAsync, so this alert appears only after a failed start
            // attempt.
            if (!string.IsNullOrEmpty(_errorMessage))
            {
                shell.OpenComponent<MudAlert>(98);
                shell.AddComponentParameter(99, "Severity", Severity.Error);
                shell.AddComponentParameter(100, "Class", "mb-4");
                shell.AddAttribute(101, "ChildContent", (RenderFragment)(alert =>
                {
                    alert.AddContent(102, _errorMessage);
                }));
                shell.CloseComponent();
            }

            shell.OpenElement(103, "div");
            shell.AddAttribute(104, "class", "d-flex gap-3 flex-wrap");

            // Always shown, so the user can return to the list from a loaded plan.
            shell.OpenComponent<PageBackLink>(105);
            shell.AddComponentParameter(106, "Href", "/training-plans");
            shell.AddComponentParameter(107, "Label", CL["TrainingPlans"].Value);
            shell.CloseComponent();

            shell.AddMarkupContent(108, "\r\n                ");

            shell.OpenComponent<MudButton>(109);
            shell.AddComponentParameter(110, "Variant", Variant.Filled);
            shell.AddComponentParameter(111, "Color", Color.Primary);
            shell.AddComponentParameter(112, "StartIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M8 5v14l11-7z\"/>");
            // Disabled while _starting is true; on success _starting is never reset, so the button
            // stays disabled during navigation.
            shell.AddComponentParameter(113, "Disabled", _starting);
            // Creating the callback with this component as receiver makes Blazor re-render the
            // page after the handler finishes, which shows the updated _starting and _errorMessage
            // values.
            shell.AddComponentParameter(114, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, StartFromPlanAsync));
            shell.AddAttribute(115, "ChildContent", (RenderFragment)(start =>
            {
                start.AddContent(116, L["StartWorkoutFromPlan"].Value);
            }));
            shell.CloseComponent();

            shell.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Runs once when the component initializes and re-renders when it completes; there is no
    /// single-plan fetch, so the whole list is loaded and filtered by Id.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            // Passes CancellationToken.None, so leaving the page does not cancel the request.
            var plans = await Api.GetTrainingPlansAsync(CancellationToken.None).ConfigureAwait(false);
            // FirstOrDefault leaves _plan null when no plan matches; on a duplicate Id the first
            // one in the list wins.
            _plan = plans.FirstOrDefault(p => p.Id == Id);
        }
        catch { /* ignore */ }
        finally { _loading = false; }
    }

    private async Task StartFromPlanAsync()
    {
        // Clearing the previous error before the call hides a stale alert on retry.
        _starting = true;
        _errorMessage = null;
        try
        {
            // Create a new workout session linked to this plan
            var session = new WorkoutSessionCreateDto(
                null,
                Id,
                WorkoutStatus.InProgress,
                DateTimeOffset.UtcNow,
                null);
            // Awaited without a cancellation token; a non-null result counts as success.
            var result = await Api.CreateWorkoutSessionAsync(session).ConfigureAwait(false);
            if (result is not null)
            {
                // Pushes a new history entry and stays inside the running app instead of reloading
                // the page.
                Nav.NavigateTo("/workouts/active", replace: false, forceLoad: false);
            }
            else
            {
                // A null result is reported as a sign-in problem, and the flag is reset so the
                // user can try again.
                _errorMessage = CL["SignInRequired"];
                _starting = false;
            }
        }
        catch
        {
            // Any exception shows the generic error and re-enables the button; the exception
            // itself is discarded.
            _errorMessage = CL["ErrorOccurred"];
            _starting = false;
        }
    }
}
