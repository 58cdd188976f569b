/*
 * Renders an admin page, wrapped in AdminGuard, with one tab of training plans and one of
 * nutrition plans, each shown as a grid of cards. The page is built directly through
 * RenderTreeBuilder calls. OnInitializedAsync runs RefreshAsync, which fills the _me, _training
 * and _nutrition fields that every render method reads. Create, edit and delete each open a
 * MudBlazor dialog. On a non-canceled result the page shows a snackbar and reloads all data
 * through RefreshAsync, so the lists change only by refetching. Delete picks the API call from the
 * plan type and reports any exception as an error snackbar.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Dialogs;
using Cyvidex.App.Shared.Resources.Pages.Admin;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages.Admin;

[Route("/admin/plans")]
public class AdminPlans : ComponentBase
{
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Pages.Admin.AdminPlans> L { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private IDialogService Dialogs { get; set; } = default!;
    [Inject] private IMeProvider Me { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Stays null until RefreshAsync has awaited GetMeAsync. The dialogs read its Gyms and fall
    /// back to an empty list while it is null.
    /// </summary>
    private MeDto? _me;
    /// <summary>
    /// Starts empty, so a render that runs before loading finishes shows the empty state and a
    /// count of 0.
    /// </summary>
    private List<TrainingPlanDto> _training = new();
    private List<NutritionPlanDto> _nutrition = new();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Everything below is passed to AdminGuard as its ChildContent fragment, so the title and
        // tabs are output through that component.
        builder.OpenComponent<AdminGuard>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudText>(2);
            content.AddComponentParameter(3, "Typo", Typo.h4);
            content.AddAttribute(4, "ChildContent", (RenderFragment)(title => title.AddContent(5, CL["AdminPlans"].Value)));
            content.CloseComponent();

            content.OpenComponent<MudTabs>(6);
            content.AddComponentParameter(7, "Class", "mt-4");
            content.AddComponentParameter(8, "Elevation", 0);
            content.AddComponentParameter(9, "Rounded", true);
            content.AddAttribute(10, "ChildContent", (RenderFragment)(tabs =>
            {
                // Call order sets the tab order: training comes first, nutrition second.
                RenderTrainingTab(tabs);
                RenderNutritionTab(tabs);
            }));
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderTrainingTab(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTabPanel>(20);
        // The tab caption carries the loaded count, for example the localized title followed by
        // "(3)" when three training plans were fetched.
        builder.AddComponentParameter(21, "Text", $"{CL["TrainingPlans"]} ({_training.Count})");
        builder.AddAttribute(22, "ChildContent", (RenderFragment)(panel =>
        {
            // The button is emitted before the empty check, so a plan can be created even when the
            // list is empty.
            RenderCreateButton(panel, PlanType.Training);
            if (_training.Count == 0)
            {
                // Returning here skips the grid entirely, so an empty list never renders an empty
                // MudGrid.
                RenderEmptyState(panel, Icons.Material.Filled.Assignment);
                return;
            }

            panel.OpenComponent<MudGrid>(23);
            panel.AddComponentParameter(24, "Spacing", 3);
            panel.AddAttribute(25, "ChildContent", (RenderFragment)(grid =>
            {
                // Each iteration's p is captured by the two lambdas below, so every card's edit
                // and delete actions target that card's own plan.
                foreach (var p in _training)
                {
                    RenderPlanCard(grid, p.Name, p.Description, $"{p.Exercises.Count} exercises",
                        () => OpenEditAsync(p, PlanType.Training),
                        () => ConfirmDeleteAsync(p.Id, PlanType.Training));
                }
            }));
            panel.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderNutritionTab(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTabPanel>(30);
        builder.AddComponentParameter(31, "Text", $"{CL["NutritionPlans"]} ({_nutrition.Count})");
        builder.AddAttribute(32, "ChildContent", (RenderFragment)(panel =>
        {
            RenderCreateButton(panel, PlanType.Nutrition);
            if (_nutrition.Count == 0)
            {
                RenderEmptyState(panel, Icons.Material.Filled.Restaurant);
                return;
            }

            panel.OpenComponent<MudGrid>(33);
            panel.AddComponentParameter(34, "Spacing", 3);
            panel.AddAttribute(35, "ChildContent", (RenderFragment)(grid =>
            {
                foreach (var p in _nutrition)
                {
                    RenderPlanCard(grid, p.Name, p.Description, $"{p.Meals.Count} meals",
                        () => OpenEditAsync(p, PlanType.Nutrition),
                        () => ConfirmDeleteAsync(p.Id, PlanType.Nutrition));
                }
            }));
            panel.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The type is captured in the click lambda and forwarded to OpenCreateAsync, which passes it
    /// to the dialog as its Type parameter.
    /// </summary>
    private void RenderCreateButton(RenderTreeBuilder builder, PlanType type)
    {
        builder.OpenElement(40, "div");
        builder.AddAttribute(41, "class", "d-flex justify-end my-2");
        builder.OpenComponent<MudButton>(42);
        builder.AddComponentParameter(43, "Color", Color.Primary);
        builder.AddComponentParameter(44, "Variant", Variant.Filled);
        builder.AddComponentParameter(45, "StartIcon", Icons.Material.Filled.Add);
        // Creating the callback with this as receiver makes Blazor re-render this component after
        // the handler's task completes, which is how refreshed lists reach the screen.
        builder.AddComponentParameter(46, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenCreateAsync(type)));
        builder.AddAttribute(47, "ChildContent", (RenderFragment)(label => label.AddContent(48, L["CreatePlan"].Value)));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Both tabs share the same localized message and differ only in the icon passed in.
    /// </summary>
    private void RenderEmptyState(RenderTreeBuilder builder, string icon)
    {
        builder.OpenComponent<EmptyState>(50);
        builder.AddComponentParameter(51, "Icon", icon);
        builder.AddComponentParameter(52, "Message", CL["NoActivityYet"].Value);
        builder.CloseComponent();
    }

    /// <summary>
    /// A null description renders as an empty string. The MudItem breakpoints below give one card
    /// per row at xs, two at sm and three from md up.
    /// </summary>
    private void RenderPlanCard(RenderTreeBuilder builder, string name, string? description, string countText,
        Func<Task> onEdit, Func<Task> onDelete)
    {
        builder.OpenComponent<MudItem>(60);
        builder.AddComponentParameter(61, "xs", 12);
        builder.AddComponentParameter(62, "sm", 6);
        builder.AddComponentParameter(63, "md", 4);
        builder.AddAttribute(64, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<MudCard>(65);
            item.AddAttribute(66, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<MudCardContent>(67);
                card.AddAttribute(68, "ChildContent", (RenderFragment)(body =>
                {
                    body.OpenComponent<MudText>(69);
                    body.AddComponentParameter(70, "Typo", Typo.h6);
                    body.AddAttribute(71, "ChildContent", (RenderFragment)(text => text.AddContent(72, name)));
                    body.CloseComponent();

                    body.OpenComponent<MudText>(73);
                    body.AddComponentParameter(74, "Typo", Typo.body2);
                    body.AddComponentParameter(75, "Class", "mud-text-secondary mt-2");
                    body.AddAttribute(76, "ChildContent", (RenderFragment)(text => text.AddContent(77, description ?? string.Empty)));
                    body.CloseComponent();

                    body.OpenComponent<MudChip<string>>(78);
                    body.AddComponentParameter(79, "Size", (Size?)Size.Small);
                    body.AddComponentParameter(80, "Class", "mt-2");
                    body.AddAttribute(81, "ChildContent", (RenderFragment)(chip => chip.AddContent(82, countText)));
                    body.CloseComponent();
                }));
                card.CloseComponent();

                card.OpenComponent<MudCardActions>(83);
                card.AddAttribute(84, "ChildContent", (RenderFragment)(actions =>
                {
                    actions.OpenComponent<MudMenu>(85);
                    actions.AddComponentParameter(86, "Icon", Icons.Material.Filled.MoreVert);
                    actions.AddAttribute(87, "ChildContent", (RenderFragment)(menu =>
                    {
                        menu.OpenComponent<MudMenuItem>(88);
                        // The onEdit and onDelete delegates are wrapped with this component as
                        // receiver, so their awaited work also triggers a re-render when it
                        // finishes.
                        menu.AddComponentParameter(89, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onEdit));
                        menu.AddAttribute(90, "ChildContent", (RenderFragment)(label => label.AddContent(91, L["EditPlan"].Value)));
                        menu.CloseComponent();

                        menu.OpenComponent<MudMenuItem>(92);
                        menu.AddComponentParameter(93, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onDelete));
                        menu.AddAttribute(94, "ChildContent", (RenderFragment)(label => label.AddContent(95, L["DeletePlan"].Value)));
                        menu.CloseComponent();
                    }));
                    actions.CloseComponent();
                }));
                card.CloseComponent();
            }));
            item.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Blazor renders once before this await completes and again after it, so the page first
    /// appears with empty lists and then fills in.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await RefreshAsync();
    }

    /// <summary>
    /// The three calls run one after another, and each field is replaced as soon as its call
    /// returns. If the nutrition call throws, _me and _training are already updated while
    /// _nutrition keeps its old list, and the exception propagates to the caller.
    /// </summary>
    private async Task RefreshAsync()
    {
        _me = await Me.GetMeAsync();
        var t = await Api.GetTrainingPlansAsync();
        _training = t.ToList();
        var n = await Api.GetNutritionPlansAsync();
        _nutrition = n.ToList();
    }

    /// <summary>
    /// Only the plan type and the user's gyms are sent. The dialog is responsible for saving, and
    /// this page only reacts to whether the result was canceled.
    /// </summary>
    private async Task OpenCreateAsync(PlanType type)
    {
        var parameters = new DialogParameters
        {
            ["Type"] = type,
            ["AvailableGyms"] = _me?.Gyms ?? new List<GymDto>()
        };
        var dialog = await Dialogs.ShowAsync<PlanCreateDialog>(L["CreatePlan"], parameters);
        var result = await dialog.Result;

        // A null or canceled result leaves the page and its lists untouched.
        if (result is not null && !result.Canceled)
        {
            Snackbar.Add(CL["Created"].Value, Severity.Success);
            await RefreshAsync();
        }
    }

    /// <summary>
    /// The plan arrives as object, either a TrainingPlanDto or a NutritionPlanDto, and Type tells
    /// the dialog which one it is.
    /// </summary>
    private async Task OpenEditAsync(object plan, PlanType type)
    {
        var parameters = new DialogParameters
        {
            ["Type"] = type,
            ["Plan"] = plan,
            ["AvailableGyms"] = _me?.Gyms ?? new List<GymDto>()
        };
        var dialog = await Dialogs.ShowAsync<PlanEditDialog>(L["EditPlan"], parameters);
        var result = await dialog.Result;

        if (result is not null && !result.Canceled)
        {
            Snackbar.Add(CL["Updated"].Value, Severity.Success);
            await RefreshAsync();
        }
    }

    /// <summary>
    /// Only the id and the type are needed, because the type alone selects the delete endpoint.
    /// </summary>
    private async Task ConfirmDeleteAsync(Guid id, PlanType type)
    {
        var parameters = new DialogParameters
        {
            ["Message"] = CL["ConfirmDelete"].Value,
            ["ConfirmText"] = L["DeletePlan"].Value
        };
        var dialog = await Dialogs.ShowAsync<ConfirmDialog>(L["DeletePlan"], parameters);
        var result = await dialog.Result;

        if (result is not null && !result.Canceled)
        {
            try
            {
                // Any value other than Training takes the nutrition endpoint.
                if (type == PlanType.Training)
                    await Api.DeleteTrainingPlanAsync(id);
                else
                    await Api.DeleteNutritionPlanAsync(id);

                Snackbar.Add(CL["Deleted"].Value, Severity.Success);
                // The reload sits inside the try, so if the delete succeeds but the reload throws,
                // the success snackbar has already been shown and the error snackbar follows it.
                await RefreshAsync();
            }
            catch
            {
                // Every exception is caught here, and the lists keep whatever state they had
                // before the failure.
                Snackbar.Add(CL["ErrorOccurred"].Value, Severity.Error);
            }
        }
    }
}
