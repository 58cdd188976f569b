/*
 * Renders an admin detail page for one trainer, identified by the GUID in the route. The trainer's
 * data is fetched once at initialization into a single DTO field. Every render path reads that
 * field. The page is built by hand with RenderTreeBuilder calls and wrapped in an AdminGuard
 * component. The content shows one of three states: a loading skeleton, an empty state when no
 * detail came back, or a header with three tabs (overview tiles, training plans, nutrition plans).
 * Plan rows navigate to the plan's own page when clicked.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;
using CL = Cyvidex.App.Shared.Resources.Common;
using L = Cyvidex.App.Shared.Resources.Pages.Admin.TrainerDetail;

namespace Cyvidex.App.Shared.Pages.Admin;

/// <summary>
/// The guid constraint means that only URLs whose last segment parses as a GUID reach this
/// component; any other value matches no route here.
/// </summary>
[Route("/admin/trainers/{UserId:guid}")]
public class TrainerDetail : ComponentBase
{
    /// <summary>
    /// Inline SVG markup strings, passed unchanged as the Icon parameter of MudBlazor and shared
    /// components below.
    /// </summary>
    private const string PersonOffIcon = "<rect fill=\"none\" height=\"24\" width=\"24\"/><g><path d=\"M8.65,5.82C9.36,4.72,10.6,4,12,4c2.21,0,4,1.79,4,4c0,1.4-0.72,2.64-1.82,3.35L8.65,5.82z M20,17.17 c-0.02-1.1-0.63-2.11-1.61-2.62c-0.54-0.28-1.13-0.54-1.77-0.76L20,17.17z M21.19,21.19L2.81,2.81L1.39,4.22l8.89,8.89 c-1.81,0.23-3.39,0.79-4.67,1.45C4.61,15.07,4,16.1,4,17.22V20h13.17l2.61,2.61L21.19,21.19z\"/></g>";
    private const string PlaceIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C8.13 2 5 5.13 5 9c0 5.25 7 13 7 13s7-7.75 7-13c0-3.87-3.13-7-7-7zm0 9.5c-1.38 0-2.5-1.12-2.5-2.5s1.12-2.5 2.5-2.5 2.5 1.12 2.5 2.5-1.12 2.5-2.5 2.5z\"/>";
    private const string ListIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 5v14H5V5h14m1.1-2H3.9c-.5 0-.9.4-.9.9v16.2c0 .4.4.9.9.9h16.2c.4 0 .9-.5.9-.9V3.9c0-.5-.5-.9-.9-.9zM11 7h6v2h-6V7zm0 4h6v2h-6v-2zm0 4h6v2h-6zM7 7h2v2H7zm0 4h2v2H7zm0 4h2v2H7z\"/>";
    private const string RestaurantIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M11 9H9V2H7v7H5V2H3v7c0 2.12 1.66 3.84 3.75 3.97V22h2.5v-9.03C11.34 12.84 13 11.12 13 9V2h-2v7zm5-3v8h2.5v8H21V2c-2.76 0-5 2.24-5 4z\"/>";

    [Parameter] public Guid UserId { get; set; }

    [Inject] private IStringLocalizer<CL> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<L> L { get; set; } = default!;
    [Inject] private NavigationManager Nav { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Starts true so that the first render, which happens while OnInitializedAsync is still
    /// awaiting the API, shows the skeleton instead of the "not accessible" state.
    /// </summary>
    private bool _loading = true;
    /// <summary>
    /// Null both before loading finishes and when the API returns no detail; _loading tells the two
    /// cases apart.
    /// </summary>
    private TrainerAdminDetailDto? _detail;

    /// <summary>
    /// Blazor calls this once per component instance, not on later parameter changes, so the
    /// fetched detail belongs to the UserId present at initialization.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        _detail = await Api.GetAdminTrainerDetailAsync(UserId);
        _loading = false;
    }

    /// <summary>
    /// The whole page is passed as the ChildContent fragment of AdminGuard, so RenderContent runs
    /// only when and where AdminGuard renders its child content.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AdminGuard>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)RenderContent);
        builder.CloseComponent();
    }

    /// <summary>
    /// Sequence numbers differ across the three branches (0–10 loading, 11–13 empty, 20+ and 30+ in
    /// the helpers). This lets the renderer's diff tell the branches apart when the state switches
    /// from loading to loaded.
    /// </summary>
    private void RenderContent(RenderTreeBuilder builder)
    {
        if (_loading)
        {
            builder.OpenComponent<MudProgressLinear>(0);
            builder.AddComponentParameter(1, "Indeterminate", true);
            builder.AddComponentParameter(2, "Color", Color.Primary);
            builder.AddComponentParameter(3, "Class", "mb-4");
            builder.CloseComponent();

            builder.OpenComponent<MudSkeleton>(4);
            builder.AddComponentParameter(5, "Height", "80px");
            builder.AddComponentParameter(6, "SkeletonType", SkeletonType.Rectangle);
            builder.AddComponentParameter(7, "Class", "mb-3");
            builder.CloseComponent();

            builder.OpenComponent<MudSkeleton>(8);
            builder.AddComponentParameter(9, "Height", "40px");
            builder.AddComponentParameter(10, "SkeletonType", SkeletonType.Rectangle);
            builder.CloseComponent();
            return;
        }

        // Reached only after loading has finished, so a null here means the API returned nothing
        // for this UserId.
        if (_detail is null)
        {
            builder.OpenComponent<EmptyState>(11);
            builder.AddComponentParameter(12, "Icon", PersonOffIcon);
            builder.AddComponentParameter(13, "Message", L["TrainerNotAccessible"].Value);
            builder.CloseComponent();
            return;
        }

        // The header and the tabs write into the same builder as this method, which is why their
        // top-level sequence numbers start at 20 and 30.
        RenderHeader(builder, _detail);
        RenderTabs(builder, _detail);
    }

    private void RenderHeader(RenderTreeBuilder builder, TrainerAdminDetailDto detail)
    {
        builder.OpenComponent<MudPaper>(20);
        builder.AddComponentParameter(21, "Class", "x-elevated pa-5 mb-6 d-flex align-center gap-4 flex-wrap");
        builder.AddComponentParameter(22, "Elevation", 2);
        builder.AddComponentParameter(23, "Style", "border-radius: 16px;");
        // The ChildContent lambda gets its own builder, so its sequence numbers restart at 0
        // without clashing with the outer ones.
        builder.AddAttribute(24, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenComponent<MudAvatar>(0);
            paper.AddComponentParameter(1, "Size", Size.Large);
            paper.AddComponentParameter(2, "Color", Color.Primary);
            paper.AddComponentParameter(3, "Style", "width: 64px; height: 64px; font-size: 1.5rem;");
            paper.AddAttribute(4, "ChildContent", (RenderFragment)(avatar =>
                avatar.AddContent(0, detail.User.DisplayName.Length > 0 ? detail.User.DisplayName[0] : '?')));
            paper.CloseComponent();

            paper.OpenElement(5, "div");
            paper.AddAttribute(6, "class", "flex-grow-1");

            paper.OpenComponent<MudText>(7);
            paper.AddComponentParameter(8, "Typo", Typo.h5);
            paper.AddAttribute(9, "ChildContent", (RenderFragment)(text => text.AddContent(0, detail.User.DisplayName)));
            paper.CloseComponent();

            paper.OpenComponent<MudText>(10);
            paper.AddComponentParameter(11, "Typo", Typo.body2);
            paper.AddComponentParameter(12, "Class", "mud-text-secondary");
            paper.AddAttribute(13, "ChildContent", (RenderFragment)(text => text.AddContent(0, detail.User.Email ?? "—")));
            paper.CloseComponent();

            // The gym chip row, including its wrapping div, is emitted only when at least one
            // shared gym exists.
            if (detail.SharedGyms.Count > 0)
            {
                paper.OpenElement(14, "div");
                paper.AddAttribute(15, "class", "d-flex flex-wrap gap-1 mt-2");
                // Every chip reuses sequence 16 and carries no key, so on re-render the chips are
                // matched by position in the list.
                foreach (var gym in detail.SharedGyms)
                {
                    paper.OpenComponent<MudChip<string>>(16);
                    paper.AddComponentParameter(17, "Size", Size.Small);
                    paper.AddComponentParameter(18, "Icon", PlaceIcon);
                    paper.AddComponentParameter(19, "Variant", Variant.Outlined);
                    paper.AddComponentParameter(20, "Color", Color.Default);
                    paper.AddAttribute(21, "ChildContent", (RenderFragment)(chip => chip.AddContent(0, gym.Name)));
                    paper.CloseComponent();
                }
                paper.CloseElement();
            }

            paper.CloseElement();

            // A fixed role chip that shows the localized "Trainers" text; it does not depend on
            // the DTO.
            paper.OpenComponent<MudChip<string>>(22);
            paper.AddComponentParameter(23, "Color", Color.Primary);
            paper.AddComponentParameter(24, "Variant", Variant.Filled);
            paper.AddComponentParameter(25, "Size", Size.Small);
            paper.AddAttribute(26, "ChildContent", (RenderFragment)(chip => chip.AddContent(0, CL["Trainers"].Value)));
            paper.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderTabs(RenderTreeBuilder builder, TrainerAdminDetailDto detail)
    {
        builder.OpenComponent<MudTabs>(30);
        builder.AddComponentParameter(31, "Elevation", 0);
        builder.AddComponentParameter(32, "Rounded", true);
        builder.AddComponentParameter(33, "ApplyEffectsToContainer", true);
        builder.AddComponentParameter(34, "TabPanelsClass", "pt-4");
        builder.AddAttribute(35, "ChildContent", (RenderFragment)(tabs =>
        {
            tabs.OpenComponent<MudTabPanel>(0);
            tabs.AddComponentParameter(1, "Text", CL["Overview"].Value);
            // The badge counts both kinds of owned plans, for example 3 training plans plus 2
            // nutrition plans gives 5.
            tabs.AddComponentParameter(2, "BadgeData", detail.OwnedTrainingPlans.Count + detail.OwnedNutritionPlans.Count);
            tabs.AddComponentParameter(3, "BadgeColor", Color.Primary);
            tabs.AddAttribute(4, "ChildContent", (RenderFragment)(panel => RenderOverview(panel, detail)));
            tabs.CloseComponent();

            tabs.OpenComponent<MudTabPanel>(5);
            tabs.AddComponentParameter(6, "Text", CL["TrainingPlans"].Value);
            tabs.AddAttribute(7, "ChildContent", (RenderFragment)(panel => RenderTrainingPlans(panel, detail)));
            tabs.CloseComponent();

            tabs.OpenComponent<MudTabPanel>(8);
            tabs.AddComponentParameter(9, "Text", CL["NutritionPlans"].Value);
            tabs.AddAttribute(10, "ChildContent", (RenderFragment)(panel => RenderNutritionPlans(panel, detail)));
            tabs.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderOverview(RenderTreeBuilder builder, TrainerAdminDetailDto detail)
    {
        builder.OpenComponent<MudGrid>(0);
        builder.AddComponentParameter(1, "Spacing", 3);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(grid =>
        {
            // Each KPI item takes four consecutive sequence numbers starting at its base (0–3 and
            // 10–13). Bases passed here must therefore be at least 4 apart to stay distinct.
            RenderKpiItem(grid, 0, ListIcon, CL["TrainingPlans"].Value, detail.OwnedTrainingPlans.Count.ToString());
            RenderKpiItem(grid, 10, RestaurantIcon, CL["NutritionPlans"].Value, detail.OwnedNutritionPlans.Count.ToString());
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Static because it uses only its arguments. With xs 12 and sm 6, each tile fills the row on
    /// the smallest breakpoint, and two tiles share a row from sm upward.
    /// </summary>
    private static void RenderKpiItem(RenderTreeBuilder builder, int sequence, string icon, string title, string value)
    {
        builder.OpenComponent<MudItem>(sequence);
        builder.AddComponentParameter(sequence + 1, "xs", 12);
        builder.AddComponentParameter(sequence + 2, "sm", 6);
        builder.AddAttribute(sequence + 3, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<KpiTile>(0);
            item.AddComponentParameter(1, "Icon", icon);
            item.AddComponentParameter(2, "Title", title);
            item.AddComponentParameter(3, "Value", value);
            item.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderTrainingPlans(RenderTreeBuilder builder, TrainerAdminDetailDto detail)
    {
        // An empty list shows an EmptyState instead of a list, using the same icon as the overview
        // tile.
        if (detail.OwnedTrainingPlans.Count == 0)
        {
            builder.OpenComponent<EmptyState>(0);
            builder.AddComponentParameter(1, "Icon", ListIcon);
            builder.AddComponentParameter(2, "Message", L["NoTrainingPlans"].Value);
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudList<TrainingPlanDto>>(3);
        builder.AddComponentParameter(4, "Dense", true);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(list =>
        {
            // The foreach variable is a fresh variable on each iteration, so each OnClick closure
            // navigates to the Id of its own plan.
            foreach (var plan in detail.OwnedTrainingPlans)
            {
                list.OpenComponent<MudListItem<TrainingPlanDto>>(0);
                list.AddComponentParameter(1, "Value", plan);
                // Creating the callback with this as receiver makes Blazor re-render this
                // component after the handler runs.
                list.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Nav.NavigateTo($"/training-plans/{plan.Id}")));
                list.AddAttribute(3, "ChildContent", (RenderFragment)(item => RenderPlanRow(item, ListIcon, plan.Name, plan.Description, plan.Visibility)));
                list.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    private void RenderNutritionPlans(RenderTreeBuilder builder, TrainerAdminDetailDto detail)
    {
        // Same structure as RenderTrainingPlans; it differs in DTO type, icon, empty message and
        // target route.
        if (detail.OwnedNutritionPlans.Count == 0)
        {
            builder.OpenComponent<EmptyState>(0);
            builder.AddComponentParameter(1, "Icon", RestaurantIcon);
            builder.AddComponentParameter(2, "Message", L["NoNutritionPlans"].Value);
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudList<NutritionPlanDto>>(3);
        builder.AddComponentParameter(4, "Dense", true);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(list =>
        {
            foreach (var plan in detail.OwnedNutritionPlans)
            {
                list.OpenComponent<MudListItem<NutritionPlanDto>>(0);
                list.AddComponentParameter(1, "Value", plan);
                list.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Nav.NavigateTo($"/nutrition-plans/{plan.Id}")));
                list.AddAttribute(3, "ChildContent", (RenderFragment)(item => RenderPlanRow(item, RestaurantIcon, plan.Name, plan.Description, plan.Visibility)));
                list.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Static row layout shared by both plan lists. Visibility is taken as object so that either
    /// plan type's value fits. AddContent renders it through its string form, which for an enum is
    /// the member name.
    /// </summary>
    private static void RenderPlanRow(RenderTreeBuilder builder, string icon, string name, string? description, object visibility)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex align-center w-100 gap-3");

        builder.OpenComponent<MudIcon>(2);
        builder.AddComponentParameter(3, "Icon", icon);
        builder.AddComponentParameter(4, "Color", Color.Primary);
        builder.AddComponentParameter(5, "Size", Size.Small);
        builder.CloseComponent();

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "flex-grow-1");

        builder.OpenComponent<MudText>(8);
        builder.AddComponentParameter(9, "Typo", Typo.body2);
        builder.AddComponentParameter(10, "Style", "font-weight:600;");
        builder.AddAttribute(11, "ChildContent", (RenderFragment)(text => text.AddContent(0, name)));
        builder.CloseComponent();

        // The caption appears only when the description has non-whitespace text; otherwise
        // sequences 12–15 are skipped and the name stands alone.
        if (!string.IsNullOrWhiteSpace(description))
        {
            builder.OpenComponent<MudText>(12);
            builder.AddComponentParameter(13, "Typo", Typo.caption);
            builder.AddComponentParameter(14, "Class", "mud-text-secondary");
            builder.AddAttribute(15, "ChildContent", (RenderFragment)(text => text.AddContent(0, description)));
            builder.CloseComponent();
        }

        builder.CloseElement();

        builder.OpenComponent<MudChip<string>>(16);
        builder.AddComponentParameter(17, "Size", Size.Small);
        builder.AddComponentParameter(18, "Variant", Variant.Outlined);
        builder.AddAttribute(19, "ChildContent", (RenderFragment)(chip => chip.AddContent(0, visibility)));
        builder.CloseComponent();

        builder.CloseElement();
    }
}
