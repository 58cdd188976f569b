/*
 * Renders the salon pages against a scripted API: the hair workers list, the spa clients list,
 * hair appointments with the admin booking dialog, and a stylist's weekly schedule. SignIn builds
 * a /me reply holding one location of the given kind and org role, adds a global role, and makes
 * that location active before any page renders. AtSalon scripts the data the appointments page and
 * its booking dialog load, and BookNora scripts the open times and then clicks through the dialog.
 * The guard tests check the snackbar text, a redirect to the root URL, and the absence of calls to
 * the page's endpoints.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Bunit.Rendering;
using Cyvidex.App.Shared.Pages.Hair;
using Cyvidex.App.Shared.Pages.Spa;
using Cyvidex.App.Shared.Pages.Staff;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;

namespace Cyvidex.App.Shared.Tests.Org;

/// <summary>Running a spa / hair / beauty salon: its workers, its clients, booking for a client, a stylist's week.</summary>
public class SalonTests
{
    /// <summary>Signs Sara in with this global role and this location (made active); returns the location's id.</summary>
    private static async Task<Guid> SignIn(UiContext ui, UserRole role, OrganizationKind kind, OrgRole orgRole)
    {
        var org = Guid.NewGuid();
        // The org role is stored on the location, separate from the global roles set on the next
        // line.
        var me = UiContext.Member("Sara", new OrgLocationDto(org, kind, "Rosewood", "rosewood") { Roles = orgRole });
        // The global roles are replaced by Member plus the given role; UserRole.None therefore
        // leaves only Member.
        ui.Api.Json("GET /api/v1/me", me with { User = me.User with { Roles = UserRole.Member | role } });
        // Made active before rendering, so the page's first render already has a current location.
        await ui.Services.GetRequiredService<IActiveGymState>().SetAsync(org);
        return org;
    }

    /// <summary>The page inside the providers the layout gives it (popovers, dialogs, snackbars).</summary>
    private static IRenderedComponent<ContainerFragment> Show<TPage>(UiContext ui) where TPage : IComponent => ui.Render(b =>
    {
        // Same provider layout as in the platform tests, but the page takes no parameters.
        b.OpenComponent<MudPopoverProvider>(0); b.CloseComponent();
        b.OpenComponent<MudDialogProvider>(1); b.CloseComponent();
        b.OpenComponent<MudSnackbarProvider>(2); b.CloseComponent();
        b.OpenComponent<TPage>(3); b.CloseComponent();
    });

    private static NavigationManager Nav(UiContext ui) => ui.Services.GetRequiredService<NavigationManager>();

    /// <summary>
    /// Takes the single recorded call with this exact string and reads its body with the Web JSON
    /// defaults; it fails on none or several.
    /// </summary>
    private static T Sent<T>(UiContext ui, string call) =>
        JsonSerializer.Deserialize<T>(Assert.Single(ui.Api.Calls, c => c.Call == call).Body!, JsonSerializerOptions.Web)!;

    /// <summary>
    /// A 200 reply with a JSON body, for handlers registered with On that build their reply per
    /// request.
    /// </summary>
    private static HttpResponseMessage Ok(object body) => new(HttpStatusCode.OK) { Content = JsonContent.Create(body) };

    /// <summary>
    /// startsAt sets both the appointment and its single item; each ends one hour later, and the
    /// item carries the service name.
    /// </summary>
    private static AppointmentDto Appointment(Guid org, string customer, string service, DateTimeOffset startsAt) => new(
        Guid.NewGuid(), org, Guid.NewGuid(), customer, startsAt, startsAt.AddHours(1), AppointmentStatus.Scheduled, null, "Lena", null,
        4500, "EUR", [1],
        [new AppointmentItemDto(Guid.NewGuid(), 1, Guid.NewGuid(), service, Guid.NewGuid(), "Lena", startsAt, startsAt.AddHours(1), 60, 4500, "EUR", [])]);

    // ── Manage salon workers (/hair/workers) ─────────────────────────────────────────────────────

    [Fact]
    public async Task The_hair_workers_page_lists_the_salons_team_with_their_roles_and_bookings()
    {
        await using var ui = new UiContext();
        await SignIn(ui, UserRole.HairSalonAdmin, OrganizationKind.HairSalon, OrgRole.Administrator);
        // The first worker has a Stylist role with counts 4 and 7; the second is an Administrator
        // with zero counts.
        ui.Api.Json("GET /api/v1/hair/workers", new[]
        {
            new WellnessWorkerDto(Guid.NewGuid(), "Lena Vogt", "lena@example.org", DateTimeOffset.UtcNow.AddMonths(-6), OrgRole.Stylist, 4, 7),
            new WellnessWorkerDto(Guid.NewGuid(), "Sara Holm", "sara@example.org", DateTimeOffset.UtcNow.AddYears(-2), OrgRole.Administrator, 0, 0),
        });

        var cut = Show<HairSalonWorkers>(ui);

        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll("tbody tr").Count));
        var lena = cut.FindAll("tbody tr").Single(r => r.TextContent.Contains("Lena Vogt"));
        Assert.Contains("lena@example.org", lena.TextContent);
        Assert.Equal("Stylist", lena.QuerySelector(".mud-chip")!.TextContent.Trim());
        // The row's last two cells show the DTO's two final numbers, 4 then 7, in that order.
        Assert.Equal(["4", "7"], lena.QuerySelectorAll("td").TakeLast(2).Select(td => td.TextContent.Trim()));
        // OrgRole.Administrator is labelled "Admin" in the role chip.
        Assert.Equal("Admin", cut.FindAll("tbody tr").Single(r => r.TextContent.Contains("Sara Holm")).QuerySelector(".mud-chip")!.TextContent.Trim());
    }

    [Fact]
    public async Task Someone_without_the_salon_admin_role_is_sent_home_from_the_workers_page()
    {
        await using var ui = new UiContext();
        // No extra global role and only a Stylist role at the salon, so not a salon admin.
        await SignIn(ui, UserRole.None, OrganizationKind.HairSalon, OrgRole.Stylist);

        var cut = Show<HairSalonWorkers>(ui);

        cut.WaitForAssertion(() => Assert.Contains("This area is for hair salon administrators only.", cut.Find(".mud-snackbar").TextContent));
        // Sent home: the navigation manager ends on the root URL.
        Assert.Equal("http://localhost/", Nav(ui).Uri);
        // The workers list was never requested, and no rows render.
        Assert.DoesNotContain(ui.Api.Calls, c => c.Call.Contains("/workers"));
        Assert.Empty(cut.FindAll("tbody tr"));
    }

    // ── A salon's clients (/spa/clients) ─────────────────────────────────────────────────────────

    [Fact]
    public async Task The_spa_clients_page_lists_the_spas_clients_with_their_visits()
    {
        await using var ui = new UiContext();
        await SignIn(ui, UserRole.SpaAdmin, OrganizationKind.Spa, OrgRole.Administrator);
        // A fixed last-visit instant, so the formatted text in the expected string is stable.
        var lastVisit = new DateTimeOffset(2030, 5, 14, 10, 0, 0, TimeSpan.Zero);
        ui.Api.Json("GET /api/v1/spa/clients", new[]
        {
            new WellnessClientDto(Guid.NewGuid(), "Nora Lind", "nora@example.org", DateTimeOffset.UtcNow.AddMonths(-3), 5, lastVisit),
        });

        var cut = Show<SpaClients>(ui);

        cut.WaitForAssertion(() => Assert.Contains("Nora Lind", cut.Markup));
        var row = cut.Find("tbody tr");
        Assert.Contains("nora@example.org", row.TextContent);
        // The expected text is built from local time with the page's "MMM d, yyyy" pattern, so the
        // check holds in any time zone.
        Assert.Contains(lastVisit.ToLocalTime().ToString("MMM d, yyyy"), row.TextContent);
        // The visit count 5 must fill a cell of its own, not just appear inside other text.
        Assert.Contains(row.QuerySelectorAll("td"), td => td.TextContent.Trim() == "5");
    }

    // ── Book a salon appointment for a client (/hair/appointments, AdminBookingDialog) ───────────

    /// <summary>Opens the select carrying this data-testid and clicks the option with this text.</summary>
    private static void Pick(IRenderedComponent<ContainerFragment> cut, string testId, string option)
    {
        // The data-testid sits on an inner element, so the enclosing .mud-input-control receives
        // the mouse-down. Both steps retry until their element exists; First takes the first
        // option with matching text.
        cut.WaitForAssertion(() => cut.Find($"[data-testid={testId}]").Closest(".mud-input-control")!.MouseDown());
        cut.WaitForAssertion(() => cut.FindAll(".mud-popover-open .mud-list-item").First(i => i.TextContent.Trim() == option).Click());
    }

    /// <summary>A hair-salon admin with one service and one client; the schedule of the day starts as <paramref name="today"/>.</summary>
    private static async Task<(Guid Org, Guid Service, Guid Client)> AtSalon(UiContext ui, params AppointmentDto[] today)
    {
        var org = await SignIn(ui, UserRole.HairSalonAdmin, OrganizationKind.HairSalon, OrgRole.Administrator);
        var service = Guid.NewGuid();
        var client = Guid.NewGuid();
        ui.Api.Json($"GET /api/v1/orgs/{org}/appointments/staff", new[] { new AppointmentStaffMemberDto(Guid.NewGuid(), "Lena", OrgRole.Stylist) });
        // The day's schedule reply; with no appointments passed it is an empty array.
        ui.Api.Json($"GET /api/v1/orgs/{org}/appointments", today);
        // One 60-minute "Cut & colour" service whose id is returned for checking the posted item.
        ui.Api.Json($"GET /api/v1/orgs/{org}/appointments/services", new[] { new BookableServiceDto(
            service, org, "Cut & colour", null, "Hair", 60, 4500, "EUR", 0, 0, true, []) });
        ui.Api.Json($"GET /api/v1/orgs/{org}/appointments/members", new[] { new AppointmentMemberDto(client, "Nora Lind", "nora@example.org") });
        return (org, service, client);
    }

    /// <summary>In the open booking dialog: picks Nora, the service, loads the day's times, takes <paramref name="slot"/> and books.</summary>
    private static void BookNora(UiContext ui, IRenderedComponent<ContainerFragment> cut, Guid org, DateTimeOffset slot)
    {
        // Scripted first, so load-slots returns exactly one open time, the given slot, which is
        // the one clicked below.
        ui.Api.Json($"POST /api/v1/orgs/{org}/appointments/availability", new[] { new OpenTimeDto(slot, slot.AddHours(1), []) });
        // Waits until the dialog has rendered its book button before picking anything.
        cut.WaitForElement("[data-testid=book]");
        Pick(cut, "member-id", "Nora Lind");
        Pick(cut, "service", "Cut & colour");
        cut.Find("button[data-testid=load-slots]").Click();
        cut.WaitForElement("[data-testid=slot]").Click();
        cut.Find("button[data-testid=book]").Click();
    }

    [Fact]
    public async Task Booking_for_a_client_posts_the_chosen_client_service_and_time_and_the_schedule_shows_it()
    {
        await using var ui = new UiContext();
        var (org, service, client) = await AtSalon(ui);
        // 15:00 today in local time; the expected Date sent with it is today too.
        var slot = new DateTimeOffset(DateTime.Today.AddHours(15));
        var booked = Appointment(org, "Nora Lind", "Cut & colour", slot);
        // The POST handler swaps the schedule reply to include the booking before answering, so
        // the reload after booking shows it.
        ui.Api.On($"POST /api/v1/orgs/{org}/appointments", _ => { ui.Api.Json($"GET /api/v1/orgs/{org}/appointments", new[] { booked }); return Ok(booked); });

        var cut = Show<HairSalonAppointments>(ui);
        cut.WaitForElement("button[data-testid=appt-new]").Click();
        BookNora(ui, cut, org, slot);

        cut.WaitForAssertion(() => Assert.Contains("Nora Lind", cut.Find("tbody tr").TextContent));
        // No book button left means the dialog closed after the successful booking.
        Assert.Empty(cut.FindAll("[data-testid=book]"));
        var sent = Sent<BookAppointmentRequestDto>(ui, $"POST /api/v1/orgs/{org}/appointments");
        // The request carries the full start instant and, separately, the day as a DateOnly.
        Assert.Equal((client, slot, DateOnly.FromDateTime(DateTime.Today)), (sent.CustomerUserId, sent.StartsAt, sent.Date));
        // Exactly one item, for the picked service.
        Assert.Equal(service, Assert.Single(sent.Items).BookableServiceId);
    }

    [Fact]
    public async Task Rescheduling_books_the_new_time_then_cancels_the_old_appointment()
    {
        await using var ui = new UiContext();
        // The old appointment starts at 09:00; the calls checked below use only its id, never its
        // org id.
        var old = Appointment(Guid.Empty, "Nora Lind", "Cut & colour", new DateTimeOffset(DateTime.Today.AddHours(9)));
        var (org, _, _) = await AtSalon(ui, old);
        var slot = new DateTimeOffset(DateTime.Today.AddHours(16));
        ui.Api.Json($"POST /api/v1/orgs/{org}/appointments", Appointment(org, "Nora Lind", "Cut & colour", slot));
        ui.Api.Json($"POST /api/v1/appointments/{old.Id}/cancel", old with { Status = AppointmentStatus.Cancelled });

        var cut = Show<HairSalonAppointments>(ui);
        // The reschedule action sits behind the row menu, so the menu is opened first.
        cut.WaitForElement("[data-testid=appt-menu] button").Click();
        cut.WaitForElement("[data-testid=appt-reschedule]").Click();
        BookNora(ui, cut, org, slot);

        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll("[data-testid=book]")));
        var calls = ui.Api.Calls.Select(c => c.Call).ToList();
        var book = calls.IndexOf($"POST /api/v1/orgs/{org}/appointments");
        // The booking must be recorded and come before the cancel. A missing cancel gives IndexOf
        // -1, and book < -1 fails too.
        Assert.True(book >= 0 && book < calls.IndexOf($"POST /api/v1/appointments/{old.Id}/cancel"));
        Assert.Equal(slot, Sent<BookAppointmentRequestDto>(ui, $"POST /api/v1/orgs/{org}/appointments").StartsAt);
    }

    [Fact]
    public async Task A_time_taken_meanwhile_keeps_the_dialog_open_and_reloads_the_open_times()
    {
        await using var ui = new UiContext();
        var (org, _, _) = await AtSalon(ui);
        // 409 Conflict on booking is the case of a time taken meanwhile.
        ui.Api.Status($"POST /api/v1/orgs/{org}/appointments", HttpStatusCode.Conflict);

        var cut = Show<HairSalonAppointments>(ui);
        cut.WaitForElement("button[data-testid=appt-new]").Click();
        BookNora(ui, cut, org, new DateTimeOffset(DateTime.Today.AddHours(15)));

        // Two availability requests: the one from load-slots and a second after the conflict.
        cut.WaitForAssertion(() => Assert.Equal(2, ui.Api.Calls.Count(c => c.Call == $"POST /api/v1/orgs/{org}/appointments/availability")));
        // Book stays disabled until a new time is picked from the reloaded list.
        Assert.True(cut.Find("button[data-testid=book]").HasAttribute("disabled"));
        // The schedule was fetched only once: a failed booking does not reload it.
        Assert.Equal(1, ui.Api.Calls.Count(c => c.Call == $"GET /api/v1/orgs/{org}/appointments"));
    }

    // ── A stylist's week (/stylist/schedule) ─────────────────────────────────────────────────────

    [Fact]
    public async Task A_stylist_sees_her_visits_of_the_week_and_can_step_to_the_next_week()
    {
        await using var ui = new UiContext();
        var org = await SignIn(ui, UserRole.Stylist, OrganizationKind.HairSalon, OrgRole.Stylist);
        var visit = Appointment(org, "Nora Lind", "Cut & colour", new DateTimeOffset(DateTime.Today.AddDays(2).AddHours(11)));
        var froms = new List<DateTimeOffset>();
        // The schedule handler records the "from" value of each request's query, in order.
        ui.Api.On($"GET /api/v1/orgs/{org}/appointments/staff/me/schedule", req =>
        {
            froms.Add(DateTimeOffset.Parse(System.Web.HttpUtility.ParseQueryString(req.RequestUri!.Query)["from"]!));
            // Only the first request gets the visit; the next week's request gets an empty list.
            return Ok(froms.Count == 1 ? new[] { visit } : Array.Empty<AppointmentDto>());
        });
        // The page starts on its own route, which matters for the redirect check in the guard
        // test.
        Nav(ui).NavigateTo("/stylist/schedule");

        var cut = Show<StaffSchedule>(ui);

        cut.WaitForAssertion(() => Assert.Contains("Nora Lind", cut.Find("[data-testid=staff-schedule-list]").TextContent));
        var shown = cut.Find("[data-testid=staff-schedule-list]").TextContent;
        Assert.Contains("Cut & colour", shown);
        // The visit time is shown in local time with the general short "g" format.
        Assert.Contains(visit.StartsAt.ToLocalTime().ToString("g"), shown);
        Assert.Contains("Your schedule at Rosewood", cut.Markup);
        cut.Find("button[data-testid=staff-schedule-next]").Click();

        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll("[data-testid=staff-schedule-list]")));
        // The next week's "from" is exactly seven days after the first.
        Assert.Equal(TimeSpan.FromDays(7), froms[1] - froms[0]);
    }

    [Fact]
    public async Task Someone_who_is_not_a_stylist_of_a_hair_salon_is_sent_home_from_the_stylist_schedule()
    {
        await using var ui = new UiContext();
        // A Trainer at a hair salon, not a stylist, so the schedule page must refuse.
        await SignIn(ui, UserRole.Trainer, OrganizationKind.HairSalon, OrgRole.Trainer);
        Nav(ui).NavigateTo("/stylist/schedule");

        var cut = Show<StaffSchedule>(ui);

        cut.WaitForAssertion(() => Assert.Contains("This area is for staff only.", cut.Find(".mud-snackbar").TextContent));
        Assert.Equal("http://localhost/", Nav(ui).Uri);
        // No schedule call was recorded, and the next-week button never rendered.
        Assert.DoesNotContain(ui.Api.Calls, c => c.Call.Contains("/schedule"));
        Assert.Empty(cut.FindAll("[data-testid=staff-schedule-next]"));
    }
}
