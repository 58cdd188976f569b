/*
 * A routed Blazor page that fetches nutrition plans from the API once, when it initializes, and
 * shows them as a responsive grid of clickable cards. The render tree is built by hand.
 * BuildRenderTree sets the browser title and wraps the body in PageShell. RenderBody chooses
 * between the loading bar, the empty state and the grid, and RenderGrid emits either placeholder
 * skeletons or one card per plan. The methods share _plans and _loading, which OnInitializedAsync
 * sets. Clicking a card, or pressing Enter or Space on it, navigates to that plan's detail route.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Navigation;
using Cyvidex.App.Shared.Services;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Resources.Pages;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages;

[Route("/nutrition-plans")]
public class NutritionPlans : ComponentBase
{
    [Inject] private NavigationManager Nav { get; set; } = default!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<Resources.Pages.NutritionPlans> L { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Starts empty and is replaced only when the fetch succeeds, so a failed load leaves it empty
    /// and the page ends on the empty state.
    /// </summary>
    private List<NutritionPlanDto> _plans = [];
    /// <summary>
    /// Starts true so the first render, which runs before the awaited fetch finishes, shows the
    /// loading UI instead of the empty state.
    /// </summary>
    private bool _loading = true;

    protected override async Task OnInitializedAsync()
    {
        try
        {
            var list = await Api.GetNutritionPlansAsync().ConfigureAwait(false);
            // Materializes the result into a list so that Count and repeated enumeration on later
            // renders work on a fixed snapshot.
            _plans = list.ToList();
        }
        catch { }
        finally
        {
            // Runs on success and after a swallowed exception alike, so the page always leaves the
            // loading state once the fetch ends. Blazor re-renders after OnInitializedAsync
            // completes, which picks up the new flag.
            _loading = false;
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(0, CL["AppTitle"].Value);
            // The title reads as the app title, a dash, then the page name, each localized through
            // the common resources.
            title.AddContent(1, " — ");
            title.AddContent(2, CL["NutritionPlans"].Value);
        }));
        builder.CloseComponent();

        builder.OpenComponent<PageShell>(2);
        builder.AddComponentParameter(3, "Title", CL["NutritionPlans"].Value);
        // Passed as a method group, so each render of PageShell calls RenderBody and reads the
        // current _loading and _plans.
        builder.AddAttribute(4, "ChildContent", (RenderFragment)RenderBody);
        builder.CloseComponent();
    }

    private void RenderBody(RenderTreeBuilder builder)
    {
        // While loading, the bar is drawn and control falls through to the grid, where RenderGrid
        // draws skeleton cards, so both appear together.
        if (_loading)
        {
            builder.OpenComponent<MudProgressLinear>(0);
            builder.AddComponentParameter(1, "Indeterminate", true);
            builder.AddComponentParameter(2, "Color", Color.Primary);
            builder.AddComponentParameter(3, "Class", "mb-4");
            builder.CloseComponent();
        }

        // Requires loading to be finished, so an empty list during the fetch never flashes the
        // empty state.
        if (!_loading && _plans.Count == 0)
        {
            builder.OpenComponent<EmptyState>(4);
            builder.AddComponentParameter(5, "Icon", Icons.Material.Filled.Restaurant);
            builder.AddComponentParameter(6, "Message", CL["NoPlansYet"].Value);
            builder.CloseComponent();
            // Skips the grid entirely, so an empty list renders only the EmptyState component.
            return;
        }

        builder.OpenComponent<MudGrid>(7);
        builder.AddComponentParameter(8, "Spacing", 3);
        builder.AddAttribute(9, "ChildContent", (RenderFragment)RenderGrid);
        builder.CloseComponent();
    }

    private void RenderGrid(RenderTreeBuilder builder)
    {
        if (_loading)
        {
            // A fixed four placeholder cards stand in for the plans while they are loading,
            // whatever the real count turns out to be.
            for (var i = 0; i < 4; i++)
            {
                // Each iteration gets its own region because RenderSkeletonItem reuses sequence
                // numbers starting at 0. Without the region the repeated numbers would collide in
                // Blazor's diffing.
                builder.OpenRegion(0);
                RenderSkeletonItem(builder);
                builder.CloseRegion();
            }
            return;
        }

        foreach (var plan in _plans)
        {
            // Uses a different region number from the skeleton loop, so the two branches are
            // diffed as distinct content.
            builder.OpenRegion(1);
            RenderPlanItem(builder, plan);
            builder.CloseRegion();
        }
    }

    private static void RenderSkeletonItem(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudItem>(0);
        // On a 12-column grid these values give one card per row on extra-small screens, two on
        // small and three on medium and up.
        builder.AddComponentParameter(1, "xs", 12);
        builder.AddComponentParameter(2, "sm", 6);
        builder.AddComponentParameter(3, "md", 4);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<MudCard>(0);
            item.AddComponentParameter(1, "Class", "x-elevated");
            item.AddComponentParameter(2, "Elevation", 0);
            item.AddComponentParameter(3, "Style", "border-radius: 20px;");
            item.AddAttribute(4, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<MudCardContent>(0);
                card.AddAttribute(1, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenComponent<MudSkeleton>(0);
                    content.AddComponentParameter(1, "Height", "22px");
                    content.AddComponentParameter(2, "Class", "mb-2");
                    content.CloseComponent();

                    content.OpenComponent<MudSkeleton>(3);
                    content.AddComponentParameter(4, "Height", "16px");
                    content.AddComponentParameter(5, "Width", "70%");
                    content.AddComponentParameter(6, "Class", "mb-3");
                    content.CloseComponent();

                    content.OpenComponent<MudSkeleton>(7);
                    content.AddComponentParameter(8, "Height", "24px");
                    content.AddComponentParameter(9, "Width", "80%");
                    content.CloseComponent();
                }));
                card.CloseComponent();
            }));
            item.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderPlanItem(RenderTreeBuilder builder, NutritionPlanDto plan)
    {
        // Totals are computed once per card before the tree is built and are passed down as ints.
        // For example, meals of 450 and 700 kcal give a 1150 kcal chip. A plan with no meals gets
        // 0 for every total.
        var totalCal = plan.Meals.Sum(m => m.Calories);
        var totalP = plan.Meals.Sum(m => m.Macros.ProteinG);
        var totalC = plan.Meals.Sum(m => m.Macros.CarbsG);
        var totalF = plan.Meals.Sum(m => m.Macros.FatG);

        builder.OpenComponent<MudItem>(0);
        builder.AddComponentParameter(1, "xs", 12);
        builder.AddComponentParameter(2, "sm", 6);
        builder.AddComponentParameter(3, "md", 4);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<MudCard>(0);
            item.AddComponentParameter(1, "Class", "x-elevated x-lift h-100");
            item.AddComponentParameter(2, "Elevation", 0);
            item.AddComponentParameter(3, "Style", "border-radius: 20px; cursor: pointer;");
            // The role and tabindex make the card focusable and announced as a button. The
            // onkeydown handler below provides the keyboard activation that a native button would
            // have.
            item.AddComponentParameter(4, "role", "button");
            item.AddComponentParameter(5, "tabindex", "0");
            // Each lambda captures this card's plan, so a click opens the right plan even though
            // all cards share the same handlers.
            item.AddComponentParameter(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenPlan(plan)));
            item.AddComponentParameter(7, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, e => OnPlanKeyDown(e, plan)));
            item.AddAttribute(8, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<MudCardContent>(0);
                card.AddAttribute(1, "ChildContent", (RenderFragment)(content =>
                    RenderPlanContent(content, plan, totalCal, totalP, totalC, totalF)));
                card.CloseComponent();

                card.OpenComponent<MudCardActions>(2);
                // The button sets no click handler of its own here. Navigation comes from the
                // card's onclick and onkeydown.
                card.AddAttribute(3, "ChildContent", (RenderFragment)RenderViewAllButton);
                card.CloseComponent();
            }));
            item.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderPlanContent(RenderTreeBuilder builder, NutritionPlanDto plan, int totalCal, int totalP, int totalC, int totalF)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex align-center gap-2 mb-1");
        builder.OpenComponent<MudIcon>(2);
        builder.AddComponentParameter(3, "Icon", Icons.Material.Filled.Restaurant);
        builder.AddComponentParameter(4, "Color", Color.Secondary);
        builder.AddComponentParameter(5, "Size", Size.Small);
        builder.CloseComponent();
        builder.OpenComponent<MudText>(6);
        builder.AddComponentParameter(7, "Typo", Typo.subtitle1);
        builder.AddComponentParameter(8, "Style", "font-weight: 600;");
        builder.AddAttribute(9, "ChildContent", (RenderFragment)(text => text.AddContent(0, plan.Name)));
        builder.CloseComponent();
        builder.CloseElement();

        // The description line is omitted when it is null, empty or only whitespace, so cards
        // without one get no blank gap.
        if (!string.IsNullOrWhiteSpace(plan.Description))
        {
            builder.OpenComponent<MudText>(10);
            builder.AddComponentParameter(11, "Typo", Typo.body2);
            builder.AddComponentParameter(12, "Class", "mud-text-secondary mt-1 mb-3");
            builder.AddAttribute(13, "ChildContent", (RenderFragment)(text => text.AddContent(0, plan.Description)));
            builder.CloseComponent();
        }

        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "d-flex gap-1 flex-wrap mt-2");
        // Each chip sits in its own region because RenderMacroChip always emits sequence numbers 0
        // to 4, which would otherwise repeat inside this builder.
        builder.OpenRegion(16);
        RenderMacroChip(builder, Color.Warning, $"{totalCal} {CL["Kcal"].Value}");
        builder.CloseRegion();
        builder.OpenRegion(17);
        // The macro chips put the localized grams unit directly after the number with no space,
        // unlike the kcal chip. For example, totalP 120 gives "P 120" followed by the unit.
        RenderMacroChip(builder, Color.Primary, $"P {totalP}{CL["Grams"].Value}");
        builder.CloseRegion();
        builder.OpenRegion(18);
        RenderMacroChip(builder, Color.Info, $"C {totalC}{CL["Grams"].Value}");
        builder.CloseRegion();
        builder.OpenRegion(19);
        RenderMacroChip(builder, Color.Tertiary, $"F {totalF}{CL["Grams"].Value}");
        builder.CloseRegion();
        builder.CloseElement();

        builder.OpenComponent<MudText>(20);
        builder.AddComponentParameter(21, "Typo", Typo.button);
        builder.AddComponentParameter(22, "Class", "mud-text-secondary mt-2");
        builder.AddAttribute(23, "ChildContent", (RenderFragment)(text =>
            text.AddContent(0, $"{plan.Meals.Count} {CL["Meals"].Value}")));
        builder.CloseComponent();
    }

    private static void RenderMacroChip(RenderTreeBuilder builder, Color color, string text)
    {
        builder.OpenComponent<MudChip<string>>(0);
        builder.AddComponentParameter(1, "Size", (Size?)Size.Small);
        builder.AddComponentParameter(2, "Color", (Color?)color);
        builder.AddComponentParameter(3, "Variant", (Variant?)Variant.Outlined);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(chip => chip.AddContent(0, text)));
        builder.CloseComponent();
    }

    private void RenderViewAllButton(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(0);
        builder.AddComponentParameter(1, "Variant", Variant.Text);
        builder.AddComponentParameter(2, "Color", Color.Primary);
        builder.AddComponentParameter(3, "EndIcon", Icons.Material.Filled.ArrowForward);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(button => button.AddContent(0, CL["ViewAll"].Value)));
        builder.CloseComponent();
    }

    private void OpenPlan(NutritionPlanDto plan)
    {
        // Builds the detail route from the plan's Id, so the detail page receives the plan only
        // through the URL.
        Nav.NavigateTo(AppRoutes.NutritionPlans.Detail(plan.Id));
    }

    private void OnPlanKeyDown(KeyboardEventArgs e, NutritionPlanDto plan)
    {
        // Enter and Space are the keys that activate a native button. Every other key is ignored,
        // so Tab and arrow keys keep working normally.
        if (e.Key == "Enter" || e.Key == " ")
        {
            OpenPlan(plan);
        }
    }
}
