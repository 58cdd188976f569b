/*
 * Renders the detail page for one nutrition plan, chosen by the route's guid from the full list
 * the API client returns. OnInitializedAsync fetches that list once and sets _plan and _loading.
 * BuildRenderTree reads both fields to pick one of three views: a progress bar while loading, an
 * error empty state when no plan was found, or the plan itself. The plan view sums calories and
 * macros over all meals into four stat tiles built by StatItem. It then lists the meals sorted by
 * Order through MealItem, which uses MacroChip for each macro figure.
 */
namespace Cyvidex.App.Shared.Pages.WorkoutDetails;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Navigation;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;
using NutritionPlanDetailTexts = Cyvidex.App.Shared.Resources.Pages.WorkoutDetails.NutritionPlanDetail;

/// <summary>
/// The guid constraint means only URLs whose last segment parses as a Guid reach this page, and
/// that value is bound to Id.
/// </summary>
[Route("/nutrition-plans/{Id:guid}")]
public class NutritionPlanDetail : ComponentBase
{
    /// <summary>
    /// CL supplies shared texts such as the app title, units and navigation labels, while L
    /// supplies only the page's own stat labels.
    /// </summary>
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<NutritionPlanDetailTexts> L { get; set; } = default!;
    /// <summary>
    /// The only call made on Api is GetNutritionPlansAsync.
    /// </summary>
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    [Parameter] public Guid Id { get; set; }

    /// <summary>
    /// Null both when no plan has a matching Id and when the fetch threw, so the view cannot tell
    /// the two apart and shows the ErrorOccurred message for either.
    /// </summary>
    private NutritionPlanDto? _plan;
    /// <summary>
    /// Starts true so that the render Blazor makes while the fetch is still pending shows the
    /// progress bar rather than the not-found state.
    /// </summary>
    private bool _loading = true;

    protected override async Task OnInitializedAsync()
    {
        try
        {
            // The whole list is fetched and filtered here, and FirstOrDefault takes the first
            // match, so with duplicate ids the earliest plan wins and with no match _plan becomes
            // null.
            IReadOnlyList<NutritionPlanDto> all = await Api.GetNutritionPlansAsync().ConfigureAwait(false);
            _plan = all.FirstOrDefault(p => p.Id == Id);
        }
        catch
        {
            // keep ui resilient
        }
        finally
        {
            // Clearing the flag in finally means a failed fetch still leaves the loading state,
            // and the render ComponentBase makes after this method completes shows either the plan
            // or the empty state.
            _loading = false;
        }
    }

