/*
 * Shows the admin detail page for one trainer, whose id comes from the route, and builds all of
 * its markup in C# render-tree code instead of Razor markup. OnInitializedAsync fetches a
 * TrainerAdminDetailDto once, and BuildRenderTree hands everything to GymGuard as its child
 * content. RenderGuardedContent chooses one of three states from _loading and _detail: a skeleton
 * while the fetch runs, an empty state when the result is null, or the full page. The full page is
 * a header followed by three tabs, and every helper reads the same captured detail instance rather
 * than the field.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Navigation;
using Cyvidex.App.Shared.Services;
using Cyvidex.App.Shared.Navigation;
using Cyvidex.App.Shared.Resources;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages.Gym;

/// <summary>
/// The guid route constraint means only URL segments that parse as a Guid reach this component, so
/// UserId is always a parsed value and never raw text.
/// </summary>
[Route("/gym/trainers/{UserId:guid}")]
public class TrainerDetail : ComponentBase
{
    /// <summary>
    /// SVG markup strings passed as the Icon parameter to EmptyState, MudChip, MudIcon and KpiTile;
    /// TrainingPlanIcon and NutritionPlanIcon are each reused for the KPI tile, the empty tab state
    /// and every row of their plan list.
    /// </summary>
    private const string TrainerUnavailableIcon = "<rect fill=\"none\" height=\"24\" width=\"24\"/><g><path d=\"M8.65,5.82C9.36,4.72,10.6,4,12,4c2.21,0,4,1.79,4,4c0,1.4-0.72,2.64-1.82,3.35L8.65,5.82z M20,17.17 c-0.02-1.1-0.63-2.11-1.61-2.62c-0.54-0.28-1.13-0.54-1.77-0.76L20,17.17z M21.19,21.19L2.81,2.81L1.39,4.22l8.89,8.89 c-1.81,0.23-3.39,0.79-4.67,1.45C4.61,15.07,4,16.1,4,17.22V20h13.17l2.61,2.61L21.19,21.19z\"/></g>";
    private const string GymIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C8.13 2 5 5.13 5 9c0 5.25 7 13 7 13s7-7.75 7-13c0-3.87-3.13-7-7-7zm0 9.5c-1.38 0-2.5-1.12-2.5-2.5s1.12-2.5 2.5-2.5 2.5 1.12 2.5 2.5-1.12 2.5-2.5 2.5z\"/>";
    private const string TrainingPlanIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 5v14H5V5h14m1.1-2H3.9c-.5 0-.9.4-.9.9v16.2c0 .4.4.9.9.9h16.2c.4 0 .9-.5.9-.9V3.9c0-.5-.5-.9-.9-.9zM11 7h6v2h-6V7zm0 4h6v2h-6v-2zm0 4h6v2h-6zM7 7h2v2H7zm0 4h2v2H7zm0 4h2v2H7z\"/>";
    private const string NutritionPlanIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M11 9H9V2H7v7H5V2H3v7c0 2.12 1.66 3.84 3.75 3.97V22h2.5v-9.03C11.34 12.84 13 11.12 13 9V2h-2v7zm5-3v8h2.5v8H21V2c-2.76 0-5 2.24-5 4z\"/>";

    [Parameter] public Guid UserId { get; set; }
    [Inject] private IStringLocalizer<Common> CL { get; set; } = null!;
    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Pages.Gym.TrainerDetail> L { get; set; } = null!;
    [Inject] private NavigationManager Nav { get; set; } = null!;
    [Inject] private ICyvidexApiClient Api { get; set; } = null!;


    /// <summary>
    /// Starts true so the first render, which Blazor performs once OnInitializedAsync yields at its
    /// await, draws the skeleton rather than the not-accessible empty state.
    /// </summary>
    private bool _loading = true;
    /// <summary>
    /// Stays null both before loading finishes and when the API returns null, so _loading is what
    /// separates those two cases.
    /// </summary>
    private TrainerAdminDetailDto? _detail;

    protected override async Task OnInitializedAsync()
    {
        // The fetch runs once per component instance; setting _loading only after the await means
        // the loading branch covers the whole call, and the framework re-renders when this method
        // completes.
        _detail = await Api.GetAdminTrainerDetailAsync(UserId);
        _loading = false;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers in this builder and each nested fragment builder restart at 0 because
        // every RenderFragment writes its own frame range; they must stay fixed per source
        // position so the diff can match frames between renders.
        builder.OpenComponent<GymGuard>(0);
        // The guarded content is passed as a method-group fragment, so it is re-evaluated on every
        // render and always reads the current _loading and _detail values.
        builder.AddAttribute(1, "ChildContent", (RenderFragment)RenderGuardedContent);
        builder.CloseComponent();
    }

    private void RenderGuardedContent(RenderTreeBuilder builder)
    {
        // The three branches use disjoint sequence ranges (0–10, 11–13, 14–17), so when the state
        // flips from loading to loaded the diff replaces the frames instead of trying to match
        // unrelated components.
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

        // Reached only after loading ends; a null result from GetAdminTrainerDetailAsync is the
        // only trigger for the not-accessible message.
        if (_detail is null)
        {
            builder.OpenComponent<EmptyState>(11);
            builder.AddComponentParameter(12, "Icon", TrainerUnavailableIcon);
            builder.AddComponentParameter(13, "Message", L["TrainerNotAccessible"].Value);
            builder.CloseComponent();
            return;
        }

        // Copying the field into a local gives the lambdas below a reference the compiler knows is
        // non-null, and keeps every fragment on the same instance.
        var detail = _detail;
        builder.OpenComponent<PageShell>(14);
        builder.AddComponentParameter(15, "Title", detail.User.DisplayName);
        builder.AddAttribute(16, "Breadcrumbs", (RenderFragment)(crumbs => RenderBreadcrumbs(crumbs, detail)));
        builder.AddAttribute(17, "ChildContent", (RenderFragment)(body =>
        {
            RenderHeader(body, detail);
            RenderTabs(body, detail);
        }));
        builder.CloseComponent();
    }

    private void RenderBreadcrumbs(RenderTreeBuilder builder, TrainerAdminDetailDto detail)
    {
        // Three crumbs, the last one being the trainer's own name with a null link;
        // PageBreadcrumbs receives them as an IReadOnlyList, which the array already implements.
        var items = new[]
        {
            new PageBreadcrumbs.Crumb(CL["GymArea"], "/gym"),
            new PageBreadcrumbs.Crumb(CL["Trainers"], "/gym/trainers"),
            new PageBreadcrumbs.Crumb(detail.User.DisplayName, null)
        };

        builder.OpenComponent<PageBreadcrumbs>(0);
        builder.AddComponentParameter(1, "Items", (IReadOnlyList<PageBreadcrumbs.Crumb>)items);
        builder.CloseComponent();
    }

    private void RenderHeader(RenderTreeBuilder builder, TrainerAdminDetailDto detail)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "Class", "x-elevated pa-5 mb-6 d-flex align-center gap-4 flex-wrap");
        builder.AddComponentParameter(2, "Elevation", 2);
        builder.AddComponentParameter(3, "Style", "border-radius: 16px;");
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(paper =>
        {
            // name[0] is read only when the display name is non-empty, so an empty name renders
            // "?" instead of throwing; for example "Maria" yields 'M'.
            var name = detail.User.DisplayName;

            paper.OpenComponent<MudAvatar>(0);
            paper.AddComponentParameter(1, "Size", Size.Large);
            paper.AddComponentParameter(2, "Color", Color.Primary);
            paper.AddComponentParameter(3, "Style", "width: 64px; height: 64px; font-size: 1.5rem;");
            paper.AddAttribute(4, "ChildContent", (RenderFragment)(avatar =>
                avatar.AddContent(0, name.Length > 0 ? name[0] : '?')));
            paper.CloseComponent();

            paper.OpenElement(5, "div");
            paper.AddAttribute(6, "class", "flex-grow-1");

            paper.OpenComponent<MudText>(7);
            paper.AddComponentParameter(8, "Typo", Typo.body2);
            paper.AddComponentParameter(9, "Class", "mud-text-secondary");
            paper.AddAttribute(10, "ChildContent", (RenderFragment)(text =>
                text.AddContent(0, detail.User.Email ?? "—")));
            paper.CloseComponent();

            // The wrapping flex div is emitted only when at least one gym is shared, so an empty
            // list leaves no empty row with top margin.
            if (detail.SharedGyms.Count > 0)
            {
                paper.OpenElement(11, "div");
                paper.AddAttribute(12, "class", "d-flex flex-wrap gap-1 mt-2");
                foreach (var gym in detail.SharedGyms)
                {
                    // Every chip in the loop reuses sequence 13, as Blazor expects for repeated
                    // content; the diff matches these chips by position.
                    paper.OpenComponent<MudChip<string>>(13);
                    paper.AddComponentParameter(14, "Size", (Size?)Size.Small);
                    paper.AddComponentParameter(15, "Icon", GymIcon);
                    paper.AddComponentParameter(16, "Variant", (Variant?)Variant.Outlined);
                    paper.AddComponentParameter(17, "Color", (Color?)Color.Default);
                    paper.AddAttribute(18, "ChildContent", (RenderFragment)(chip => chip.AddContent(0, gym.Name)));
                    paper.CloseComponent();
                }
                paper.CloseElement();
            }

            // Closes the flex-grow div opened for the email and gym chips, so the role chip after
            // it sits at the right end of the paper's flex row.
            paper.CloseElement();

            paper.OpenComponent<MudChip<string>>(19);
            paper.AddComponentParameter(20, "Color", (Color?)Color.Primary);
            paper.AddComponentParameter(21, "Variant", (Variant?)Variant.Filled);
            paper.AddComponentParameter(22, "Size", (Size?)Size.Small);
            paper.AddAttribute(23, "ChildContent", (RenderFragment)(chip => chip.AddContent(0, (string)CL["Trainers"])));
            paper.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderTabs(RenderTreeBuilder builder, TrainerAdminDetailDto detail)
    {
        builder.OpenComponent<MudTabs>(0);
        builder.AddComponentParameter(1, "Elevation", 0);
        builder.AddComponentParameter(2, "Rounded", true);
        builder.AddComponentParameter(3, "ApplyEffectsToContainer", true);
        builder.AddComponentParameter(4, "TabPanelsClass", "pt-4");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(tabs =>
        {
            tabs.OpenComponent<MudTabPanel>(0);
            tabs.AddComponentParameter(1, "Text", CL["Overview"].Value);
            // The badge is the combined count of owned plans; for example 3 training plans and 2
            // nutrition plans give 5. The sum is boxed to object because BadgeData is passed as an
            // object.
            tabs.AddComponentParameter(2, "BadgeData", (object)(detail.OwnedTrainingPlans.Count + detail.OwnedNutritionPlans.Count));
            tabs.AddComponentParameter(3, "BadgeColor", Color.Primary);
            // Each tab's body is a lambda that closes over detail, so all three panels show the
            // same fetched data without another API call.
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
            // Both tiles take their counts from the same lists as the overview badge, so the two
            // tiles always add up to the badge number.
            RenderKpiItem(grid, TrainingPlanIcon, CL["TrainingPlans"].Value, detail.OwnedTrainingPlans.Count);
            RenderKpiItem(grid, NutritionPlanIcon, CL["NutritionPlans"].Value, detail.OwnedNutritionPlans.Count);
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Static and given already localized text, so it uses no component state; each call adds one
    /// MudItem that spans the full width at xs (12) and half the width from sm (6).
    /// </summary>
    private static void RenderKpiItem(RenderTreeBuilder builder, string icon, string title, int count)
    {
        builder.OpenComponent<MudItem>(0);
        builder.AddComponentParameter(1, "xs", 12);
        builder.AddComponentParameter(2, "sm", 6);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<KpiTile>(0);
            item.AddComponentParameter(1, "Icon", icon);
            item.AddComponentParameter(2, "Title", title);
            // KpiTile receives its value as a string, so the count is converted here; for example
            // 0 becomes "0".
            item.AddComponentParameter(3, "Value", count.ToString());
            item.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderTrainingPlans(RenderTreeBuilder builder, TrainerAdminDetailDto detail)
    {
        // An empty list shows an EmptyState and returns early; the list branch starts at sequence
        // 3 so its frames never share numbers with the empty-state frames.
        if (detail.OwnedTrainingPlans.Count == 0)
        {
            builder.OpenComponent<EmptyState>(0);
            builder.AddComponentParameter(1, "Icon", TrainingPlanIcon);
            builder.AddComponentParameter(2, "Message", L["NoTrainingPlans"].Value);
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudList<TrainingPlanDto>>(3);
        builder.AddComponentParameter(4, "Dense", true);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(list =>
        {
            foreach (var plan in detail.OwnedTrainingPlans)
            {
                list.OpenComponent<MudListItem<TrainingPlanDto>>(0);
                list.AddComponentParameter(1, "Value", plan);
                // Creating the callback with this as the receiver ties it to this component;
                // because the foreach variable is new on each iteration, every row navigates to
                // its own plan's detail route.
                list.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this,
                    () => Nav.NavigateTo(AppRoutes.TrainingPlans.Detail(plan.Id))));
                list.AddAttribute(3, "ChildContent", (RenderFragment)(row =>
                    RenderPlanRow(row, TrainingPlanIcon, plan.Name, plan.Description, plan.Visibility)));
                list.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    private void RenderNutritionPlans(RenderTreeBuilder builder, TrainerAdminDetailDto detail)
    {
        // Same early return as the training tab, with nutrition text and icon, and the same
        // sequence split so both tabs diff the same way.
        if (detail.OwnedNutritionPlans.Count == 0)
        {
            builder.OpenComponent<EmptyState>(0);
            builder.AddComponentParameter(1, "Icon", NutritionPlanIcon);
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
                // Navigates through the nutrition route helper; apart from that, each row works
                // the same way as in the training list.
                list.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this,
                    () => Nav.NavigateTo(AppRoutes.NutritionPlans.Detail(plan.Id))));
                list.AddAttribute(3, "ChildContent", (RenderFragment)(row =>
                    RenderPlanRow(row, NutritionPlanIcon, plan.Name, plan.Description, plan.Visibility)));
                list.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Visibility is taken as object so it can accept both plan types' values; AddContent then
    /// renders it as text through its string form.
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

        // A caption line is added only when the description has visible text, so a null, empty or
        // whitespace description leaves the row with just its name.
        if (!string.IsNullOrWhiteSpace(description))
        {
            builder.OpenComponent<MudText>(12);
            builder.AddComponentParameter(13, "Typo", Typo.caption);
            builder.AddComponentParameter(14, "Class", "mud-text-secondary");
            builder.AddAttribute(15, "ChildContent", (RenderFragment)(text => text.AddContent(0, description)));
            builder.CloseComponent();
        }

        // Closes the text column before the visibility chip, so the chip follows the flex-grow
        // text column in the row and is pushed to the right edge.
        builder.CloseElement();

        builder.OpenComponent<MudChip<string>>(16);
        builder.AddComponentParameter(17, "Size", (Size?)Size.Small);
        builder.AddComponentParameter(18, "Variant", (Variant?)Variant.Outlined);
        builder.AddAttribute(19, "ChildContent", (RenderFragment)(chip => chip.AddContent(0, visibility)));
        builder.CloseComponent();

        builder.CloseElement();
    }
}
