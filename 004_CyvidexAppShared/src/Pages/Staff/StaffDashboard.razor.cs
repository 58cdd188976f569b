/*
 * Shows a staff member's dashboard: today's and this week's appointment counts, the next day off
 * when there is one, and the next appointment or an empty state. OnParametersSetAsync fetches one
 * StaffDashboardDto for the seven days from the local start of today, using the org id from the
 * cascaded StaffContext. Rendering is split into small builders nested inside PageShell and a
 * MudGrid. RenderTile and RenderText wrap their output in regions so each can reuse its own
 * sequence numbers.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Navigation;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages.Staff;

public class StaffDashboardBody : ComponentBase
{
    private const string NoAppointmentIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M16.53 11.06L15.47 10l-4.88 4.88-2.12-2.12-1.06 1.06L10.59 17l5.94-5.94zM19 3h-1V1h-2v2H8V1H6v2H5c-1.11 0-1.99.9-1.99 2L3 19c0 1.1.89 2 2 2h14c1.1 0 2-.9 2-2V5c0-1.1-.9-2-2-2zm0 16H5V8h14v11z\"/>";

    /// <summary>
    /// Null until the first fetch finishes; the grid builders then show 0 or leave out tiles.
    /// </summary>
    private StaffDashboardDto? _data;
    /// <summary>
    /// Only ever set to false, so later parameter sets refetch while the previous data stays on
    /// screen; without a StaffContext the spinner remains.
    /// </summary>
    private bool _loading = true;

    [CascadingParameter] public StaffContext? Staff { get; set; }
    [Inject] private IStringLocalizer<Resources.Pages.Staff.StaffDashboard> L { get; set; } = default!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    protected override async Task OnParametersSetAsync()
    {
        if (Staff is null)
        {
            return;
        }

        // The same window is requested each time, because this page has no week offset.
        var now = StaffWindow.LocalDayStart();
        var dashboard = await Api.GetStaffDashboardAsync(Staff.OrgId, now, now.AddDays(7));
        _data = dashboard;
        _loading = false;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageShell>(0);
        builder.AddAttribute(1, "Title", L["StaffDashboardTitle"].Value);
        builder.AddAttribute(2, "Subtitle", Staff is null ? null : string.Format(CL["StaffOrgHeader"].Value, Staff.OrgName));
        builder.AddAttribute(3, "ChildContent", (RenderFragment)RenderBody);
        builder.CloseComponent();
    }

    private void RenderBody(RenderTreeBuilder builder)
    {
        if (_loading)
        {
            builder.OpenComponent<MudProgressCircular>(0);
            builder.AddAttribute(1, "Indeterminate", true);
            builder.AddAttribute(2, "Color", Color.Primary);
            builder.AddAttribute(3, "Class", "d-block mx-auto my-8");
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudGrid>(4);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)RenderGrid);
        builder.CloseComponent();
    }

    private void RenderGrid(RenderTreeBuilder builder)
    {
        // xs 6 and md 3 give each count tile half the row on small screens and a quarter from
        // medium up; a null _data shows 0.
        RenderTile(builder, 0, 6, 3, "staff-today-count", CL["TodayAppointments"].Value, Typo.h4, _data?.TodayCount ?? 0);
        RenderTile(builder, 1, 6, 3, "staff-week-count", CL["WeekAppointments"].Value, Typo.h4, _data?.WeekCount ?? 0);

        // The property pattern matches only a non-null value, so the day-off tile is left out when
        // there is none; otherwise it prints as a short date.
        if (_data?.NextDayOff is { } dayOff)
        {
            RenderTile(builder, 2, 12, 6, "staff-next-day-off", CL["NextDayOff"].Value, Typo.h6, dayOff.ToString("d"));
        }

        // Sequence 3 sits outside the tile regions 0 to 2, so it stays distinct whether or not the
        // day-off tile was rendered.
        builder.OpenComponent<MudItem>(3);
        builder.AddAttribute(4, "xs", 12);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)RenderNextAppointment);
        builder.CloseComponent();
    }

    private void RenderNextAppointment(RenderTreeBuilder builder)
    {
        if (_data?.NextAppointment is { } next)
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddAttribute(1, "Class", "pa-4");
            builder.AddAttribute(2, "data-testid", "staff-next-appointment");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(paper =>
            {
                RenderText(paper, 0, Typo.caption, CL["NextAppointment"].Value);
                // Extra services appear as a count suffix: a service name Cut with
                // AdditionalItemCount 2 shows "Cut +2", and 0 adds nothing.
                RenderText(paper, 1, Typo.h6, next.ServiceName + (next.AdditionalItemCount > 0 ? $" +{next.AdditionalItemCount}" : ""));
                RenderText(paper, 2, Typo.body2, next.ClientDisplayName);
                RenderText(paper, 3, Typo.body2, next.StartsAt.ToLocalTime().ToString("g"));
            }));
            builder.CloseComponent();
            return;
        }

        // Reached when _data is null or has no next appointment.
        builder.OpenComponent<EmptyState>(4);
        builder.AddAttribute(5, "Icon", NoAppointmentIcon);
        builder.AddAttribute(6, "Message", CL["NoUpcomingAppointment"].Value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds one grid cell holding a paper card with a caption above a value; testId goes on the
    /// card, and the region lets several tiles reuse the same inner sequences.
    /// </summary>
    private static void RenderTile(RenderTreeBuilder builder, int sequence, int xs, int md, string testId, string caption, Typo valueTypo, object value)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudItem>(0);
        builder.AddAttribute(1, "xs", xs);
        builder.AddAttribute(2, "md", md);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<MudPaper>(0);
            item.AddAttribute(1, "Class", "pa-4");
            item.AddAttribute(2, "data-testid", testId);
            item.AddAttribute(3, "ChildContent", (RenderFragment)(paper =>
            {
                RenderText(paper, 0, Typo.caption, caption);
                RenderText(paper, 1, valueTypo, value);
            }));
            item.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private static void RenderText(RenderTreeBuilder builder, int sequence, Typo typo, object? content)
    {
        // The caller's sequence identifies the region, and the MudText inside always uses 0 to 2.
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudText>(0);
        builder.AddAttribute(1, "Typo", typo);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(text => text.AddContent(0, content)));
        builder.CloseComponent();
        builder.CloseRegion();
    }
}
