/*
 * Renders the trainer landing page at /trainer as a hand-built Blazor render tree and loads the
 * figures it shows during initialization. OnInitializedAsync fetches the current user, the
 * training and nutrition plan lists and the PT studio stats, then derives the private fields.
 * BuildRenderTree and its three helpers only read those fields. When initialization awaits an
 * incomplete task, Blazor renders the page with the field defaults and renders it again once
 * loading ends, so every helper must cope with empty data. All content sits inside TrainerGuard
 * and then PageShell, whose body is the studio tile, the KPI grid and the recent plan list, in
 * that order.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Resources.Pages.Trainer;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages.Trainer;

[Route("/trainer")]
public class TrainerDashboard : ComponentBase
{
    /// <summary>
    /// The icon constants hold inline SVG markup, passed as plain strings to MudIcon, MudButton,
    /// KpiTile, EmptyState and the list items.
    /// </summary>
    private const string FitnessIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20.57 14.86L22 13.43 20.57 12 17 15.57 8.43 7 12 3.43 10.57 2 9.14 3.43 7.71 2 5.57 4.14 4.14 2.71 2.71 4.14l1.43 1.43L2 7.71l1.43 1.43L2 10.57 3.43 12 7 8.43 15.57 17 12 20.57 13.43 22l1.43-1.43L16.29 22l2.14-2.14 1.43 1.43 1.43-1.43-1.43-1.43L22 16.29z\"/>";

    private const string ChevronRightIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M10 6L8.59 7.41 13.17 12l-4.58 4.59L10 18l6-6z\"/>";

    private const string PeopleIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M16 11c1.66 0 2.99-1.34 2.99-3S17.66 5 16 5c-1.66 0-3 1.34-3 3s1.34 3 3 3zm-8 0c1.66 0 2.99-1.34 2.99-3S9.66 5 8 5C6.34 5 5 6.34 5 8s1.34 3 3 3zm0 2c-2.33 0-7 1.17-7 3.5V19h14v-2.5c0-2.33-4.67-3.5-7-3.5zm8 0c-.29 0-.62.02-.97.05 1.16.84 1.97 1.97 1.97 3.45V19h6v-2.5c0-2.33-4.67-3.5-7-3.5z\"/>";

    private const string AssignmentIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 3h-4.18C14.4 1.84 13.3 1 12 1c-1.3 0-2.4.84-2.82 2H5c-1.1 0-2 .9-2 2v14c0 1.1.9 2 2 2h14c1.1 0 2-.9 2-2V5c0-1.1-.9-2-2-2zm-7 0c.55 0 1 .45 1 1s-.45 1-1 1-1-.45-1-1 .45-1 1-1zm2 14H7v-2h7v2zm3-4H7v-2h10v2zm0-4H7V7h10v2z\"/>";

    private const string CalendarIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M19,4h-1V2h-2v2H8V2H6v2H5C3.89,4,3.01,4.9,3.01,6L3,20c0,1.1,0.89,2,2,2h14c1.1,0,2-0.9,2-2V6C21,4.9,20.1,4,19,4z M19,20 H5V10h14V20z M9,14H7v-2h2V14z M13,14h-2v-2h2V14z M17,14h-2v-2h2V14z M9,18H7v-2h2V18z M13,18h-2v-2h2V18z M17,18h-2v-2h2V18z\"/></g>";

    private const string TrendingUpIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M16 6l2.29 2.29-4.88 4.88-4-4L2 16.59 3.41 18l6-6 4 4 6.3-6.29L22 12V6z\"/>";

    /// <summary>
    /// CL is typed on the Common resource class and supplies the shared labels. L below is typed on
    /// this page's own resource class and is used only for the studio tile texts.
    /// </summary>
    [Inject]
    private IStringLocalizer<Common> CL { get; set; } = null!;

    [Inject]
    private IStringLocalizer<Resources.Pages.Trainer.TrainerDashboard> L { get; set; } = null!;

    [Inject]
    private IMeProvider Me { get; set; } = null!;

    [Inject]
    private ICyvidexApiClient Api { get; set; } = null!;

    /// <summary>
    /// The defaults here are what the first render shows, and what remains when loading fails
    /// before a field is assigned.
    /// </summary>
    private string _displayName = string.Empty;

    private int _clientCount;

    private int _plansCount;

    /// <summary>
    /// The en dash is the placeholder shown while there are no plans to count.
    /// </summary>
    private string _topPlansLabel = "–";

    /// <summary>
    /// This stays null when the stats call returns null or loading fails before it, and a null
    /// value hides the studio tile.
    /// </summary>
    private PtStudioStatsDto? _ptStudio;

    /// <summary>
    /// This holds at most five training plans; nutrition plans are never listed here.
    /// </summary>
    private List<TrainingPlanDto> _recentPlans = new();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are hard-coded so Blazor's diff can match each frame to its source
        // location across renders. They rise through the file, and each call site keeps its own
        // number.
        builder.OpenComponent<TrainerGuard>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(guard =>
        {
            guard.OpenComponent<PageShell>(2);
            guard.AddComponentParameter(3, "Title", (string)CL["TrainerDashboard"]);
            // The display name is a format argument to the Hello resource. Before loading
            // finishes, or if the user lookup fails, it is an empty string.
            guard.AddComponentParameter(4, "Subtitle", (string)CL["Hello", _displayName]);
            guard.AddAttribute(5, "ChildContent", (RenderFragment)(shell =>
            {
                RenderPtStudioTile(shell);
                RenderKpiTiles(shell);
                RenderRecentActivity(shell);
            }));
            guard.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderPtStudioTile(RenderTreeBuilder builder)
    {
        // Returning early skips the whole tile, so the body starts with the KPI grid.
        if (_ptStudio is null)
        {
            return;
        }

        // The lambdas below run later, when MudPaper renders its child content. The
        // already-checked reference is therefore copied to a non-nullable local for them to
        // capture.
        var studio = _ptStudio;

        builder.OpenComponent<MudPaper>(6);
        builder.AddComponentParameter(7, "Class", "x-glass pa-5 mb-4");
        builder.AddComponentParameter(8, "Elevation", 2);
        builder.AddComponentParameter(9, "Style", "border-radius: 16px;");
        builder.AddAttribute(10, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenElement(11, "div");
            paper.AddAttribute(12, "class", "d-flex align-center flex-wrap gap-3");

            paper.OpenComponent<MudIcon>(13);
            paper.AddComponentParameter(14, "Icon", FitnessIcon);
            paper.AddComponentParameter(15, "Color", Color.Secondary);
            paper.AddComponentParameter(16, "Size", Size.Large);
            paper.CloseComponent();

            paper.OpenElement(18, "div");
            paper.AddAttribute(19, "class", "flex-grow-1");

            paper.OpenComponent<MudText>(20);
            paper.AddComponentParameter(21, "Typo", Typo.subtitle1);
            paper.AddComponentParameter(22, "Style", "font-weight: 700;");
            paper.AddAttribute(23, "ChildContent", (RenderFragment)(text =>
            {
                text.AddContent(24, studio.OrganizationName);
            }));
            paper.CloseComponent();

            paper.OpenComponent<MudText>(26);
            paper.AddComponentParameter(27, "Typo", Typo.body2);
            paper.AddComponentParameter(28, "Class", "mud-text-secondary");
            paper.AddAttribute(29, "ChildContent", (RenderFragment)(text =>
            {
                text.AddContent(30, (string)L["PtStudioTileTitle"]);
                // Markup content inserts the dash separator between the two localized texts
                // without encoding it.
                text.AddMarkupContent(31, " — ");
                text.AddContent(32, (string)L["PtStudioTileSubtitle"]);
            }));
            paper.CloseComponent();

            paper.CloseElement();

            // The button navigates to /pt through Href, so it needs no click handler.
            paper.OpenComponent<MudButton>(34);
            paper.AddComponentParameter(35, "Href", "/pt");
            paper.AddComponentParameter(36, "Variant", Variant.Filled);
            paper.AddComponentParameter(37, "Color", Color.Secondary);
            paper.AddComponentParameter(38, "EndIcon", ChevronRightIcon);
            paper.AddAttribute(39, "ChildContent", (RenderFragment)(button =>
            {
                button.AddContent(40, (string)L["PtStudioTileCta"]);
            }));
            paper.CloseComponent();

            paper.CloseElement();
        }));
        builder.CloseComponent();
    }

    private void RenderKpiTiles(RenderTreeBuilder builder)
    {
        // Each MudItem takes the full row on xs, half a row on sm and a quarter from md up. As a
        // result the four tiles stack, pair up, or line up in one row.
        builder.OpenComponent<MudGrid>(41);
        builder.AddComponentParameter(42, "Spacing", 3);
        builder.AddComponentParameter(43, "Class", "mb-4");
        builder.AddAttribute(44, "ChildContent", (RenderFragment)(grid =>
        {
            grid.OpenComponent<MudItem>(45);
            grid.AddComponentParameter(46, "xs", 12);
            grid.AddComponentParameter(47, "sm", 6);
            grid.AddComponentParameter(48, "md", 3);
            grid.AddAttribute(49, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<KpiTile>(50);
                item.AddComponentParameter(51, "Icon", PeopleIcon);
                item.AddComponentParameter(52, "Label", (string)CL["Clients"]);
                item.AddComponentParameter(53, "Value", _clientCount.ToString());
                item.AddComponentParameter(54, "Color", Color.Info);
                item.CloseComponent();
            }));
            grid.CloseComponent();

            grid.OpenComponent<MudItem>(56);
            grid.AddComponentParameter(57, "xs", 12);
            grid.AddComponentParameter(58, "sm", 6);
            grid.AddComponentParameter(59, "md", 3);
            grid.AddAttribute(60, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<KpiTile>(61);
                item.AddComponentParameter(62, "Icon", AssignmentIcon);
                item.AddComponentParameter(63, "Label", (string)CL["PlansCreated"]);
                item.AddComponentParameter(64, "Value", _plansCount.ToString());
                item.AddComponentParameter(65, "Color", Color.Primary);
                item.CloseComponent();
            }));
            grid.CloseComponent();

            grid.OpenComponent<MudItem>(67);
            grid.AddComponentParameter(68, "xs", 12);
            grid.AddComponentParameter(69, "sm", 6);
            grid.AddComponentParameter(70, "md", 3);
            grid.AddAttribute(71, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<KpiTile>(72);
                item.AddComponentParameter(73, "Icon", CalendarIcon);
                item.AddComponentParameter(74, "Label", (string)CL["Sessions"]);
                // This tile shows the localized ComingSoon text instead of a count, and no session
                // data is loaded for it.
                item.AddComponentParameter(75, "Value", (string)CL["ComingSoon"]);
                item.AddComponentParameter(76, "Color", Color.Secondary);
                item.CloseComponent();
            }));
            grid.CloseComponent();

            grid.OpenComponent<MudItem>(78);
            grid.AddComponentParameter(79, "xs", 12);
            grid.AddComponentParameter(80, "sm", 6);
            grid.AddComponentParameter(81, "md", 3);
            grid.AddAttribute(82, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<KpiTile>(83);
                item.AddComponentParameter(84, "Icon", TrendingUpIcon);
                item.AddComponentParameter(85, "Label", (string)CL["AdminPlans"]);
                // Once any plan exists, this shows the same number as the plans tile, for example
                // 5 with three training and two nutrition plans. It shows the en dash when there
                // are none.
                item.AddComponentParameter(86, "Value", _topPlansLabel);
                item.AddComponentParameter(87, "Color", Color.Tertiary);
                item.CloseComponent();
            }));
            grid.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderRecentActivity(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(89);
        builder.AddComponentParameter(90, "Typo", Typo.h6);
        builder.AddComponentParameter(91, "Class", "mt-6 mb-2");
        builder.AddAttribute(92, "ChildContent", (RenderFragment)(text =>
        {
            text.AddContent(93, (string)CL["RecentActivity"]);
        }));
        builder.CloseComponent();

        // An empty list shows EmptyState instead of an empty MudList. The list is also empty
        // before loading finishes and after a failure that happens before it is assigned.
        if (_recentPlans.Count == 0)
        {
            builder.OpenComponent<EmptyState>(94);
            builder.AddComponentParameter(95, "Icon", AssignmentIcon);
            builder.AddComponentParameter(96, "Message", (string)CL["NoActivityYet"]);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<MudList<string>>(97);
            builder.AddComponentParameter(98, "Dense", true);
            builder.AddAttribute(99, "ChildContent", (RenderFragment)(list =>
            {
                // Each foreach iteration has its own plan variable, so every item's lambda shows
                // its own name even though it runs after the loop. All items reuse sequence 100,
                // as repeated frames from one loop do.
                foreach (var plan in _recentPlans)
                {
                    list.OpenComponent<MudListItem<string>>(100);
                    list.AddComponentParameter(101, "Icon", AssignmentIcon);
                    list.AddComponentParameter(102, "IconColor", Color.Primary);
                    list.AddAttribute(103, "ChildContent", (RenderFragment)(entry =>
                    {
                        entry.AddContent(104, plan.Name);
                    }));
                    list.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }
    }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            // The awaited calls run one after another. An exception in any of them jumps to the
            // catch, leaving the fields assigned so far set and the rest at their defaults. For
            // example, a failing studio stats call keeps the display name but leaves both counts
            // at 0 and the tile hidden.
            var me = await Me.GetMeAsync();
            _displayName = me?.User.DisplayName ?? string.Empty;

            // ToList materializes both results once, because they are counted, sliced and
            // enumerated again below.
            var trainingPlans = (await Api.GetTrainingPlansAsync()).ToList();
            var nutritionPlans = (await Api.GetNutritionPlansAsync()).ToList();

            var ptStudio = await Api.GetPtStudioStatsAsync();
            _ptStudio = ptStudio;

            // Training and nutrition plans are counted together, for example 3 + 2 = 5.
            _plansCount = trainingPlans.Count + nutritionPlans.Count;
            // This takes the first five training plans in the order the API returned them, or all
            // of them if there are fewer.
            _recentPlans = [.. trainingPlans.Take(5)];

            // Clients are the distinct owner ids across both plan lists. Owners 1, 1, 2 on
            // training plans and 2, 3 on nutrition plans give a count of 3.
            var trainees = trainingPlans
                .Select(p => p.OwnerUserId)
                .Concat(nutritionPlans.Select(p => p.OwnerUserId))
                .Distinct()
                .ToList();
            _clientCount = trainees.Count;

            _topPlansLabel = _plansCount > 0 ? _plansCount.ToString() : "–";
        }
        catch
        {
            // Swallow — widgets default to 0 when the API is unreachable.
        }
    }
}
