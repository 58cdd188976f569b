/*
 * Renders a page, wrapped in a PtAdminGuard component, that lists personal-training sessions for
 * the active gym, lets the user book a new session and lets them change a session's status.
 * ReloadAsync fetches the sessions sorted by start time, and fetches trainers and clients only
 * while those lists are still empty. Booking runs in order: OpenCreate resets the dialog,
 * FindSlotsAsync fills the slot chips for the chosen trainer, date and duration, a chip click sets
 * the chosen slot, and CreateAsync books it. If booking fails, it refetches the slots; if it
 * succeeds, it reloads the list. A status change is sent per row and is followed by a reload.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages.Pt;

[Route("/pt/schedule")]
public class PtSchedule : ComponentBase
{
    /// <summary>
    /// SVG inner markup passed to the button as its StartIcon; the CalendarIcon below is passed to
    /// EmptyState the same way.
    /// </summary>
    private const string AddIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z\"/>";
    private const string CalendarIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M19,4h-1V2h-2v2H8V2H6v2H5C3.89,4,3.01,4.9,3.01,6L3,20c0,1.1,0.89,2,2,2h14c1.1,0,2-0.9,2-2V6C21,4.9,20.1,4,19,4z M19,20 H5V10h14V20z M9,14H7v-2h2V14z M13,14h-2v-2h2V14z M17,14h-2v-2h2V14z M9,18H7v-2h2V18z M13,18h-2v-2h2V18z M17,18h-2v-2h2V18z\"/></g>";

    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private IActiveGymState GymState { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;

    /// <summary>
    /// Replaced on every successful reload with a new list ordered by StartsAt.
    /// </summary>
    private List<PtSessionDto> _sessions = new();
    /// <summary>
    /// Filled only while empty, so after the first load these trainers and the clients below are
    /// not fetched again.
    /// </summary>
    private readonly List<PtTrainerDto> _trainers = new();
    private readonly List<PtClientDto> _clients = new();
    /// <summary>
    /// Results of the last FindSlotsAsync; cleared whenever the dialog opens or a new search
    /// starts.
    /// </summary>
    private readonly List<DateTimeOffset> _newSlots = new();
    /// <summary>
    /// Starts true, so the first render shows the progress bar until OnInitializedAsync has loaded
    /// data.
    /// </summary>
    private bool _loading = true;
    private bool _dialogOpen;
    /// <summary>
    /// Both are null until picked. They are kept between dialog openings, because OpenCreate only
    /// defaults the trainer when it is null and never clears the client.
    /// </summary>
    private Guid? _newTrainer, _newClient;
    /// <summary>
    /// Kept as a DateTime for the picker and reduced to a DateOnly when sent to the API.
    /// </summary>
    private DateTime? _newDate = DateTime.Today;
    private int _newDuration = 60;
    /// <summary>
    /// Holds one of the values in _newSlots; it is reset to null every time that list is cleared.
    /// </summary>
    private DateTimeOffset? _chosenSlot;

    /// <summary>
    /// Sequence numbers are fixed literals that are unique across all the render methods, so
    /// Blazor's diffing can match each frame to the same source position between renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PtAdminGuard>(0);
        // Everything else on the page is built inside the guard's ChildContent, so it only shows
        // when the guard renders that content.
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(guard =>
        {
            guard.OpenComponent<PageShell>(2);
            guard.AddComponentParameter(3, "Title", CL["Schedule"].Value);
            guard.AddAttribute(4, "Actions", (RenderFragment)RenderActions);
            guard.AddAttribute(13, "ChildContent", (RenderFragment)RenderBody);
            guard.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderActions(RenderTreeBuilder b)
    {
        b.OpenComponent<MudButton>(5);
        b.AddComponentParameter(6, "Variant", Variant.Filled);
        b.AddComponentParameter(7, "Color", Color.Primary);
        b.AddComponentParameter(8, "StartIcon", AddIcon);
        // The header button opens the booking dialog through OpenCreate.
        b.AddComponentParameter(9, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenCreate));
        b.AddComponentParameter(10, "data-testid", "pt-schedule-new");
        b.AddAttribute(11, "ChildContent", (RenderFragment)(c => c.AddContent(12, CL["PtNewSession"].Value)));
        b.CloseComponent();
    }

    private void RenderBody(RenderTreeBuilder b)
    {
        // Shows one of three states: a progress bar while loading, an empty state when there are
        // no sessions, or otherwise the grid.
        if (_loading)
        {
            b.OpenComponent<MudProgressLinear>(14);
            b.AddComponentParameter(15, "Indeterminate", true);
            b.AddComponentParameter(16, "Color", Color.Primary);
            b.CloseComponent();
        }
        else if (_sessions.Count == 0)
        {
            b.OpenComponent<EmptyState>(17);
            b.AddComponentParameter(18, "Icon", CalendarIcon);
            b.AddComponentParameter(19, "Message", CL["PtNoSessionsScheduled"].Value);
            b.CloseComponent();
        }
        else
        {
            b.OpenComponent<MudDataGrid<PtSessionDto>>(20);
            b.AddComponentParameter(21, "Items", (IEnumerable<PtSessionDto>)_sessions);
            b.AddComponentParameter(22, "Dense", true);
            b.AddComponentParameter(23, "Hover", true);
            b.AddComponentParameter(24, "Elevation", 2);
            b.AddAttribute(25, "Columns", (RenderFragment)RenderColumns);
            b.CloseComponent();
        }

        // The dialog sits outside the if/else, so it can open even while loading or when there are
        // no sessions.
        b.OpenComponent<MudDialog>(51);
        b.AddComponentParameter(52, "Visible", _dialogOpen);
        // Two-way binding: when the dialog closes itself, _dialogOpen is set to false so the next
        // render does not reopen it.
        b.AddComponentParameter(53, "VisibleChanged", EventCallback.Factory.Create<bool>(this, v => _dialogOpen = v));
        b.AddAttribute(54, "TitleContent", (RenderFragment)(t => t.AddContent(55, CL["PtNewSession"].Value)));
        b.AddAttribute(56, "DialogContent", (RenderFragment)RenderDialogContent);
        b.AddAttribute(123, "DialogActions", (RenderFragment)RenderDialogActions);
        b.CloseComponent();
    }

    private void RenderColumns(RenderTreeBuilder b)
    {
        // Each row's StartsAt is converted to local time and shown as an abbreviated weekday, a
        // two-digit day, an abbreviated month and a 24-hour time.
        Expression<Func<PtSessionDto, string>> when = s => s.StartsAt.ToLocalTime().ToString("ddd dd MMM · HH:mm");
        Expression<Func<PtSessionDto, string>> client = s => s.MemberDisplayName;
        Expression<Func<PtSessionDto, string>> trainer = s => s.TrainerDisplayName;

        b.OpenComponent<PropertyColumn<PtSessionDto, string>>(26);
        b.AddComponentParameter(27, "Property", when);
        b.AddComponentParameter(28, "Title", CL["PtColumnWhen"].Value);
        b.CloseComponent();

        b.OpenComponent<PropertyColumn<PtSessionDto, string>>(30);
        b.AddComponentParameter(31, "Property", client);
        b.AddComponentParameter(32, "Title", CL["PtColumnClient"].Value);
        b.CloseComponent();

        b.OpenComponent<PropertyColumn<PtSessionDto, string>>(34);
        b.AddComponentParameter(35, "Property", trainer);
        b.AddComponentParameter(36, "Title", CL["PtTrainer"].Value);
        b.CloseComponent();

        // Each row gets its own status select. The value comes from the row's item, so after
        // SetStatusAsync reloads, the select shows whatever status the server returned.
        RenderFragment<CellContext<PtSessionDto>> statusCell = context => cell =>
        {
            cell.OpenComponent<MudSelect<PtSessionStatus>>(41);
            cell.AddComponentParameter(42, "Value", context.Item.Status);
            cell.AddComponentParameter(43, "Dense", true);
            // The localization key is "Status" followed by the enum member's name; the item labels
            // below use the same key.
            cell.AddComponentParameter(44, "ToStringFunc", new Func<PtSessionStatus, string>(st => CL[$"Status{st}"].Value));
            cell.AddComponentParameter(45, "ValueChanged", EventCallback.Factory.Create<PtSessionStatus>(this, v => SetStatusAsync(context.Item, v)));
            cell.AddAttribute(46, "ChildContent", (RenderFragment)(items =>
            {
                // Lists every defined PtSessionStatus value as an option.
                foreach (var st in Enum.GetValues<PtSessionStatus>())
                {
                    items.OpenComponent<MudSelectItem<PtSessionStatus>>(47);
                    items.AddComponentParameter(48, "Value", st);
                    items.AddAttribute(49, "ChildContent", (RenderFragment)(t => t.AddContent(50, CL[$"Status{st}"].Value)));
                    items.CloseComponent();
                }
            }));
            cell.CloseComponent();
        };

        b.OpenComponent<TemplateColumn<PtSessionDto>>(38);
        b.AddComponentParameter(39, "Title", CL["Status"].Value);
        b.AddComponentParameter(40, "CellTemplate", statusCell);
        b.CloseComponent();
    }

    private void RenderDialogContent(RenderTreeBuilder b)
    {
        // Uses Guid? so that "nothing selected" can be represented as null.
        b.OpenComponent<MudSelect<Guid?>>(57);
        b.AddComponentParameter(58, "Label", CL["PtTrainer"].Value);
        b.AddComponentParameter(59, "Dense", true);
        b.AddComponentParameter(60, "Value", _newTrainer);
        b.AddComponentParameter(61, "ValueChanged", EventCallback.Factory.Create<Guid?>(this, v => _newTrainer = v));
        b.AddAttribute(62, "ChildContent", (RenderFragment)(items =>
        {
            foreach (var t in _trainers)
            {
                items.OpenComponent<MudSelectItem<Guid?>>(63);
                // The cast makes the item's value type match MudSelect<Guid?>.
                items.AddComponentParameter(64, "Value", (Guid?)t.TrainerUserId);
                items.AddAttribute(65, "ChildContent", (RenderFragment)(c => c.AddContent(66, t.DisplayName)));
                items.CloseComponent();
            }
        }));
        b.CloseComponent();

        b.OpenComponent<MudSelect<Guid?>>(68);
        b.AddComponentParameter(69, "Label", CL["PtClient"].Value);
        b.AddComponentParameter(70, "Dense", true);
        b.AddComponentParameter(71, "Class", "mt-3");
        b.AddComponentParameter(72, "Value", _newClient);
        b.AddComponentParameter(73, "ValueChanged", EventCallback.Factory.Create<Guid?>(this, v => _newClient = v));
        b.AddAttribute(74, "ChildContent", (RenderFragment)(items =>
        {
            foreach (var c in _clients)
            {
                items.OpenComponent<MudSelectItem<Guid?>>(75);
                items.AddComponentParameter(76, "Value", (Guid?)c.UserId);
                items.AddAttribute(77, "ChildContent", (RenderFragment)(t => t.AddContent(78, c.DisplayName)));
                items.CloseComponent();
            }
        }));
        b.CloseComponent();

        b.OpenComponent<MudDatePicker>(80);
        b.AddComponentParameter(81, "Label", CL["TimeDate"].Value);
        b.AddComponentParameter(82, "Class", "mt-3");
        b.AddComponentParameter(83, "Date", _newDate);
        b.AddComponentParameter(84, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, v => _newDate = v));
        b.CloseComponent();

        b.OpenComponent<MudSelect<int>>(86);
        b.AddComponentParameter(87, "Label", CL["Duration"].Value);
        b.AddComponentParameter(88, "Dense", true);
        b.AddComponentParameter(89, "Class", "mt-3");
        b.AddComponentParameter(90, "Value", _newDuration);
        b.AddComponentParameter(91, "ValueChanged", EventCallback.Factory.Create<int>(this, v => _newDuration = v));
        b.AddAttribute(92, "ChildContent", (RenderFragment)(items =>
        {
            // Only these three durations in minutes can be picked.
            foreach (var minutes in new[] { 30, 45, 60 })
            {
                items.OpenComponent<MudSelectItem<int>>(93);
                items.AddComponentParameter(94, "Value", minutes);
                // The minutes are passed as a format argument to the localized string.
                items.AddAttribute(95, "ChildContent", (RenderFragment)(t => t.AddContent(96, CL["PtDurationMinutes", minutes].Value)));
                items.CloseComponent();
            }
        }));
        b.CloseComponent();

        b.OpenComponent<MudButton>(108);
        b.AddComponentParameter(109, "Class", "mt-3");
        b.AddComponentParameter(110, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, FindSlotsAsync));
        // Disabled until a trainer and a date are set, which matches the guard in FindSlotsAsync.
        b.AddComponentParameter(111, "Disabled", _newTrainer is null || _newDate is null);
        b.AddAttribute(112, "ChildContent", (RenderFragment)(t => t.AddContent(113, CL["PtFindSlots"].Value)));
        b.CloseComponent();

        b.OpenElement(115, "div");
        b.AddAttribute(116, "class", "d-flex flex-wrap gap-2 mt-2");
        // One chip per found slot. The chip equal to _chosenSlot is coloured Primary, and clicking
        // a chip makes it the chosen slot.
        foreach (var slot in _newSlots)
        {
            b.OpenComponent<MudChip<DateTimeOffset>>(117);
            b.AddComponentParameter(118, "Color", _chosenSlot == slot ? Color.Primary : Color.Default);
            b.AddComponentParameter(119, "Variant", Variant.Outlined);
            b.AddComponentParameter(120, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _chosenSlot = slot));
            // Only the local time of day is shown, because the date was already picked above.
            b.AddAttribute(121, "ChildContent", (RenderFragment)(t => t.AddContent(122, slot.ToLocalTime().ToString("HH:mm"))));
            b.CloseComponent();
        }
        b.CloseElement();
    }

    private void RenderDialogActions(RenderTreeBuilder b)
    {
        b.OpenComponent<MudButton>(124);
        // Cancel only closes the dialog; the trainer, client, date and duration stay set for the
        // next opening.
        b.AddComponentParameter(125, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _dialogOpen = false));
        b.AddAttribute(126, "ChildContent", (RenderFragment)(t => t.AddContent(127, CL["Cancel"].Value)));
        b.CloseComponent();

        b.OpenComponent<MudButton>(129);
        b.AddComponentParameter(130, "Color", Color.Primary);
        b.AddComponentParameter(131, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CreateAsync));
        // Booking needs a chosen slot and a client; CreateAsync also checks the trainer and the
        // date.
        b.AddComponentParameter(132, "Disabled", _chosenSlot is null || _newClient is null);
        b.AddAttribute(133, "ChildContent", (RenderFragment)(t => t.AddContent(134, CL["PtBook"].Value)));
        b.CloseComponent();
    }

    protected override async Task OnInitializedAsync() => await ReloadAsync();

    private async Task ReloadAsync()
    {
        _loading = true;
        // With no active gym, nothing is fetched: _loading is cleared and the page shows the
        // sessions it already holds, which is an empty list on the first load.
        if (GymState.ActiveGymId is { } orgId)
        {
            var r = await Api.GetOrgPtSessionsAsync(orgId);
            _sessions = r.OrderBy(s => s.StartsAt).ToList();
            if (_trainers.Count == 0) _trainers.AddRange(await Api.GetPtTrainersAsync(orgId));
            if (_clients.Count == 0) _clients.AddRange(await Api.GetPtClientsAsync(orgId));
        }
        _loading = false;
        // Requests a render so that the loaded data replaces the progress bar.
        StateHasChanged();
    }

    private void OpenCreate()
    {
        _chosenSlot = null;
        _newSlots.Clear();
        // Picks the first trainer only when none is chosen yet; with no trainers it stays null and
        // Find Slots stays disabled.
        _newTrainer ??= _trainers.Count > 0 ? _trainers[0].TrainerUserId : null;
        _dialogOpen = true;
    }

    private async Task FindSlotsAsync()
    {
        // Returns without doing anything if the gym, trainer or date is missing.
        if (GymState.ActiveGymId is not { } orgId || _newTrainer is not { } trainer || _newDate is not { } d) return;
        _newSlots.Clear();
        _chosenSlot = null;
        // Any time of day on the picked date is dropped. The same trailing 15 is also passed when
        // booking.
        _newSlots.AddRange(await Api.GetPtOpenSlotsAsync(orgId, trainer, DateOnly.FromDateTime(d), _newDuration, 15));
    }

    private async Task CreateAsync()
    {
        // Every value is checked again here, because the Book button only checks the slot and the
        // client.
        if (GymState.ActiveGymId is not { } orgId || _newTrainer is not { } trainer
            || _newClient is not { } client || _chosenSlot is not { } slot || _newDate is not { } d) return;
        var req = new BookPtSessionRequestDto(trainer, client, DateOnly.FromDateTime(d), slot, _newDuration, 15);
        // A null result is reported as the slot being taken. The slot list is then fetched again,
        // which clears the choice, and the dialog stays open so another slot can be picked.
        if (await Api.BookPtSessionAsync(orgId, req) is null)
        {
            Snackbar.Add(CL["PtSlotTakenShort"], Severity.Warning);
            await FindSlotsAsync();
            return;
        }
        Snackbar.Add(CL["PtSessionBooked"], Severity.Success);
        // The dialog closes before the reload, so the reload's render shows the updated grid
        // without the dialog.
        _dialogOpen = false;
        await ReloadAsync();
    }

    private async Task SetStatusAsync(PtSessionDto s, PtSessionStatus status)
    {
        // Picking the current status does nothing, so no request is sent.
        if (status == s.Status) return;
        // Sends the row's RowVersion along with the new status. A null result shows an error, and
        // the reload runs in either case so the grid matches the server.
        if (await Api.UpdatePtSessionStatusAsync(s.Id, new PtSessionStatusUpdateDto(status, s.RowVersion)) is null)
            Snackbar.Add(CL["PtStatusUpdateFailed"], Severity.Error);
        await ReloadAsync();
    }
}
