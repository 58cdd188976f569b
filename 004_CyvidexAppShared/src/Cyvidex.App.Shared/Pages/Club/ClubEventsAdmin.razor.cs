/*
 * Admin page for the active gym's club events. It loads the events, shows each as an outlined card
 * with its time, registration counts and action buttons, and lets the user create, edit and delete
 * events and open one event's registration roster. The whole UI is built by hand with
 * RenderTreeBuilder, with the page content nested inside ClubGuard and then PageShell. The dialog
 * fields are shared state: OpenDialog fills them, the dialog inputs write back to them, and
 * SaveAsync reads them. Each successful save or delete ends with ReloadAsync, which refetches and
 * re-sorts the list.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;
using MsLoc = Microsoft.Extensions.Localization;

namespace Cyvidex.App.Shared.Pages.Club;

[Route("/club/events")]
public class ClubEventsAdmin : ComponentBase
{
    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    [Inject] private IActiveGymState GymState { get; set; } = null!;
    [Inject] private ICyvidexApiClient Api { get; set; } = null!;
    [Inject] private MsLoc.IStringLocalizer<Common> CL { get; set; } = null!;

    /// <summary>
    /// Replaced as a whole by ReloadAsync, ordered by StartsAt. If there is no active gym it keeps
    /// its previous contents.
    /// </summary>
    private List<ClubEventDto> _events = new();
    /// <summary>
    /// Holds the registrations of the event in _openRoster only. ToggleRosterAsync clears and
    /// refills it, so its contents always belong to the last event whose roster was opened.
    /// </summary>
    private readonly List<EventRegistrationDto> _roster = new();
    /// <summary>
    /// Starts true so the first render shows the progress bar until OnInitializedAsync finishes the
    /// first load.
    /// </summary>
    private bool _loading = true;

    // Create/edit dialog state.
    private Guid? _editId;
    /// <summary>
    /// An empty or whitespace title disables the Save button.
    /// </summary>
    private string _title = "";
    private string? _description;
    private string? _location;
    /// <summary>
    /// A null date disables Save, and SaveAsync also returns early when it is null.
    /// </summary>
    private DateTime? _date = DateTime.Today;
    /// <summary>
    /// A whole local hour from 0 to 23, matching the numeric field's bounds. SaveAsync combines it
    /// with _date.
    /// </summary>
    private int _startHour = 18;
    /// <summary>
    /// A whole number of hours from 1 to 12 in the field. SaveAsync adds it to the start time to
    /// get the end time.
    /// </summary>
    private int _durationHours = 1;
    /// <summary>
    /// Null means no capacity, and the row text then uses the unlimited wording.
    /// </summary>
    private int? _capacity;
    private bool _dialogOpen;

    // Roster (registrations) panel state.
    private Guid? _openRoster;

    /// <summary>
    /// Wraps the page in ClubGuard and PageShell. The header actions and the body are passed as
    /// separate fragments, so each gets its own builder and sequence numbering.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ClubGuard>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(guard =>
        {
            guard.OpenComponent<PageShell>(2);
            guard.AddComponentParameter(3, "Title", CL["NavEvents"].Value);
            guard.AddAttribute(4, "Actions", (RenderFragment)RenderActions);
            guard.AddAttribute(5, "ChildContent", (RenderFragment)RenderBody);
            guard.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderActions(RenderTreeBuilder b)
    {
        b.OpenComponent<MudButton>(0);
        b.AddComponentParameter(1, "Variant", Variant.Filled);
        b.AddComponentParameter(2, "Color", Color.Primary);
        b.AddComponentParameter(3, "StartIcon", Icons.Material.Filled.Add);
        // Passing null makes OpenDialog reset every field to its defaults, so the dialog opens in
        // create mode.
        b.AddComponentParameter(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenDialog(null)));
        b.AddComponentParameter(5, "data-testid", "club-events-new");
        b.AddAttribute(6, "ChildContent", (RenderFragment)(c => c.AddContent(7, CL["ClubNewEvent"].Value)));
        b.CloseComponent();
    }

    private void RenderBody(RenderTreeBuilder b)
    {
        // Only one of three states renders: progress bar while loading, an empty-state message
        // when no events were returned, or one card per event.
        if (_loading)
        {
            b.OpenComponent<MudProgressLinear>(0);
            b.AddComponentParameter(1, "Indeterminate", true);
            b.AddComponentParameter(2, "Color", Color.Primary);
            b.CloseComponent();
        }
        else if (_events.Count == 0)
        {
            b.OpenComponent<EmptyState>(3);
            b.AddComponentParameter(4, "Icon", Icons.Material.Filled.Event);
            b.AddComponentParameter(5, "Message", CL["ClubNoEventsYet"].Value);
            b.CloseComponent();
        }
        else
        {
            foreach (var e in _events)
            {
                b.OpenComponent<MudPaper>(6);
                b.AddComponentParameter(7, "Outlined", true);
                b.AddComponentParameter(8, "Class", "pa-4 mb-3");
                b.AddComponentParameter(9, "data-testid", "club-events-row");
                // Each iteration has its own e, so every row's lambda and the buttons inside it
                // refer to their own event.
                b.AddAttribute(10, "ChildContent", (RenderFragment)(row => RenderEventRow(row, e)));
                b.CloseComponent();
            }
        }

        // The dialog is rendered after the body in every state, and _dialogOpen controls whether
        // it is visible. Its sequence numbers start at 100 so they stay distinct from the 0–10
        // used above on this same builder.
        RenderDialog(b);
    }

    private void RenderEventRow(RenderTreeBuilder b, ClubEventDto e)
    {
        b.OpenElement(0, "div");
        b.AddAttribute(1, "class", "d-flex align-center flex-wrap gap-3");

        b.OpenElement(2, "div");
        b.AddAttribute(3, "class", "flex-grow-1");

        b.OpenComponent<MudText>(4);
        b.AddComponentParameter(5, "Typo", Typo.h6);
        b.AddAttribute(6, "ChildContent", (RenderFragment)(t => t.AddContent(7, e.Title)));
        b.CloseComponent();

        b.OpenComponent<MudText>(8);
        b.AddComponentParameter(9, "Typo", Typo.body2);
        b.AddComponentParameter(10, "Class", "mud-text-secondary");
        b.AddAttribute(11, "ChildContent", (RenderFragment)(t =>
        {
            // StartsAt is shown in local time as short weekday, day, short month name and 24-hour
            // time. Location is appended only when it is not null.
            t.AddContent(12, e.StartsAt.ToLocalTime().ToString("ddd dd MMM · HH:mm"));
            t.AddContent(13, e.Location != null ? " · " + e.Location : "");
        }));
        b.CloseComponent();

        b.OpenComponent<MudText>(14);
        b.AddComponentParameter(15, "Typo", Typo.caption);
        b.AddComponentParameter(16, "Class", "mud-text-secondary");
        b.AddAttribute(17, "ChildContent", (RenderFragment)(t =>
        {
            // With a capacity the text takes the count and the cap, for example 12 and 20. Without
            // one, only the registered count is passed, using a different resource.
            var registered = e.Capacity is { } cap
                ? CL["ClubRegisteredAdmin", e.RegisteredCount, cap]
                : CL["ClubRegisteredUnlimitedAdmin", e.RegisteredCount];
            t.AddContent(18, registered.Value);
            t.AddContent(19, CL["ClubRegisteredLabel"].Value);
            // The waitlist suffix appears only when at least one person is waitlisted.
            t.AddContent(20, e.WaitlistCount > 0 ? CL["ClubWaitlistedSuffix", e.WaitlistCount].Value : "");
        }));
        b.CloseComponent();

        b.CloseElement();

        b.OpenComponent<MudButton>(21);
        b.AddComponentParameter(22, "Size", Size.Small);
        b.AddComponentParameter(23, "Variant", Variant.Text);
        // Opens this event's roster under the row, or closes it if it is already open.
        b.AddComponentParameter(24, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ToggleRosterAsync(e.Id)));
        b.AddComponentParameter(25, "data-testid", "club-events-roster");
        b.AddAttribute(26, "ChildContent", (RenderFragment)(t => t.AddContent(27, CL["ClubRoster"].Value)));
        b.CloseComponent();

        b.OpenComponent<MudIconButton>(28);
        b.AddComponentParameter(29, "Icon", Icons.Material.Filled.Edit);
        b.AddComponentParameter(30, "Size", Size.Small);
        b.AddComponentParameter(31, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenDialog(e)));
        b.CloseComponent();

        b.OpenComponent<MudIconButton>(32);
        b.AddComponentParameter(33, "Icon", Icons.Material.Filled.Delete);
        b.AddComponentParameter(34, "Color", Color.Error);
        b.AddComponentParameter(35, "Size", Size.Small);
        b.AddComponentParameter(36, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteAsync(e)));
        b.AddComponentParameter(37, "data-testid", "club-events-delete");
        b.CloseComponent();

        b.CloseElement();

        // Only the row whose Id equals _openRoster shows a roster, so at most one roster is
        // expanded at a time.
        if (_openRoster == e.Id)
        {
            b.OpenComponent<MudDivider>(38);
            b.AddComponentParameter(39, "Class", "my-2");
            b.CloseComponent();

            // ToggleRosterAsync clears the list before awaiting the fetch. Blazor re-renders when
            // an async handler first yields, so this message can show briefly until the
            // registrations arrive.
            if (_roster.Count == 0)
            {
                b.OpenComponent<MudText>(40);
                b.AddComponentParameter(41, "Typo", Typo.body2);
                b.AddComponentParameter(42, "Class", "mud-text-secondary");
                b.AddAttribute(43, "ChildContent", (RenderFragment)(t => t.AddContent(44, CL["ClubNoRegistrations"].Value)));
                b.CloseComponent();
            }
            else
            {
                b.OpenComponent<MudList<EventRegistrationDto>>(45);
                b.AddComponentParameter(46, "Dense", true);
                b.AddAttribute(47, "ChildContent", (RenderFragment)RenderRoster);
                b.CloseComponent();
            }
        }
    }

    /// <summary>
    /// Reads _roster at render time, so it always lists whatever ToggleRosterAsync last loaded.
    /// </summary>
    private void RenderRoster(RenderTreeBuilder b)
    {
        foreach (var r in _roster)
        {
            b.OpenComponent<MudListItem<EventRegistrationDto>>(0);
            b.AddComponentParameter(1, "Dense", (bool?)true);
            b.AddAttribute(2, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenElement(3, "div");
                item.AddAttribute(4, "class", "d-flex align-center gap-3");

                item.OpenComponent<MudText>(5);
                item.AddComponentParameter(6, "Typo", Typo.body2);
                item.AddComponentParameter(7, "Class", "flex-grow-1");
                item.AddAttribute(8, "ChildContent", (RenderFragment)(t => t.AddContent(9, r.MemberDisplayName)));
                item.CloseComponent();

                item.OpenComponent<MudChip<string>>(10);
                item.AddComponentParameter(11, "Size", (Size?)Size.Small);
                // Registered gets the success colour; any other status gets the warning colour.
                item.AddComponentParameter(12, "Color", (Color?)(r.Status == EventRegistrationStatus.Registered ? Color.Success : Color.Warning));
                item.AddComponentParameter(13, "Variant", (Variant?)Variant.Outlined);
                item.AddAttribute(14, "ChildContent", (RenderFragment)(t =>
                {
                    // A waitlisted entry with a known position shows that position. Every other
                    // case uses a key built from the enum name, so Registered looks up
                    // "StatusRegistered".
                    var label = r.Status == EventRegistrationStatus.Waitlisted && r.WaitlistPosition is { } pos
                        ? CL["ClubWaitlistPosition", pos]
                        : CL[$"Status{r.Status}"];
                    t.AddContent(15, label.Value);
                }));
                item.CloseComponent();

                item.CloseElement();
            }));
            b.CloseComponent();
        }
    }

    private void RenderDialog(RenderTreeBuilder b)
    {
        b.OpenComponent<MudDialog>(100);
        b.AddComponentParameter(101, "Visible", _dialogOpen);
        // Keeps _dialogOpen in step when the dialog closes itself, so the next render does not
        // reopen it.
        b.AddComponentParameter(102, "VisibleChanged", EventCallback.Factory.Create<bool>(this, v => _dialogOpen = v));
        b.AddAttribute(103, "TitleContent", (RenderFragment)(t =>
            t.AddContent(104, _editId is null ? CL["ClubNewEvent"].Value : CL["ClubEditEvent"].Value)));
        b.AddAttribute(105, "DialogContent", (RenderFragment)RenderDialogContent);
        b.AddAttribute(106, "DialogActions", (RenderFragment)RenderDialogActions);
        b.CloseComponent();
    }

    private void RenderDialogContent(RenderTreeBuilder b)
    {
        b.OpenComponent<MudTextField<string>>(0);
        b.AddComponentParameter(1, "Label", CL["ClubFieldTitle"].Value);
        b.AddComponentParameter(2, "Required", true);
        b.AddComponentParameter(3, "data-testid", "club-event-title-input");
        b.AddComponentParameter(4, "Value", _title);
        // Each input pairs Value with ValueChanged, so edits go straight into the fields that
        // SaveAsync later reads.
        b.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<string>(this, v => _title = v));
        b.CloseComponent();

        b.OpenComponent<MudTextField<string>>(6);
        b.AddComponentParameter(7, "Label", CL["Description"].Value);
        b.AddComponentParameter(8, "Lines", 3);
        b.AddComponentParameter(9, "Class", "mt-3");
        b.AddComponentParameter(10, "Value", _description);
        b.AddComponentParameter(11, "ValueChanged", EventCallback.Factory.Create<string>(this, v => _description = v));
        b.CloseComponent();

        b.OpenComponent<MudTextField<string>>(12);
        b.AddComponentParameter(13, "Label", CL["ClubFieldLocation"].Value);
        b.AddComponentParameter(14, "Class", "mt-3");
        b.AddComponentParameter(15, "Value", _location);
        b.AddComponentParameter(16, "ValueChanged", EventCallback.Factory.Create<string>(this, v => _location = v));
        b.CloseComponent();

        b.OpenComponent<MudDatePicker>(17);
        b.AddComponentParameter(18, "Label", CL["TimeDate"].Value);
        b.AddComponentParameter(19, "Class", "mt-3");
        b.AddComponentParameter(20, "Date", _date);
        b.AddComponentParameter(21, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, v => _date = v));
        b.CloseComponent();

        b.OpenElement(22, "div");
        b.AddAttribute(23, "class", "d-flex gap-3 mt-3");

        b.OpenComponent<MudNumericField<int>>(24);
        b.AddComponentParameter(25, "Label", CL["ClubFieldStartHour"].Value);
        // The bounds keep the hour within 0–23, which the DateTime constructor in SaveAsync
        // requires.
        b.AddComponentParameter(26, "Min", 0);
        b.AddComponentParameter(27, "Max", 23);
        b.AddComponentParameter(28, "Value", _startHour);
        b.AddComponentParameter(29, "ValueChanged", EventCallback.Factory.Create<int>(this, v => _startHour = v));
        b.CloseComponent();

        b.OpenComponent<MudNumericField<int>>(30);
        b.AddComponentParameter(31, "Label", CL["ClubFieldDurationHours"].Value);
        b.AddComponentParameter(32, "Min", 1);
        b.AddComponentParameter(33, "Max", 12);
        b.AddComponentParameter(34, "Value", _durationHours);
        b.AddComponentParameter(35, "ValueChanged", EventCallback.Factory.Create<int>(this, v => _durationHours = v));
        b.CloseComponent();

        b.CloseElement();

        b.OpenComponent<MudNumericField<int?>>(36);
        b.AddComponentParameter(37, "Label", CL["ClubFieldCapacity"].Value);
        // Min is typed as int? to match the field's type parameter. Clearing the field sets
        // _capacity to null, which means unlimited.
        b.AddComponentParameter(38, "Min", (int?)1);
        b.AddComponentParameter(39, "Class", "mt-3");
        b.AddComponentParameter(40, "Value", _capacity);
        b.AddComponentParameter(41, "ValueChanged", EventCallback.Factory.Create<int?>(this, v => _capacity = v));
        b.CloseComponent();
    }

    private void RenderDialogActions(RenderTreeBuilder b)
    {
        b.OpenComponent<MudButton>(0);
        // Cancel only hides the dialog. The field values stay until the next OpenDialog overwrites
        // them.
        b.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _dialogOpen = false));
        b.AddAttribute(2, "ChildContent", (RenderFragment)(t => t.AddContent(3, CL["Cancel"].Value)));
        b.CloseComponent();

        b.OpenComponent<MudButton>(4);
        b.AddComponentParameter(5, "Color", Color.Primary);
        b.AddComponentParameter(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
        // Mirrors the _date check in SaveAsync and also blocks a blank title, which SaveAsync
        // itself does not check.
        b.AddComponentParameter(7, "Disabled", string.IsNullOrWhiteSpace(_title) || _date is null);
        b.AddComponentParameter(8, "data-testid", "club-event-save");
        b.AddAttribute(9, "ChildContent", (RenderFragment)(t => t.AddContent(10, CL["Save"].Value)));
        b.CloseComponent();
    }

    /// <summary>
    /// The list is fetched once here. Later refreshes come only from SaveAsync and DeleteAsync.
    /// </summary>
    protected override async Task OnInitializedAsync() => await ReloadAsync();

    private async Task ReloadAsync()
    {
        _loading = true;
        // With no active gym nothing is fetched, but the loading flag is still cleared so the page
        // leaves the progress state.
        if (GymState.ActiveGymId is { } gymId)
        {
            var list = await Api.GetOrgClubEventsAsync(gymId);
            _events = list.OrderBy(e => e.StartsAt).ToList();
        }
        _loading = false;
        // Forces a render after the list has been replaced, so the new cards appear.
        StateHasChanged();
    }

    private void OpenDialog(ClubEventDto? e)
    {
        if (e is null)
        {
            _editId = null;
            _title = "";
            _description = null;
            _location = null;
            _date = DateTime.Today;
            _startHour = 18;
            _durationHours = 1;
            _capacity = null;
        }
        else
        {
            _editId = e.Id;
            _title = e.Title;
            _description = e.Description;
            _location = e.Location;
            // Converting to local time makes the date and hour in the dialog match those shown on
            // the row. SaveAsync converts back from local.
            var start = e.StartsAt.ToLocalTime();
            _date = start.Date;
            _startHour = start.Hour;
            // The length is rounded to whole hours with a floor of 1. For example, 30 minutes
            // gives 0.5, which rounds to 0 and becomes 1; 2.5 hours rounds to 2 under Math.Round's
            // default to-even rule.
            _durationHours = Math.Max(1, (int)Math.Round((e.EndsAt - e.StartsAt).TotalHours));
            _capacity = e.Capacity;
        }
        _dialogOpen = true;
    }

    private async Task SaveAsync()
    {
        // Without an active gym or a date nothing is sent, and the dialog stays open.
        if (GymState.ActiveGymId is not { } gymId || _date is null) return;

        // The picker gives a local date + whole-hour start; compose a local
        // DateTime, convert to UTC once, and carry the length as a duration.
        var start = new DateTime(_date.Value.Year, _date.Value.Month, _date.Value.Day,
                                 _startHour, 0, 0, DateTimeKind.Local);
        DateTimeOffset startsAt = new DateTimeOffset(start).ToUniversalTime();
        // The end time is the UTC start plus the duration, so a start at 18:00 with 3 hours ends
        // three hours later whatever the offset.
        DateTimeOffset endsAt = startsAt.AddHours(_durationHours);

        // A set _editId means the dialog was opened from a row's edit button, so the update
        // endpoint is used; otherwise a new event is created.
        if (_editId is { } editId)
        {
            var update = new UpdateClubEventRequestDto(
                _title,
                _description,
                startsAt,
                endsAt,
                _location,
                _capacity);
            var updated = await Api.UpdateClubEventAsync(gymId, editId, update);
            // A null response shows an error and returns with the dialog still open and the
            // entered values kept, so the user can retry.
            if (updated is null) { Snackbar.Add(CL["ClubSaveFailed"], Severity.Error); return; }
        }
        else
        {
            var create = new CreateClubEventRequestDto(
                _title,
                _description,
                startsAt,
                endsAt,
                _location,
                _capacity);
            var created = await Api.CreateClubEventAsync(gymId, create);
            if (created is null) { Snackbar.Add(CL["ClubCreateFailed"], Severity.Error); return; }
        }

        // Reached only after the update or create branch got a non-null result.
        Snackbar.Add(CL["ClubSaved"], Severity.Success);
        _dialogOpen = false;
        await ReloadAsync();
    }

    private async Task DeleteAsync(ClubEventDto e)
    {
        if (GymState.ActiveGymId is not { } gymId) return;
        // The API reports success as a bool. On false the list is left as it is and no reload
        // happens.
        var ok = await Api.DeleteClubEventAsync(gymId, e.Id);
        if (!ok)
        {
            Snackbar.Add(CL["ClubDeleteFailed"], Severity.Error);
            return;
        }
        Snackbar.Add(CL["ClubEventDeleted"], Severity.Success);
        // Closes the roster if it belonged to the deleted event, so no expanded panel refers to an
        // event that is gone.
        if (_openRoster == e.Id)
        {
            _openRoster = null;
        }
        await ReloadAsync();
    }

    private async Task ToggleRosterAsync(Guid eventId)
    {
        // Clicking the roster of the event already open closes it. Clicking another event switches
        // to that one.
        if (_openRoster == eventId)
        {
            _openRoster = null;
            return;
        }
        // With no active gym the open roster is left unchanged.
        if (GymState.ActiveGymId is not { } gymId) return;
        _openRoster = eventId;
        // The list is cleared before the await, so the previous event's registrations never appear
        // under the newly opened event.
        _roster.Clear();
        _roster.AddRange(await Api.GetClubEventRegistrationsAsync(gymId, eventId));
    }
}
