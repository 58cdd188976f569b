/*
 * Shows an admin page for one member, wrapped in AdminGuard, with a header card and three tabs:
 * Overview, Workouts and Body Metrics. OnInitializedAsync sets the shared fields: it records which
 * UserId is being loaded, checks whether that user is the signed-in user, and fetches the member
 * detail from the API. While that runs, RenderContent shows a progress bar and skeletons.
 * Afterwards it shows either an empty state or the header and tabs, and each tab reads the same
 * _detail. OnParametersSetAsync runs the load again only when the route's UserId differs from the
 * one already loaded.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages.Admin;

/// <summary>Admin view of a member's profile, shared gyms, stats, recent workouts, and body metrics.</summary>
[Route("/admin/members/{UserId:guid}")]
public class MemberDetail : ComponentBase
{
    /// <summary>
    /// CL supplies strings shared across pages (tab titles, "Sets", "TotalWorkouts"), and L
    /// supplies the strings specific to this page.
    /// </summary>
    [Inject] IStringLocalizer<Common> CL { get; set; } = null!;
    [Inject] IStringLocalizer<Cyvidex.App.Shared.Resources.Pages.Admin.MemberDetail> L { get; set; } = null!;
    /// <summary>
    /// Used only to learn the signed-in user's id, so the header can mark the viewed member as
    /// "You".
    /// </summary>
    [Inject] IMeProvider Me { get; set; } = null!;
    [Inject] ICyvidexApiClient Api { get; set; } = null!;

    /// <summary>The user whose detail to display, from the route segment.</summary>
    [Parameter] public Guid UserId { get; set; }

    /// <summary>
    /// Starts true so that the render Blazor performs while OnInitializedAsync is still awaiting
    /// shows the loading placeholders rather than the empty state.
    /// </summary>
    private bool _loading = true;
    /// <summary>
    /// Null both before the first load finishes and when the API returns no detail; once _loading
    /// is false, null means the "MemberNotAccessible" empty state.
    /// </summary>
    private MemberAdminDetailDto? _detail;
    private bool _isCurrentUser;
    /// <summary>
    /// Holds the UserId the current _detail was loaded for, so OnParametersSetAsync can tell a real
    /// route change from a routine parameter pass.
    /// </summary>
    private Guid _loadedUserId;

    /// <summary>
    /// All page content goes in as AdminGuard's ChildContent, so it is rendered through that
    /// component rather than directly by this page.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AdminGuard>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)RenderContent);
        builder.CloseComponent();
    }

    /// <summary>
    /// Checks three states in order: still loading, then loaded with no detail, then loaded with
    /// detail. The early returns keep later branches from dereferencing a null _detail.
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

        // Reached only after loading has finished, so a null here means the API call returned
        // nothing.
        if (_detail is null)
        {
            builder.OpenComponent<EmptyState>(11);
            builder.AddComponentParameter(12, "Icon", Icons.Material.Filled.PersonOff);
            builder.AddComponentParameter(13, "Message", L["MemberNotAccessible"].Value);
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudPaper>(14);
        builder.AddComponentParameter(15, "Class", "x-elevated pa-5 mb-6 d-flex align-center gap-4 flex-wrap");
        builder.AddComponentParameter(16, "Elevation", 2);
        builder.AddComponentParameter(17, "Style", "border-radius: 16px;");
        builder.AddAttribute(18, "ChildContent", (RenderFragment)RenderHeader);
        builder.CloseComponent();

        builder.OpenComponent<MudTabs>(19);
        builder.AddComponentParameter(20, "Elevation", 0);
        builder.AddComponentParameter(21, "Rounded", true);
        builder.AddComponentParameter(22, "ApplyEffectsToContainer", true);
        builder.AddComponentParameter(23, "TabPanelsClass", "pt-4");
        // The inline fragment gets its own builder, so its sequence numbers restart at 0
        // independently of the outer builder's numbers.
        builder.AddAttribute(24, "ChildContent", (RenderFragment)(tabs =>
        {
            tabs.OpenComponent<MudTabPanel>(0);
            tabs.AddComponentParameter(1, "Text", CL["Overview"].Value);
            tabs.AddAttribute(2, "ChildContent", (RenderFragment)RenderOverview);
            tabs.CloseComponent();

            tabs.OpenComponent<MudTabPanel>(3);
            tabs.AddComponentParameter(4, "Text", CL["Workouts"].Value);
            tabs.AddAttribute(5, "ChildContent", (RenderFragment)RenderWorkouts);
            tabs.CloseComponent();

            tabs.OpenComponent<MudTabPanel>(6);
            tabs.AddComponentParameter(7, "Text", CL["BodyMetrics"].Value);
            tabs.AddAttribute(8, "ChildContent", (RenderFragment)RenderBodyMetrics);
            tabs.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderHeader(RenderTreeBuilder builder)
    {
        // The null-forgiving operator relies on RenderHeader being handed out only by
        // RenderContent after its _detail null check; the three tab renderers below rely on the
        // same guarantee.
        var detail = _detail!;

        builder.OpenComponent<MudAvatar>(0);
        builder.AddComponentParameter(1, "Size", Size.Large);
        builder.AddComponentParameter(2, "Color", Color.Primary);
        builder.AddComponentParameter(3, "Style", "width: 64px; height: 64px; font-size: 1.5rem;");
        // The avatar shows the first character of the display name, for example "Dana" gives 'D',
        // and an empty name gives '?'.
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(avatar =>
            avatar.AddContent(0, detail.User.DisplayName.Length > 0 ? detail.User.DisplayName[0] : '?')));
        builder.CloseComponent();

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "flex-grow-1");

        builder.OpenComponent<MudText>(7);
        builder.AddComponentParameter(8, "Typo", Typo.h5);
        builder.AddAttribute(9, "ChildContent", (RenderFragment)(text => text.AddContent(0, detail.User.DisplayName)));
        builder.CloseComponent();

        builder.OpenComponent<MudText>(10);
        builder.AddComponentParameter(11, "Typo", Typo.body2);
        builder.AddComponentParameter(12, "Class", "mud-text-secondary");
        // Members without an email show a dash instead of a blank line.
        builder.AddAttribute(13, "ChildContent", (RenderFragment)(text => text.AddContent(0, detail.User.Email ?? "—")));
        builder.CloseComponent();

        // The gym chip row is emitted only when there is at least one shared gym, so no empty
        // wrapper div is rendered.
        if (detail.SharedGyms.Count > 0)
        {
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "d-flex flex-wrap gap-1 mt-2");
            // Every chip in the loop reuses the same sequence numbers. Blazor therefore matches
            // chips by position when it diffs, not by gym.
            foreach (var gym in detail.SharedGyms)
            {
                builder.OpenComponent<MudChip<string>>(16);
                builder.AddComponentParameter(17, "Size", Size.Small);
                builder.AddComponentParameter(18, "Icon", Icons.Material.Filled.LocationOn);
                builder.AddComponentParameter(19, "Variant", Variant.Outlined);
                builder.AddComponentParameter(20, "Color", Color.Default);
                builder.AddAttribute(21, "ChildContent", (RenderFragment)(chip => chip.AddContent(0, gym.Name)));
                builder.CloseComponent();
            }
            builder.CloseElement();
        }

        builder.CloseElement();

        // Set by OnInitializedAsync; it adds a filled "You" chip after the name block when the
        // admin is viewing their own record.
        if (_isCurrentUser)
        {
            builder.OpenComponent<MudChip<string>>(22);
            builder.AddComponentParameter(23, "Color", Color.Primary);
            builder.AddComponentParameter(24, "Variant", Variant.Filled);
            builder.AddComponentParameter(25, "Size", Size.Small);
            builder.AddAttribute(26, "ChildContent", (RenderFragment)(chip => chip.AddContent(0, L["You"].Value)));
            builder.CloseComponent();
        }
    }

    private void RenderOverview(RenderTreeBuilder builder)
    {
        var detail = _detail!;

        builder.OpenComponent<MudGrid>(0);
        builder.AddComponentParameter(1, "Spacing", 3);
        // Two KPI tiles share a row from the sm breakpoint up (6 of 12 columns each) and stack
        // full width on extra-small screens.
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(grid =>
        {
            grid.OpenComponent<MudItem>(0);
            grid.AddComponentParameter(1, "xs", 12);
            grid.AddComponentParameter(2, "sm", 6);
            grid.AddAttribute(3, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<KpiTile>(0);
                item.AddComponentParameter(1, "Icon", Icons.Material.Filled.FitnessCenter);
                item.AddComponentParameter(2, "Title", CL["TotalWorkouts"].Value);
                item.AddComponentParameter(3, "Value", detail.TotalWorkouts.ToString());
                item.CloseComponent();
            }));
            grid.CloseComponent();

            grid.OpenComponent<MudItem>(4);
            grid.AddComponentParameter(5, "xs", 12);
            grid.AddComponentParameter(6, "sm", 6);
            grid.AddAttribute(7, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<KpiTile>(0);
                item.AddComponentParameter(1, "Icon", Icons.Material.Filled.Schedule);
                item.AddComponentParameter(2, "Title", L["LastWorkout"].Value);
                // A null LastWorkoutAt shows a dash. Otherwise the value is converted to local
                // time and formatted as abbreviated month, day and four-digit year.
                item.AddComponentParameter(3, "Value",
                    detail.LastWorkoutAt is { } lastWorkout ? lastWorkout.ToLocalTime().ToString("MMM d, yyyy") : "—");
                item.CloseComponent();
            }));
            grid.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderWorkouts(RenderTreeBuilder builder)
    {
        var detail = _detail!;

        // An empty RecentWorkouts list shows an empty state instead of an empty MudList.
        if (detail.RecentWorkouts.Count == 0)
        {
            builder.OpenComponent<EmptyState>(0);
            builder.AddComponentParameter(1, "Icon", Icons.Material.Filled.FitnessCenter);
            builder.AddComponentParameter(2, "Message", L["NoWorkoutsYet"].Value);
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudList<WorkoutSessionSummaryDto>>(3);
        builder.AddComponentParameter(4, "Dense", true);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(list =>
        {
            foreach (var session in detail.RecentWorkouts)
            {
                list.OpenComponent<MudListItem<WorkoutSessionSummaryDto>>(0);
                // Each list item carries its session as Value, which ties it to the MudList's
                // WorkoutSessionSummaryDto type parameter.
                list.AddComponentParameter(1, "Value", session);
                list.AddAttribute(2, "ChildContent", (RenderFragment)(row => RenderSessionRow(row, session)));
                list.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Lays out one workout row in three parts: an avatar coloured by status with a status icon, a
    /// middle column with the start date and a sets and duration caption, and an outlined status
    /// chip. The avatar and chip both use StatusColor, so their colours always match.
    /// </summary>
    private void RenderSessionRow(RenderTreeBuilder builder, WorkoutSessionSummaryDto session)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex align-center w-100 gap-3");

        builder.OpenComponent<MudAvatar>(2);
        builder.AddComponentParameter(3, "Color", StatusColor(session.Status));
        builder.AddComponentParameter(4, "Size", Size.Small);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(avatar =>
        {
            avatar.OpenComponent<MudIcon>(0);
            avatar.AddComponentParameter(1, "Icon", StatusIcon(session.Status));
            avatar.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "flex-grow-1");

        builder.OpenComponent<MudText>(8);
        builder.AddComponentParameter(9, "Typo", Typo.body2);
        builder.AddComponentParameter(10, "Style", "font-weight: 600;");
        builder.AddAttribute(11, "ChildContent", (RenderFragment)(text =>
            text.AddContent(0, session.StartedAt?.ToLocalTime().ToString("MMM d, yyyy") ?? "—")));
        builder.CloseComponent();

        builder.OpenComponent<MudText>(12);
        builder.AddComponentParameter(13, "Typo", Typo.caption);
        builder.AddComponentParameter(14, "Class", "mud-text-secondary");
        builder.AddAttribute(15, "ChildContent", (RenderFragment)(text =>
        {
            // Builds a caption such as "12 Sets · 1h 5m"; the duration part and its separator
            // appear only when DurationSeconds has a value.
            text.AddContent(0, session.SetCount);
            text.AddContent(1, " ");
            text.AddContent(2, CL["Sets"].Value);
            if (session.DurationSeconds.HasValue)
            {
                text.OpenElement(3, "span");
                // The separator is a fixed literal, so it is added as markup next to the encoded
                // duration text.
                text.AddMarkupContent(4, " · ");
                text.AddContent(5, FormatDuration(session.DurationSeconds.Value));
                text.CloseElement();
            }
        }));
        builder.CloseComponent();

        builder.CloseElement();

        builder.OpenComponent<MudChip<string>>(16);
        builder.AddComponentParameter(17, "Size", Size.Small);
        builder.AddComponentParameter(18, "Color", StatusColor(session.Status));
        builder.AddComponentParameter(19, "Variant", Variant.Outlined);
        // The chip text is the enum's own name, such as "Completed", not a localized string.
        builder.AddAttribute(20, "ChildContent", (RenderFragment)(chip => chip.AddContent(0, session.Status)));
        builder.CloseComponent();

        builder.CloseElement();
    }

    private void RenderBodyMetrics(RenderTreeBuilder builder)
    {
        var detail = _detail!;

        // An empty RecentBodyMetrics list shows an empty state instead of a table with only
        // headers.
        if (detail.RecentBodyMetrics.Count == 0)
        {
            builder.OpenComponent<EmptyState>(0);
            builder.AddComponentParameter(1, "Icon", Icons.Material.Filled.MonitorWeight);
            builder.AddComponentParameter(2, "Message", L["NoBodyMetricsYet"].Value);
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudSimpleTable>(3);
        builder.AddComponentParameter(4, "Dense", true);
        builder.AddComponentParameter(5, "Hover", true);
        builder.AddComponentParameter(6, "Style", "background:transparent;");
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(table =>
        {
            table.OpenElement(0, "thead");
            table.OpenElement(1, "tr");
            table.OpenElement(2, "th");
            table.AddContent(3, L["DateCol"].Value);
            table.CloseElement();
            table.OpenElement(4, "th");
            table.AddContent(5, L["Weight"].Value);
            table.CloseElement();
            table.OpenElement(6, "th");
            table.AddContent(7, L["BodyFat"].Value);
            table.CloseElement();
            table.OpenElement(8, "th");
            table.AddContent(9, L["RestingHr"].Value);
            table.CloseElement();
            table.OpenElement(10, "th");
            table.AddContent(11, L["Sleep"].Value);
            table.CloseElement();
            table.CloseElement();
            table.CloseElement();

            table.OpenElement(12, "tbody");
            // One row per metric. Each nullable measurement shows a dash when it has no value, so
            // every row always has five cells.
            foreach (var metric in detail.RecentBodyMetrics)
            {
                table.OpenElement(13, "tr");
                table.OpenElement(14, "td");
                table.AddContent(15, metric.MeasuredAt.ToLocalTime().ToString("MMM d, yyyy"));
                table.CloseElement();
                table.OpenElement(16, "td");
                // F1 rounds to one decimal using the current culture, for example 72.456 becomes
                // "72.5 kg"; body fat and sleep use the same format.
                table.AddContent(17, metric.WeightKg is { } weight ? $"{weight:F1} kg" : "—");
                table.CloseElement();
                table.OpenElement(18, "td");
                table.AddContent(19, metric.BodyFatPct is { } bodyFat ? $"{bodyFat:F1} %" : "—");
                table.CloseElement();
                table.OpenElement(20, "td");
                table.AddContent(21, metric.RestingHeartRate is { } heartRate ? $"{heartRate} bpm" : "—");
                table.CloseElement();
                table.OpenElement(22, "td");
                table.AddContent(23, metric.SleepHours is { } sleep ? $"{sleep:F1} h" : "—");
                table.CloseElement();
                table.CloseElement();
            }
            table.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Runs on first load and again from OnParametersSetAsync when UserId changes. It sets _loading
    /// and _loadedUserId before the first await, so the loading view appears and the reload check
    /// already sees the new id.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        _loading = true;
        _loadedUserId = UserId;

        // Whether the viewed user is the signed-in user drives the "You" chip in the header.
        var me = await Me.GetMeAsync();
        // True only when the signed-in user is known and has the same id; a null result from
        // GetMeAsync gives false.
        _isCurrentUser = me?.User.Id is { } currentId && currentId == UserId;

        // A null result here leaves _detail null, and with _loading cleared the page shows the
        // "MemberNotAccessible" state.
        _detail = await Api.GetAdminMemberDetailAsync(UserId);
        _loading = false;
    }

    protected override async Task OnParametersSetAsync()
    {
        // Blazor also calls this right after OnInitializedAsync on first render. Because UserId
        // then equals _loadedUserId, the data is not fetched twice; only navigating to another
        // member id on the same page instance triggers a reload.
        if (UserId == _loadedUserId) return;
        await OnInitializedAsync();
    }

    /// <summary>
    /// Completed, InProgress and Planned each have their own colour, and every other status value
    /// falls back to Warning.
    /// </summary>
    private static Color StatusColor(Cyvidex.Domain.Enums.WorkoutStatus status) => status switch
    {
        Cyvidex.Domain.Enums.WorkoutStatus.Completed => Color.Success,
        Cyvidex.Domain.Enums.WorkoutStatus.InProgress    => Color.Primary,
        Cyvidex.Domain.Enums.WorkoutStatus.Planned   => Color.Default,
        _                                            => Color.Warning,
    };

    /// <summary>
    /// Matches the cases of StatusColor, with Cancel as the icon for any other status value.
    /// </summary>
    private static string StatusIcon(Cyvidex.Domain.Enums.WorkoutStatus status) => status switch
    {
        Cyvidex.Domain.Enums.WorkoutStatus.Completed => Icons.Material.Filled.CheckCircle,
        Cyvidex.Domain.Enums.WorkoutStatus.InProgress    => Icons.Material.Filled.PlayCircle,
        Cyvidex.Domain.Enums.WorkoutStatus.Planned   => Icons.Material.Filled.Schedule,
        _                                            => Icons.Material.Filled.Cancel,
    };

    /// <summary>
    /// Integer division drops leftover seconds. For example, 3900 seconds is 65 minutes and gives
    /// "1h 5m", 150 seconds gives "2 min", and anything under 60 seconds gives "0 min".
    /// </summary>
    private static string FormatDuration(int seconds)
    {
        var mins = seconds / 60;
        return mins >= 60 ? $"{mins / 60}h {mins % 60}m" : $"{mins} min";
    }
}