    /// <summary>
    /// The render tree is built by hand with constant sequence numbers, which Blazor's diffing
    /// relies on staying the same for the same position across renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The page title is emitted before the early returns, so all three views set it.
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(2, CL["AppTitle"].Value);
            title.AddMarkupContent(3, " — ");
            title.AddContent(4, CL["NutritionPlans"].Value);
        }));
        builder.CloseComponent();

        if (_loading)
        {
            builder.OpenComponent<MudProgressLinear>(5);
            builder.AddComponentParameter(6, "Indeterminate", true);
            builder.AddComponentParameter(7, "Color", Color.Primary);
            builder.AddComponentParameter(8, "Class", "mb-4");
            builder.CloseComponent();
            // Returning here skips both the empty state and the plan view while loading.
            return;
        }

        if (_plan is null)
        {
            builder.OpenComponent<EmptyState>(9);
            // The icon is passed to EmptyState as a raw SVG path markup string.
            builder.AddComponentParameter(10, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M11 15h2v2h-2zm0-8h2v6h-2zm.99-5C6.47 2 2 6.48 2 12s4.47 10 9.99 10C17.52 22 22 17.52 22 12S17.52 2 11.99 2zM12 20c-4.42 0-8-3.58-8-8s3.58-8 8-8 8 3.58 8 8-3.58 8-8 8z\"/>");
            builder.AddComponentParameter(11, "Message", CL["ErrorOccurred"].Value);
            // The call-to-action fragment gives the error state an outlined button back to the
            // plan list.
            builder.AddAttribute(12, "Cta", (RenderFragment)(cta =>
            {
                cta.OpenComponent<MudButton>(13);
                cta.AddComponentParameter(14, "Variant", Variant.Outlined);
                cta.AddComponentParameter(15, "Href", "/nutrition-plans");
                cta.AddAttribute(16, "ChildContent", (RenderFragment)(text => text.AddContent(17, CL["NutritionPlans"].Value)));
                cta.CloseComponent();
            }));
            builder.CloseComponent();
            return;
        }

        // A non-null local is captured by the nested lambdas below instead of the mutable field.
        NutritionPlanDto plan = _plan;
        // Sums run over int fields, and an empty Meals list gives zero for every total, so the
        // tiles still render. For example, meals of 400 and 650 kcal show as "1050" followed by a
        // space and the Kcal text.
        int totalCal = plan.Meals.Sum(m => m.Calories);
        int totalP = plan.Meals.Sum(m => m.Macros.ProteinG);
        int totalC = plan.Meals.Sum(m => m.Macros.CarbsG);
        int totalF = plan.Meals.Sum(m => m.Macros.FatG);
        // The grams unit is appended with no space, unlike kcal: protein of 30 and 45 shows as
        // "75" immediately followed by the Grams text.
        string grams = CL["Grams"].Value;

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
                paper.OpenComponent<MudGrid>(27);
                paper.AddComponentParameter(28, "Spacing", 2);
                paper.AddAttribute(29, "ChildContent", (RenderFragment)(grid =>
                {
                    // Each StatItem fragment builds with its own builder and its own sequence
                    // numbers from zero, so its inner numbers do not clash with this grid's.
                    grid.AddContent(30, StatItem(L["TotalCalories"].Value, $"{totalCal} {CL["Kcal"].Value}"));
                    grid.AddContent(49, StatItem(L["Protein"].Value, $"{totalP}{grams}"));
                    grid.AddContent(67, StatItem(L["Carbs"].Value, $"{totalC}{grams}"));
                    grid.AddContent(85, StatItem(L["Fat"].Value, $"{totalF}{grams}"));
                }));
                paper.CloseComponent();
            }));
            shell.CloseComponent();

            // With no meals, the zero-valued stat tiles above stay visible and the NoPlansYet
            // empty state replaces the meal heading and grid.
            if (plan.Meals.Count == 0)
            {
                shell.OpenComponent<EmptyState>(102);
                shell.AddComponentParameter(103, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M11 9H9V2H7v7H5V2H3v7c0 2.12 1.66 3.84 3.75 3.97V22h2.5v-9.03C11.34 12.84 13 11.12 13 9V2h-2v7zm5-3v8h2.5v8H21V2c-2.76 0-5 2.24-5 4z\"/>");
                shell.AddComponentParameter(104, "Message", CL["NoPlansYet"].Value);
                shell.CloseComponent();
            }
            else
            {
                shell.OpenComponent<MudText>(105);
                shell.AddComponentParameter(106, "Typo", Typo.h6);
                shell.AddComponentParameter(107, "Class", "mb-3");
                shell.AddAttribute(108, "ChildContent", (RenderFragment)(text => text.AddContent(109, CL["Meals"].Value)));
                shell.CloseComponent();

                shell.OpenComponent<MudGrid>(111);
                shell.AddComponentParameter(112, "Spacing", 3);
                shell.AddAttribute(113, "ChildContent", (RenderFragment)(grid =>
                {
                    // Meals are sorted ascending by Order, and because OrderBy is stable, meals
                    // with equal Order keep their list order. Each one is added at the same
                    // sequence number, as is usual for items emitted in a loop.
                    foreach (NutritionPlanMealDto meal in plan.Meals.OrderBy(m => m.Order))
                    {
                        grid.AddContent(114, MealItem(meal));
                    }
                }));
                shell.CloseComponent();
            }

            // The back link is rendered in the plan view whether or not the plan has meals.
            shell.OpenElement(180, "div");
            shell.AddAttribute(181, "class", "mt-5");
            shell.OpenComponent<PageBackLink>(182);
            shell.AddComponentParameter(183, "Href", "/nutrition-plans");
            shell.AddComponentParameter(184, "Label", CL["NutritionPlans"].Value);
            shell.CloseComponent();
            shell.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Static because it needs only its two strings. With xs 6 and sm 3, tiles sit two per row on
    /// the smallest screens and four per row from small up.
    /// </summary>
    private static RenderFragment StatItem(string label, string value) => builder =>
    {
        builder.OpenComponent<MudItem>(0);
        builder.AddComponentParameter(1, "xs", 6);
        builder.AddComponentParameter(2, "sm", 3);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenElement(4, "div");
            item.OpenComponent<MudText>(5);
            item.AddComponentParameter(6, "Typo", Typo.button);
            item.AddComponentParameter(7, "Style", "color:inherit; opacity:0.72;");
            // The label is drawn dimmed above the larger, bold value.
            item.AddAttribute(8, "ChildContent", (RenderFragment)(text => text.AddContent(9, label)));
            item.CloseComponent();
            item.OpenComponent<MudText>(10);
            item.AddComponentParameter(11, "Typo", Typo.h5);
            item.AddComponentParameter(12, "Style", "color:inherit; font-weight:800;");
            item.AddAttribute(13, "ChildContent", (RenderFragment)(text => text.AddContent(14, value)));
            item.CloseComponent();
            item.CloseElement();
        }));
        builder.CloseComponent();
    };

    /// <summary>
    /// Static and used only by MealItem, it draws a small text-variant chip with no colour set.
    /// </summary>
    private static RenderFragment MacroChip(string text) => builder =>
    {
        builder.OpenComponent<MudChip<string>>(0);
        builder.AddComponentParameter(1, "Size", (Size?)Size.Small);
        builder.AddComponentParameter(2, "Variant", (Variant?)Variant.Text);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(chip => chip.AddContent(4, text)));
        builder.CloseComponent();
    };

    /// <summary>
    /// An instance method, unlike the other two helpers, because it reads CL for the unit texts.
    /// With xs 12 and sm 6, cards sit one per row on the smallest screens and two per row from
    /// small up.
    /// </summary>
    private RenderFragment MealItem(NutritionPlanMealDto meal) => builder =>
    {
        string grams = CL["Grams"].Value;

        builder.OpenComponent<MudItem>(0);
        builder.AddComponentParameter(1, "xs", 12);
        builder.AddComponentParameter(2, "sm", 6);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<MudCard>(4);
            item.AddComponentParameter(5, "Class", "x-elevated");
            item.AddComponentParameter(6, "Elevation", 0);
            item.AddComponentParameter(7, "Style", "border-radius: 16px;");
            item.AddAttribute(8, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<MudCardContent>(9);
                card.AddAttribute(10, "ChildContent", (RenderFragment)(content =>
                {
                    // The header row puts the numbered meal name on the left and the calorie chip
                    // on the right.
                    content.OpenElement(11, "div");
                    content.AddAttribute(12, "class", "d-flex align-center justify-space-between mb-2");

                    content.OpenElement(13, "div");
                    content.AddAttribute(14, "class", "d-flex align-center gap-2");
                    content.OpenComponent<MudAvatar>(15);
                    content.AddComponentParameter(16, "Size", Size.Small);
                    content.AddComponentParameter(17, "Color", Color.Secondary);
                    // The avatar shows the meal's Order value, the same key the list is sorted by.
                    content.AddAttribute(18, "ChildContent", (RenderFragment)(avatar => avatar.AddContent(19, meal.Order)));
                    content.CloseComponent();
                    content.OpenComponent<MudText>(20);
                    content.AddComponentParameter(21, "Typo", Typo.subtitle2);
                    content.AddComponentParameter(22, "Style", "font-weight:600;");
                    content.AddAttribute(23, "ChildContent", (RenderFragment)(text => text.AddContent(24, meal.Name)));
                    content.CloseComponent();
                    content.CloseElement();

                    content.OpenComponent<MudChip<string>>(25);
                    content.AddComponentParameter(26, "Size", (Size?)Size.Small);
                    content.AddComponentParameter(27, "Color", (Color?)Color.Warning);
                    content.AddComponentParameter(28, "Variant", (Variant?)Variant.Outlined);
                    // Calories use the same number, space and Kcal format as the total tile.
                    content.AddAttribute(29, "ChildContent", (RenderFragment)(chip => chip.AddContent(30, $"{meal.Calories} {CL["Kcal"].Value}")));
                    content.CloseComponent();
                    content.CloseElement();

                    content.OpenElement(31, "div");
                    content.AddAttribute(32, "class", "d-flex gap-2 flex-wrap");
                    // The P, C and F prefixes are fixed letters rather than localized texts, and
                    // only the unit comes from CL.
                    content.AddContent(33, MacroChip($"P {meal.Macros.ProteinG}{grams}"));
                    content.AddContent(34, MacroChip($"C {meal.Macros.CarbsG}{grams}"));
                    content.AddContent(35, MacroChip($"F {meal.Macros.FatG}{grams}"));
                    content.CloseElement();

                    // Notes appear only when they contain a non-whitespace character, so null,
                    // empty and blank notes add nothing to the card.
                    if (!string.IsNullOrWhiteSpace(meal.Notes))
                    {
                        content.OpenComponent<MudText>(36);
                        content.AddComponentParameter(37, "Typo", Typo.button);
                        content.AddComponentParameter(38, "Class", "mud-text-secondary mt-2");
                        content.AddAttribute(39, "ChildContent", (RenderFragment)(text => text.AddContent(40, meal.Notes)));
                        content.CloseComponent();
                    }
                }));
                card.CloseComponent();
            }));
            item.CloseComponent();
        }));
        builder.CloseComponent();
    };
}
