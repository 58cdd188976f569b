/*
 * Serves the /workouts/new page, where the user picks either a training-plan workout or a freeform
 * workout, then creates a workout session through the API and opens the active workout page. The
 * render tree is built by hand: BuildRenderTree wraps RenderContent in the page shell,
 * RenderContent draws two mode cards through RenderModeCard, and in plan mode it adds the plan
 * picker from RenderPlanSelection. The render methods and the event handlers share the fields
 * _mode, _selectedPlanId, _plans, _loading, _saving and _errorMessage. OnInitializedAsync fills
 * the plan list when the page opens, and the start button runs CreateSessionAsync.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages.WorkoutDetails;

[Route("/workouts/new")]
public class StartWorkout : ComponentBase
{
    /// <summary>
    /// SVG markup strings passed as Icon parameters. PlanIcon is also reused for the empty state
    /// shown when there are no plans.
    /// </summary>
    private const string PlanIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 5v14H5V5h14m1.1-2H3.9c-.5 0-.9.4-.9.9v16.2c0 .4.4.9.9.9h16.2c.4 0 .9-.5.9-.9V3.9c0-.5-.5-.9-.9-.9zM11 7h6v2h-6V7zm0 4h6v2h-6v-2zm0 4h6v2h-6zM7 7h2v2H7zm0 4h2v2H7zm0 4h2v2H7z\"/>";
    private const string FreeformIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20.57 14.86L22 13.43 20.57 12 17 15.57 8.43 7 12 3.43 10.57 2 9.14 3.43 7.71 2 5.57 4.14 4.14 2.71 2.71 4.14l1.43 1.43L2 7.71l1.43 1.43L2 10.57 3.43 12 7 8.43 15.57 17 12 20.57 13.43 22l1.43-1.43L16.29 22l2.14-2.14 1.43 1.43 1.43-1.43-1.43-1.43L22 16.29z\"/>";
    private const string SelectedIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm-2 15-5-5 1.41-1.41L10 14.17l7.59-7.59L19 8l-9 9z\"/>";
    private const string StartIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M8 5v14l11-7z\"/>";

    [Inject]
    private NavigationManager Nav { get; set; } = default!;

    [Inject]
    private IStringLocalizer<Cyvidex.App.Shared.Resources.Common> CL { get; set; } = default!;

    [Inject]
    private IStringLocalizer<Cyvidex.App.Shared.Resources.Pages.WorkoutDetails.StartWorkout> L { get; set; } = default!;

    [Inject]
    private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Starts empty and stays empty if loading the plans fails, so the picker then shows the empty
    /// state.
    /// </summary>
    private List<TrainingPlanDto> _plans = [];
    /// <summary>
    /// Starts true so the first render, which happens before the plan fetch finishes, already shows
    /// the progress bar.
    /// </summary>
    private bool _loading = true;
    private bool _saving;
    /// <summary>
    /// Holds either "free" or "plan". Because it starts as "free", the start button is enabled
    /// straight away.
    /// </summary>
    private string _mode = "free";
    /// <summary>
    /// Kept when the user switches back to free mode, but CreateSessionAsync only sends it in plan
    /// mode.
    /// </summary>
    private Guid? _selectedPlanId;
    private string? _errorMessage;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(2, CL["AppTitle"].Value);
            title.AddMarkupContent(3, " — ");
            title.AddContent(4, CL["StartNewWorkout"].Value);
        }));
        builder.CloseComponent();

        builder.OpenComponent<PageShell>(5);
        builder.AddComponentParameter(6, "Title", CL["StartNewWorkout"].Value);
        // Passing the method group makes PageShell call RenderContent each time it renders its
        // child content, so it always reads the current field values.
        builder.AddAttribute(7, "ChildContent", (RenderFragment)RenderContent);
        builder.CloseComponent();
    }

    private void RenderContent(RenderTreeBuilder builder)
    {
        // The progress bar is drawn above the cards rather than in place of them, so the mode
        // cards can still be used while plans load.
        if (_loading)
        {
            builder.OpenComponent<MudProgressLinear>(0);
            builder.AddComponentParameter(1, "Indeterminate", true);
            builder.AddComponentParameter(2, "Color", Color.Primary);
            builder.AddComponentParameter(3, "Class", "mb-4");
            builder.CloseComponent();
        }

        builder.OpenComponent<MudGrid>(4);
        builder.AddComponentParameter(5, "Spacing", 4);
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(grid =>
        {
            // RenderModeCard uses the same sequence numbers on both calls. Each region gives a
            // call its own sequence scope, so the diff does not mix up the two cards' frames.
            grid.OpenRegion(7);
            RenderModeCard(grid, "plan", PlanIcon, L["FromTrainingPlan"].Value,
                "Start a session based on one of your training plans.", null);
            grid.CloseRegion();

            grid.OpenRegion(8);
            RenderModeCard(grid, "free", FreeformIcon, L["FreeformWorkout"].Value,
                "Create an empty session and add exercises as you go.", "workout-mode-free");
            grid.CloseRegion();
        }));
        builder.CloseComponent();

        // The plan panel exists only in plan mode. Switching to free removes it from the tree.
        if (_mode == "plan")
        {
            builder.OpenComponent<MudPaper>(9);
            builder.AddComponentParameter(10, "Class", "x-glass pa-5 mt-5");
            builder.AddComponentParameter(11, "Elevation", 0);
            builder.AddComponentParameter(12, "Style", "border-radius: 20px;");
            builder.AddAttribute(13, "ChildContent", (RenderFragment)RenderPlanSelection);
            builder.CloseComponent();
        }

        if (!string.IsNullOrEmpty(_errorMessage))
        {
            builder.OpenComponent<MudAlert>(14);
            builder.AddComponentParameter(15, "Severity", Severity.Error);
            builder.AddComponentParameter(16, "Class", "mt-4");
            builder.AddAttribute(17, "ChildContent", (RenderFragment)(alert => alert.AddContent(18, _errorMessage)));
            builder.CloseComponent();
        }

        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "d-flex gap-3 mt-6");

        builder.OpenComponent<MudButton>(21);
        builder.AddComponentParameter(22, "Variant", Variant.Outlined);
        builder.AddComponentParameter(23, "Href", "/workouts");
        builder.AddAttribute(24, "ChildContent", (RenderFragment)(button => button.AddContent(25, CL["Cancel"].Value)));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(26);
        builder.AddComponentParameter(27, "Variant", Variant.Filled);
        builder.AddComponentParameter(28, "Color", Color.Primary);
        // For example, with mode "plan" and no plan chosen, the button is disabled. In free mode
        // it is disabled only while _saving is true, which blocks a second submit during the API
        // call.
        builder.AddComponentParameter(29, "Disabled", (_mode == "plan" && _selectedPlanId is null) || _saving);
        // An EventCallback created with this as receiver re-renders the component after
        // CreateSessionAsync finishes, so the saving state and any error message appear.
        builder.AddComponentParameter(30, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CreateSessionAsync));
        builder.AddComponentParameter(31, "StartIcon", StartIcon);
        builder.AddComponentParameter(32, "data-testid", "workout-start");
        builder.AddAttribute(33, "ChildContent", (RenderFragment)(button => button.AddContent(34, CL["StartWorkout"].Value)));
        builder.CloseComponent();

        builder.CloseElement();
    }

    /// <summary>
    /// Draws one selectable card. A click, or Enter or Space while focused, sets _mode to this
    /// card's mode. The check mark goes on the card whose mode matches _mode.
    /// </summary>
    private void RenderModeCard(RenderTreeBuilder builder, string mode, string icon, string title, string description, string? testId)
    {
        builder.OpenComponent<MudItem>(0);
        builder.AddComponentParameter(1, "xs", 12);
        builder.AddComponentParameter(2, "md", 6);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<MudCard>(4);
            item.AddComponentParameter(5, "Class", "x-elevated x-glass x-lift h-100");
            item.AddComponentParameter(6, "Elevation", 0);
            item.AddComponentParameter(7, "Style", "border-radius: 20px; cursor: pointer;");
            item.AddComponentParameter(8, "role", "button");
            item.AddComponentParameter(9, "tabindex", "0");
            // Only the freeform card is given a test id; the plan card passes null and gets none.
            if (testId is not null)
            {
                item.AddComponentParameter(10, "data-testid", testId);
            }
            // The callback is bound to this component, so setting _mode re-renders it. That moves
            // the check mark and shows or hides the plan panel.
            item.AddComponentParameter(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _mode = mode));
            item.AddComponentParameter(12, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, e =>
            {
                // Handles keyboard activation to match the role="button" and tabindex given to the
                // card. Other keys are ignored.
                if (e.Key == "Enter" || e.Key == " ")
                {
                    _mode = mode;
                }
            }));
            item.AddAttribute(13, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<MudCardContent>(14);
                card.AddAttribute(15, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenElement(16, "div");
                    content.AddAttribute(17, "class", "d-flex align-center gap-3 mb-3");
                    content.OpenComponent<MudIcon>(18);
                    content.AddComponentParameter(19, "Icon", icon);
                    content.AddComponentParameter(20, "Style", "font-size: 2rem; color: inherit;");
                    content.CloseComponent();
                    content.OpenComponent<MudText>(21);
                    content.AddComponentParameter(22, "Typo", Typo.h6);
                    content.AddComponentParameter(23, "Style", "color: inherit; font-weight: 700;");
                    content.AddAttribute(24, "ChildContent", (RenderFragment)(text => text.AddContent(25, title)));
                    content.CloseComponent();
                    content.CloseElement();

                    content.OpenComponent<MudText>(26);
                    content.AddComponentParameter(27, "Typo", Typo.body2);
                    content.AddComponentParameter(28, "Style", "color: inherit; opacity: 0.80;");
                    content.AddAttribute(29, "ChildContent", (RenderFragment)(text => text.AddContent(30, description)));
                    content.CloseComponent();

                    // This is checked while rendering, so it reflects _mode at that time. The icon
                    // is absolutely positioned in the card's top-right corner.
                    if (_mode == mode)
                    {
                        content.OpenComponent<MudIcon>(31);
                        content.AddComponentParameter(32, "Icon", SelectedIcon);
                        content.AddComponentParameter(33, "Style", "position:absolute; top:12px; right:12px;");
                        content.CloseComponent();
                    }
                }));
                card.CloseComponent();
            }));
            item.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderPlanSelection(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(0);
        builder.AddComponentParameter(1, "Typo", Typo.subtitle1);
        builder.AddComponentParameter(2, "Class", "mb-3");
        builder.AddComponentParameter(3, "Style", "font-weight: 600;");
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(text => text.AddContent(5, L["SelectPlan"].Value)));
        builder.CloseComponent();

        // With no plans, the method shows the empty state and returns early. _selectedPlanId then
        // stays null, so the start button stays disabled in plan mode.
        if (_plans.Count == 0)
        {
            builder.OpenComponent<EmptyState>(6);
            builder.AddComponentParameter(7, "Icon", PlanIcon);
            builder.AddComponentParameter(8, "Message", CL["NoPlansYet"].Value);
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudSelect<Guid?>>(9);
        builder.AddComponentParameter(10, "Label", L["SelectPlan"].Value);
        builder.AddComponentParameter(11, "Variant", Variant.Outlined);
        builder.AddComponentParameter(12, "Class", "mb-4");
        builder.AddComponentParameter(13, "Value", _selectedPlanId);
        // Binding is done by hand: the chosen value is stored in _selectedPlanId, and the
        // component re-renders so the start button's Disabled flag is worked out again.
        builder.AddComponentParameter(14, "ValueChanged", EventCallback.Factory.Create<Guid?>(this, value => _selectedPlanId = value));
        builder.AddAttribute(15, "ChildContent", (RenderFragment)(select =>
        {
            foreach (var plan in _plans)
            {
                select.OpenComponent<MudSelectItem<Guid?>>(16);
                // The cast matches the MudSelect<Guid?> type argument, so item values compare
                // equal to the select's Value.
                select.AddComponentParameter(17, "Value", (Guid?)plan.Id);
                // The foreach variable is new on each pass, so each option's lambda captures and
                // shows its own plan's name.
                select.AddAttribute(18, "ChildContent", (RenderFragment)(option => option.AddContent(19, plan.Name)));
                select.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            var result = await Api.GetTrainingPlansAsync().ConfigureAwait(false);
            // The collection expression copies the API result into a new list that the render
            // methods can iterate.
            _plans = [.. result];
        }
        catch
        {
            // Leave the list empty.
        }
        finally
        {
            // Runs on both success and failure, so the progress bar always goes away once the
            // fetch ends.
            _loading = false;
        }
    }

    private async Task CreateSessionAsync()
    {
        // Setting _saving disables the start button. Clearing _errorMessage removes the message
        // from any earlier attempt.
        _saving = true;
        _errorMessage = null;

        try
        {
            // The session is created already in progress, stamped with the current UTC time, with
            // no organization set.
            var createDto = new WorkoutSessionCreateDto(
                OrganizationId: null,
                TrainingPlanId: _mode == "plan" ? _selectedPlanId : null,
                Status: WorkoutStatus.InProgress,
                StartedAt: DateTimeOffset.UtcNow);

            var result = await Api.CreateWorkoutSessionAsync(createDto).ConfigureAwait(false);
            // A non-null result counts as success and navigates to the active workout page. A null
            // result is reported as a sign-in message rather than a general error.
            if (result is not null)
            {
                Nav.NavigateTo($"/workouts/active");
            }
            else
            {
                _errorMessage = CL["SignInRequired"].Value;
            }
        }
        catch
        {
            // Any exception from building the request or calling the API is shown as the generic
            // error text.
            _errorMessage = CL["ErrorOccurred"].Value;
        }
        finally
        {
            // Runs on every outcome, so the button is enabled again after an error or a null
            // result.
            _saving = false;
        }
    }
}
