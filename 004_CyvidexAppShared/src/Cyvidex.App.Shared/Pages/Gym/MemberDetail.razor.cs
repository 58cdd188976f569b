/*
 * Renders a Gym-area detail page for the user whose Guid comes from the route, wrapped in
 * GymGuard. On initialization it asks the current-user provider who is signed in, records whether
 * the page is about that same user, and then fetches the member detail DTO. Rendering branches on
 * the _loading and _detail fields: placeholders while the fetch is pending, an empty state if it
 * returned null, and otherwise a page shell with a header and three tabs that all read the same
 * detail instance. For any user other than the viewer, the header hosts admin actions whose change
 * callback reruns the same fetch. The render tree is built by hand, with each method using its own
 * block of sequence numbers.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Navigation;
using Cyvidex.App.Shared.Components.Admin;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages.Gym;

/// <summary>
/// Detail view of a single user (Gym area): header with name, email, organization
/// tags and admin actions; tabs for Overview (KPIs), Workouts (list) and Body Metrics.
/// </summary>
[Route("/gym/members/{UserId:guid}")]
public class MemberDetail : ComponentBase
{
    /// <summary>
    /// CL resolves keys from the shared Common resources (area names, tab titles, "Sets"), while L
    /// resolves keys from this page's own resource type.
    /// </summary>
    [Inject] private IStringLocalizer<Common> CL { get; set; } = null!;
    [Inject] private IStringLocalizer<Resources.Pages.Gym.MemberDetail> L { get; set; } = null!;
    /// <summary>
    /// Supplies the organization id passed to the admin actions; when no gym is active, Guid.Empty
    /// is passed instead.
    /// </summary>
    [Inject] private IActiveGymState ActiveGym { get; set; } = null!;
    [Inject] private IMeProvider Me { get; set; } = null!;
    [Inject] private ICyvidexApiClient Api { get; set; } = null!;

    /// <summary>
    /// Bound from the route; the guid constraint means a non-Guid segment never reaches this
    /// component.
    /// </summary>
    [Parameter] public Guid UserId { get; set; }

    /// <summary>
    /// Null both before the first fetch finishes and when the API returns nothing, so _loading is
    /// what tells those two cases apart.
    /// </summary>
    private MemberAdminDetailDto? _detail;
    /// <summary>
    /// Starts true so that the render Blazor performs while OnInitializedAsync is still awaiting
    /// shows placeholders rather than the "not accessible" state.
    /// </summary>
    private bool _loading = true;
    private bool _isCurrentUser;

    protected override async Task OnInitializedAsync()
    {
        var me = await Me.GetMeAsync();
        // If the provider returns null, the null-conditional yields a null Guid that never equals
        // UserId, so the viewer is treated as someone else and admin actions are offered.
        _isCurrentUser = me?.User.Id == UserId;
        // Runs after the identity check, so _isCurrentUser is already settled when the header
        // first renders with data.
        await LoadAsync();
    }

    private async Task LoadAsync()
    {
        // Also runs again from the admin actions' OnChanged; a null result replaces any previously
        // loaded detail and switches the page to the empty state.
        _detail = await Api.GetAdminMemberDetailAsync(UserId);
        // Never reset to true, so during a reload the previous detail stays on screen until the
        // new result arrives.
        _loading = false;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The page content is handed to GymGuard as its ChildContent instead of being emitted
        // directly.
        builder.OpenComponent<GymGuard>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)RenderContent);
        builder.CloseComponent();
    }

    private void RenderContent(RenderTreeBuilder builder)
    {
        // Loading branch: a progress bar and two rectangle skeletons, then return so nothing else
        // is emitted.
        if (_loading)
        {
            builder.OpenComponent<MudProgressLinear>(10);
            builder.AddComponentParameter(11, "Indeterminate", true);
            builder.AddComponentParameter(12, "Color", Color.Primary);
            builder.AddComponentParameter(13, "Class", "mb-4");
            builder.CloseComponent();

            builder.OpenComponent<MudSkeleton>(14);
            builder.AddComponentParameter(15, "Height", "80px");
            builder.AddComponentParameter(16, "SkeletonType", SkeletonType.Rectangle);
            builder.AddComponentParameter(17, "Class", "mb-3");
            builder.CloseComponent();

            builder.OpenComponent<MudSkeleton>(18);
            builder.AddComponentParameter(19, "Height", "40px");
            builder.AddComponentParameter(20, "SkeletonType", SkeletonType.Rectangle);
            builder.CloseComponent();
            return;
        }

        // Reached only after loading has finished, so a null detail means the API returned no
        // member.
        if (_detail is null)
        {
            builder.OpenComponent<EmptyState>(30);
            builder.AddComponentParameter(31, "Icon", MudBlazor.Icons.Material.Filled.PersonOff);
            builder.AddComponentParameter(32, "Message", L["MemberNotAccessible"].Value);
            builder.CloseComponent();
            return;
        }

        // Gives the nested lambdas a local that is known to be non-null and captures this exact
        // instance for every fragment built below.
        var detail = _detail;

        builder.OpenComponent<PageShell>(40);
        builder.AddComponentParameter(41, "Title", detail.User.DisplayName);
        builder.AddAttribute(42, "Breadcrumbs", (RenderFragment)(crumbs =>
        {
            crumbs.OpenComponent<PageBreadcrumbs>(43);
            // The final crumb is the member's own name and carries no path.
            crumbs.AddComponentParameter(44, "Items", (IReadOnlyList<PageBreadcrumbs.Crumb>)new[]
            {
                new PageBreadcrumbs.Crumb(CL["GymArea"], "/gym"),
                new PageBreadcrumbs.Crumb(CL["Members"], "/gym/members"),
                new PageBreadcrumbs.Crumb(detail.User.DisplayName, null),
            });
            crumbs.CloseComponent();
        }));
        builder.AddAttribute(45, "ChildContent", (RenderFragment)(body =>
        {
            body.OpenComponent<MudPaper>(46);
            body.AddComponentParameter(47, "Class", "x-elevated pa-5 mb-6 d-flex align-center gap-4 flex-wrap");
            body.AddComponentParameter(48, "Elevation", 2);
            body.AddComponentParameter(49, "Style", "border-radius: 16px;");
            // The header sits inside an elevated paper; its avatar, text block and trailing chip
            // or actions come from RenderHeader.
            body.AddAttribute(50, "ChildContent", (RenderFragment)(header => RenderHeader(header, detail)));
            body.CloseComponent();

            // Three tabs, each rendered by its own method from the same captured detail.
            body.OpenComponent<MudTabs>(51);
            body.AddComponentParameter(52, "Elevation", 0);
            body.AddComponentParameter(53, "Rounded", true);
            body.AddComponentParameter(54, "ApplyEffectsToContainer", true);
            body.AddComponentParameter(55, "TabPanelsClass", "pt-4");
            body.AddAttribute(56, "ChildContent", (RenderFragment)(tabs =>
            {
                tabs.OpenComponent<MudTabPanel>(57);
                tabs.AddComponentParameter(58, "Text", CL["Overview"].Value);
                tabs.AddAttribute(59, "ChildContent", (RenderFragment)(panel => RenderOverview(panel, detail)));
                tabs.CloseComponent();

                tabs.OpenComponent<MudTabPanel>(60);
                tabs.AddComponentParameter(61, "Text", CL["Workouts"].Value);
                tabs.AddAttribute(62, "ChildContent", (RenderFragment)(panel => RenderWorkouts(panel, detail)));
                tabs.CloseComponent();

                tabs.OpenComponent<MudTabPanel>(63);
                tabs.AddComponentParameter(64, "Text", CL["BodyMetrics"].Value);
                tabs.AddAttribute(65, "ChildContent", (RenderFragment)(panel => RenderBodyMetrics(panel, detail)));
                tabs.CloseComponent();
            }));
            body.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderHeader(RenderTreeBuilder builder, MemberAdminDetailDto detail)
    {
        builder.OpenComponent<MudAvatar>(100);
        builder.AddComponentParameter(101, "Size", Size.Large);
        builder.AddComponentParameter(102, "Color", Color.Primary);
        builder.AddComponentParameter(103, "Style", "width: 64px; height: 64px; font-size: 1.5rem;");
        builder.AddAttribute(104, "ChildContent", (RenderFragment)(avatar =>
            avatar.AddContent(105, detail.User.DisplayName.Length > 0 ? detail.User.DisplayName[0] : '?')));
        builder.CloseComponent();

        builder.OpenElement(106, "div");
        builder.AddAttribute(107, "class", "flex-grow-1");

        builder.OpenComponent<MudText>(108);
        builder.AddComponentParameter(109, "Typo", Typo.body2);
        builder.AddComponentParameter(110, "Class", "mud-text-secondary");
        builder.AddAttribute(111, "ChildContent", (RenderFragment)(text =>
            text.AddContent(112, detail.User.Email ?? "—")));
        builder.CloseComponent();

        // The gym chip row, including its wrapper div, is emitted only when at least one shared
        // gym exists.
        if (detail.SharedGyms.Count > 0)
        {
            builder.OpenElement(113, "div");
            builder.AddAttribute(114, "class", "d-flex flex-wrap gap-1 mt-2");
            foreach (var gym in detail.SharedGyms)
            {
                // Every chip in the loop reuses sequence 115; with no key set, the diff matches
                // chips by their position in the list.
                builder.OpenComponent<MudChip<string>>(115);
                builder.AddComponentParameter(116, "Size", Size.Small);
                builder.AddComponentParameter(117, "Icon", MudBlazor.Icons.Material.Filled.Place);
                builder.AddComponentParameter(118, "Variant", Variant.Outlined);
                builder.AddComponentParameter(119, "Color", Color.Default);
                builder.AddAttribute(120, "ChildContent", (RenderFragment)(chip => chip.AddContent(121, gym.Name)));
                builder.CloseComponent();
            }
            builder.CloseElement();
        }

        builder.CloseElement();

        // The viewer's own page shows a "You" chip and returns early, so admin actions are never
        // rendered for the current user.
        if (_isCurrentUser)
        {
            builder.OpenComponent<MudChip<string>>(122);
            builder.AddComponentParameter(123, "Color", Color.Primary);
            builder.AddComponentParameter(124, "Variant", Variant.Filled);
            builder.AddComponentParameter(125, "Size", Size.Small);
            builder.AddAttribute(126, "ChildContent", (RenderFragment)(chip => chip.AddContent(127, L["You"].Value)));
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MemberAdminActions>(128);
        builder.AddComponentParameter(129, "OrgId", ActiveGym.ActiveGymId ?? Guid.Empty);
        builder.AddComponentParameter(130, "UserId", UserId);
        builder.AddComponentParameter(131, "Kind", OrganizationKind.Gym);
        // An EventCallback bound to this component awaits LoadAsync and then re-renders this page,
        // which is how the header, tabs and chips pick up the refreshed detail.
        builder.AddComponentParameter(132, "OnChanged", EventCallback.Factory.Create(this, LoadAsync));
        builder.CloseComponent();
    }

    private void RenderOverview(RenderTreeBuilder builder, MemberAdminDetailDto detail)
    {
        // Two KPI tiles that span the full width on extra-small screens and half the width from
        // the small breakpoint up.
        builder.OpenComponent<MudGrid>(200);
        builder.AddComponentParameter(201, "Spacing", 3);
        builder.AddAttribute(202, "ChildContent", (RenderFragment)(grid =>
        {
            grid.OpenComponent<MudItem>(203);
            grid.AddComponentParameter(204, "xs", 12);
            grid.AddComponentParameter(205, "sm", 6);
            grid.AddAttribute(206, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<KpiTile>(207);
                item.AddComponentParameter(208, "Icon", MudBlazor.Icons.Material.Filled.FitnessCenter);
                item.AddComponentParameter(209, "Title", CL["TotalWorkouts"].Value);
                item.AddComponentParameter(210, "Value", detail.TotalWorkouts.ToString());
                item.CloseComponent();
            }));
            grid.CloseComponent();

            grid.OpenComponent<MudItem>(211);
            grid.AddComponentParameter(212, "xs", 12);
            grid.AddComponentParameter(213, "sm", 6);
            grid.AddAttribute(214, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<KpiTile>(215);
                item.AddComponentParameter(216, "Icon", MudBlazor.Icons.Material.Filled.Schedule);
                item.AddComponentParameter(217, "Title", L["LastWorkout"].Value);
                item.AddComponentParameter(218, "Value",
                    detail.LastWorkoutAt?.ToLocalTime().ToString("MMM d, yyyy") ?? "—");
                item.CloseComponent();
            }));
            grid.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderWorkouts(RenderTreeBuilder builder, MemberAdminDetailDto detail)
    {
        // With no recent workouts, an empty state replaces the list.
        if (detail.RecentWorkouts.Count == 0)
        {
            builder.OpenComponent<EmptyState>(300);
            builder.AddComponentParameter(301, "Icon", MudBlazor.Icons.Material.Filled.FitnessCenter);
            builder.AddComponentParameter(302, "Message", L["NoWorkoutsYet"].Value);
            builder.CloseComponent();
            return;
        }

        // Each list item's Value is the session itself; this method does not wire up any selection
        // handling.
        builder.OpenComponent<MudList<WorkoutSessionSummaryDto>>(303);
        builder.AddComponentParameter(304, "Dense", true);
        builder.AddAttribute(305, "ChildContent", (RenderFragment)(list =>
        {
            foreach (var session in detail.RecentWorkouts)
            {
                list.OpenComponent<MudListItem<WorkoutSessionSummaryDto>>(306);
                list.AddComponentParameter(307, "Value", session);
                list.AddAttribute(308, "ChildContent", (RenderFragment)(item => RenderWorkoutRow(item, session)));
                list.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    private void RenderWorkoutRow(RenderTreeBuilder builder, WorkoutSessionSummaryDto session)
    {
        builder.OpenElement(320, "div");
        builder.AddAttribute(321, "class", "d-flex align-center w-100 gap-3");

        builder.OpenComponent<MudAvatar>(322);
        // StatusColor is used for both the avatar and the trailing chip so the two always match.
        builder.AddComponentParameter(323, "Color", StatusColor(session.Status));
        builder.AddComponentParameter(324, "Size", Size.Small);
        builder.AddAttribute(325, "ChildContent", (RenderFragment)(avatar =>
        {
            avatar.OpenComponent<MudIcon>(326);
            avatar.AddComponentParameter(327, "Icon", StatusIcon(session.Status));
            avatar.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenElement(328, "div");
        builder.AddAttribute(329, "class", "flex-grow-1");

        builder.OpenComponent<MudText>(330);
        builder.AddComponentParameter(331, "Typo", Typo.body2);
        builder.AddComponentParameter(332, "Style", "font-weight: 600;");
        builder.AddAttribute(333, "ChildContent", (RenderFragment)(text =>
            text.AddContent(334, session.StartedAt?.ToLocalTime().ToString("MMM d, yyyy") ?? "—")));
        builder.CloseComponent();

        builder.OpenComponent<MudText>(335);
        builder.AddComponentParameter(336, "Typo", Typo.caption);
        builder.AddComponentParameter(337, "Class", "mud-text-secondary");
        builder.AddAttribute(338, "ChildContent", (RenderFragment)(text =>
        {
            // Builds a caption such as "12 Sets · 1h 15m" for 12 sets lasting 4500 seconds; the
            // duration part is added only when DurationSeconds has a value.
            text.AddContent(339, session.SetCount);
            text.AddContent(340, " ");
            text.AddContent(341, CL["Sets"].Value);
            if (session.DurationSeconds.HasValue)
            {
                text.OpenElement(342, "span");
                // Inserted as raw markup; the string is a constant separator, not member data.
                text.AddMarkupContent(343, " · ");
                text.AddContent(344, FormatDuration(session.DurationSeconds.Value));
                text.CloseElement();
            }
        }));
        builder.CloseComponent();

        builder.CloseElement();

        builder.OpenComponent<MudChip<string>>(345);
        builder.AddComponentParameter(346, "Size", Size.Small);
        builder.AddComponentParameter(347, "Color", StatusColor(session.Status));
        builder.AddComponentParameter(348, "Variant", Variant.Outlined);
        // The chip text is the enum member's name, so it is not localized.
        builder.AddAttribute(349, "ChildContent", (RenderFragment)(chip => chip.AddContent(350, session.Status)));
        builder.CloseComponent();

        builder.CloseElement();
    }

    private void RenderBodyMetrics(RenderTreeBuilder builder, MemberAdminDetailDto detail)
    {
        // With no recent measurements, an empty state replaces the table.
        if (detail.RecentBodyMetrics.Count == 0)
        {
            builder.OpenComponent<EmptyState>(400);
            builder.AddComponentParameter(401, "Icon", MudBlazor.Icons.Material.Filled.MonitorWeight);
            builder.AddComponentParameter(402, "Message", L["NoBodyMetricsYet"].Value);
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudSimpleTable>(403);
        builder.AddComponentParameter(404, "Dense", true);
        builder.AddComponentParameter(405, "Hover", true);
        builder.AddComponentParameter(406, "Style", "background:transparent;");
        builder.AddAttribute(407, "ChildContent", (RenderFragment)(table =>
        {
            table.OpenElement(408, "thead");
            table.OpenElement(409, "tr");
            // AddCell uses the given sequence number and the next one, which is why the header
            // cells step by two from 410 to 418.
            AddCell(table, 410, "th", L["DateCol"].Value);
            AddCell(table, 412, "th", L["Weight"].Value);
            AddCell(table, 414, "th", L["BodyFat"].Value);
            AddCell(table, 416, "th", L["RestingHr"].Value);
            AddCell(table, 418, "th", L["Sleep"].Value);
            table.CloseElement();
            table.CloseElement();

            table.OpenElement(420, "tbody");
            foreach (var metric in detail.RecentBodyMetrics)
            {
                table.OpenElement(421, "tr");
                // MeasuredAt is not nullable here, so every row has a date, converted to local
                // time.
                AddCell(table, 422, "td", metric.MeasuredAt.ToLocalTime().ToString("MMM d, yyyy"));
                // Each optional value is formatted only when present, for example a weight of
                // 81.26 becomes "81.3 kg" with F1, and a missing value becomes an em dash; heart
                // rate is printed without decimal formatting.
                AddCell(table, 424, "td", metric.WeightKg is { } weight ? $"{weight:F1} kg" : "—");
                AddCell(table, 426, "td", metric.BodyFatPct is { } bodyFat ? $"{bodyFat:F1} %" : "—");
                AddCell(table, 428, "td", metric.RestingHeartRate is { } heartRate ? $"{heartRate} bpm" : "—");
                AddCell(table, 430, "td", metric.SleepHours is { } sleep ? $"{sleep:F1} h" : "—");
                table.CloseElement();
            }
            table.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Emits one element that holds a text node, using sequence for the element and sequence + 1
    /// for the content, so callers must space their sequence numbers by at least two.
    /// </summary>
    private static void AddCell(RenderTreeBuilder builder, int sequence, string element, string text)
    {
        builder.OpenElement(sequence, element);
        builder.AddContent(sequence + 1, text);
        builder.CloseElement();
    }

    /// <summary>
    /// Any status other than the three listed, including values added to the enum later, falls
    /// through to Warning.
    /// </summary>
    private static Color StatusColor(WorkoutStatus status) => status switch
    {
        WorkoutStatus.Completed => Color.Success,
        WorkoutStatus.InProgress => Color.Primary,
        WorkoutStatus.Planned => Color.Default,
        _ => Color.Warning,
    };

    /// <summary>
    /// Mirrors StatusColor's cases, and the fallback for unlisted statuses is the cancel icon.
    /// </summary>
    private static string StatusIcon(WorkoutStatus status) => status switch
    {
        WorkoutStatus.Completed => MudBlazor.Icons.Material.Filled.CheckCircle,
        WorkoutStatus.InProgress => MudBlazor.Icons.Material.Filled.PlayCircle,
        WorkoutStatus.Planned => MudBlazor.Icons.Material.Filled.Schedule,
        _ => MudBlazor.Icons.Material.Filled.Cancel,
    };

    private static string FormatDuration(int seconds)
    {
        // Integer division drops leftover seconds, so 59 seconds gives "0 min".
        var m = seconds / 60;
        // For 4500 seconds, m is 75, which is at least 60, so the result is "1h 15m"; for 3599
        // seconds, m is 59 and the result is "59 min".
        return m >= 60 ? $"{m / 60}h {m % 60}m" : $"{m} min";
    }
}
