/*
 * Blazor page at /book that walks a customer through four booking steps (services, staff, time,
 * confirm) for the active gym. On initialization it takes any pending draft, subscribes to gym
 * changes, looks up the current user's id and loads the gym's active bookable services.
 * BuildRenderTree then shows one of four bodies: a no-gym alert, the success view after a booking,
 * a progress bar while loading, or a MudStepper with Back/Next buttons. The step components share
 * the one Draft instance and report back through OnChanged, OnBooked or OnConflict, while this
 * parent alone moves _step. A gym switch resets the step and draft and reloads services, and
 * Dispose removes the subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Components.Booking;
using Cyvidex.App.Shared.Models;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;

namespace Cyvidex.App.Shared.Pages.Booking;

/// <summary>US-23 — customer self-booking wizard (Services &rarr; Staff &rarr; Time &rarr; Confirm).
/// Cart/slot state lives on this parent and is passed DOWN to the step components via
/// parameters + EventCallbacks.
/// Pre-filled drafts arrive via the injected
/// <see cref="IPendingBookingService"/> — consumed once in OnInitializedAsync.</summary>
[Route("/book")]
public partial class BookingWizard : ComponentBase, IDisposable
{
    [Inject] private ILogger<BookingWizard> Logger { get; set; } = default!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private NavigationManager Nav { get; set; } = default!;
    [Inject] private IPendingBookingService PendingBooking { get; set; } = default!;
    [Inject] private IMeProvider Me { get; set; } = default!;
    [Inject] private IActiveGymState ActiveGym { get; set; } = default!;

    /// <summary>Shared API facade.</summary>
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>The wizard draft (cart + pick + customer) handed down to step components.</summary>
    public BookingDraft Draft { get; private set; } = new();

    /// <summary>
    /// Zero-based index of the active step (0 services, 1 staff, 2 time, 3 confirm); MudStepper is
    /// bound to it through ActiveIndex/ActiveIndexChanged, and Back, Next, OnConflict and
    /// OnGymChanged also set it.
    /// </summary>
    private int _step;
    /// <summary>
    /// Starts true so that renders made while OnInitializedAsync is still awaiting show the
    /// progress bar instead of a stepper with no services.
    /// </summary>
    private bool _loading = true;
    private List<Cyvidex.Shared.Dtos.BookableServiceDto> _services = new();
    /// <summary>
    /// Stays Guid.Empty when the user lookup throws or returns null, and is passed to ConfirmStep
    /// as is.
    /// </summary>
    private Guid _customerId;

    /// <summary>Set non-null once Confirm books successfully — flips the body to the success state.</summary>
    private Cyvidex.Shared.Dtos.AppointmentDto? _booked;

    /// <summary>
    /// Index of the confirm step; at this index the Next button is not rendered.
    /// </summary>
    private const int LastStep = 3;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", Text(CL["NavBookAppointment"]));
        builder.CloseComponent();

        // Read on every render, so clearing the active gym swaps the whole page for the alert; the
        // captured orgId feeds every step fragment below.
        if (ActiveGym.ActiveGymId is not { } orgId)
        {
            builder.OpenComponent<MudAlert>(2);
            builder.AddComponentParameter(3, "Severity", Severity.Info);
            builder.AddComponentParameter(4, "data-testid", "book-no-org");
            builder.AddAttribute(5, "ChildContent", Text(CL["BookSelectOrg"]));
            builder.CloseComponent();
            return;
        }

        // Checked before _loading and the stepper; only OnBooked sets _booked and nothing here
        // clears it, so the success view stays for the component's lifetime, even across gym
        // changes.
        if (_booked is not null)
        {
            builder.OpenComponent<MudAlert>(6);
            builder.AddComponentParameter(7, "Severity", Severity.Success);
            builder.AddComponentParameter(8, "Class", "mb-3");
            builder.AddComponentParameter(9, "data-testid", "book-success");
            builder.AddAttribute(10, "ChildContent", Text(CL["BookSuccess"]));
            builder.CloseComponent();

            builder.OpenComponent<MudButton>(11);
            builder.AddComponentParameter(12, "Variant", Variant.Filled);
            builder.AddComponentParameter(13, "Color", Color.Primary);
            builder.AddComponentParameter(14, "OnClick",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => Nav.NavigateTo("/my/appointments")));
            builder.AddAttribute(15, "ChildContent", Text(CL["BookViewMyAppointments"]));
            builder.CloseComponent();
            return;
        }

        if (_loading)
        {
            builder.OpenComponent<MudProgressLinear>(16);
            builder.AddComponentParameter(17, "Indeterminate", true);
            builder.AddComponentParameter(18, "Color", Color.Primary);
            builder.CloseComponent();
            return;
        }

        // Snapshot of the current list captured by the fragments; a reload assigns a new list, so
        // the next render passes the new reference down.
        IReadOnlyList<Cyvidex.Shared.Dtos.BookableServiceDto> services = _services;

        // OnChanged just re-renders this parent, which recomputes the Next button's Disabled value
        // from CanAdvance after a child edits Draft.
        RenderFragment servicesStep = b =>
        {
            b.OpenComponent<ServiceCartStep>(0);
            b.AddComponentParameter(1, "OrgId", orgId);
            b.AddComponentParameter(2, "Draft", Draft);
            b.AddComponentParameter(3, "Services", services);
            b.AddComponentParameter(4, "OnChanged", EventCallback.Factory.Create(this, StateHasChanged));
            b.CloseComponent();
        };

        RenderFragment staffStep = b =>
        {
            b.OpenComponent<StaffStep>(0);
            b.AddComponentParameter(1, "OrgId", orgId);
            b.AddComponentParameter(2, "Draft", Draft);
            b.AddComponentParameter(3, "OnChanged", EventCallback.Factory.Create(this, StateHasChanged));
            b.CloseComponent();
        };

        RenderFragment timeStep = b =>
        {
            b.OpenComponent<TimeStep>(0);
            b.AddComponentParameter(1, "OrgId", orgId);
            b.AddComponentParameter(2, "Draft", Draft);
            b.AddComponentParameter(3, "OnChanged", EventCallback.Factory.Create(this, StateHasChanged));
            b.CloseComponent();
        };

        // Unlike the other steps, ConfirmStep performs the booking itself and gets the customer id
        // and service list; a slot conflict calls OnConflict, which sends the user back to the
        // time step.
        RenderFragment confirmStep = b =>
        {
            b.OpenComponent<ConfirmStep>(0);
            b.AddComponentParameter(1, "OrgId", orgId);
            b.AddComponentParameter(2, "CustomerUserId", _customerId);
            b.AddComponentParameter(3, "Draft", Draft);
            b.AddComponentParameter(4, "Services", services);
            b.AddComponentParameter(5, "OnBooked",
                EventCallback.Factory.Create<Cyvidex.Shared.Dtos.AppointmentDto>(this, OnBooked));
            b.AddComponentParameter(6, "OnConflict", EventCallback.Factory.Create(this, OnConflict));
            b.CloseComponent();
        };

        RenderFragment steps = b =>
        {
            b.OpenComponent<MudStep>(0);
            b.AddComponentParameter(1, "Title", (string)CL["BookStepServices"]);
            b.AddAttribute(2, "ChildContent", servicesStep);
            b.CloseComponent();

            b.OpenComponent<MudStep>(3);
            b.AddComponentParameter(4, "Title", (string)CL["BookStepStaff"]);
            b.AddAttribute(5, "ChildContent", staffStep);
            b.CloseComponent();

            b.OpenComponent<MudStep>(6);
            b.AddComponentParameter(7, "Title", (string)CL["BookStepTime"]);
            b.AddAttribute(8, "ChildContent", timeStep);
            b.CloseComponent();

            b.OpenComponent<MudStep>(9);
            b.AddComponentParameter(10, "Title", (string)CL["BookStepConfirm"]);
            b.AddAttribute(11, "ChildContent", confirmStep);
            b.CloseComponent();
        };

        // The empty ActionContent leaves the stepper without its own action buttons, so navigation
        // goes only through the Back/Next buttons rendered after it.
        builder.OpenComponent<MudStepper>(19);
        builder.AddComponentParameter(20, "ShowResetButton", false);
        builder.AddComponentParameter(21, "ActiveIndex", _step);
        builder.AddComponentParameter(22, "ActiveIndexChanged",
            EventCallback.Factory.Create<int>(this, value => _step = value));
        builder.AddAttribute(23, "ActionContent", (RenderFragment<MudStepper>)(stepper => b => { }));
        builder.AddAttribute(24, "ChildContent", steps);
        builder.CloseComponent();

        builder.OpenElement(25, "div");
        builder.AddAttribute(26, "class", "d-flex gap-2 mt-4");
        // Example: at step 0 only Next shows; at step 3 only Back shows, since confirming happens
        // inside ConfirmStep.
        if (_step > 0)
        {
            builder.OpenComponent<MudButton>(27);
            builder.AddComponentParameter(28, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Back));
            builder.AddComponentParameter(29, "data-testid", "book-back");
            builder.AddAttribute(30, "ChildContent", Text(CL["BookBack"]));
            builder.CloseComponent();
        }
        if (_step < LastStep)
        {
            builder.OpenComponent<MudButton>(31);
            builder.AddComponentParameter(32, "Color", Color.Primary);
            builder.AddComponentParameter(33, "Variant", Variant.Filled);
            builder.AddComponentParameter(34, "Disabled", !CanAdvance);
            builder.AddComponentParameter(35, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Next));
            builder.AddComponentParameter(36, "data-testid", "book-next");
            builder.AddAttribute(37, "ChildContent", Text(CL["BookNext"]));
            builder.CloseComponent();
        }
        builder.CloseElement();
    }

    /// <summary>
    /// Wraps a string as a RenderFragment for the ChildContent attributes above.
    /// </summary>
    private static RenderFragment Text(string text) => b => b.AddContent(0, text);

    protected override async Task OnInitializedAsync()
    {
        // Consume the pending draft exactly once.
        var pending = PendingBooking.TakePending();
        // With no pending draft, the empty draft from the property initializer stays.
        if (pending is not null) Draft = pending;

        // Subscribed before the early return below so the unsubscribe in Dispose always has a
        // matching subscription.
        ActiveGym.Changed += OnGymChanged;

        // No gym: stop loading now and let the render show the no-org alert.
        if (ActiveGym.ActiveGymId is not { } orgId) { _loading = false; return; }

        // Customer identity (for Book(customerUserId:)) from the current user.
        try
        {
            // A failed lookup is only logged; services still load and the wizard still opens.
            var me = await Me.GetMeAsync();
            _customerId = me?.User.Id ?? Guid.Empty;
        }
        catch (Exception ex) { Logger.LogWarning(ex, "Booking.Wizard.Load failed loading current user"); }

        // LoadServicesAsync catches its own errors, so _loading is always cleared and a failure
        // leaves an empty or previous list.
        await LoadServicesAsync(orgId);
        _loading = false;
    }

    private async Task LoadServicesAsync(Guid orgId)
    {
        try
        {
            var svcs = await Api.GetAppointmentServicesAsync(orgId);
            // Inactive services are dropped here, so no step ever lists them.
            _services = svcs.Where(s => s.Active).ToList();
        }
        catch (Exception ex) { Logger.LogWarning(ex, "Booking.Wizard.Load failed orgId={OrgId}", orgId); }
    }

    /// <summary>
    /// Runs whenever the active gym changes and may be raised outside the renderer's context.
    /// </summary>
    private async void OnGymChanged()
    {
        // Async-void event handler: every await (incl. LoadServicesAsync) is wrapped — an escaped
        // throw here would be unobserved. Keep last-good on a load failure.
        try
        {
            if (ActiveGym.ActiveGymId is { } orgId)
            {
                // The step and draft are reset before the await so a draft built for the old gym
                // is not carried into the new one.
                _step = 0;
                Draft = new BookingDraft();
                await LoadServicesAsync(orgId);
            }
            else
            {
                // With no gym the list is emptied; the render shows the no-org alert regardless.
                _services = new List<Cyvidex.Shared.Dtos.BookableServiceDto>();
            }
            // InvokeAsync marshals the re-render onto the component's dispatcher, since the event
            // may not be raised on it.
            await InvokeAsync(StateHasChanged);
        }
        catch (Exception ex)
        {
            Logger.LogWarning(ex, "Booking.Wizard.OnGymChanged reload failed; kept last-good");
        }
    }

    /// <summary>
    /// Guard keeps the index at zero or above even if Back is invoked at the first step.
    /// </summary>
    private void Back() { if (_step > 0) _step--; }

    /// <summary>
    /// Repeats the button's Disabled check, so an invoke while CanAdvance is false or at LastStep
    /// leaves the step unchanged.
    /// </summary>
    private void Next() { if (_step < LastStep && CanAdvance) _step++; }

    /// <summary>
    /// Called by ConfirmStep with the created appointment; setting _booked switches the next render
    /// to the success view.
    /// </summary>
    private void OnBooked(Cyvidex.Shared.Dtos.AppointmentDto appt)
    {
        _booked = appt;
        Logger.LogInformation("Booking.Wizard.Book ok id={Id}", appt.Id);
        Snackbar.Add(CL["BookBooked"], Severity.Success);
        StateHasChanged();
    }

    private void OnConflict()
    {
        // Index 2 is the time step; Draft is kept so the chosen services and staff survive and
        // only a new slot is needed.
        _step = 2;
        Logger.LogWarning("Booking.Wizard.Book conflict slotTaken");
        Snackbar.Add(CL["BookSlotTaken"], Severity.Warning);
        StateHasChanged();
    }

    /// <summary>
    /// Detaches the handler so the gym state no longer calls into this component after it is
    /// removed.
    /// </summary>
    public void Dispose() => ActiveGym.Changed -= OnGymChanged;
}
