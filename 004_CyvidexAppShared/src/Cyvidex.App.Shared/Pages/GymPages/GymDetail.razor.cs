/*
 * Shows the detail page for one gym, picked by the route Id. OnInitializedAsync fetches the gym
 * list, the current user, the gym leaderboard and all training and nutrition plans, keeps only
 * what matches Id, and stores the results in fields. Rendering is written directly against
 * RenderTreeBuilder: BuildRenderTree sets the browser title and a PageShell, and BuildShellContent
 * chooses a loading bar, an error state or the tabbed view. The Overview and Plans tabs read the
 * same fields through BuildOverview, StatCard and BuildPlans, so rendering never fetches anything,
 * while the Leaderboard tab hands Id to GymLeaderboardPanel.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Navigation;
using Cyvidex.App.Shared.Navigation;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;
using GymDetailResources = Cyvidex.App.Shared.Resources.Pages.GymPages.GymDetail;

namespace Cyvidex.App.Shared.Pages.GymPages;

[Route("/gyms/{Id:guid}")]
public class GymDetail : ComponentBase
{
    /// <summary>
    /// Inline SVG markup passed unchanged to Icon parameters below; PlansIcon is used twice, for
    /// the Plans tab and for the empty plan list, and each other constant is used once.
    /// </summary>
    private const string ErrorIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M11 15h2v2h-2zm0-8h2v6h-2zm.99-5C6.47 2 2 6.48 2 12s4.47 10 9.99 10C17.52 22 22 17.52 22 12S17.52 2 11.99 2zM12 20c-4.42 0-8-3.58-8-8s3.58-8 8-8 8 3.58 8 8-3.58 8-8 8z\"/>";
    private const string OverviewIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 13h8V3H3v10zm0 8h8v-6H3v6zm10 0h8V11h-8v10zm0-18v6h8V3h-8z\"/>";
    private const string LeaderboardIcon = "<rect fill=\"none\" height=\"24\" width=\"24\"/><g><path d=\"M7.5,21H2V9h5.5V21z M14.75,3h-5.5v18h5.5V3z M22,11h-5.5v10H22V11z\"/></g>";
    private const string PlansIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 3h-4.18C14.4 1.84 13.3 1 12 1c-1.3 0-2.4.84-2.82 2H5c-1.1 0-2 .9-2 2v14c0 1.1.9 2 2 2h14c1.1 0 2-.9 2-2V5c0-1.1-.9-2-2-2zm-7 0c.55 0 1 .45 1 1s-.45 1-1 1-1-.45-1-1 .45-1 1-1zm2 14H7v-2h7v2zm3-4H7v-2h10v2zm0-4H7V7h10v2z\"/>";
    private const string PlanItemIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 5v14H5V5h14m1.1-2H3.9c-.5 0-.9.4-.9.9v16.2c0 .4.4.9.9.9h16.2c.4 0 .9-.5.9-.9V3.9c0-.5-.5-.9-.9-.9zM11 7h6v2h-6V7zm0 4h6v2h-6v-2zm0 4h6v2h-6zM7 7h2v2H7zm0 4h2v2H7zm0 4h2v2H7z\"/>";
    private const string ChevronIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M10 6L8.59 7.41 13.17 12l-4.58 4.59L10 18l6-6z\"/>";

    /// <summary>
    /// Bound from the route; the guid constraint keeps non-guid paths from matching this page.
    /// </summary>
    [Parameter] public Guid Id { get; set; }

    [Inject] private NavigationManager Nav { get; set; } = default!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<GymDetailResources> L { get; set; } = default!;
    [Inject] private IMeProvider Me { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// These fields are written only in OnInitializedAsync and only read while rendering. _gym
    /// stays null when no gym has this Id or when the gyms call fails.
    /// </summary>
    private GymDto? _gym;
    private int _memberCount;
    private int _planCount;
    private int _nutritionCount;
    private List<TrainingPlanDto> _gymPlans = [];
    /// <summary>
    /// Starts true so the first render, which Blazor can run while OnInitializedAsync is still
    /// awaiting, shows the progress bar instead of the not-found state.
    /// </summary>
    private bool _loading = true;

    protected override async Task OnInitializedAsync()
    {
        // The calls run one after another, and any exception is swallowed. Fields assigned before
        // the failure keep their values and later ones keep their defaults: if
        // GetTrainingPlansAsync throws, the gym and member count still show but both plan counts
        // stay 0. The finally block ends loading in every case.
        try 
        {
            var gyms = await Api.GetGymsAsync().ConfigureAwait(false);
            // The match is done client-side over the full list; no match leaves _gym null, which
            // the shell renders as an error.
            _gym = gyms.FirstOrDefault(g => g.Id == Id);

            var me = await Me.GetMeAsync().ConfigureAwait(false);
            // Counts the current user's memberships in this gym, giving 0 when GetMeAsync returns
            // null.
            _memberCount = me?.Memberships.Count(m => m.OrganizationId == Id) ?? 0;

            var leaderboard = await Api.GetGymLeaderboardAsync(Id, 30, 100).ConfigureAwait(false);
            // A returned leaderboard replaces the membership-based value with its entry count. For
            // example, one membership and a 12-entry leaderboard give 12, while a null leaderboard
            // keeps 1.
            _memberCount = leaderboard?.Count ?? _memberCount;

            var allPlans = await Api.GetTrainingPlansAsync().ConfigureAwait(false);
            _gymPlans = allPlans.Where(p => p.ForOrganizationId == Id).ToList();
            // The count comes from the filtered list, so the Overview card and the Plans tab
            // always show the same number.
            _planCount = _gymPlans.Count;

            var allNutrition = await Api.GetNutritionPlansAsync().ConfigureAwait(false);
            // Only the count is kept; nutrition plans are not listed anywhere on this page.
            _nutritionCount = allNutrition.Count(p => p.ForOrganizationId == Id);
        }
        catch { }
        finally { _loading = false; }
    }

    /// <summary>
    /// Sequence numbers are fixed per source position, not per render, so Blazor's diff can match
    /// frames between renders. Nested fragments start again at 0 because each fragment has its own
    /// sequence space.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        // The title reads as the localized app title, an em dash, then the localized GymDetail
        // label.
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(2, CL["AppTitle"].Value);
            title.AddMarkupContent(3, " — ");
            title.AddContent(4, CL["GymDetail"].Value);
        }));
        builder.CloseComponent();

        builder.OpenComponent<PageShell>(5);
        // Until a gym is found, the shell falls back to the generic localized label and a null
        // subtitle.
        builder.AddComponentParameter(6, "Title", _gym?.Name ?? CL["GymDetail"].Value);
        builder.AddComponentParameter(7, "Subtitle", _gym?.Description);
        builder.AddAttribute(8, "ChildContent", (RenderFragment)BuildShellContent);
        builder.CloseComponent();
    }

    /// <summary>
    /// Three exclusive states, in order: still loading, gym not found (including after a failed
    /// load), or the full view. Checking _loading first keeps the error state from flashing before
    /// the data arrives.
    /// </summary>
    private void BuildShellContent(RenderTreeBuilder builder)
    {
        if (_loading)
        {
            builder.OpenComponent<MudProgressLinear>(0);
            builder.AddComponentParameter(1, "Indeterminate", true);
            builder.AddComponentParameter(2, "Color", Color.Primary);
            builder.AddComponentParameter(3, "Class", "mb-4");
            builder.CloseComponent();
            return;
        }

        if (_gym is null)
        {
            builder.OpenComponent<EmptyState>(4);
            builder.AddComponentParameter(5, "Icon", ErrorIcon);
            builder.AddComponentParameter(6, "Message", CL["ErrorOccurred"].Value);
            // The call-to-action is a button that links back to the gym list, so the user has a
            // way out of a missing gym.
            builder.AddAttribute(7, "Cta", (RenderFragment)(cta =>
            {
                cta.OpenComponent<MudButton>(0);
                cta.AddComponentParameter(1, "Variant", Variant.Outlined);
                cta.AddComponentParameter(2, "Href", "/gyms");
                cta.AddAttribute(3, "ChildContent", (RenderFragment)(text => text.AddContent(0, CL["Gyms"].Value)));
                cta.CloseComponent();
            }));
            builder.CloseComponent();
            return;
        }

        // Numbering here continues from 8 instead of restarting, so each branch's frames keep
        // distinct sequence numbers within this method.
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "d-flex justify-end mb-4");
        builder.OpenComponent<MudChip<string>>(10);
        builder.AddComponentParameter(11, "Size", (Size?)Size.Small);
        builder.AddComponentParameter(12, "Color", (Color?)Color.Primary);
        // _memberCount is passed as a format argument to the localized GymMemberCount string,
        // which places the number in the chip text.
        builder.AddAttribute(13, "ChildContent", (RenderFragment)(chip => chip.AddContent(0, L["GymMemberCount", _memberCount].Value)));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenComponent<MudTabs>(14);
        builder.AddComponentParameter(15, "Elevation", 0);
        builder.AddComponentParameter(16, "Rounded", true);
        builder.AddComponentParameter(17, "ApplyEffectsToContainer", true);
        builder.AddComponentParameter(18, "TabPanelsClass", "pt-4");
        // The three tab panels come from BuildTabs as the MudTabs child content.
        builder.AddAttribute(19, "ChildContent", (RenderFragment)BuildTabs);
        builder.CloseComponent();

        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "mt-5");
        builder.OpenComponent<PageBackLink>(22);
        builder.AddComponentParameter(23, "Href", "/gyms");
        builder.AddComponentParameter(24, "Label", CL["Gyms"].Value);
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void BuildTabs(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTabPanel>(0);
        builder.AddComponentParameter(1, "Text", CL["Overview"].Value);
        builder.AddComponentParameter(2, "Icon", OverviewIcon);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)BuildOverview);
        builder.CloseComponent();

        builder.OpenComponent<MudTabPanel>(4);
        builder.AddComponentParameter(5, "Text", CL["Leaderboard"].Value);
        builder.AddComponentParameter(6, "Icon", LeaderboardIcon);
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(panel =>
        {
            panel.OpenComponent<GymLeaderboardPanel>(0);
            // Only the route Id is passed; this panel receives none of the fields loaded above.
            panel.AddComponentParameter(1, "GymId", Id);
            panel.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudTabPanel>(8);
        builder.AddComponentParameter(9, "Text", CL["Plans"].Value);
        builder.AddComponentParameter(10, "Icon", PlansIcon);
        builder.AddAttribute(11, "ChildContent", (RenderFragment)BuildPlans);
        builder.CloseComponent();
    }

    private void BuildOverview(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "Class", "x-glass pa-5");
        builder.AddComponentParameter(2, "Elevation", 0);
        builder.AddComponentParameter(3, "Style", "border-radius: 20px;");
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenComponent<MudText>(0);
            paper.AddComponentParameter(1, "Typo", Typo.h6);
            paper.AddComponentParameter(2, "Class", "mb-3");
            paper.AddAttribute(3, "ChildContent", (RenderFragment)(text => text.AddContent(0, CL["Overview"].Value)));
            paper.CloseComponent();

            paper.OpenComponent<MudGrid>(4);
            paper.AddComponentParameter(5, "Spacing", 3);
            paper.AddAttribute(6, "ChildContent", (RenderFragment)(grid =>
            {
                // Three cards for members, training plans and nutrition plans, all read from
                // counts already loaded.
                grid.AddContent(0, StatCard(CL["Members"].Value, _memberCount));
                grid.AddContent(1, StatCard(CL["TrainingPlans"].Value, _planCount));
                grid.AddContent(2, StatCard(CL["NutritionPlans"].Value, _nutritionCount));
            }));
            paper.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Static, with label and value captured by the closure, so a card depends on nothing but its
    /// two arguments.
    /// </summary>
    private static RenderFragment StatCard(string label, int value) => builder =>
    {
        builder.OpenComponent<MudItem>(0);
        // In MudBlazor's 12-column grid, a card spans the full width on extra-small screens and a
        // third (4 of 12) from small up, so the three cards fill one row.
        builder.AddComponentParameter(1, "xs", 12);
        builder.AddComponentParameter(2, "sm", 4);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<MudCard>(0);
            item.AddComponentParameter(1, "Class", "x-elevated x-glass text-center");
            item.AddComponentParameter(2, "Elevation", 0);
            item.AddComponentParameter(3, "Style", "border-radius:16px;");
            item.AddAttribute(4, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<MudCardContent>(0);
                card.AddAttribute(1, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenComponent<MudText>(0);
                    content.AddComponentParameter(1, "Typo", Typo.caption);
                    content.AddComponentParameter(2, "Style", "color:inherit; opacity:0.72;");
                    content.AddAttribute(3, "ChildContent", (RenderFragment)(text => text.AddContent(0, label)));
                    content.CloseComponent();

                    content.OpenComponent<MudText>(4);
                    content.AddComponentParameter(5, "Typo", Typo.h4);
                    content.AddComponentParameter(6, "Style", "color:inherit; font-weight:800;");
                    content.AddAttribute(7, "ChildContent", (RenderFragment)(text => text.AddContent(0, value)));
                    content.CloseComponent();
                }));
                card.CloseComponent();
            }));
            item.CloseComponent();
        }));
        builder.CloseComponent();
    };

    private void BuildPlans(RenderTreeBuilder builder)
    {
        // With no plans for this gym, including after a load failure, a message appears in place
        // of an empty list.
        if (_gymPlans.Count == 0)
        {
            builder.OpenComponent<EmptyState>(0);
            builder.AddComponentParameter(1, "Icon", PlansIcon);
            builder.AddComponentParameter(2, "Message", CL["NoPlansYet"].Value);
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudList<TrainingPlanDto>>(3);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(list =>
        {
            // Sequence numbers repeat on each pass of the loop, which is allowed; items are told
            // apart by their position.
            foreach (var plan in _gymPlans)
            {
                list.OpenComponent<MudListItem<TrainingPlanDto>>(0);
                list.AddComponentParameter(1, "Value", plan);
                // Each iteration's plan is captured by its own click handler, so clicking an item
                // opens that item's plan detail route. Passing this as the receiver lets the
                // component re-render after the callback.
                list.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Nav.NavigateTo(AppRoutes.TrainingPlans.Detail(plan.Id))));
                list.AddAttribute(3, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenElement(0, "div");
                    item.AddAttribute(1, "class", "d-flex align-center w-100 gap-3");

                    item.OpenComponent<MudIcon>(2);
                    item.AddComponentParameter(3, "Icon", PlanItemIcon);
                    item.AddComponentParameter(4, "Color", Color.Primary);
                    item.AddComponentParameter(5, "Size", Size.Small);
                    item.CloseComponent();

                    item.OpenElement(6, "div");
                    item.AddAttribute(7, "class", "flex-grow-1");
                    item.OpenComponent<MudText>(8);
                    item.AddComponentParameter(9, "Typo", Typo.body2);
                    item.AddComponentParameter(10, "Style", "font-weight:600;");
                    item.AddAttribute(11, "ChildContent", (RenderFragment)(text => text.AddContent(0, plan.Name)));
                    item.CloseComponent();
                    item.OpenComponent<MudText>(12);
                    item.AddComponentParameter(13, "Typo", Typo.caption);
                    item.AddComponentParameter(14, "Class", "mud-text-secondary");
                    item.AddAttribute(15, "ChildContent", (RenderFragment)(text =>
                    {
                        // Shows the exercise count followed by the localized label, so a plan with
                        // 5 exercises reads "5" plus the Exercises text.
                        text.AddContent(0, plan.Exercises.Count);
                        text.AddContent(1, " ");
                        text.AddContent(2, CL["Exercises"].Value);
                    }));
                    item.CloseComponent();
                    item.CloseElement();

                    item.OpenComponent<MudIcon>(16);
                    item.AddComponentParameter(17, "Icon", ChevronIcon);
                    item.AddComponentParameter(18, "Size", Size.Small);
                    item.AddComponentParameter(19, "Class", "mud-text-secondary");
                    item.CloseComponent();

                    item.CloseElement();
                }));
                list.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }
}
