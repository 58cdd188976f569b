/*
 * Implements the Blazor page at /discover, which loads training plans and the exercise catalog
 * from the API and shows them as MudBlazor card grids built with hand-written render tree code.
 * OnInitializedAsync fills two lists and clears a loading flag that rendering reads.
 * BuildRenderTree wraps a page title and a PageShell whose content RenderShellContent draws,
 * handing each card to RenderPlanCard or RenderExerciseCard. Cards open a detail route on click or
 * on Enter/Space. At most four plans and six exercises appear, and an empty state shows only once
 * loading is done and no exercises exist.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Navigation;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages;

/// <summary>
/// Entdecken: Trainingspläne + Übungskatalog aus der API.
/// </summary>
[Route("/discover")]
public class Discover : ComponentBase
{
    /// <summary>
    /// SVG markup passed as the Icon parameter of EmptyState when no exercises are shown.
    /// </summary>
    private const string ExploreIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 10.9c-.61 0-1.1.49-1.1 1.1s.49 1.1 1.1 1.1c.61 0 1.1-.49 1.1-1.1s-.49-1.1-1.1-1.1zM12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm2.19 12.19L6 18l3.81-8.19L18 6l-3.81 8.19z\"/>";

    [Inject] private NavigationManager Nav { get; set; } = default!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Pages.Discover> L { get; set; } = default!;
    /// <summary>
    /// Source of both lists loaded in OnInitializedAsync.
    /// </summary>
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Both lists start empty, so a render before loading finishes, or after it fails, draws no
    /// grid instead of failing on null.
    /// </summary>
    private List<TrainingPlanDto> _featuredPlans = new();
    private List<ExerciseCatalogItemDto> _exercises = new();
    /// <summary>
    /// Starts true so the first render shows the progress bar.
    /// </summary>
    private bool _loading = true;

    protected override async Task OnInitializedAsync()
    {
        try
        {
            // Both requests start before either is awaited, so they can run at the same time.
            var plansTask = Api.GetTrainingPlansAsync();
            var exTask = Api.GetExerciseCatalogAsync();
            // If either task faults, this await throws before any assignment below, so both lists
            // stay empty even when the other request succeeded.
            await Task.WhenAll(plansTask, exTask).ConfigureAwait(false);
            // The tasks are already complete here, so awaiting them only unwraps the results,
            // which are copied into lists.
            _featuredPlans = (await plansTask).ToList();
            _exercises = (await exTask).ToList();
        }
        catch
        {
            // Offline — leer anzeigen
        }
        finally
        {
            // Runs on success and on failure, so the spinner always goes away once initialization
            // ends.
            _loading = false;
        }
    }

    /// <summary>
    /// Sequence numbers are fixed per source position and unique across all render methods of this
    /// class (0–90), which lets the diff match frames between renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        // The browser title is built as the localized app title, a dash, then the localized page
        // name.
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(2, (string)CL["AppTitle"]);
            title.AddMarkupContent(3, " — ");
            title.AddContent(4, (string)CL["Discover"]);
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(5, "\r\n\r\n");

        builder.OpenComponent<PageShell>(6);
        builder.AddComponentParameter(7, "Title", (string)CL["Discover"]);
        // The method group becomes the PageShell's child content and is re-run each time the shell
        // renders.
        builder.AddAttribute(8, "ChildContent", (RenderFragment)RenderShellContent);
        builder.CloseComponent();
    }

    private void RenderShellContent(RenderTreeBuilder shell)
    {
        // The progress bar sits above the headings, which still render during loading.
        if (_loading)
        {
            shell.OpenComponent<MudProgressLinear>(9);
            shell.AddComponentParameter(10, "Indeterminate", true);
            shell.AddComponentParameter(11, "Color", Color.Primary);
            shell.AddComponentParameter(12, "Class", "mb-4");
            shell.CloseComponent();
        }

        shell.OpenComponent<MudText>(13);
        shell.AddComponentParameter(14, "Typo", Typo.h6);
        shell.AddComponentParameter(15, "Class", "mb-3");
        shell.AddAttribute(16, "ChildContent", (RenderFragment)(heading =>
            heading.AddContent(17, (string)CL["TrainingPlans"])));
        shell.CloseComponent();

        // Without plans only the heading is drawn, with no grid and no message.
        if (_featuredPlans.Count > 0)
        {
            shell.OpenComponent<MudGrid>(18);
            shell.AddComponentParameter(19, "Spacing", 3);
            shell.AddComponentParameter(20, "Class", "mb-5");
            shell.AddAttribute(21, "ChildContent", (RenderFragment)(grid =>
            {
                // Caps the list at four cards; xs 12 / sm 6 gives one card per row on narrow
                // screens and two from sm upward, so four plans form two rows.
                foreach (var plan in _featuredPlans.Take(4))
                {
                    grid.OpenComponent<MudItem>(22);
                    grid.AddComponentParameter(23, "xs", 12);
                    grid.AddComponentParameter(24, "sm", 6);
                    // foreach gives each iteration its own plan variable, so each card's lambda
                    // keeps its own plan.
                    grid.AddAttribute(25, "ChildContent", (RenderFragment)(item => RenderPlanCard(item, plan)));
                    grid.CloseComponent();
                }
            }));
            shell.CloseComponent();
        }

        shell.OpenComponent<MudText>(51);
        shell.AddComponentParameter(52, "Typo", Typo.h6);
        shell.AddComponentParameter(53, "Class", "mb-3");
        shell.AddAttribute(54, "ChildContent", (RenderFragment)(heading =>
            heading.AddContent(55, (string)CL["ExerciseCatalog"])));
        shell.CloseComponent();

        if (_exercises.Count > 0)
        {
            shell.OpenComponent<MudGrid>(56);
            shell.AddComponentParameter(57, "Spacing", 3);
            shell.AddAttribute(58, "ChildContent", (RenderFragment)(grid =>
            {
                // At most six exercises; with md 4 three fit per row on medium screens, so six
                // fill two rows.
                foreach (var ex in _exercises.Take(6))
                {
                    grid.OpenComponent<MudItem>(59);
                    grid.AddComponentParameter(60, "xs", 12);
                    grid.AddComponentParameter(61, "sm", 6);
                    grid.AddComponentParameter(62, "md", 4);
                    grid.AddAttribute(63, "ChildContent", (RenderFragment)(item => RenderExerciseCard(item, ex)));
                    grid.CloseComponent();
                }
            }));
            shell.CloseComponent();
            // Once exercise cards are drawn, the empty state below is skipped.
            return;
        }

        // Shown only after loading and only when no exercises exist, even if plan cards were drawn
        // above.
        if (!_loading)
        {
            shell.OpenComponent<EmptyState>(88);
            shell.AddComponentParameter(89, "Icon", ExploreIcon);
            shell.AddComponentParameter(90, "Message", CL["ComingSoon"].Value);
            shell.CloseComponent();
        }
    }

    /// <summary>
    /// Draws one plan card that acts as a button: role and tabindex make it focusable, and click or
    /// an activation key opens the plan's detail route.
    /// </summary>
    private void RenderPlanCard(RenderTreeBuilder item, TrainingPlanDto plan)
    {
        item.OpenComponent<MudCard>(26);
        item.AddComponentParameter(27, "Class", "x-elevated x-lift");
        item.AddComponentParameter(28, "Elevation", 0);
        item.AddComponentParameter(29, "Style", "border-radius: 20px; cursor: pointer;");
        item.AddComponentParameter(30, "role", "button");
        item.AddComponentParameter(31, "tabindex", "0");
        // Creating the callback with this as receiver makes Blazor re-render this component after
        // the handler runs.
        item.AddComponentParameter(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
            () => Nav.NavigateTo(AppRoutes.TrainingPlans.Detail(plan.Id))));
        // The key handler repeats the click navigation, but only for Enter or Space; other keys do
        // nothing.
        item.AddComponentParameter(33, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, (KeyboardEventArgs e) =>
        {
            if (IsActivationKey(e))
            {
                Nav.NavigateTo(AppRoutes.TrainingPlans.Detail(plan.Id));
            }
        }));
        item.AddAttribute(34, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<MudCardContent>(35);
            card.AddAttribute(36, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudText>(37);
                content.AddComponentParameter(38, "Typo", Typo.subtitle1);
                content.AddComponentParameter(39, "Style", "font-weight:600;");
                content.AddAttribute(40, "ChildContent", (RenderFragment)(name => name.AddContent(41, plan.Name)));
                content.CloseComponent();
                content.AddMarkupContent(42, "\r\n                                ");

                content.OpenComponent<MudChip<string>>(43);
                content.AddComponentParameter(44, "Size", (Size?)Size.Small);
                content.AddComponentParameter(45, "Color", (Color?)Color.Primary);
                content.AddComponentParameter(46, "Variant", (Variant?)Variant.Outlined);
                content.AddAttribute(47, "ChildContent", (RenderFragment)(chip =>
                {
                    // Chip text is the exercise count, a space and the localized word, e.g. a plan
                    // with 5 exercises shows "5 Exercises"; Count is read directly from
                    // plan.Exercises.
                    chip.AddContent(48, (object)plan.Exercises.Count);
                    chip.AddContent(49, " ");
                    chip.AddContent(50, (string)CL["Exercises"]);
                }));
                content.CloseComponent();
            }));
            card.CloseComponent();
        }));
        item.CloseComponent();
    }

    /// <summary>
    /// Same pattern as RenderPlanCard, but it targets the exercise detail route, uses a smaller
    /// radius and omits the x-lift class.
    /// </summary>
    private void RenderExerciseCard(RenderTreeBuilder item, ExerciseCatalogItemDto ex)
    {
        item.OpenComponent<MudCard>(64);
        item.AddComponentParameter(65, "Class", "x-elevated");
        item.AddComponentParameter(66, "Elevation", 0);
        item.AddComponentParameter(67, "Style", "border-radius: 16px; cursor:pointer;");
        item.AddComponentParameter(68, "role", "button");
        item.AddComponentParameter(69, "tabindex", "0");
        item.AddComponentParameter(70, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
            () => Nav.NavigateTo(AppRoutes.Exercises.Detail(ex.Id))));
        item.AddComponentParameter(71, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, (KeyboardEventArgs e) =>
        {
            if (IsActivationKey(e))
            {
                Nav.NavigateTo(AppRoutes.Exercises.Detail(ex.Id));
            }
        }));
        item.AddAttribute(72, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<MudCardContent>(73);
            card.AddAttribute(74, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudText>(75);
                content.AddComponentParameter(76, "Typo", Typo.body2);
                content.AddComponentParameter(77, "Style", "font-weight:600;");
                content.AddAttribute(78, "ChildContent", (RenderFragment)(name => name.AddContent(79, ex.Name)));
                content.CloseComponent();
                content.AddMarkupContent(80, "\r\n                                ");

                content.OpenComponent<MudText>(81);
                content.AddComponentParameter(82, "Typo", Typo.button);
                content.AddComponentParameter(83, "Class", "mud-text-secondary");
                content.AddAttribute(84, "ChildContent", (RenderFragment)(meta =>
                {
                    // Renders as "category · primary muscle", each value added as an object and
                    // shown in its string form.
                    meta.AddContent(85, (object)ex.Category);
                    meta.AddMarkupContent(86, " · ");
                    meta.AddContent(87, (object)ex.PrimaryMuscle);
                }));
                content.CloseComponent();
            }));
            card.CloseComponent();
        }));
        item.CloseComponent();
    }

    /// <summary>
    /// Enter and the space character are the key values checked, so keyboard users can activate a
    /// card the same way a click does.
    /// </summary>
    private static bool IsActivationKey(KeyboardEventArgs e) => e.Key == "Enter" || e.Key == " ";
}
