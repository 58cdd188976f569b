/*
 * Code-behind for a staff booking dialog. On start it loads the organization's services, then its
 * members. LoadSlotsAsync asks for open times on the chosen date for the chosen service. BookAsync
 * books the chosen start, cancels the appointment being replaced when rescheduling, and closes the
 * dialog with the booked result. _busy is shared by loading and booking and blocks CanBook while
 * either runs; every failure is logged and leaves the dialog open.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Appointments;

// Staff-side booking dialog: the admin picks a member, a service and a date,
// loads the open time for that day and chooses a slot.
public partial class AdminBookingDialog
{
    // 30-minute slot grid.
    private const int GranularityMinutes = 30;

    /// <summary>
    /// Null until a member is picked; _serviceId uses Guid.Empty to mean no service is chosen yet.
    /// </summary>
    private Guid? _memberId;
    private Guid _serviceId;
    private DateTimeOffset? _chosenStart;
    private List<BookableServiceDto> _services = [];
    private List<AppointmentMemberDto> _members = [];
    private DateTime? _date = DateTime.Today;
    /// <summary>
    /// Readonly, so it is cleared and refilled in place on each load rather than replaced.
    /// </summary>
    private readonly List<OpenTimeDto> _slots = [];
    /// <summary>
    /// Set after every slot load attempt, including one that failed.
    /// </summary>
    private bool _loadedOnce;
    private bool _busy;

    [CascadingParameter] private IMudDialogInstance Dialog { get; set; } = null!;

    /// <summary>The organization whose services, members and open times are loaded.</summary>
    [Parameter, EditorRequired] public Guid OrgId { get; set; }

    /// <summary>
    /// The appointment being rescheduled, if any.
    /// </summary>
    [Parameter] public Guid? RescheduleAppointmentId { get; set; }

    protected override async Task OnInitializedAsync()
    {
        // If loading services throws, members are never requested and _members stays empty.
        try
        {
            var services = await Api.GetAppointmentServicesAsync(OrgId);
            _services = services.ToList();
            var members = await Api.GetAppointmentMembersAsync(OrgId);
            _members = members.ToList();
        }
        catch (Exception ex)
        {
            Logger.LogWarning(ex, "Booking.AdminDialog.Load failed orgId={OrgId}", OrgId);
        }
    }

    private async Task LoadSlotsAsync()
    {
        // Without a service or date, no request is sent and the current slots and choice are kept.
        if (_serviceId == Guid.Empty || _date is null)
        {
            return;
        }

        _busy = true;
        _slots.Clear();
        // Dropping the old choice stops a start from the previous list being booked against the
        // new date or service.
        _chosenStart = null;

        var request = new AvailabilityRequestDto(
            DateOnly.FromDateTime(_date.Value),
            GranularityMinutes,
            [new AvailabilityItemDto(_serviceId, [], null)]);

        try
        {
            _slots.AddRange(await Api.GetAvailabilityAsync(OrgId, request));
        }
        catch (Exception ex)
        {
            Logger.LogWarning(ex, "Booking.AdminDialog.LoadSlots failed orgId={OrgId} serviceId={ServiceId}",
                OrgId, _serviceId);
        }

        _loadedOnce = true;
        _busy = false;
    }

    private bool CanBook => _memberId is not null && _serviceId != Guid.Empty && _date is not null && _chosenStart is not null && !_busy;

    // Books the chosen slot for the member; a reschedule then cancels the appointment it replaces.
    // A slot taken meanwhile (no appointment back) reloads the open times.
    private async Task BookAsync()
    {
        if (!CanBook) return;
        _busy = true;
        try
        {
            // CanBook has already confirmed that member, date and start are set.
            var request = new BookAppointmentRequestDto(_memberId!.Value, DateOnly.FromDateTime(_date!.Value), GranularityMinutes,
                _chosenStart!.Value, [new BookAppointmentItemDto(_serviceId, [], null)], null);
            var booked = await Api.BookAppointmentAsync(OrgId, request);
            // Reset here because LoadSlotsAsync sets _busy again itself.
            _busy = false;
            if (booked is null)
            {
                await LoadSlotsAsync();
                return;
            }

            if (RescheduleAppointmentId is { } replaced)
            {
                try
                {
                    // A failed cancel is only logged; the dialog still closes with the new
                    // appointment.
                    await Api.CancelAppointmentAsync(replaced);
                }
                catch (Exception ex)
                {
                    Logger.LogWarning(ex, "Booking.AdminDialog.CancelReplaced failed orgId={OrgId} appointmentId={AppointmentId}",
                        OrgId, replaced);
                }
            }
            Dialog.Close(DialogResult.Ok(booked));
        }
        catch (Exception ex)
        {
            Logger.LogWarning(ex, "Booking.AdminDialog.Book failed orgId={OrgId} serviceId={ServiceId}",
                OrgId, _serviceId);
        }
        finally
        {
            // Runs after Close or an exception too.
            _busy = false;
        }
    }

    private void Cancel()
    {
        // Closes with no result, so nothing is booked or cancelled.
        Dialog.Cancel();
    }
}
