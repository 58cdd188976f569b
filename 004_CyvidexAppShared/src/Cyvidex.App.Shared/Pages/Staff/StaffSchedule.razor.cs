/*
 * Shows one staff member's appointments for a seven-day window and lets the user move that window
 * a week back or forward. New parameters or a button press run LoadAsync. LoadAsync reads the org
 * id from the cascaded StaffContext, fetches the schedule through the API client and replaces
 * _visits with the result. BuildRenderTree puts the week buttons in PageShell's actions.
 * PageShell's body shows a spinner, an empty state or the appointment list, chosen from _loading
 * and _visits.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Navigation;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages.Staff;

public class StaffScheduleBody : ComponentBase
{
    private const string EmptyScheduleIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M19,4h-1V2h-2v2H8V2H6v2H5C3.89,4,3.01,4.9,3.01,6L3,20c0,1.1,0.89,2,2,2h14c1.1,0,2-0.9,2-2V6C21,4.9,20.1,4,19,4z M19,20 H5V10h14V20z M9,14H7v-2h2V14z M13,14h-2v-2h2V14z M17,14h-2v-2h2V14z M9,18H7v-2h2V18z M13,18h-2v-2h2V18z M17,18h-2v-2h2V18z\"/></g>";

    /// <summary>
    /// Starts as an empty array rather than null, so the Count check in RenderVisits never meets a
    /// null list.
    /// </summary>
    private IReadOnlyList<AppointmentDto> _visits = Array.Empty<AppointmentDto>();
    /// <summary>
    /// Days from the local start of today, changed only in steps of seven; two presses of the
    /// previous button give -14.
    /// </summary>
    private int _weekOffset;
    /// <summary>
    /// Starts true so the spinner shows before the first fetch; while Staff is null LoadAsync
    /// returns early and this stays true.
    /// </summary>
    private bool _loading = true;

    [CascadingParameter] public StaffContext? Staff { get; set; }
    [Inject] private IStringLocalizer<Resources.Pages.Staff.StaffSchedule> L { get; set; } = default!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Runs again whenever parameters, including the cascaded Staff, are set, and keeps the current
    /// week offset.
    /// </summary>
    protected override Task OnParametersSetAsync() => LoadAsync();

    private async Task ShiftAsync(int days)
    {
        _weekOffset += days;
        await LoadAsync();
    }

    private async Task LoadAsync()
    {
        if (Staff is null)
        {
            return;
        }

        // Set before the await so that a render while the call is pending shows the spinner.
        _loading = true;
        // With an offset of -7 the range runs from the start of the same day last week to seven
        // days after that.
        var from = StaffWindow.LocalDayStart().AddDays(_weekOffset);
        var visits = await Api.GetStaffScheduleAsync(Staff.OrgId, from, from.AddDays(7));
        _visits = visits;
        _loading = false;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageShell>(0);
        builder.AddAttribute(1, "Title", L["StaffScheduleTitle"].Value);
        // The org header is formatted only when a staff context exists; otherwise PageShell gets a
        // null subtitle.
        builder.AddAttribute(2, "Subtitle", Staff is null ? null : string.Format(CL["StaffOrgHeader"].Value, Staff.OrgName));
        builder.AddAttribute(3, "Actions", (RenderFragment)RenderActions);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)RenderVisits);
        builder.CloseComponent();
    }

    private void RenderActions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(0);
        builder.AddAttribute(1, "StartIcon", Icons.Material.Filled.ChevronLeft);
        builder.AddAttribute(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShiftAsync(-7)));
        builder.AddAttribute(3, "data-testid", "staff-schedule-prev");
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(button => button.AddContent(0, CL["PreviousWeek"].Value)));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(5);
        builder.AddAttribute(6, "EndIcon", Icons.Material.Filled.ChevronRight);
        builder.AddAttribute(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShiftAsync(7)));
        builder.AddAttribute(8, "data-testid", "staff-schedule-next");
        builder.AddAttribute(9, "ChildContent", (RenderFragment)(button => button.AddContent(0, CL["NextWeek"].Value)));
        builder.CloseComponent();
    }

    private void RenderVisits(RenderTreeBuilder builder)
    {
        // The loading check comes before the empty check, so the previous list is not shown while
        // a fetch is pending.
        if (_loading)
        {
            builder.OpenComponent<MudProgressCircular>(0);
            builder.AddAttribute(1, "Indeterminate", true);
            builder.AddAttribute(2, "Color", Color.Primary);
            builder.AddAttribute(3, "Class", "d-block mx-auto my-8");
            builder.CloseComponent();
            return;
        }

        if (_visits.Count == 0)
        {
            builder.OpenComponent<EmptyState>(4);
            builder.AddAttribute(5, "Icon", EmptyScheduleIcon);
            builder.AddAttribute(6, "Message", CL["NoAppointmentsInRange"].Value);
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudList<AppointmentDto>>(7);
        builder.AddAttribute(8, "data-testid", "staff-schedule-list");
        builder.AddAttribute(9, "ChildContent", (RenderFragment)(list =>
        {
            foreach (var visit in _visits)
            {
                list.OpenComponent<MudListItem<AppointmentDto>>(0);
                list.AddAttribute(1, "Value", visit);
                list.AddAttribute(2, "ChildContent", (RenderFragment)(item =>
                {
                    RenderText(item, 0, Typo.subtitle1, visit.CustomerDisplayName);
                    // Service names follow the items' Sequence, not their stored order: items with
                    // Sequence 2 and 1, named Cut and Wash, give "Wash, Cut".
                    RenderText(item, 1, Typo.body2, string.Join(", ", visit.Items.OrderBy(i => i.Sequence).Select(i => i.ServiceNameSnapshot)));
                    // Both times are converted to local time; the start shows date and short time,
                    // the end only its short time.
                    RenderText(item, 2, Typo.button, $"{visit.StartsAt.ToLocalTime().ToString("g")} – {visit.EndsAt.ToLocalTime().ToString("t")}");
                }));
                list.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    private static void RenderText(RenderTreeBuilder builder, int sequence, Typo typo, object? content)
    {
        // The region scopes the inner sequence numbers, so each call can reuse 0 to 2 while
        // callers give each text its own sequence.
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudText>(0);
        builder.AddAttribute(1, "Typo", typo);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(text => text.AddContent(0, content)));
        builder.CloseComponent();
        builder.CloseRegion();
    }
}
