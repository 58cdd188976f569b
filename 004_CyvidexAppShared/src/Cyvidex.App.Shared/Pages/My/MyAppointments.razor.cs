/*
 * Initialization subscribes to the active gym's Changed event and then loads, and every later gym
 * change reloads the same way. ReloadAsync fetches the gym's appointments, sorts them by start
 * time and splits them into the two lists that BuildRenderTree draws. Rendering has three states:
 * an alert when no gym is chosen, a progress bar while loading, and otherwise both sections.
 * Upcoming rows offer Cancel (confirm dialog, API call, reload) and Reschedule (a BookingDraft
 * handed to PendingBooking, then navigation to /book). Dispose removes the handler so gym changes
 * stop reaching this page.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Models;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages.My;

// "My bookings": the member's appointments at the chosen gym, grouped into upcoming (next first) and past (most recent first).
[Route("/my/appointments")]
public class MyAppointments : ComponentBase, IDisposable
{
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;
    [Inject] private IActiveGymState ActiveGym { get; set; } = default!;
    [Inject] private IPendingBookingService PendingBooking { get; set; } = default!;
    [Inject] private NavigationManager Nav { get; set; } = default!;
    [Inject] private IDialogService DialogService { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private ILogger<MyAppointments> Logger { get; set; } = default!;

    /// <summary>
    /// Both lists are filled only by ReloadAsync and are cleared and refilled in place, never
    /// replaced.
    /// </summary>
    private readonly List<AppointmentDto> _upcoming = [];
    private readonly List<AppointmentDto> _past = [];
    /// <summary>
    /// Starts true so the first render, before the fetch completes, shows the progress bar instead
    /// of empty sections.
    /// </summary>
    private bool _loading = true;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, CL["NavMyAppointments"].Value)));
        builder.CloseComponent();

        builder.OpenComponent<PageShell>(4);
        builder.AddComponentParameter(5, "Title", CL["NavMyAppointments"].Value);
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(content =>
        {
            // Checked before _loading, so with no gym the alert shows even while _loading is still
            // true.
            if (ActiveGym.ActiveGymId is null)
            {
                content.OpenComponent<MudAlert>(7);
                content.AddComponentParameter(8, "Severity", Severity.Info);
                content.AddAttribute(9, "ChildContent", (RenderFragment)(b => b.AddContent(10, CL["ApptSelectOrg"].Value)));
                content.CloseComponent();
                return;
            }

            if (_loading)
            {
                content.OpenComponent<MudProgressLinear>(11);
                content.AddComponentParameter(12, "Indeterminate", true);
                content.AddComponentParameter(13, "Color", Color.Primary);
                content.CloseComponent();
                return;
            }

            content.OpenComponent<MudText>(14);
            content.AddComponentParameter(15, "Typo", Typo.h6);
            content.AddComponentParameter(16, "Class", "mt-2 mb-2");
            content.AddAttribute(17, "ChildContent", (RenderFragment)(b => b.AddContent(18, CL["ApptUpcoming"].Value)));
            content.CloseComponent();
            if (_upcoming.Count == 0)
            {
                content.OpenComponent<MudText>(19);
                content.AddComponentParameter(20, "Typo", Typo.body2);
                content.AddComponentParameter(21, "Class", "mud-text-secondary mb-4");
                content.AddAttribute(22, "ChildContent", (RenderFragment)(b => b.AddContent(23, CL["ApptNoUpcoming"].Value)));
                content.CloseComponent();
            }
            else
            {
                // Every row uses sequence number 24, so rows are matched to earlier renders by
                // position in the list, not by appointment.
                foreach (var appt in _upcoming)
                    content.AddContent(24, Row(appt, true));
            }

            content.OpenComponent<MudText>(25);
            content.AddComponentParameter(26, "Typo", Typo.h6);
            content.AddComponentParameter(27, "Class", "mt-6 mb-2");
            content.AddAttribute(28, "ChildContent", (RenderFragment)(b => b.AddContent(29, CL["ApptPast"].Value)));
            content.CloseComponent();
            if (_past.Count == 0)
            {
                content.OpenComponent<MudText>(30);
                content.AddComponentParameter(31, "Typo", Typo.body2);
                content.AddComponentParameter(32, "Class", "mud-text-secondary");
                content.AddAttribute(33, "ChildContent", (RenderFragment)(b => b.AddContent(34, CL["ApptNoPast"].Value)));
                content.CloseComponent();
            }
            else
            {
                foreach (var appt in _past)
                    content.AddContent(35, Row(appt, false));
            }
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        // Subscribing before the first load means a gym change made while that load is awaited
        // still triggers a reload.
        ActiveGym.Changed += OnGymChanged;
        await ReloadAsync();
    }

    // The gym changed (the member picked a different gym, or cleared it) → the appointment list is per-gym.
    private void OnGymChanged() => InvokeAsync(ReloadAsync).ObserveRenderTask(Logger, origin: $"{nameof(MyAppointments)}.{nameof(OnGymChanged)}");

    /// <summary>
    /// Sets loading and clears both lists before fetching. With no gym selected the lists stay
    /// empty and loading ends immediately.
    /// </summary>
    private async Task ReloadAsync()
    {
        _loading = true; _upcoming.Clear(); _past.Clear();
        if (ActiveGym.ActiveGymId is { } gymId)
        {
            var now = DateTimeOffset.UtcNow;
            // Ascending by StartsAt, so _upcoming ends up soonest first. The same order is the
            // starting point for _past before it is reversed.
            var all = (await Api.GetMyAppointmentsAsync(gymId)).OrderBy(a => a.StartsAt);
            // Upcoming = not started yet and still pending or confirmed; everything else is past.
            foreach (var a in all)
                (a.StartsAt >= now && (a.Status is AppointmentStatus.Pending or AppointmentStatus.Scheduled) ? _upcoming : _past).Add(a);
            // For example, past items starting Monday, Wednesday and Friday become Friday,
            // Wednesday, Monday. A future appointment that is CheckedIn or Cancelled also lands
            // here.
            _past.Reverse(); // most recent first
        }

        _loading = false;
        // Needed because ReloadAsync also runs from the gym-change handler and after a cancel,
        // where no automatic re-render follows.
        StateHasChanged();
    }

    /// <summary>
    /// Builds one outlined card. The lambdas capture appt, so each button acts on its own row. Only
    /// upcoming rows get the Reschedule and Cancel buttons.
    /// </summary>
    private RenderFragment Row(AppointmentDto appt, bool upcoming) => builder =>
    {
        builder.OpenComponent<MudPaper>(36);
        builder.AddComponentParameter(37, "Outlined", true);
        builder.AddComponentParameter(38, "Class", "pa-3 mb-2");
        builder.AddAttribute(39, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenElement(40, "div");
            paper.AddAttribute(41, "class", "d-flex align-center flex-wrap gap-3");

            paper.OpenElement(42, "div");
            paper.AddAttribute(43, "class", "flex-grow-1");
            paper.OpenComponent<MudText>(44);
            paper.AddComponentParameter(45, "Typo", Typo.body1);
            // Converted to the device's local time and shown as abbreviated weekday, two-digit
            // day, abbreviated month and 24-hour time; names follow the current culture.
            paper.AddAttribute(46, "ChildContent", (RenderFragment)(b => b.AddContent(47, appt.StartsAt.ToLocalTime().ToString("ddd dd MMM · HH:mm"))));
            paper.CloseComponent();
            paper.OpenComponent<MudText>(49);
            paper.AddComponentParameter(50, "Typo", Typo.button);
            paper.AddComponentParameter(51, "Class", "mud-text-secondary");
            paper.AddAttribute(52, "ChildContent", (RenderFragment)(b =>
            {
                // Service names are joined in Items order, with no sort by Sequence here. The
                // staff name is added after a dot separator only when one is present.
                b.AddContent(53, string.Join(", ", appt.Items.Select(i => i.ServiceNameSnapshot)));
                if (appt.PrimaryStaffDisplayName is { } who)
                {
                    b.AddMarkupContent(54, " · ");
                    b.AddContent(55, who);
                }
            }));
            paper.CloseComponent();
            paper.CloseElement();

            paper.OpenComponent<MudChip<string>>(57);
            paper.AddComponentParameter(58, "Size", Size.Small);
            paper.AddComponentParameter(59, "Color", StatusColor(appt.Status));
            paper.AddComponentParameter(60, "Variant", Variant.Outlined);
            // The resource key is built from the enum name, so Pending looks up StatusPending;
            // every status value needs a matching key.
            paper.AddAttribute(61, "ChildContent", (RenderFragment)(b => b.AddContent(62, CL[$"Status{appt.Status}"].Value)));
            paper.CloseComponent();

            if (upcoming)
            {
                paper.OpenComponent<MudButton>(63);
                paper.AddComponentParameter(64, "Size", Size.Small);
                paper.AddComponentParameter(65, "Variant", Variant.Outlined);
                paper.AddComponentParameter(66, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Reschedule(appt)));
                paper.AddComponentParameter(67, "data-testid", "appt-reschedule");
                paper.AddAttribute(68, "ChildContent", (RenderFragment)(b => b.AddContent(69, CL["ApptReschedule"].Value)));
                paper.CloseComponent();

                paper.OpenComponent<MudButton>(71);
                paper.AddComponentParameter(72, "Size", Size.Small);
                paper.AddComponentParameter(73, "Variant", Variant.Outlined);
                paper.AddComponentParameter(74, "Color", Color.Error);
                paper.AddComponentParameter(75, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ConfirmCancelAsync(appt)));
                paper.AddComponentParameter(76, "data-testid", "booking-cancel");
                paper.AddAttribute(77, "ChildContent", (RenderFragment)(b => b.AddContent(78, CL["ApptCancel"].Value)));
                paper.CloseComponent();
            }

            paper.CloseElement();
        }));
        builder.CloseComponent();
    };

    /// <summary>
    /// Any status not listed, including values added to the enum later, falls back to
    /// Color.Default.
    /// </summary>
    private static Color StatusColor(AppointmentStatus s) => s switch
    {
        AppointmentStatus.Pending => Color.Primary,
        AppointmentStatus.Scheduled => Color.Info,
        AppointmentStatus.CheckedIn => Color.Success,
        AppointmentStatus.Completed => Color.Default,
        AppointmentStatus.Cancelled => Color.Error,
        _ => Color.Default,
    };

    // the member's own bookings: confirm before cancelling
    private async Task ConfirmCancelAsync(AppointmentDto appt)
    {
        // The message box returns a nullable bool. Dismissing it yields null, so only an explicit
        // yes leads to cancellation.
        var ok = await DialogService.ShowMessageBoxAsync(CL["ApptCancelTitle"], CL["ApptCancelBody"], yesText: CL["ApptCancelConfirm"], cancelText: CL["ApptCancelKeep"]);
        if (ok == true) await CancelAsync(appt);
    }

    // The cancel action itself, without a confirm dialog.
    public async Task CancelAsync(AppointmentDto appt)
    {
        // A null API result counts as failure: the error snackbar shows and the list is left as it
        // was. On success the reload moves the cancelled item into Past.
        if (await Api.CancelAppointmentAsync(appt.Id) is null) { Snackbar.Add(CL["ApptCancelFailed"], Severity.Error); return; }
        Snackbar.Add(CL["ApptCancelled"], Severity.Success);
        await ReloadAsync();
    }

    // Reschedule = start a new booking pre-filled with this one's services and add-ons (date = today; the slot /
    // staff the member picks fresh).
    public void Reschedule(AppointmentDto appt)
    {
        // Date is today on the device. Lines follow the original Sequence order, and each line
        // gets its own new list of add-on ids.
        var draft = new BookingDraft { Date = DateOnly.FromDateTime(DateTime.Today) };
        foreach (var it in appt.Items.OrderBy(i => i.Sequence))
            draft.Lines.Add(new BookingCartLine { BookableServiceId = it.BookableServiceId, ServiceName = it.ServiceNameSnapshot, AddOnIds = it.AddOns.Select(a => a.ServiceAddOnId).ToList() });
        // The draft is stored with PendingBooking before navigation, so it already exists when
        // /book opens.
        PendingBooking.Request(draft);
        Nav.NavigateTo("/book");
    }

    /// <summary>
    /// Detaches the same handler attached in OnInitializedAsync.
    /// </summary>
    public void Dispose() => ActiveGym.Changed -= OnGymChanged;
}
