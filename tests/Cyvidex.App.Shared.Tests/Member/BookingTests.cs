/*
 * Drives member-facing Blazor pages in bUnit against a fake API, one test per flow: booking,
 * cancelling and rescheduling appointments, buying a day pass, viewing a gym, registering for club
 * events, opening and answering support tickets, and revealing access credentials. Each test
 * registers the API's answers by "METHOD path" before rendering. Some POST handlers replace a GET
 * answer before replying, so whatever the page loads after the action sees the new state. Show
 * wraps a page in MudBlazor's providers, and AtGym sets an active gym for pages that need one.
 * Assertions read the rendered markup and the recorded calls; Sent reads a body that must have
 * been posted exactly once.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Cyvidex.App.Shared.Components.Member;
using Cyvidex.App.Shared.Pages.Booking;
using Cyvidex.App.Shared.Pages.Club;
using Cyvidex.App.Shared.Pages.GymPages;
using Cyvidex.App.Shared.Pages.My;
using Cyvidex.App.Shared.Pages.Support;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;
using Bunit.Rendering;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;

namespace Cyvidex.App.Shared.Tests.Member;

public class BookingTests
{
    /// <summary>
    /// Static, so it is made once per run and shared. The bookable service offered to the wizard
    /// and the item inside every Appointment carry the same id, which lets the reschedule test
    /// match the appointment to the listed service.
    /// </summary>
    private static readonly Guid ServiceId = Guid.NewGuid();

    /// <summary>Signs Ada in with Riverside as the active gym (as the shell would) and returns its id.</summary>
    private static async Task<Guid> AtGym(UiContext ui)
    {
        // Only tests that go through AtGym get the real PendingBookingService registered, and it
        // is added before IActiveGymState is resolved below.
        ui.Services.AddScoped<IPendingBookingService, PendingBookingService>();
        var org = Guid.NewGuid();
        // The signed-in member's profile lists the new org as a gym location, and that same id is
        // then made the active gym and returned to the test.
        ui.Api.Json("GET /api/v1/me", UiContext.Member("Ada", new OrgLocationDto(org, OrganizationKind.Gym, "Riverside", "riverside")));
        await ui.Services.GetRequiredService<IActiveGymState>().SetAsync(org);
        return org;
    }

    /// <summary>The page inside the providers the layout gives it (popovers, dialogs, snackbars).</summary>
    private static IRenderedComponent<ContainerFragment> Show<TPage>(UiContext ui, params (string Name, object Value)[] parameters)
        where TPage : IComponent => ui.Render(b =>
    {
        // The three MudBlazor providers are rendered as siblings ahead of the page. Dialogs,
        // popovers and snackbars the page opens then have a host and show up in cut.Markup, where
        // the tests look for confirmations and messages.
        b.OpenComponent<MudPopoverProvider>(0); b.CloseComponent();
        b.OpenComponent<MudDialogProvider>(1); b.CloseComponent();
        b.OpenComponent<MudSnackbarProvider>(2); b.CloseComponent();
        b.OpenComponent<TPage>(3);
        // Each pair becomes a parameter of the page; for example, ("OrgId", org) sets
        // MemberDayPasses' OrgId.
        foreach (var (name, value) in parameters) b.AddComponentParameter(4, name, value);
        b.CloseComponent();
    });

    private static AngleSharp.Dom.IElement Button(IRenderedComponent<ContainerFragment> cut, string text)
    {
        AngleSharp.Dom.IElement? button = null;
        // The assertion is retried until exactly one button's trimmed text equals text. Single
        // throws on none or several, which keeps the wait going, and the wait itself throws if
        // that never happens in time.
        cut.WaitForAssertion(() => button = cut.FindAll("button").Single(b => b.TextContent.Trim() == text));
        return button!;
    }

    /// <summary>
    /// The reply a handler registered with ui.Api.On gives: status 200 with the object as a JSON
    /// body.
    /// </summary>
    private static HttpResponseMessage Ok(object body) => new(HttpStatusCode.OK) { Content = JsonContent.Create(body) };

    /// <summary>
    /// Assert.Single fails unless the call was recorded exactly once, so every Sent check also
    /// proves the request was not sent twice or never.
    /// </summary>
    private static string Body(UiContext ui, string call) => Assert.Single(ui.Api.Calls, c => c.Call == call).Body!;

    /// <summary>
    /// Reads the recorded body with the web serializer defaults (camel-case names, case-insensitive
    /// matching) into the request DTO the test expects.
    /// </summary>
    private static T Sent<T>(UiContext ui, string call) => JsonSerializer.Deserialize<T>(Body(ui, call), JsonSerializerOptions.Web)!;

    /// <summary>
    /// Builds a one-hour appointment with a single item for ServiceId. The cancel and reschedule
    /// tests then vary only its status and start.
    /// </summary>
    private static AppointmentDto Appointment(Guid org, AppointmentStatus status, DateTimeOffset startsAt) => new(
        Guid.NewGuid(), org, Guid.NewGuid(), "Ada", startsAt, startsAt.AddHours(1), status, null, "Mia", null, 6500, "EUR", [],
        [new AppointmentItemDto(Guid.NewGuid(), 1, ServiceId, "Deep tissue massage", Guid.NewGuid(), "Mia", startsAt, startsAt.AddHours(1), 60, 6500, "EUR", [])]);

    // ── Book an appointment (/book) ────────────────────────────────────────────────────────────────

    private static IRenderedComponent<ContainerFragment> BookUpToConfirm(UiContext ui, Guid org, DateTimeOffset slot)
    {
        // One bookable service and one open hour at slot are all the wizard can offer, so each
        // step below has a single choice.
        ui.Api.Json($"GET /api/v1/orgs/{org}/appointments/services", new[] { new BookableServiceDto(
            ServiceId, org, "Deep tissue massage", null, "Massage", 60, 6500, "EUR", 0, 0, true, []) });
        ui.Api.Json($"POST /api/v1/orgs/{org}/appointments/availability", new[] { new OpenTimeDto(slot, slot.AddHours(1), []) });

        var cut = Show<BookingWizard>(ui);
        cut.WaitForAssertion(() => Assert.Contains("Deep tissue massage", cut.Markup));
        // Ticking the service's toggle puts it in the cart the wizard books.
        cut.Find("input[data-testid=cart-service-toggle]").Change(true);
        cut.Find("[data-testid=book-next]").Click();                       // → staff (anyone available)
        cut.Find("[data-testid=book-next]").Click();                       // → time
        // Slots arrive from the availability POST after the time step opens, so the test waits for
        // one before clicking the only slot.
        cut.WaitForElement("[data-testid=booking-slot]").Click();
        cut.Find("[data-testid=book-next]").Click();                       // → confirm
        // Returns only once the confirm step is rendered, so callers can click booking-confirm
        // straight away.
        cut.WaitForElement("[data-testid=booking-confirm]");
        return cut;
    }

    [Fact]
    public async Task Booking_picks_a_service_and_a_free_time_then_confirming_posts_the_appointment_and_shows_it_booked()
    {
        await using var ui = new UiContext();
        var org = await AtGym(ui);
        // Tomorrow at 10:00 local time with the machine's current offset; the same value must come
        // back as StartsAt in the posted request.
        var slot = new DateTimeOffset(DateTime.Today.AddDays(1).AddHours(10));
        ui.Api.Json($"POST /api/v1/orgs/{org}/appointments", Appointment(org, AppointmentStatus.Scheduled, slot));

        var cut = BookUpToConfirm(ui, org, slot);
        // The service price 6500 is in minor units: 6500 / 100 in EUR is shown as €65.00 on the
        // confirm step.
        Assert.Contains("€65.00", cut.Markup);
        cut.Find("button[data-testid=booking-confirm]").Click();

        cut.WaitForAssertion(() => Assert.Contains("Your appointment is booked.", cut.Markup));
        var sent = Sent<BookAppointmentRequestDto>(ui, $"POST /api/v1/orgs/{org}/appointments");
        Assert.Equal(slot, sent.StartsAt);
        // The booking is made for the signed-in member, whose id comes from the same profile
        // answer AtGym registered.
        Assert.Equal((await ui.Services.GetRequiredService<IMeProvider>().GetMeAsync())!.User.Id, sent.CustomerUserId);
        var item = Assert.Single(sent.Items);
        Assert.Equal(ServiceId, item.BookableServiceId);
        // No staff member was picked at the staff step, so the item leaves StaffUserId null.
        Assert.Null(item.StaffUserId);
    }

    [Fact]
    public async Task Booking_a_time_taken_meanwhile_says_so_and_returns_to_the_time_step()
    {
        await using var ui = new UiContext();
        var org = await AtGym(ui);
        // A 409 Conflict on the booking POST is the case where the slot was taken between listing
        // and booking.
        ui.Api.Status($"POST /api/v1/orgs/{org}/appointments", HttpStatusCode.Conflict);

        var cut = BookUpToConfirm(ui, org, new DateTimeOffset(DateTime.Today.AddDays(1).AddHours(10)));
        cut.Find("button[data-testid=booking-confirm]").Click();

        cut.WaitForAssertion(() => Assert.Contains("That time was just taken. Please choose another time.", cut.Markup));
        // Date buttons of the time step show that the wizard went back there rather than staying
        // on confirm.
        Assert.NotEmpty(cut.FindAll("[data-testid=time-date]"));
        Assert.DoesNotContain("Your appointment is booked.", cut.Markup);
    }

    // ── Cancel one of my appointments (/my/appointments) ──────────────────────────────────────────

    [Fact]
    public async Task Cancelling_an_upcoming_appointment_asks_first_then_posts_the_cancel_and_lists_it_as_past()
    {
        await using var ui = new UiContext();
        var org = await AtGym(ui);
        var appt = Appointment(org, AppointmentStatus.Scheduled, DateTimeOffset.Now.AddDays(2));
        ui.Api.Json("GET /api/v1/me/appointments", new[] { appt });
        // The handler swaps the list answer for a cancelled copy before replying, so any reload of
        // the list after the cancel sees the appointment cancelled.
        ui.Api.On($"POST /api/v1/appointments/{appt.Id}/cancel", _ =>
        {
            ui.Api.Json("GET /api/v1/me/appointments", new[] { appt with { Status = AppointmentStatus.Cancelled } });
            return Ok(appt with { Status = AppointmentStatus.Cancelled });
        });

        var cut = Show<MyAppointments>(ui);
        // The appointment's line reads as service name and staff name joined by a middle dot.
        cut.WaitForAssertion(() => Assert.Contains("Deep tissue massage · Mia", cut.Markup));
        cut.Find("button[data-testid=booking-cancel]").Click();
        cut.WaitForAssertion(() => Assert.Contains("Are you sure you want to cancel this appointment?", cut.Markup));
        // The confirmation dialog's buttons are found by their text.
        Button(cut, "Cancel appointment").Click();

        cut.WaitForAssertion(() => Assert.Contains("Appointment cancelled.", cut.Markup));
        // With its only appointment cancelled, the upcoming list is empty and the appointment is
        // shown with a Cancelled status.
        Assert.Contains("No upcoming appointments.", cut.Markup);
        Assert.Contains("Cancelled", cut.Markup);
        Assert.Contains(ui.Api.Calls, c => c.Call == $"POST /api/v1/appointments/{appt.Id}/cancel");
    }

    [Fact]
    public async Task Keeping_the_appointment_in_the_confirmation_sends_no_cancel()
    {
        await using var ui = new UiContext();
        var org = await AtGym(ui);
        ui.Api.Json("GET /api/v1/me/appointments", new[] { Appointment(org, AppointmentStatus.Scheduled, DateTimeOffset.Now.AddDays(2)) });

        var cut = Show<MyAppointments>(ui);
        cut.WaitForElement("button[data-testid=booking-cancel]").Click();
        Button(cut, "Keep appointment").Click();

        cut.WaitForAssertion(() => Assert.DoesNotContain("Are you sure you want to cancel this appointment?", cut.Markup));
        // No POST of any kind was recorded, so choosing to keep sends nothing to the server.
        Assert.DoesNotContain(ui.Api.Calls, c => c.Call.StartsWith("POST"));
        Assert.Single(cut.FindAll("button[data-testid=booking-cancel]"));
    }

    [Fact]
    public async Task A_refused_cancel_is_shown_as_an_error_and_the_appointment_stays_upcoming()
    {
        await using var ui = new UiContext();
        var org = await AtGym(ui);
        var appt = Appointment(org, AppointmentStatus.Scheduled, DateTimeOffset.Now.AddDays(2));
        ui.Api.Json("GET /api/v1/me/appointments", new[] { appt });
        // The list answer is left unchanged, so the appointment is still Scheduled on any reload.
        ui.Api.Status($"POST /api/v1/appointments/{appt.Id}/cancel", HttpStatusCode.Conflict);

        var cut = Show<MyAppointments>(ui);
        cut.WaitForElement("button[data-testid=booking-cancel]").Click();
        Button(cut, "Cancel appointment").Click();

        cut.WaitForAssertion(() => Assert.Contains("Could not cancel the appointment. Please try again.", cut.Markup));
        Assert.Single(cut.FindAll("button[data-testid=booking-cancel]"));
    }

    [Fact]
    public async Task Rescheduling_opens_the_booking_wizard_in_the_app_with_the_appointments_service_in_the_cart()
    {
        await using var ui = new UiContext();
        var org = await AtGym(ui);
        // Replaces the profile answer AtGym registered; the later registration for a route is the
        // one the fake API gives.
        ui.Api.Json("GET /api/v1/me", UiContext.Member("Ada", new OrgLocationDto(org, OrganizationKind.Gym, "Riverside", "riverside", DateTimeOffset.UtcNow)));
        var appt = Appointment(org, AppointmentStatus.Scheduled, DateTimeOffset.Now.AddDays(2));
        ui.Api.Json("GET /api/v1/me/appointments", new[] { appt });
        ui.Api.Json($"GET /api/v1/orgs/{org}/appointments/services", new[] { new BookableServiceDto(
            ServiceId, org, "Deep tissue massage", null, "Massage", 60, 6500, "EUR", 0, 0, true, []) });
        // The route is set before the router renders, so Routes shows MyAppointments first, and
        // Reschedule's navigation can then move it to the wizard.
        ui.Services.GetRequiredService<NavigationManager>().NavigateTo("/my/appointments");

        // The whole router is rendered, not just the page, so navigating away swaps MyAppointments
        // for the booking wizard inside the same cut.
        var cut = ui.Render<Routes>();
        var page = cut.FindComponent<MyAppointments>();
        page.WaitForElement("button[data-testid=appt-reschedule]");
        // In the app the navigation comes back from the web view after the click's render batch, as it does here.
        await page.InvokeAsync(() => page.Instance.Reschedule(appt));

        // The wizard opens with the appointment's service already ticked in the cart, and Next is
        // enabled.
        cut.WaitForAssertion(() => Assert.True(cut.Find("input[data-testid=cart-service-toggle]").HasAttribute("checked")));
        Assert.False(cut.Find("[data-testid=book-next]").HasAttribute("disabled"));
    }

    // ── Buy a day pass (MemberDayPasses) ──────────────────────────────────────────────────────────

    private static readonly DayPassOptionDto DayPass = new(Guid.NewGuid(), "Day pass", 1, 1200, "EUR", true, true);

    [Fact]
    public async Task Buying_a_day_pass_starts_its_checkout_and_goes_to_the_payment_page()
    {
        await using var ui = new UiContext();
        var org = Guid.NewGuid();
        // The shared DayPass option is 1 day for 1200 in minor units, which renders as 12,00 € in
        // the German number format.
        ui.Api.Json($"GET /api/v1/member/org/{org}/day-pass/options", new[] { DayPass });
        // A week pass the member already holds, which the page lists.
        ui.Api.Json($"GET /api/v1/member/org/{org}/day-passes", new[] {
            new MyDayPassDto(Guid.NewGuid(), "Week pass", DateTimeOffset.Now, DateTimeOffset.Now.AddDays(7), DayPassStatus.Active, null) });
        ui.Api.Json($"POST /api/v1/member/org/{org}/day-pass/checkout", new CheckoutUrlDto("https://pay.example.test/session/1"));

        // OrgId comes in as a page parameter, and this test sets no active gym.
        var cut = Show<MemberDayPasses>(ui, ("OrgId", org));
        cut.WaitForAssertion(() => Assert.Contains("Week pass", cut.Markup));
        Assert.Contains("Valid for 1 day(s)", cut.Markup);
        Assert.Matches(@"12,00\s€", cut.Markup);                          // EUR in German format, whatever space ICU puts
        cut.Find($"button[data-testid=day-pass-buy-{DayPass.Id}]").Click();

        // Buying moves the app to the checkout URL the server returned, read back from
        // NavigationManager.
        cut.WaitForAssertion(() => Assert.Equal("https://pay.example.test/session/1", ui.Services.GetRequiredService<NavigationManager>().Uri));
        // The checkout request names the chosen option by its id.
        Assert.Equal(DayPass.Id, Sent<StartDayPassCheckoutDto>(ui, $"POST /api/v1/member/org/{org}/day-pass/checkout").OptionId);
    }

    [Fact]
    public async Task A_day_pass_checkout_the_server_cannot_start_is_shown_as_unavailable()
    {
        await using var ui = new UiContext();
        var org = Guid.NewGuid();
        ui.Api.Json($"GET /api/v1/member/org/{org}/day-pass/options", new[] { DayPass });
        ui.Api.Json($"GET /api/v1/member/org/{org}/day-passes", Array.Empty<MyDayPassDto>());
        ui.Api.Status($"POST /api/v1/member/org/{org}/day-pass/checkout", HttpStatusCode.ServiceUnavailable);

        var cut = Show<MemberDayPasses>(ui, ("OrgId", org));
        cut.WaitForElement($"button[data-testid=day-pass-buy-{DayPass.Id}]").Click();

        cut.WaitForAssertion(() => Assert.Contains("Checkout is not available right now. Please try again later.", cut.Markup));
        // The navigation manager is still at its test default address, so no move to a payment
        // page took place.
        Assert.Equal("http://localhost/", ui.Services.GetRequiredService<NavigationManager>().Uri);
    }

    // ── Discover a gym (/gyms/{Id}) ───────────────────────────────────────────────────────────────

    [Fact]
    public async Task A_gym_page_shows_the_gym_its_member_count_and_its_plans_and_opens_a_plan()
    {
        await using var ui = new UiContext();
        var gym = new GymDto(Guid.NewGuid(), "Riverside", "riverside", "Strength and conditioning by the river");
        var plan = new TrainingPlanDto(Guid.NewGuid(), Guid.NewGuid(), gym.Id, "Riverside 5x5", null, PlanVisibility.GymInternal, []);
        // A copy of the plan for another org, which the gym's Plans tab must leave out.
        var elsewhere = plan with { Id = Guid.NewGuid(), ForOrganizationId = Guid.NewGuid(), Name = "Other gym plan" };
        ui.Api.Json("GET /api/v1/gyms", new[] { gym });
        ui.Api.Json("GET /api/v1/me", UiContext.Member("Ada"));
        // Three leaderboard entries are the only count given to the page here, and it shows them
        // as 3 members.
        ui.Api.Json($"GET /api/v1/gyms/{gym.Id}/leaderboard", Enumerable.Range(1, 3).Select(i =>
            new LeaderboardEntryDto(i, Guid.NewGuid(), $"Member {i}", 5, 50, null)).ToArray());
        ui.Api.Json("GET /api/v1/training-plans", new[] { plan, elsewhere });
        ui.Api.Json("GET /api/v1/nutrition-plans", Array.Empty<NutritionPlanDto>());

        var cut = Show<GymDetail>(ui, ("Id", gym.Id));
        cut.WaitForAssertion(() => Assert.Contains("3 members", cut.Markup));
        Assert.Contains("Strength and conditioning by the river", cut.Markup);
        // Plans sit behind a tab, so their names appear only after it is clicked.
        cut.FindAll(".mud-tab").Single(t => t.TextContent.Contains("Plans")).Click();
        cut.WaitForAssertion(() => Assert.Contains("Riverside 5x5", cut.Markup));
        Assert.DoesNotContain("Other gym plan", cut.Markup);
        cut.FindAll(".mud-list-item").Single(i => i.TextContent.Contains("Riverside 5x5")).Click();

        // Opening a plan navigates to its training-plan page by id.
        Assert.EndsWith($"/training-plans/{plan.Id}", ui.Services.GetRequiredService<NavigationManager>().Uri);
    }

    // ── Register for a club event (/my/club-events → /events?tab=events) ─────────────────────────

    private static ClubEventDto Event(Guid org, int? capacity, int registered) => new(
        Guid.NewGuid(), org, "Riverside", "Sunday trail run", "10 km along the river", DateTimeOffset.Now.AddDays(3),
        DateTimeOffset.Now.AddDays(3).AddHours(2), "Boathouse", capacity, registered, 0, null, null, []);

    private static IRenderedComponent<ContainerFragment> ShowClubEvents(UiContext ui, Guid org, ClubEventDto evt)
    {
        ui.Api.Json("GET /api/v1/club/stats", new ClubStatsDto(org, "Riverside", 42, 2, []));
        ui.Api.Json($"GET /api/v1/orgs/{org}/club-events", new[] { evt });
        ui.Render<ClubEvents>();                                            // the old route hands over to the events tab
        Assert.EndsWith("/events?tab=events", ui.Services.GetRequiredService<NavigationManager>().Uri);
        // The events hub is rendered on its own; the check above only looks at where ClubEvents
        // navigated.
        var cut = Show<EventsHub>(ui);
        cut.WaitForAssertion(() => Assert.Contains("Sunday trail run", cut.Markup));
        return cut;
    }

    /// <summary>
    /// Replies to a registration with status, and first swaps the org's event list for one where
    /// the event shows that status and one more registration. For example, 5 of 20 becomes 6 of 20.
    /// </summary>
    private static void AnswerRegistration(UiContext ui, Guid org, ClubEventDto evt, EventRegistrationStatus status) =>
        ui.Api.On($"POST /api/v1/club-events/{evt.Id}/register", _ =>
        {
            ui.Api.Json($"GET /api/v1/orgs/{org}/club-events", new[] { evt with { MyStatus = status, RegisteredCount = evt.RegisteredCount + 1 } });
            return Ok(
                new EventRegistrationDto(Guid.NewGuid(), evt.Id, Guid.NewGuid(), "Ada", status, DateTimeOffset.Now, null));
        });

    [Fact]
    public async Task Registering_for_a_club_event_posts_the_registration_and_shows_me_registered()
    {
        await using var ui = new UiContext();
        var org = await AtGym(ui);
        var evt = Event(org, capacity: 20, registered: 5);
        AnswerRegistration(ui, org, evt, EventRegistrationStatus.Registered);

        var cut = ShowClubEvents(ui, org, evt);
        // Before registering, 5 of a capacity of 20 are taken.
        Assert.Contains("5 of 20 registered", cut.Markup);
        var register = cut.Find("button[data-testid=club-event-register]");
        // With places left, the button offers a plain registration.
        Assert.Equal("Register", register.TextContent.Trim());
        register.Click();

        cut.WaitForAssertion(() => Assert.Contains("You are registered.", cut.Markup));
        Assert.Contains("6 of 20 registered", cut.Markup);
        // Once registered, a cancel button is offered.
        Assert.NotEmpty(cut.FindAll("button[data-testid=club-event-cancel]"));
        Assert.Contains(ui.Api.Calls, c => c.Call == $"POST /api/v1/club-events/{evt.Id}/register");
    }

    [Fact]
    public async Task A_full_club_event_offers_the_waitlist_and_says_I_was_waitlisted()
    {
        await using var ui = new UiContext();
        var org = await AtGym(ui);
        // 5 registered of 5 places, so the event is full.
        var evt = Event(org, capacity: 5, registered: 5);
        AnswerRegistration(ui, org, evt, EventRegistrationStatus.Waitlisted);

        var cut = ShowClubEvents(ui, org, evt);
        var join = cut.Find("button[data-testid=club-event-register]");
        // A full event turns the same register button, with the same test id, into a waitlist
        // offer.
        Assert.Equal("Join waitlist", join.TextContent.Trim());
        join.Click();

        cut.WaitForAssertion(() => Assert.Contains("The event is full. You have been added to the waitlist.", cut.Markup));
        Assert.Contains("Waitlisted", cut.Markup);
    }

    // ── Open a support ticket (/support + SupportTicketWizard) and reply to it (/support/{id}) ────

    private static SupportTicketDto Ticket(string subject, SupportTicketStatus status = SupportTicketStatus.Open) => new(
        Guid.NewGuid(), Guid.NewGuid(), "Ada", null, subject, "Steps stopped syncing yesterday.", status,
        SupportTicketPriority.Normal, null, "", DateTimeOffset.Now, DateTimeOffset.Now, TicketNumber: 1042);

    [Fact]
    public async Task Opening_a_support_request_walks_the_wizard_posts_the_ticket_and_lists_it()
    {
        await using var ui = new UiContext();
        // Only the profile is needed here, not an active gym.
        ui.Api.Json("GET /api/v1/me", UiContext.Member("Ada"));
        ui.Api.Json("GET /api/v1/me/support-tickets", Array.Empty<SupportTicketDto>());
        // The POST handler swaps the list for one holding the new ticket, so the list the page
        // shows afterwards includes it.
        ui.Api.On("POST /api/v1/me/support-tickets", _ =>
        {
            ui.Api.Json("GET /api/v1/me/support-tickets", new[] { Ticket("Health data not syncing") });
            return Ok(Ticket("Health data not syncing"));
        });

        var cut = Show<MySupport>(ui);
        // The empty state shows while no ticket exists.
        cut.WaitForAssertion(() => Assert.Contains("You haven't sent any support requests yet.", cut.Markup));
        cut.Find("button[data-testid=my-support-new]").Click();
        cut.WaitForElement("button[data-testid=ticket-wizard-next]").Click();   // category: Cyvidex support
        cut.WaitForElement("input[data-testid=ticket-wizard-subject]").Input("Health data not syncing");
        cut.Find("button[data-testid=ticket-wizard-next]").Click();
        cut.WaitForElement("textarea[data-testid=ticket-wizard-description]").Input("Steps stopped syncing yesterday.");
        cut.Find("button[data-testid=ticket-wizard-submit]").Click();

        cut.WaitForAssertion(() => Assert.Contains("Your request has been sent. We'll get back to you soon.", cut.Markup));
        // The ticket's row text is exactly its subject.
        cut.WaitForAssertion(() => Assert.Equal("Health data not syncing", cut.Find("[data-testid=support-ticket-row]").TextContent));
        var sent = Sent<SupportTicketCreateDto>(ui, "POST /api/v1/me/support-tickets");
        Assert.Equal(("Health data not syncing", "Steps stopped syncing yesterday."), (sent.Subject, sent.Description));
        // Keeping the first category sends the ticket to the platform with no org id, at Normal
        // priority.
        Assert.Equal((SupportTicketPriority.Normal, SupportTicketHandler.Platform, (Guid?)null), (sent.Priority, sent.Target, sent.OrganizationId));
    }

    [Fact]
    public async Task The_support_wizard_does_not_go_past_the_subject_until_one_is_written()
    {
        await using var ui = new UiContext();
        ui.Api.Json("GET /api/v1/me", UiContext.Member("Ada"));

        var cut = Show<MySupport>(ui);
        cut.WaitForElement("button[data-testid=my-support-new]").Click();
        cut.WaitForElement("button[data-testid=ticket-wizard-next]").Click();
        cut.WaitForElement("input[data-testid=ticket-wizard-subject]");

        // Next stays disabled while the subject is empty and is enabled right after a subject is
        // typed, with no wait in between.
        Assert.True(cut.Find("button[data-testid=ticket-wizard-next]").HasAttribute("disabled"));
        cut.Find("input[data-testid=ticket-wizard-subject]").Input("Billing question");
        Assert.False(cut.Find("button[data-testid=ticket-wizard-next]").HasAttribute("disabled"));
    }

    [Fact]
    public async Task Replying_to_my_ticket_posts_the_message_and_shows_it_in_the_thread()
    {
        await using var ui = new UiContext();
        var ticket = Ticket("Health data not syncing", SupportTicketStatus.WaitingForCustomer);
        var staff = new SupportTicketMessageDto(Guid.NewGuid(), "Sam from Cyvidex", false, false, "Which phone do you use?", DateTimeOffset.Now.AddHours(-1));
        var mine = new SupportTicketMessageDto(Guid.NewGuid(), "Ada", false, true, "A Pixel 8.", DateTimeOffset.Now);
        // At first the thread holds only the staff question.
        ui.Api.Json($"GET /api/v1/me/support-tickets/{ticket.Id}", new SupportTicketDetailDto(ticket, [staff], true, false, false));
        ui.Api.On($"POST /api/v1/me/support-tickets/{ticket.Id}/messages", _ =>
        {
            // After a reply is posted, the detail answer holds both messages in order, so a reload
            // shows the reply second.
            ui.Api.Json($"GET /api/v1/me/support-tickets/{ticket.Id}", new SupportTicketDetailDto(ticket, [staff, mine], true, false, false));
            return Ok(mine);
        });

        var cut = Show<TicketThread>(ui, ("TicketId", ticket.Id));
        cut.WaitForAssertion(() => Assert.Contains("Which phone do you use?", cut.Markup));
        // TicketNumber 1042 is shown behind a #, and the WaitingForCustomer status reads as a
        // prompt to reply.
        Assert.Contains("#1042", cut.Markup);
        Assert.Contains("Waiting for your reply", cut.Markup);
        cut.Find("textarea[data-testid=ticket-reply-input]").Change("A Pixel 8.");
        cut.Find("button[data-testid=ticket-reply-send]").Click();

        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll("[data-testid=ticket-message]").Count));
        Assert.Contains("A Pixel 8.", cut.FindAll("[data-testid=ticket-message]")[1].TextContent);
        var sent = Sent<TicketMessageCreateDto>(ui, $"POST /api/v1/me/support-tickets/{ticket.Id}/messages");
        // Record equality checks the whole request: the reply text and IsInternal false.
        Assert.Equal(new TicketMessageCreateDto("A Pixel 8.", IsInternal: false), sent);
    }

    // ── View my access credentials (/my/access) ───────────────────────────────────────────────────

    [Fact]
    public async Task My_access_lists_my_credentials_and_shows_a_pin_only_while_revealed()
    {
        await using var ui = new UiContext();
        await AtGym(ui);
        // Valid until noon UTC on 15 March 2031, which the card shows as 15 Mar 2031; the Synced
        // provisioning state reads as Ready.
        var cred = new MyAccessDto(Guid.NewGuid(), AccessCredentialType.Pin, AccessCredentialStatus.Active,
            AccessProvisioningState.Synced, DateTimeOffset.Now, new DateTimeOffset(2031, 3, 15, 12, 0, 0, TimeSpan.Zero));
        ui.Api.Json("GET /api/v1/access-control/me", new[] { cred });
        // Only the reveal route returns the PIN; the list answer above does not carry it.
        ui.Api.Json($"GET /api/v1/access-control/me/credentials/{cred.CredentialId}/reveal", new RevealCredentialDto("482913"));

        var cut = Show<MyAccess>(ui);
        cut.WaitForElement($"[data-testid=cred-{cred.CredentialId}]");
        var card = cut.Find($"[data-testid=cred-{cred.CredentialId}]").TextContent;
        Assert.Contains("Pin", card);
        Assert.Contains("Active", card);
        Assert.Contains("Ready", card);
        Assert.Contains("Valid until: 15 Mar 2031", card);
        // The PIN appears nowhere in the markup before it is revealed.
        Assert.DoesNotContain("482913", cut.Markup);
        cut.Find($"button[data-testid=reveal-{cred.CredentialId}]").Click();

        cut.WaitForAssertion(() => Assert.Contains("482913", cut.Markup));
        cut.Find($"button[data-testid=hide-{cred.CredentialId}]").Click();
        // Hiding takes effect on the click's own render, with no wait.
        Assert.DoesNotContain("482913", cut.Markup);
        // The API was called once in total for the PIN, when it was revealed; hiding makes no
        // call.
        Assert.Single(ui.Api.Calls, c => c.Call.EndsWith("/reveal"));
    }
}
