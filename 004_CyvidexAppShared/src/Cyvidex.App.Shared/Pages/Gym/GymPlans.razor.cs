/*
 * Lists training and nutrition plans in two tabs and lets the user create, edit and delete them
 * through dialogs. The markup is built by hand in BuildRenderTree, which nests the page inside
 * GymGuard and PageShell and hands each tab's body to RenderTrainingTab or RenderNutritionTab.
 * Both render methods read the _training and _nutrition lists. RefreshAsync fills those lists from
 * the API on initialization and again after a create, edit or delete goes through. Each create
 * button and card menu binds callbacks that open a MudBlazor dialog and act only when it returns a
 * non-null, non-canceled result.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Dialogs;
using Cyvidex.App.Shared.Resources.Pages.Gym;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages.Gym;

/// <summary>
/// The same component serves both routes, and nothing in this class reads which path was used, so
/// both show identical content.
/// </summary>
[Route("/gym/plans")]
[Route("/trainer/plans")]
public class GymPlans : ComponentBase
{
    [Inject] private ILogger<GymPlans> Logger { get; set; } = default!;
    [Inject] private IStringLocalizer<Resources.Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<Resources.Pages.Gym.GymPlans> L { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private IDialogService Dialogs { get; set; } = default!;
    [Inject] private IMeProvider Me { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Stays null until GetMeAsync succeeds inside RefreshAsync. While it is null, the create and
    /// edit dialogs fall back to an empty gym list.
    /// </summary>
    private MeDto? _me;
    /// <summary>
    /// Both lists start empty rather than null. Blazor renders once while OnInitializedAsync is
    /// still awaiting, and that first render reads Count for the tab titles and the empty states.
    /// </summary>
    private List<TrainingPlanDto> _training = new();
    private List<NutritionPlanDto> _nutrition = new();

    /// <summary>
    /// Sequence numbers are fixed literals so Blazor's diff can match frames across renders, and
    /// gaps between them are allowed. The training tab uses 10 to 72 and the nutrition tab 73 to
    /// 134, so the two panels never share a number.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<GymGuard>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(guard =>
        {
            guard.OpenComponent<PageShell>(2);
            guard.AddComponentParameter(3, "Title", (string)CL["AdminPlans"]);
            guard.AddAttribute(4, "ChildContent", (RenderFragment)(shell =>
            {
                shell.OpenComponent<MudTabs>(5);
                shell.AddComponentParameter(6, "Class", "mt-4");
                shell.AddComponentParameter(7, "Elevation", 0);
                shell.AddComponentParameter(8, "Rounded", true);
                shell.AddAttribute(9, "ChildContent", (RenderFragment)(tabs =>
                {
                    tabs.OpenComponent<MudTabPanel>(10);
                    // The title carries the current list size: with three training plans it reads
                    // the localized label followed by "(3)". It changes only when a refresh
                    // replaces _training and the page re-renders.
                    tabs.AddComponentParameter(11, "Text", $"{CL["TrainingPlans"]} ({_training.Count})");
                    tabs.AddAttribute(12, "ChildContent", (RenderFragment)RenderTrainingTab);
                    tabs.CloseComponent();

                    tabs.OpenComponent<MudTabPanel>(73);
                    tabs.AddComponentParameter(74, "Text", $"{CL["NutritionPlans"]} ({_nutrition.Count})");
                    tabs.AddAttribute(75, "ChildContent", (RenderFragment)RenderNutritionTab);
                    tabs.CloseComponent();
                }));
                shell.CloseComponent();
            }));
            guard.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders the training tab body: a create button, then either an empty state or a responsive
    /// grid with one card per plan.
    /// </summary>
    private void RenderTrainingTab(RenderTreeBuilder tab)
    {
        tab.OpenElement(13, "div");
        tab.AddAttribute(14, "class", "d-flex justify-end my-2");
        tab.OpenComponent<MudButton>(15);
        tab.AddComponentParameter(16, "Color", Color.Primary);
        tab.AddComponentParameter(17, "Variant", Variant.Filled);
        tab.AddComponentParameter(18, "StartIcon", Icons.Material.Filled.Add);
        tab.AddComponentParameter(19, "data-testid", "plan-new");
        // Using this as the receiver makes Blazor re-render the page once OpenCreateAsync
        // finishes. That re-render is what shows the lists RefreshAsync reloaded, because
        // RefreshAsync never calls StateHasChanged itself.
        tab.AddComponentParameter(20, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenCreateAsync(PlanType.Training)));
        tab.AddAttribute(21, "ChildContent", (RenderFragment)(b => b.AddContent(22, (string)L["CreatePlan"])));
        tab.CloseComponent();
        tab.CloseElement();

        // The early return skips the grid, but the create button has already been emitted, so the
        // first plan can still be added from the empty state.
        if (_training.Count == 0)
        {
            tab.OpenComponent<EmptyState>(23);
            tab.AddComponentParameter(24, "Icon", Icons.Material.Filled.Assignment);
            tab.AddComponentParameter(25, "Message", (string)CL["NoActivityYet"]);
            tab.CloseComponent();
            return;
        }

        tab.OpenComponent<MudGrid>(26);
        tab.AddComponentParameter(27, "Spacing", 3);
        tab.AddAttribute(28, "ChildContent", (RenderFragment)(grid =>
        {
            // C# gives each foreach iteration its own p, so the edit and delete lambdas built
            // below capture this card's plan, not the last one in the list.
            foreach (var p in _training)
            {
                grid.OpenComponent<MudItem>(29);
                // Out of 12 columns, this gives one card per row on extra-small screens, two from
                // sm and three from md upward.
                grid.AddComponentParameter(30, "xs", 12);
                grid.AddComponentParameter(31, "sm", 6);
                grid.AddComponentParameter(32, "md", 4);
                grid.AddAttribute(33, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudCard>(34);
                    // The same test ids appear on every card and in the nutrition tab too, so a
                    // selector on plan-row, plan-new or plan-delete can match several elements.
                    item.AddComponentParameter(35, "data-testid", "plan-row");
                    item.AddAttribute(36, "ChildContent", (RenderFragment)(card =>
                    {
                        card.OpenComponent<MudCardContent>(37);
                        card.AddAttribute(38, "ChildContent", (RenderFragment)(content =>
                        {
                            content.OpenComponent<MudText>(39);
                            content.AddComponentParameter(40, "Typo", Typo.h6);
                            content.AddAttribute(41, "ChildContent", (RenderFragment)(b => b.AddContent(42, p.Name)));
                            content.CloseComponent();

                            content.OpenComponent<MudText>(44);
                            content.AddComponentParameter(45, "Typo", Typo.body2);
                            content.AddComponentParameter(46, "Class", "mud-text-secondary mt-2");
                            // A null description still emits the MudText element, with empty
                            // content.
                            content.AddAttribute(47, "ChildContent", (RenderFragment)(b => b.AddContent(48, p.Description ?? string.Empty)));
                            content.CloseComponent();

                            content.OpenComponent<MudChip<string>>(50);
                            content.AddComponentParameter(51, "Size", (Size?)Size.Small);
                            content.AddComponentParameter(52, "Class", "mt-2");
                            content.AddAttribute(53, "ChildContent", (RenderFragment)(b =>
                            {
                                // The count is followed by a literal word rather than a text from
                                // L: a plan with 5 exercises reads "5 exercises".
                                b.AddContent(54, p.Exercises.Count);
                                b.AddContent(55, " exercises");
                            }));
                            content.CloseComponent();
                        }));
                        card.CloseComponent();

                        card.OpenComponent<MudCardActions>(57);
                        card.AddAttribute(58, "ChildContent", (RenderFragment)(actions =>
                        {
                            actions.OpenComponent<MudMenu>(59);
                            actions.AddComponentParameter(60, "Icon", Icons.Material.Filled.MoreVert);
                            actions.AddAttribute(61, "ChildContent", (RenderFragment)(menu =>
                            {
                                menu.OpenComponent<MudMenuItem>(62);
                                // The whole DTO goes to the edit path together with the plan type,
                                // which tells the dialog which of the two DTO types it receives.
                                menu.AddComponentParameter(63, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenEditAsync(p, PlanType.Training)));
                                menu.AddAttribute(64, "ChildContent", (RenderFragment)(b => b.AddContent(65, (string)L["EditPlan"])));
                                menu.CloseComponent();

                                menu.OpenComponent<MudMenuItem>(67);
                                menu.AddComponentParameter(68, "data-testid", "plan-delete");
                                // Only the id and the type reach the delete path, and the type
                                // picks the API call in ConfirmDeleteAsync.
                                menu.AddComponentParameter(69, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ConfirmDeleteAsync(p.Id, PlanType.Training)));
                                menu.AddAttribute(70, "ChildContent", (RenderFragment)(b => b.AddContent(71, (string)L["DeletePlan"])));
                                menu.CloseComponent();
                            }));
                            actions.CloseComponent();
                        }));
                        card.CloseComponent();
                    }));
                    item.CloseComponent();
                }));
                grid.CloseComponent();
            }
        }));
        tab.CloseComponent();
    }

    /// <summary>
    /// Mirrors RenderTrainingTab for nutrition plans, with its own sequence range, icon and meal
    /// count, and PlanType.Nutrition on every callback. A layout change in one tab has to be
    /// repeated in the other to keep them alike.
    /// </summary>
    private void RenderNutritionTab(RenderTreeBuilder tab)
    {
        tab.OpenElement(76, "div");
        tab.AddAttribute(77, "class", "d-flex justify-end my-2");
        tab.OpenComponent<MudButton>(78);
        tab.AddComponentParameter(79, "Color", Color.Primary);
        tab.AddComponentParameter(80, "Variant", Variant.Filled);
        tab.AddComponentParameter(81, "StartIcon", Icons.Material.Filled.Add);
        tab.AddComponentParameter(82, "data-testid", "plan-new");
        tab.AddComponentParameter(83, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenCreateAsync(PlanType.Nutrition)));
        tab.AddAttribute(84, "ChildContent", (RenderFragment)(b => b.AddContent(85, (string)L["CreatePlan"])));
        tab.CloseComponent();
        tab.CloseElement();

        if (_nutrition.Count == 0)
        {
            tab.OpenComponent<EmptyState>(86);
            tab.AddComponentParameter(87, "Icon", Icons.Material.Filled.Restaurant);
            tab.AddComponentParameter(88, "Message", (string)CL["NoActivityYet"]);
            tab.CloseComponent();
            return;
        }

        tab.OpenComponent<MudGrid>(89);
        tab.AddComponentParameter(90, "Spacing", 3);
        tab.AddAttribute(91, "ChildContent", (RenderFragment)(grid =>
        {
            foreach (var p in _nutrition)
            {
                grid.OpenComponent<MudItem>(92);
                grid.AddComponentParameter(93, "xs", 12);
                grid.AddComponentParameter(94, "sm", 6);
                grid.AddComponentParameter(95, "md", 4);
                grid.AddAttribute(96, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudCard>(97);
                    item.AddComponentParameter(98, "data-testid", "plan-row");
                    item.AddAttribute(99, "ChildContent", (RenderFragment)(card =>
                    {
                        card.OpenComponent<MudCardContent>(100);
                        card.AddAttribute(101, "ChildContent", (RenderFragment)(content =>
                        {
                            content.OpenComponent<MudText>(102);
                            content.AddComponentParameter(103, "Typo", Typo.h6);
                            content.AddAttribute(104, "ChildContent", (RenderFragment)(b => b.AddContent(105, p.Name)));
                            content.CloseComponent();

                            content.OpenComponent<MudText>(107);
                            content.AddComponentParameter(108, "Typo", Typo.body2);
                            content.AddComponentParameter(109, "Class", "mud-text-secondary mt-2");
                            content.AddAttribute(110, "ChildContent", (RenderFragment)(b => b.AddContent(111, p.Description ?? string.Empty)));
                            content.CloseComponent();

                            content.OpenComponent<MudChip<string>>(113);
                            content.AddComponentParameter(114, "Size", (Size?)Size.Small);
                            content.AddComponentParameter(115, "Class", "mt-2");
                            content.AddAttribute(116, "ChildContent", (RenderFragment)(b =>
                            {
                                // Counts meals instead of exercises, so a plan with 2 meals reads
                                // "2 meals".
                                b.AddContent(117, p.Meals.Count);
                                b.AddContent(118, " meals");
                            }));
                            content.CloseComponent();
                        }));
                        card.CloseComponent();

                        card.OpenComponent<MudCardActions>(120);
                        card.AddAttribute(121, "ChildContent", (RenderFragment)(actions =>
                        {
                            actions.OpenComponent<MudMenu>(122);
                            actions.AddComponentParameter(123, "Icon", Icons.Material.Filled.MoreVert);
                            actions.AddAttribute(124, "ChildContent", (RenderFragment)(menu =>
                            {
                                menu.OpenComponent<MudMenuItem>(125);
                                menu.AddComponentParameter(126, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenEditAsync(p, PlanType.Nutrition)));
                                menu.AddAttribute(127, "ChildContent", (RenderFragment)(b => b.AddContent(128, (string)L["EditPlan"])));
                                menu.CloseComponent();

                                menu.OpenComponent<MudMenuItem>(130);
                                menu.AddComponentParameter(131, "data-testid", "plan-delete");
                                menu.AddComponentParameter(132, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ConfirmDeleteAsync(p.Id, PlanType.Nutrition)));
                                menu.AddAttribute(133, "ChildContent", (RenderFragment)(b => b.AddContent(134, (string)L["DeletePlan"])));
                                menu.CloseComponent();
                            }));
                            actions.CloseComponent();
                        }));
                        card.CloseComponent();
                    }));
                    item.CloseComponent();
                }));
                grid.CloseComponent();
            }
        }));
        tab.CloseComponent();
    }

    /// <summary>
    /// Blazor renders once before this await completes and again after it, so the page first shows
    /// empty tabs and then the loaded plans.
    /// </summary>
    protected override async Task OnInitializedAsync() => await RefreshAsync();

    /// <summary>
    /// Loads the user, then training plans, then nutrition plans, one after another. Each field is
    /// replaced only after its own call succeeds. If the training request throws, _training and
    /// _nutrition keep their previous contents, while _me may already be new. Any failure is logged
    /// as a warning and shown as one error snackbar instead of being thrown to callers.
    /// </summary>
    private async Task RefreshAsync()
    {
        try
        {
            _me = await Me.GetMeAsync();
            var t = await Api.GetTrainingPlansAsync();
            // ToList materializes the result into a new list, so the render methods enumerate a
            // fixed List and not the sequence the API returned.
            _training = t.ToList();

            var n = await Api.GetNutritionPlansAsync();
            _nutrition = n.ToList();
            Logger.LogInformation("Gym.Plans.Load ok training={TrainingCount} nutrition={NutritionCount}", _training.Count, _nutrition.Count);
        }
        catch (Exception ex)
        {
            Logger.LogWarning(ex, "Gym.Plans.Load failed");
            // The user sees only the common error text; the exception itself goes only to the log.
            Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
        }
    }

    /// <summary>
    /// Opens the create dialog for the given plan type with the gyms from _me. Plans are reloaded
    /// only when the dialog closes with a non-canceled result.
    /// </summary>
    private async Task OpenCreateAsync(PlanType type)
    {
        // If loading _me failed, the empty collection expression gives the dialog an empty gym
        // list instead of null.
        var dialogParameters = new DialogParameters
        {
            ["Type"] = type,
            ["AvailableGyms"] = _me?.Gyms ?? []
        };

        var dialog = await Dialogs.ShowAsync<PlanCreateDialog>(L["CreatePlan"], dialogParameters);
        // Awaiting Result suspends this handler until the dialog closes, and the page re-render
        // from the callback waits with it.
        var result = await dialog.Result;
        
        if (result is not null && !result.Canceled)
        {
            // The success message is added before the reload. A failing refresh therefore shows
            // the error snackbar next to this one.
            Snackbar.Add(CL["Created"], Severity.Success);
            await RefreshAsync();
        }
    }

    /// <summary>
    /// plan is typed object because it is either a TrainingPlanDto or a NutritionPlanDto. The
    /// dialog has to use the Type parameter to know which one it has.
    /// </summary>
    private async Task OpenEditAsync(object plan, PlanType type)
    {
        var dialogParameters = new DialogParameters
        {
            ["Type"] = type,
            ["Plan"] = plan,
            ["AvailableGyms"] = _me?.Gyms ?? []
        };

        var dialog = await Dialogs.ShowAsync<PlanEditDialog>(L["EditPlan"], dialogParameters);
        var result = await dialog.Result;
        
        if (result is not null && !result.Canceled)
        {
            Snackbar.Add(CL["Updated"], Severity.Success);
            await RefreshAsync();
        }
    }

    /// <summary>
    /// Asks for confirmation first. Nothing is deleted when the dialog result is null or canceled.
    /// </summary>
    private async Task ConfirmDeleteAsync(Guid id, PlanType type)
    {
        // Value turns the localized entries into plain strings before they are handed to the
        // dialog.
        var dialogParameters = new DialogParameters
        {
            ["Message"] = CL["ConfirmDelete"].Value,
            ["ConfirmText"] = L["DeletePlan"].Value
        };

        var dialog = await Dialogs.ShowAsync<ConfirmDialog>(L["DeletePlan"], dialogParameters);
        var result = await dialog.Result;

        if (result is not null && !result.Canceled)
        {
            try
            {
                // Every type other than Training, not only Nutrition, takes the nutrition delete
                // call.
                if (type == PlanType.Training)
                    await Api.DeleteTrainingPlanAsync(id);
                else
                    await Api.DeleteNutritionPlanAsync(id);

                Logger.LogInformation("Gym.Plans.Delete ok id={Id} type={Type}", id, type);
                Snackbar.Add(CL["Deleted"], Severity.Success);
                // RefreshAsync catches its own errors. A reload that fails after a successful
                // delete never reaches the catch below and is not logged as a delete failure.
                await RefreshAsync();
            }
            catch (Exception ex)
            {
                // Only a failure of the delete call itself lands here. RefreshAsync is then
                // skipped, so the lists and the rendered cards stay as they were.
                Logger.LogError(ex, "Gym.Plans.Delete failed id={Id} type={Type}", id, type);
                Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
            }
        }
    }
}
