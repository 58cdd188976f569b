/*
 * Loads an organisation's appointment staff, lets the user pick one member, and edits that
 * member's recurring weekly hours and dated schedule exceptions. The render methods build the UI
 * by hand from a few shared fields: `_staff`, `_selected`, the seven-row `_week` grid,
 * `_exceptions` and the new-exception form fields. `OnInitializedAsync` fills the staff list and
 * can preselect a member. `OnStaffChangedAsync` reloads hours and exceptions for the chosen
 * member. Weekly-hour edits stay local until `SaveHoursAsync` sends the whole week, while each
 * exception is added or deleted through the API one at a time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Resources.Components;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components;

/// <summary>
/// Availability manager: a staff member's recurring weekly hours and the exceptions on
/// top of them.
/// </summary>
public class StaffAvailabilityView : ComponentBase
{
    /// <summary>
    /// SVG path markup, passed as the `Icon` or `StartIcon` parameter of the MudBlazor buttons and
    /// the empty state below.
    /// </summary>
    private const string PeopleIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M16 11c1.66 0 2.99-1.34 2.99-3S17.66 5 16 5c-1.66 0-3 1.34-3 3s1.34 3 3 3zm-8 0c1.66 0 2.99-1.34 2.99-3S9.66 5 8 5C6.34 5 5 6.34 5 8s1.34 3 3 3zm0 2c-2.33 0-7 1.17-7 3.5V19h14v-2.5c0-2.33-4.67-3.5-7-3.5zm8 0c-.29 0-.62.02-.97.05 1.16.84 1.97 1.97 1.97 3.45V19h6v-2.5c0-2.33-4.67-3.5-7-3.5z\"/>";
    private const string AddIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z\"/>";
    private const string DeleteIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6 19c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7H6v12zM19 4h-3.5l-1-1h-5l-1 1H5v2h14V4z\"/>";

    [Inject] private ILogger<StaffAvailabilityView> Logger { get; set; } = default!;
    [Inject] private IStringLocalizer<Resources.Components.StaffAvailabilityView> L { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Passed as the first argument of every API call, so all staff, hours and exceptions are read
    /// and written within this one organisation.
    /// </summary>
    [Parameter, EditorRequired] public Guid OrgId { get; set; }

    /// <summary>
    /// An optional staff member to preselect.
    /// </summary>
    [Parameter] public Guid? StaffUserId { get; set; }

    /// <summary>
    /// Filled once in `OnInitializedAsync` and never reloaded; an empty list makes the body show
    /// the no-staff empty state instead of the picker.
    /// </summary>
    private List<AppointmentStaffMemberDto> _staff = new();
    /// <summary>
    /// Null until a member is picked. The hours and exception panels render only when it is set,
    /// and the save, add and delete handlers return early when it is null.
    /// </summary>
    private AppointmentStaffMemberDto? _selected;

    /// <summary>Seven rows, Monday first, always present regardless of what's stored — a day
    /// with no windows is shown as closed.</summary>
    private readonly List<DayRow> _week = _dayOrder
        .Select(d => new DayRow { DayOfWeek = (int)d })
        .ToList();

    /// <summary>
    /// Replaced with a new list on each staff switch, then changed in place by the add and delete
    /// handlers so the list on screen follows the server without a reload.
    /// </summary>
    private List<StaffScheduleExceptionDto> _exceptions = new();

    /// <summary>
    /// New-exception form state. It is not cleared after a successful add, so the next exception
    /// starts from the previous values.
    /// </summary>
    private TimeSpan? _newExceptionStart, _newExceptionEnd;
    private DateTime? _newExceptionDate = DateTime.Today;
    /// <summary>
    /// Starts as a day off, so only a date is needed before Add is enabled.
    /// </summary>
    private bool _newExceptionIsDayOff = true;

    /// <summary>
    /// Starts true so the first render shows only a progress bar, before the staff request has
    /// returned.
    /// </summary>
    private bool _loading = true;
    /// <summary>
    /// Set for the length of an API call and used to disable the matching button, which blocks a
    /// second click while the first request is pending.
    /// </summary>
    private bool _savingHours, _addingException;
    /// <summary>
    /// Bumped on each staff selection. Loads that finish after a newer selection see a different
    /// value and discard their results.
    /// </summary>
    private int _staffLoadVersion;

    /// <summary>
    /// .NET's day enum starts at Sunday; a working week reads better Monday-first.
    /// Order only — <see cref="DayRow.DayOfWeek"/> still carries the real <see cref="DayOfWeek"/>
    /// cast so nothing downstream sees a different numbering.
    /// </summary>
    private static readonly DayOfWeek[] _dayOrder =
    [
        DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday,
        DayOfWeek.Thursday, DayOfWeek.Friday, DayOfWeek.Saturday, DayOfWeek.Sunday,
    ];

    /// <summary>
    /// Save stays disabled until every window is a proper start-before-end span.
    /// </summary>
    private bool HoursValid => _week.All(d => d.Windows.All(w =>
        w.Start is not null && w.End is not null && w.Start < w.End));

    /// <summary>
    /// A day off needs only a date. A partial-day exception also needs both times with start before
    /// end, for example 10:00 to 12:00; 12:00 to 12:00 is rejected.
    /// </summary>
    private bool NewExceptionValid =>
        _newExceptionDate is not null
        && (_newExceptionIsDayOff
            || (_newExceptionStart is not null && _newExceptionEnd is not null && _newExceptionStart < _newExceptionEnd));

    /// <summary>
    /// Wraps the whole body in `PageShell` with localized title and subtitle. The body is passed as
    /// a `RenderFragment`, so `RenderBody` runs whenever the shell renders its content.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageShell>(0);
        builder.AddComponentParameter(1, "Title", L["Title"].Value);
        builder.AddComponentParameter(2, "Subtitle", L["Subtitle"].Value);
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)RenderBody);
        builder.CloseComponent();
    }

    /// <summary>
    /// Early returns set the order of precedence: loading bar first, then the no-staff message,
    /// then the picker. The hours and exception panels appear only once a member is selected.
    /// </summary>
    private void RenderBody(RenderTreeBuilder builder)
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

        if (_staff.Count == 0)
        {
            builder.OpenComponent<EmptyState>(4);
            builder.AddComponentParameter(5, "Icon", PeopleIcon);
            builder.AddComponentParameter(6, "Message", L["NoStaff"].Value);
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudPaper>(7);
        builder.AddComponentParameter(8, "Class", "pa-4 mb-6");
        builder.AddComponentParameter(9, "Elevation", 2);
        builder.AddComponentParameter(10, "Style", "border-radius: 16px;");
        builder.AddComponentParameter(11, "ChildContent", (RenderFragment)RenderStaffPicker);
        builder.CloseComponent();

        // With no member selected, only the picker is shown.
        if (_selected is null) return;

        builder.OpenComponent<MudText>(12);
        builder.AddComponentParameter(13, "Typo", Typo.h6);
        builder.AddComponentParameter(14, "Class", "mb-4");
        builder.AddComponentParameter(15, "ChildContent", Text(_selected.DisplayName));
        builder.CloseComponent();

        builder.OpenComponent<MudPaper>(16);
        builder.AddComponentParameter(17, "Class", "pa-4 mb-6");
        builder.AddComponentParameter(18, "Elevation", 2);
        builder.AddComponentParameter(19, "Style", "border-radius: 16px;");
        builder.AddComponentParameter(20, "ChildContent", (RenderFragment)RenderWeeklyHours);
        builder.CloseComponent();

        builder.OpenComponent<MudPaper>(21);
        builder.AddComponentParameter(22, "Class", "pa-4 mb-6");
        builder.AddComponentParameter(23, "Elevation", 2);
        builder.AddComponentParameter(24, "Style", "border-radius: 16px;");
        builder.AddComponentParameter(25, "ChildContent", (RenderFragment)RenderExceptions);
        builder.CloseComponent();
    }

    private void RenderStaffPicker(RenderTreeBuilder builder)
    {
        // The select's value is the DTO itself. `ToStringFunc` shows the display name and turns a
        // null selection into an empty string. Each change goes through `OnStaffChangedAsync`,
        // which clears and reloads both panels.
        builder.OpenComponent<MudSelect<AppointmentStaffMemberDto>>(0);
        builder.AddComponentParameter(1, "Value", _selected);
        builder.AddComponentParameter(2, "ValueChanged",
            EventCallback.Factory.Create<AppointmentStaffMemberDto>(this, OnStaffChangedAsync));
        builder.AddComponentParameter(3, "Label", L["StaffMember"].Value);
        builder.AddComponentParameter(4, "ToStringFunc",
            new Func<AppointmentStaffMemberDto?, string>(s => s?.DisplayName ?? string.Empty));
        builder.AddComponentParameter(5, "Variant", Variant.Outlined);
        builder.AddComponentParameter(6, "Dense", true);
        builder.AddComponentParameter(7, "ChildContent", (RenderFragment)(items =>
        {
            // Each item in the loop reuses sequence numbers 8 to 10, so Blazor matches the items
            // by their position in the list.
            foreach (var member in _staff)
            {
                items.OpenComponent<MudSelectItem<AppointmentStaffMemberDto>>(8);
                items.AddComponentParameter(9, "Value", member);
                items.AddComponentParameter(10, "ChildContent", Text(member.DisplayName));
                items.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    private void RenderWeeklyHours(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(0);
        builder.AddComponentParameter(1, "Typo", Typo.h6);
        builder.AddComponentParameter(2, "Class", "mb-3");
        builder.AddComponentParameter(3, "ChildContent", Text(L["WeeklyHours"]));
        builder.CloseComponent();

        // Iterates Monday to Sunday in `_dayOrder` order. Each day shows its name, an Add button,
        // and either the Closed text or one row per window.
        foreach (var day in _week)
        {
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "mb-3");

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "d-flex align-center mb-2");
            builder.OpenComponent<MudText>(8);
            builder.AddComponentParameter(9, "Typo", Typo.subtitle2);
            builder.AddComponentParameter(10, "Class", "flex-grow-1");
            // `DayOfWeek` holds the real `System.DayOfWeek` value, so `DayName` can cast it
            // straight back.
            builder.AddComponentParameter(11, "ChildContent", Text(DayName(day.DayOfWeek)));
            builder.CloseComponent();
            builder.OpenComponent<MudButton>(12);
            builder.AddComponentParameter(13, "Size", Size.Small);
            builder.AddComponentParameter(14, "Variant", Variant.Outlined);
            builder.AddComponentParameter(15, "StartIcon", AddIcon);
            // The lambda captures this iteration's `day`, so each button adds a window only to its
            // own row.
            builder.AddComponentParameter(16, "OnClick",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => AddWindow(day)));
            builder.AddComponentParameter(17, "ChildContent", Text(L["AddWindow"]));
            builder.CloseComponent();
            builder.CloseElement();

            if (day.Windows.Count == 0)
            {
                builder.OpenComponent<MudText>(18);
                builder.AddComponentParameter(19, "Typo", Typo.body2);
                builder.AddComponentParameter(20, "Class", "mud-text-secondary");
                builder.AddComponentParameter(21, "ChildContent", Text(L["Closed"]));
                builder.CloseComponent();
            }
            else
            {
                foreach (var window in day.Windows)
                {
                    builder.OpenElement(22, "div");
                    builder.AddAttribute(23, "class", "d-flex align-center flex-wrap gap-3 mb-2");
                    // The setters write straight into the `WindowRow`. Nothing reaches the server
                    // until Save is clicked, and switching staff discards the unsaved edits.
                    AddTimePicker(builder, 24, L["Start"], window.Start, value => window.Start = value);
                    AddTimePicker(builder, 25, L["End"], window.End, value => window.End = value);
                    builder.OpenComponent<MudIconButton>(26);
                    builder.AddComponentParameter(27, "Icon", DeleteIcon);
                    builder.AddComponentParameter(28, "Color", Color.Error);
                    builder.AddComponentParameter(29, "Size", Size.Small);
                    // Removes this exact `WindowRow` from the local list only. The removal goes to
                    // the server only on the next save, as part of the full week.
                    builder.AddComponentParameter(30, "OnClick",
                        EventCallback.Factory.Create<MouseEventArgs>(this, () => day.Windows.Remove(window)));
                    builder.CloseComponent();
                    builder.CloseElement();
                }
            }

            builder.CloseElement();
        }

        builder.OpenElement(31, "div");
        builder.AddAttribute(32, "class", "d-flex justify-end mt-3");
        builder.OpenComponent<MudButton>(33);
        builder.AddComponentParameter(34, "Variant", Variant.Filled);
        builder.AddComponentParameter(35, "Color", Color.Primary);
        // Save is disabled while any window is incomplete or reversed, and while a save is in
        // progress. A week with no windows counts as valid, so an empty payload can be saved.
        builder.AddComponentParameter(36, "Disabled", !HoursValid || _savingHours);
        builder.AddComponentParameter(37, "OnClick",
            EventCallback.Factory.Create<MouseEventArgs>(this, SaveHoursAsync));
        builder.AddComponentParameter(38, "data-testid", "availability-save");
        builder.AddComponentParameter(39, "ChildContent", Text(L["SaveHours"]));
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void RenderExceptions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(0);
        builder.AddComponentParameter(1, "Typo", Typo.h6);
        builder.AddComponentParameter(2, "Class", "mb-3");
        builder.AddComponentParameter(3, "ChildContent", Text(L["Exceptions"]));
        builder.CloseComponent();

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "d-flex align-center flex-wrap gap-3 mb-4");

        builder.OpenComponent<MudDatePicker>(6);
        builder.AddComponentParameter(7, "Label", L["Date"].Value);
        builder.AddComponentParameter(8, "Variant", Variant.Outlined);
        builder.AddComponentParameter(9, "Margin", Margin.Dense);
        builder.AddComponentParameter(10, "Style", "max-width: 200px;");
        builder.AddComponentParameter(11, "data-testid", "availability-name-input");
        builder.AddComponentParameter(12, "Date", _newExceptionDate);
        builder.AddComponentParameter(13, "DateChanged",
            EventCallback.Factory.Create<DateTime?>(this, value => _newExceptionDate = value));
        builder.CloseComponent();

        builder.OpenComponent<MudSwitch<bool>>(14);
        builder.AddComponentParameter(15, "Color", Color.Primary);
        builder.AddComponentParameter(16, "Label", L["DayOff"].Value);
        builder.AddComponentParameter(17, "Value", _newExceptionIsDayOff);
        builder.AddComponentParameter(18, "ValueChanged",
            EventCallback.Factory.Create<bool>(this, value => _newExceptionIsDayOff = value));
        builder.CloseComponent();

        // The time pickers appear only for a partial-day exception. Start and end values typed
        // earlier are kept, but they are ignored while day off is switched on.
        if (!_newExceptionIsDayOff)
        {
            AddTimePicker(builder, 19, L["Start"], _newExceptionStart, value => _newExceptionStart = value);
            AddTimePicker(builder, 20, L["End"], _newExceptionEnd, value => _newExceptionEnd = value);
        }

        builder.OpenComponent<MudButton>(21);
        builder.AddComponentParameter(22, "Variant", Variant.Filled);
        builder.AddComponentParameter(23, "Color", Color.Primary);
        builder.AddComponentParameter(24, "StartIcon", AddIcon);
        // Uses the same `NewExceptionValid` rule that `AddExceptionAsync` checks again, so the
        // button state and the handler agree.
        builder.AddComponentParameter(25, "Disabled", !NewExceptionValid || _addingException);
        builder.AddComponentParameter(26, "OnClick",
            EventCallback.Factory.Create<MouseEventArgs>(this, AddExceptionAsync));
        builder.AddComponentParameter(27, "data-testid", "availability-new");
        builder.AddComponentParameter(28, "ChildContent", Text(L["Add"]));
        builder.CloseComponent();

        builder.CloseElement();

        if (_exceptions.Count == 0)
        {
            builder.OpenComponent<MudText>(29);
            builder.AddComponentParameter(30, "Typo", Typo.body2);
            builder.AddComponentParameter(31, "Class", "mud-text-secondary");
            builder.AddComponentParameter(32, "ChildContent", Text(L["NoExceptions"]));
            builder.CloseComponent();
            return;
        }

        // Exceptions are listed in `_exceptions` order: load order first, then newly added ones at
        // the end.
        builder.OpenComponent<MudList<StaffScheduleExceptionDto>>(33);
        builder.AddComponentParameter(34, "Dense", true);
        builder.AddComponentParameter(35, "ChildContent", (RenderFragment)(items =>
        {
            foreach (var ex in _exceptions)
            {
                items.OpenComponent<MudListItem<StaffScheduleExceptionDto>>(36);
                items.AddComponentParameter(37, "data-testid", "availability-row");
                items.AddComponentParameter(38, "ChildContent", (RenderFragment)(row => RenderExceptionRow(row, ex)));
                items.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Shows the date in invariant `yyyy-MM-dd` form, so it does not change with the UI culture.
    /// Below it goes either the day-off label or the start and end times.
    /// </summary>
    private void RenderExceptionRow(RenderTreeBuilder builder, StaffScheduleExceptionDto ex)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex align-center");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "flex-grow-1");
        builder.OpenComponent<MudText>(4);
        builder.AddComponentParameter(5, "Typo", Typo.body2);
        builder.AddComponentParameter(6, "ChildContent",
            Text(ex.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)));
        builder.CloseComponent();
        builder.OpenComponent<MudText>(7);
        builder.AddComponentParameter(8, "Typo", Typo.caption);
        builder.AddComponentParameter(9, "Class", "mud-text-secondary");
        builder.AddComponentParameter(10, "ChildContent", Text(ex.IsDayOff
            ? L["DayOff"].Value
            : FormatMinutes(ex.StartMinutes) + " – " + FormatMinutes(ex.EndMinutes)));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenComponent<MudIconButton>(11);
        builder.AddComponentParameter(12, "Icon", DeleteIcon);
        builder.AddComponentParameter(13, "Color", Color.Error);
        builder.AddComponentParameter(14, "Size", Size.Small);
        builder.AddComponentParameter(15, "OnClick",
            EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteExceptionAsync(ex)));
        builder.AddComponentParameter(16, "data-testid", "availability-delete");
        builder.CloseComponent();

        builder.CloseElement();
    }

    /// <summary>
    /// Wraps the picker in its own region. Its inner sequence numbers 0 to 6 can then repeat for
    /// the start and end pickers, while the caller's `sequence` (24/25 or 19/20) keeps the two
    /// apart.
    /// </summary>
    private void AddTimePicker(RenderTreeBuilder builder, int sequence, string label, TimeSpan? time, Action<TimeSpan?> setTime)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudTimePicker>(0);
        builder.AddComponentParameter(1, "Label", label);
        builder.AddComponentParameter(2, "Variant", Variant.Outlined);
        builder.AddComponentParameter(3, "Margin", Margin.Dense);
        builder.AddComponentParameter(4, "Style", "max-width: 150px;");
        builder.AddComponentParameter(5, "Time", time);
        builder.AddComponentParameter(6, "TimeChanged", EventCallback.Factory.Create<TimeSpan?>(this, setTime));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Turns a string into a fragment for `ChildContent`. Localized strings convert implicitly when
    /// passed in.
    /// </summary>
    private static RenderFragment Text(string? value) => builder => builder.AddContent(0, value);

    /// <summary>
    /// Fetches the staff list and optionally preselects a member. Any failure is logged as a
    /// warning and not shown to the user. The `finally` block still clears `_loading`, so the page
    /// leaves the progress bar even after an error.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            var members = await Api.GetAppointmentStaffAsync(OrgId);
            _staff = members.ToList();

            if (StaffUserId is { } preselect)
            {
                // An id that matches no member leaves nothing selected, and the user sees only the
                // picker.
                var match = _staff.FirstOrDefault(s => s.UserId == preselect);
                // Awaited here so the preselected member's hours and exceptions finish loading
                // before `_loading` is cleared.
                if (match is not null) await OnStaffChangedAsync(match);
            }
        }
        catch (Exception ex)
        {
            Logger.LogWarning(ex, "Appointments.StaffAvailability.Load failed");
        }
        finally
        {
            _loading = false;
        }
    }

    /// <summary>
    /// Clears the grid and exceptions, then loads hours and exceptions in two sequential calls. A
    /// version check after each await drops results that belong to an earlier selection.
    /// </summary>
    private async Task OnStaffChangedAsync(AppointmentStaffMemberDto? staff)
    {
        _selected = staff;
        // Example: picking A sets version 1, then picking B sets version 2 before A's hours
        // arrive. A's call then sees 1 ≠ 2 and returns without touching the grid.
        var version = ++_staffLoadVersion;

        // Clear first so switching staff members never briefly shows the previous
        // member's schedule between the two awaits below.
        foreach (var day in _week) day.Windows.Clear();
        _exceptions = new();

        // A null selection leaves the panels empty and calls nothing.
        if (staff is null) return;

        var hours = await Api.GetStaffWorkingHoursAsync(OrgId, staff.UserId);
        if (version != _staffLoadVersion) return;
        foreach (var h in hours)
        {
            // Matches stored rows to a grid row by the day number. A stored day that matches none
            // of the seven rows is skipped, and several windows on the same day are appended in
            // the order they were received. For example, 540 and 1020 minutes become 09:00 and
            // 17:00.
            _week.FirstOrDefault(d => d.DayOfWeek == h.DayOfWeek)?.Windows.Add(new WindowRow
            {
                Start = TimeSpan.FromMinutes(h.StartMinutes),
                End = TimeSpan.FromMinutes(h.EndMinutes),
            });
        }

        var exceptions = await Api.GetStaffExceptionsAsync(OrgId, staff.UserId);
        if (version != _staffLoadVersion) return;
        _exceptions = exceptions.ToList();

        // Requests a re-render now that both loads have filled the fields for the current member.
        StateHasChanged();
    }

    /// <summary>
    /// New windows default to 09:00 to 17:00, so they pass `HoursValid` straight away.
    /// </summary>
    private void AddWindow(DayRow day) =>
        day.Windows.Add(new WindowRow { Start = TimeSpan.FromHours(9), End = TimeSpan.FromHours(17) });

    private async Task SaveHoursAsync()
    {
        // Repeats the button's condition in case the handler runs while the data is invalid or
        // nothing is selected.
        if (_selected is null || !HoursValid) return;

        _savingHours = true;
        try
        {
            // Flattens the grid Monday first into one DTO per window, in whole minutes. For
            // example, Tuesday 09:30 to 13:00 becomes (2, 570, 780). The `!` operators rely on
            // `HoursValid` having been checked above.
            var payload = _week.SelectMany(d => d.Windows.Select(w => new StaffWorkingHoursDto(
                d.DayOfWeek,
                (int)w.Start!.Value.TotalMinutes,
                (int)w.End!.Value.TotalMinutes))).ToList();

            // Sends the whole week in one call; the grid is not reloaded afterwards.
            await Api.SetStaffWorkingHoursAsync(OrgId, _selected.UserId, payload);

            Snackbar.Add(L["HoursSaved"], Severity.Success);
            Logger.LogInformation("Appointments.StaffAvailability.SaveHours ok userId={UserId} windows={Count}",
                _selected.UserId, payload.Count);
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Appointments.StaffAvailability.SaveHours failed userId={UserId}", _selected.UserId);
            // Logged and then rethrown, so the failure still reaches the caller of the event
            // handler; the success snackbar is skipped.
            throw;
        }
        finally
        {
            _savingHours = false;
        }
    }

    private async Task AddExceptionAsync()
    {
        // The separate date null test means `.Value` below is reached only when a date is set.
        if (_selected is null || !NewExceptionValid || _newExceptionDate is null) return;

        _addingException = true;
        try
        {
            // Keeps only the calendar date and drops any time of day from the picker value.
            var date = DateOnly.FromDateTime(_newExceptionDate.Value);
            var created = await Api.AddStaffExceptionAsync(OrgId, _selected.UserId,
                new StaffScheduleExceptionCreateDto(
                    date,
                    _newExceptionIsDayOff,
                    _newExceptionIsDayOff ? null : (int)_newExceptionStart!.Value.TotalMinutes,
                    _newExceptionIsDayOff ? null : (int)_newExceptionEnd!.Value.TotalMinutes));
            // A null result adds no row, though the success message is still shown.
            if (created is not null) _exceptions.Add(created);

            Snackbar.Add(L["ExceptionAdded"], Severity.Success);
            Logger.LogInformation("Appointments.StaffAvailability.AddException ok userId={UserId} isDayOff={IsDayOff}",
                _selected.UserId, _newExceptionIsDayOff);
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Appointments.StaffAvailability.AddException failed userId={UserId}", _selected.UserId);
            throw;
        }
        finally
        {
            _addingException = false;
        }
    }

    /// <summary>
    /// Calls the API first and removes the row only if the call succeeds, so a failed delete leaves
    /// the row in the list. Unlike add and save, it has no busy flag.
    /// </summary>
    private async Task DeleteExceptionAsync(StaffScheduleExceptionDto ex)
    {
        if (_selected is null) return;
        try
        {
            await Api.DeleteStaffExceptionAsync(OrgId, _selected.UserId, ex.Id);
            // Removal uses the DTO instance captured when the row was rendered.
            _exceptions.Remove(ex);

            Snackbar.Add(L["ExceptionDeleted"], Severity.Success);
            Logger.LogInformation("Appointments.StaffAvailability.DeleteException ok userId={UserId} exceptionId={ExceptionId}",
                _selected.UserId, ex.Id);
        }
        catch (Exception err)
        {
            Logger.LogError(err, "Appointments.StaffAvailability.DeleteException failed userId={UserId} exceptionId={ExceptionId}",
                _selected.UserId, ex.Id);
            // Rethrown after logging, in the same way as the other write handlers.
            throw;
        }
    }

    /// <summary>
    /// Localized day name in the current UI culture, for example "Monday" under an English culture.
    /// </summary>
    private static string DayName(int dayOfWeek) =>
        CultureInfo.CurrentUICulture.DateTimeFormat.GetDayName((DayOfWeek)dayOfWeek);

    /// <summary>
    /// Renders minutes since midnight as HH:mm, for example 570 becomes 09:30. Because only `Hours`
    /// and `Minutes` are read, 1440 becomes 00:00.
    /// </summary>
    private static string FormatMinutes(int? minutes)
    {
        if (minutes is null) return "—";
        var t = TimeSpan.FromMinutes(minutes.Value);
        return $"{t.Hours:D2}:{t.Minutes:D2}";
    }

    /// <summary>
    /// One grid row per weekday. `Windows` is read-only as a property, but the list itself is
    /// cleared, filled and edited in place.
    /// </summary>
    private sealed class DayRow
    {
        public int DayOfWeek { get; set; }
        public List<WindowRow> Windows { get; } = new();
    }

    /// <summary>
    /// Both ends are nullable because a time picker can be cleared; `HoursValid` blocks saving
    /// until both are set and in order.
    /// </summary>
    private sealed class WindowRow
    {
        public TimeSpan? Start { get; set; }
        public TimeSpan? End { get; set; }
    }
}
