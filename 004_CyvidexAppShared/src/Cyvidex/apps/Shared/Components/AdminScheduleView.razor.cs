/*
 * Shows one organisation's appointments for a day or a week, with a toolbar for the view mode,
 * date navigation and a staff filter, plus per-row status actions. All view state sits in private
 * fields: mode, anchor date, staff filter, loaded rows and a loading flag. Each toolbar or row
 * action changes one of these fields or calls the API, then runs LoadAsync. LoadAsync builds the
 * date window from Range and refetches the list. On start, OnInitializedAsync fetches the staff
 * list first and the appointments second. The booking dialogs for a new or rescheduled appointment
 * reload only when the dialog returns a result that was not cancelled.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components.Appointments;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components;

/// <summary>
/// The whole UI comes from the BuildRenderTree override. The lifecycle method and the event
/// handlers change the fields below, and Blazor re-renders after each handler finishes.
/// </summary>
public class AdminScheduleView : ComponentBase
{
    /// <summary>
    /// Used for the staff query and the appointment query, and passed to the booking dialog. Status
    /// updates and cancellations use only the appointment id.
    /// </summary>
    [Parameter, EditorRequired] public Guid OrgId { get; set; }

    [Inject] private IStringLocalizer<Resources.Components.AdminScheduleView> L { get; set; } = null!;
    [Inject] private IDialogService Dialogs { get; set; } = null!;
    [Inject] private ICyvidexApiClient Api { get; set; } = null!;

    private enum ViewMode { Day, Week }

    /// <summary>
    /// Sets both the window length (1 or 7 days) and the step that Prev and Next take.
    /// </summary>
    private ViewMode _mode = ViewMode.Day;
    /// <summary>
    /// Any date inside the shown window. In week mode Range snaps it back to the Sunday, so it does
    /// not need to be a week start.
    /// </summary>
    private DateTime _anchor = DateTime.Today;
    /// <summary>
    /// LoadAsync replaces this list as a whole each time, already sorted by StartsAt.
    /// </summary>
    private List<AppointmentDto> _appointments = new();
    private List<AppointmentStaffMemberDto> _staff = new();
    /// <summary>
    /// Null means all staff. It is passed as-is to the appointment query and is also the value of
    /// the "all staff" option.
    /// </summary>
    private Guid? _staffId;
    /// <summary>
    /// Starts as true, so the first render shows the progress bar rather than the empty state while
    /// OnInitializedAsync is still fetching.
    /// </summary>
    private bool _loading = true;

    /// <summary>
    /// Each nested RenderFragment gets its own builder, so its sequence numbers start again at 0.
    /// The numbers must stay fixed per code position so that Blazor's diff can match frames between
    /// renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "pa-5 mb-6");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "d-flex align-center flex-wrap gap-3");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "flex-grow-1");

        builder.OpenComponent<MudText>(6);
        builder.AddComponentParameter(7, "Typo", Typo.h5);
        builder.AddComponentParameter(8, "Style", "font-weight:700;");
        // The text is read from the localizer at render time, so it follows the current UI
        // culture.
        builder.AddComponentParameter(9, "ChildContent", (RenderFragment)(t => t.AddContent(0, L["Title"].Value)));
        builder.CloseComponent();

        builder.OpenComponent<MudText>(10);
        builder.AddComponentParameter(11, "Typo", Typo.body2);
        builder.AddComponentParameter(12, "Class", "mud-text-secondary");
        builder.AddComponentParameter(13, "ChildContent", (RenderFragment)(t => t.AddContent(0, L["Subtitle"].Value)));
        builder.CloseComponent();

        builder.CloseElement();

        builder.OpenComponent<MudButton>(14);
        builder.AddComponentParameter(15, "Variant", Variant.Filled);
        builder.AddComponentParameter(16, "Color", Color.Primary);
        builder.AddComponentParameter(17, "StartIcon", Icons.Material.Filled.Add);
        // Passing this as the receiver makes Blazor re-render this component after the async
        // handler finishes.
        builder.AddComponentParameter(18, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenNewAppointment));
        // A stable hook for UI tests. The other controls are marked the same way.
        builder.AddComponentParameter(19, "data-testid", "appt-new");
        builder.AddComponentParameter(20, "ChildContent", (RenderFragment)(t => t.AddContent(0, L["NewAppointment"].Value)));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();

        builder.OpenComponent<MudPaper>(21);
        builder.AddComponentParameter(22, "Class", "pa-3 mb-4");
        builder.AddComponentParameter(23, "Elevation", 1);
        builder.AddComponentParameter(24, "Style", "border-radius:12px;");
        builder.AddComponentParameter(25, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenElement(0, "div");
            paper.AddAttribute(1, "class", "d-flex align-center flex-wrap gap-3");

            paper.OpenComponent<MudButtonGroup>(2);
            paper.AddComponentParameter(3, "Variant", Variant.Outlined);
            paper.AddComponentParameter(4, "Size", Size.Small);
            paper.AddComponentParameter(5, "ChildContent", (RenderFragment)(group =>
            {
                group.OpenComponent<MudButton>(0);
                // Only the button for the current mode gets the primary color, which marks it as
                // active.
                group.AddComponentParameter(1, "Color", _mode == ViewMode.Day ? Color.Primary : Color.Default);
                group.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetMode(ViewMode.Day)));
                group.AddComponentParameter(3, "data-testid", "mode-day");
                group.AddComponentParameter(4, "ChildContent", (RenderFragment)(t => t.AddContent(0, L["Day"].Value)));
                group.CloseComponent();

                group.OpenComponent<MudButton>(5);
                group.AddComponentParameter(6, "Color", _mode == ViewMode.Week ? Color.Primary : Color.Default);
                group.AddComponentParameter(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetMode(ViewMode.Week)));
                group.AddComponentParameter(8, "data-testid", "mode-week");
                group.AddComponentParameter(9, "ChildContent", (RenderFragment)(t => t.AddContent(0, L["Week"].Value)));
                group.CloseComponent();
            }));
            paper.CloseComponent();

            paper.OpenComponent<MudIconButton>(6);
            paper.AddComponentParameter(7, "Icon", Icons.Material.Filled.ChevronLeft);
            paper.AddComponentParameter(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Prev));
            paper.AddComponentParameter(9, "data-testid", "nav-prev");
            paper.CloseComponent();

            paper.OpenComponent<MudButton>(10);
            paper.AddComponentParameter(11, "Variant", Variant.Text);
            paper.AddComponentParameter(12, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Today));
            paper.AddComponentParameter(13, "data-testid", "nav-today");
            paper.AddComponentParameter(14, "ChildContent", (RenderFragment)(t => t.AddContent(0, L["Today"].Value)));
            paper.CloseComponent();

            paper.OpenComponent<MudIconButton>(15);
            paper.AddComponentParameter(16, "Icon", Icons.Material.Filled.ChevronRight);
            paper.AddComponentParameter(17, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Next));
            paper.AddComponentParameter(18, "data-testid", "nav-next");
            paper.CloseComponent();

            paper.OpenComponent<MudText>(19);
            paper.AddComponentParameter(20, "Typo", Typo.subtitle1);
            paper.AddComponentParameter(21, "Class", "mx-2");
            // RangeLabel runs on every render and so always reflects the current _mode and
            // _anchor.
            paper.AddComponentParameter(22, "ChildContent", (RenderFragment)(t => t.AddContent(0, RangeLabel())));
            paper.CloseComponent();

            paper.OpenComponent<MudSpacer>(23);
            paper.CloseComponent();

            paper.OpenComponent<MudSelect<Guid?>>(24);
            // Binding is done by hand: the select shows _staffId, and each change goes through
            // OnStaffChanged, which stores the value and reloads.
            paper.AddComponentParameter(25, "Value", _staffId);
            paper.AddComponentParameter(26, "ValueChanged", EventCallback.Factory.Create<Guid?>(this, OnStaffChanged));
            paper.AddComponentParameter(27, "Dense", true);
            paper.AddComponentParameter(28, "Label", L["Staff"].Value);
            paper.AddComponentParameter(29, "Style", "min-width:200px;");
            paper.AddComponentParameter(30, "data-testid", "staff-filter");
            paper.AddComponentParameter(31, "ChildContent", (RenderFragment)(select =>
            {
                select.OpenComponent<MudSelectItem<Guid?>>(0);
                // A null value stands for every staff member and matches the initial _staffId, so
                // this item is selected at start.
                select.AddComponentParameter(1, "Value", (Guid?)null);
                select.AddComponentParameter(2, "ChildContent", (RenderFragment)(t => t.AddContent(0, L["AllStaff"].Value)));
                select.CloseComponent();

                foreach (var s in _staff)
                {
                    // Every item in the loop reuses the same sequence numbers. That is valid
                    // because they come from one code position.
                    select.OpenComponent<MudSelectItem<Guid?>>(3);
                    select.AddComponentParameter(4, "Value", (Guid?)s.UserId);
                    // The foreach variable is new on each pass, so each item's closure shows its
                    // own staff member's name.
                    select.AddComponentParameter(5, "ChildContent", (RenderFragment)(t => t.AddContent(0, s.DisplayName)));
                    select.CloseComponent();
                }
            }));
            paper.CloseComponent();

            paper.CloseElement();
        }));
        builder.CloseComponent();

        // Exactly one of three states renders: the loading bar, the empty message when the fetch
        // returned no rows, or the grid.
        if (_loading)
        {
            builder.OpenComponent<MudProgressLinear>(26);
            builder.AddComponentParameter(27, "Indeterminate", true);
            builder.AddComponentParameter(28, "Color", Color.Primary);
            builder.AddComponentParameter(29, "Class", "mb-4");
            builder.CloseComponent();
        }
        else if (_appointments.Count == 0)
        {
            builder.OpenComponent<EmptyState>(30);
            builder.AddComponentParameter(31, "Icon", Icons.Material.Filled.EventAvailable);
            builder.AddComponentParameter(32, "Message", L["NoAppointments"].Value);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<MudDataGrid<AppointmentDto>>(33);
            builder.AddComponentParameter(34, "Items", (IEnumerable<AppointmentDto>)_appointments);
            builder.AddComponentParameter(35, "Dense", true);
            builder.AddComponentParameter(36, "Striped", true);
            builder.AddComponentParameter(37, "Hover", true);
            builder.AddComponentParameter(38, "Elevation", 2);
            builder.AddComponentParameter(39, "Style", "border-radius:16px;");
            builder.AddComponentParameter(40, "Columns", (RenderFragment)(cols =>
            {
                cols.OpenComponent<PropertyColumn<AppointmentDto, string>>(0);
                cols.AddComponentParameter(1, "Property", (Expression<Func<AppointmentDto, string>>)(a => a.CustomerDisplayName));
                cols.AddComponentParameter(2, "Title", L["Customer"].Value);
                cols.CloseComponent();

                cols.OpenComponent<PropertyColumn<AppointmentDto, string>>(3);
                cols.AddComponentParameter(4, "Property", (Expression<Func<AppointmentDto, string>>)(a => a.PrimaryStaffDisplayName));
                cols.AddComponentParameter(5, "Title", L["Staff"].Value);
                cols.CloseComponent();

                cols.OpenComponent<TemplateColumn<AppointmentDto>>(6);
                cols.AddComponentParameter(7, "Title", L["Start"].Value);
                // Sorting uses the raw StartsAt instant, not the formatted text, so the order
                // stays chronological in every culture.
                cols.AddComponentParameter(8, "SortBy", (Func<AppointmentDto, object>)(a => a.StartsAt));
                cols.AddComponentParameter(9, "CellTemplate", (RenderFragment<CellContext<AppointmentDto>>)(context => cell =>
                {
                    cell.OpenComponent<MudText>(0);
                    cell.AddComponentParameter(1, "Typo", Typo.body2);
                    // The instant is shown in the machine's local zone with the culture's short
                    // date and time ("g").
                    cell.AddComponentParameter(2, "ChildContent", (RenderFragment)(t => t.AddContent(0, context.Item.StartsAt.LocalDateTime.ToString("g"))));
                    cell.CloseComponent();
                }));
                cols.CloseComponent();

                cols.OpenComponent<TemplateColumn<AppointmentDto>>(10);
                cols.AddComponentParameter(11, "Title", L["Status"].Value);
                // Sorts by the enum value itself, so the order follows the enum definition, not
                // the displayed text.
                cols.AddComponentParameter(12, "SortBy", (Func<AppointmentDto, object>)(a => a.Status));
                cols.AddComponentParameter(13, "CellTemplate", (RenderFragment<CellContext<AppointmentDto>>)(context => cell =>
                {
                    cell.OpenComponent<MudChip<string>>(0);
                    cell.AddComponentParameter(1, "Size", (Size?)Size.Small);
                    cell.AddComponentParameter(2, "Variant", (Variant?)Variant.Outlined);
                    cell.AddComponentParameter(3, "Color", (Color?)StatusColor(context.Item.Status));
                    cell.AddComponentParameter(4, "ChildContent", (RenderFragment)(t => t.AddContent(0, context.Item.Status.ToString())));
                    cell.CloseComponent();
                }));
                cols.CloseComponent();

                cols.OpenComponent<TemplateColumn<AppointmentDto>>(14);
                cols.AddComponentParameter(15, "Title", L["Actions"].Value);
                cols.AddComponentParameter(16, "CellTemplate", (RenderFragment<CellContext<AppointmentDto>>)(context => cell =>
                {
                    // Completed, cancelled and no-show rows return early, so their cell stays
                    // empty and they have no menu.
                    if (!IsActionable(context.Item.Status)) return;

                    cell.OpenComponent<MudMenu>(0);
                    cell.AddComponentParameter(1, "Icon", Icons.Material.Filled.MoreVert);
                    cell.AddComponentParameter(2, "Dense", true);
                    cell.AddComponentParameter(3, "data-testid", "appt-menu");
                    cell.AddComponentParameter(4, "ChildContent", (RenderFragment)(menu =>
                    {
                        menu.OpenComponent<MudMenuItem>(0);
                        // The row's DTO is captured here. After the call LoadAsync swaps in fresh
                        // DTOs, so this instance is only used once.
                        menu.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetStatus(context.Item, AppointmentStatus.CheckedIn)));
                        menu.AddComponentParameter(2, "data-testid", "appt-checkin");
                        menu.AddComponentParameter(3, "ChildContent", (RenderFragment)(t => t.AddContent(0, L["MarkCheckedIn"].Value)));
                        menu.CloseComponent();

                        menu.OpenComponent<MudMenuItem>(4);
                        menu.AddComponentParameter(5, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetStatus(context.Item, AppointmentStatus.Completed)));
                        menu.AddComponentParameter(6, "data-testid", "appt-complete");
                        menu.AddComponentParameter(7, "ChildContent", (RenderFragment)(t => t.AddContent(0, L["MarkCompleted"].Value)));
                        menu.CloseComponent();

                        menu.OpenComponent<MudMenuItem>(8);
                        menu.AddComponentParameter(9, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetStatus(context.Item, AppointmentStatus.NoShow)));
                        menu.AddComponentParameter(10, "data-testid", "appt-noshow");
                        menu.AddComponentParameter(11, "ChildContent", (RenderFragment)(t => t.AddContent(0, L["MarkNoShow"].Value)));
                        menu.CloseComponent();

                        menu.OpenComponent<MudMenuItem>(12);
                        menu.AddComponentParameter(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Reschedule(context.Item)));
                        menu.AddComponentParameter(14, "data-testid", "appt-reschedule");
                        menu.AddComponentParameter(15, "ChildContent", (RenderFragment)(t => t.AddContent(0, L["Reschedule"].Value)));
                        menu.CloseComponent();

                        menu.OpenComponent<MudMenuItem>(16);
                        menu.AddComponentParameter(17, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Cancel(context.Item)));
                        menu.AddComponentParameter(18, "data-testid", "appt-cancel");
                        menu.AddComponentParameter(19, "ChildContent", (RenderFragment)(t => t.AddContent(0, L["Cancel"].Value)));
                        menu.CloseComponent();
                    }));
                    cell.CloseComponent();
                }));
                cols.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Staff is awaited before appointments. Since _loading is already true, the render after the
    /// first await still shows the progress bar.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        var staff = await Api.GetAppointmentStaffAsync(OrgId);
        _staff = staff.ToList();
        await LoadAsync();
    }

    /// <summary>
    /// Builds the query window from _mode and _anchor. For a Wednesday anchor, DayOfWeek is 3, so
    /// start moves back 3 days to Sunday and days is 7. That gives From as Sunday at local midnight
    /// and To as the next Sunday at midnight. Day mode gives that day's midnight to the next
    /// midnight.
    /// </summary>
    private (DateTimeOffset From, DateTimeOffset To) Range()
    {
        var start = _mode == ViewMode.Day
            ? _anchor.Date
            : _anchor.Date.AddDays(-(int)_anchor.DayOfWeek); // Sunday
        var days = _mode == ViewMode.Day ? 1 : 7;
        // The offset is the local zone's offset at the start moment, so From is local midnight as
        // an absolute instant. AddDays keeps that same offset for To.
        var from = new DateTimeOffset(start, TimeZoneInfo.Local.GetUtcOffset(start));
        return (from, from.AddDays(days));
    }

    /// <summary>
    /// Day mode prints the long date ("D"). Week mode prints the first and last day in short form;
    /// one day is taken off To because To falls on the following Sunday.
    /// </summary>
    private string RangeLabel()
    {
        var (from, to) = Range();
        return _mode == ViewMode.Day
            ? from.LocalDateTime.ToString("D")
            : $"{from.LocalDateTime:d} – {to.AddDays(-1).LocalDateTime:d}";
    }

    /// <summary>
    /// _loading is set before the first await, so Blazor's render at that await shows the progress
    /// bar during the fetch. The second render, after the handler finishes, shows the rows.
    /// </summary>
    private async Task LoadAsync()
    {
        _loading = true;
        var (from, to) = Range();
        var rows = await Api.GetOrgAppointmentsAsync(OrgId, from, to, _staffId);
        // Sorted here by start time, so the grid opens in chronological order whatever order the
        // API returns.
        _appointments = rows.OrderBy(a => a.StartsAt).ToList();
        _loading = false;
    }

    /// <summary>
    /// Changing mode keeps _anchor, so going from Day to Week shows the week that contains the day
    /// being viewed.
    /// </summary>
    private async Task SetMode(ViewMode m) { _mode = m; await LoadAsync(); }
    /// <summary>
    /// The step matches the window, so in week mode the anchor moves exactly one week and Range
    /// snaps to the same weekday alignment.
    /// </summary>
    private async Task Prev() { _anchor = _anchor.AddDays(_mode == ViewMode.Day ? -1 : -7); await LoadAsync(); }
    private async Task Next() { _anchor = _anchor.AddDays(_mode == ViewMode.Day ? 1 : 7); await LoadAsync(); }
    /// <summary>
    /// Resets the anchor to the local current date and keeps the mode, so week mode jumps to the
    /// current week.
    /// </summary>
    private async Task Today() { _anchor = DateTime.Today; await LoadAsync(); }
    private async Task OnStaffChanged(Guid? id) { _staffId = id; await LoadAsync(); }

    /// <summary>
    /// Sends the new status together with the RowVersion the row was loaded with. The reload then
    /// brings in both the new status and the row's new RowVersion.
    /// </summary>
    private async Task SetStatus(AppointmentDto a, AppointmentStatus status)
    {
        await Api.UpdateAppointmentStatusAsync(a.Id, new AppointmentStatusUpdateDto(status, a.RowVersion));
        await LoadAsync();
    }

    /// <summary>
    /// Only the appointment id is sent. The reload removes or restyles the row according to what
    /// the API now returns.
    /// </summary>
    private async Task Cancel(AppointmentDto a)
    {
        await Api.CancelAppointmentAsync(a.Id);
        await LoadAsync();
    }

    /// <summary>
    /// The dialog is scoped to the organisation through OrgId. A null result or a cancelled one
    /// skips the reload, so the grid stays as it was.
    /// </summary>
    private async Task OpenNewAppointment()
    {
        var parameters = new DialogParameters { { "OrgId", OrgId } };
        var dialog = await Dialogs.ShowAsync<AdminBookingDialog>(L["NewAppointment"], parameters);
        var result = await dialog.Result;
        if (result is not null && !result.Canceled) await LoadAsync();
    }

    /// <summary>
    /// Opens the same booking dialog as a new appointment, with RescheduleAppointmentId added. The
    /// reload follows the same rule: only when the result is present and not cancelled.
    /// </summary>
    private async Task Reschedule(AppointmentDto a)
    {
        var parameters = new DialogParameters
        {
            { "OrgId", OrgId },
            { "RescheduleAppointmentId", a.Id },
        };
        var dialog = await Dialogs.ShowAsync<AdminBookingDialog>(L["Reschedule"], parameters);
        var result = await dialog.Result;
        if (result is not null && !result.Canceled) await LoadAsync();
    }

    /// <summary>
    /// Only these two states get the row menu. The menu still offers "checked in" for a row that is
    /// already CheckedIn.
    /// </summary>
    private static bool IsActionable(AppointmentStatus s) =>
        s is AppointmentStatus.Scheduled or AppointmentStatus.CheckedIn;

    /// <summary>
    /// Maps each status to a chip color. Any value not listed falls back to Default.
    /// </summary>
    private static Color StatusColor(AppointmentStatus status) => status switch
    {
        AppointmentStatus.Scheduled => Color.Info,
        AppointmentStatus.CheckedIn => Color.Primary,
        AppointmentStatus.Completed => Color.Success,
        AppointmentStatus.Cancelled => Color.Error,
        AppointmentStatus.NoShow => Color.Warning,
        _ => Color.Default,
    };
}
