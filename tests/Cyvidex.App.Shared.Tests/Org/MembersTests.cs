/*
 * Tests the organisation admin pages: the members list and its role filter, invite links, changing
 * a member's role, members' billing, the audit log, answering support tickets and creating club
 * events. Most tests first call AsAdmin, which answers /api/v1/me with an administrator and sets
 * the active organisation. They then render the page through Show, so popovers, dialogs and
 * snackbars sit in the same fragment and their text can be asserted on cut.Markup. Pick drives
 * MudSelect popovers, while Body and Sent read back the one recorded request for a route.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Bunit.Rendering;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Pages.Club;
using Cyvidex.App.Shared.Pages.Gym;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;

namespace Cyvidex.App.Shared.Tests.Org;

public class MembersTests
{
    /// <summary>Signs Ada in as an admin of Riverside (Gym or Club, as the guard asks) and makes it the active organisation.</summary>
    private static async Task<Guid> AsAdmin(UiContext ui, OrganizationKind kind = OrganizationKind.Gym)
    {
        var org = Guid.NewGuid();
        // Club admins get ClubAdmin and anything else gets GymManager, on top of Member.
        var role = kind == OrganizationKind.Club ? UserRole.ClubAdmin : UserRole.GymManager;
        // The location marks the user as Administrator of this organisation.
        var location = new OrgLocationDto(org, kind, "Riverside", "riverside") { Roles = OrgRole.Administrator };
        ui.Api.Json("GET /api/v1/me", new MeDto(
            new UserDto(Guid.NewGuid(), "ada@example.org", "Ada", UserRole.Member | role, "en", true, DateTimeOffset.UtcNow),
            [], [], [location]));
        // Awaited before returning, so the page renders with this organisation already active.
        await ui.Services.GetRequiredService<IActiveGymState>().SetAsync(org);
        return org;
    }

    /// <summary>The page inside the providers the layout gives it (popovers, dialogs, snackbars).</summary>
    private static IRenderedComponent<ContainerFragment> Show<TPage>(UiContext ui, params (string Name, object Value)[] parameters)
        where TPage : IComponent => ui.Render(b =>
    {
        // Sequence numbers 0–3 place the three providers ahead of the page in one fragment, so
        // their output appears in cut.Markup.
        b.OpenComponent<MudPopoverProvider>(0); b.CloseComponent();
        b.OpenComponent<MudDialogProvider>(1); b.CloseComponent();
        b.OpenComponent<MudSnackbarProvider>(2); b.CloseComponent();
        b.OpenComponent<TPage>(3);
        // Each name/value pair becomes a parameter of TPage, such as OrganizationId, UserId or
        // TicketId.
        foreach (var (name, value) in parameters) b.AddComponentParameter(4, name, value);
        b.CloseComponent();
    });

    private static void Pick(IRenderedComponent<ContainerFragment> cut, string selectLabel, string item)
    {
        // MudSelect opens on a mouse-down on its label; Single fails unless exactly one select
        // carries that label.
        cut.FindAll(".mud-select label").Single(l => l.TextContent.Trim() == selectLabel).MouseDown();
        // The list renders in an open popover after the mouse-down, so the item is clicked inside
        // a retried assertion.
        cut.WaitForAssertion(() => cut.FindAll(".mud-popover-open .mud-list-item").Single(i => i.TextContent.Trim() == item).Click());
    }

    /// <summary>
    /// Fails unless the route was called exactly once, and returns that request's body.
    /// </summary>
    private static string Body(UiContext ui, string call) => Assert.Single(ui.Api.Calls, c => c.Call == call).Body!;

    /// <summary>
    /// Deserialises with web defaults, so camelCase property names map back onto the DTO.
    /// </summary>
    private static T Sent<T>(UiContext ui, string call) => JsonSerializer.Deserialize<T>(Body(ui, call), JsonSerializerOptions.Web)!;

    private static NavigationManager Nav(UiContext ui) => ui.Services.GetRequiredService<NavigationManager>();

    // ── Members list (/gym/members) ──────────────────────────────────────────────────────────────

    [Fact]
    public async Task The_members_page_lists_the_active_gyms_members_and_opens_one_on_click()
    {
        await using var ui = new UiContext();
        var org = await AsAdmin(ui);
        var bo = Guid.NewGuid();
        // Two rows: an active trainer, and a suspended member with no email.
        ui.Api.Json($"GET /api/v1/orgs/{org}/members", new PagedResult<OrgMemberRowDto>([
            new(bo, "Bo Berg", "bo@example.org", OrgRole.Trainer, MembershipStatus.Active, DateTimeOffset.UtcNow.AddDays(-30)),
            new(Guid.NewGuid(), "Cy Chen", null, OrgRole.Member, MembershipStatus.Suspended, DateTimeOffset.UtcNow.AddDays(-3))], 0, 25, 2));

        var cut = Show<Members>(ui);

        cut.WaitForAssertion(() => Assert.Contains("Cy Chen", cut.Markup));
        Assert.Contains("Bo Berg", cut.Markup);
        Assert.Contains(cut.FindAll("[data-testid=member-status-chip]"), c => c.TextContent.Contains("Suspended"));
        // Clicking a member's card navigates to that member's detail page.
        cut.FindAll(".x-grid-card").First(c => c.TextContent.Contains("Bo Berg")).Click();
        Assert.EndsWith($"/gym/members/{bo}", Nav(ui).Uri);
    }

    [Fact]
    public async Task Choosing_the_trainers_filter_asks_the_api_for_trainers_only()
    {
        await using var ui = new UiContext();
        var org = await AsAdmin(ui);
        var queries = new List<string>();
        // Records each query and answers with an empty page, so only the shape of the request is
        // checked.
        ui.Api.On($"GET /api/v1/orgs/{org}/members", req =>
        {
            queries.Add(req.RequestUri!.Query);
            return new HttpResponseMessage(HttpStatusCode.OK) { Content = JsonContent.Create(PagedResult<OrgMemberRowDto>.Empty()) };
        });

        var cut = Show<Members>(ui);
        // The first load sends one query before any filter is chosen.
        cut.WaitForAssertion(() => Assert.Single(queries));
        cut.FindAll(".mud-chip").First(c => c.TextContent.Trim() == "Trainers").Click();

        cut.WaitForAssertion(() => Assert.Equal(2, queries.Count));
        // With no filter the role parameter is left out; choosing Trainers adds role=Trainer.
        Assert.DoesNotContain("role=", queries[0]);
        Assert.Contains("role=Trainer", queries[1]);
    }

    // ── Invite link (InviteLinkCard) ─────────────────────────────────────────────────────────────

    [Fact]
    public async Task Creating_an_invite_link_posts_the_chosen_default_role_and_shows_the_join_link()
    {
        await using var ui = new UiContext();
        var org = Guid.NewGuid();
        // A 404 means no active link, which the card shows as its empty state.
        ui.Api.Status($"GET /api/v1/orgs/{org}/invite", HttpStatusCode.NotFound);
        ui.Api.Json($"POST /api/v1/orgs/{org}/invite/rotate",
            new InviteLinkDto(Guid.NewGuid(), "tok-42", org, OrganizationKind.Gym, "Riverside", OrgRole.Trainer, 0, DateTimeOffset.UtcNow, null));

        var cut = Show<InviteLinkCard>(ui, ("OrganizationId", org));
        cut.WaitForAssertion(() => Assert.Contains("There is no active invite link yet.", cut.Markup));
        // Chooses Trainer as the new link's default role before creating it.
        Pick(cut, "Default role", "Trainer");
        cut.Find("button[data-testid=invite-link-create]").Click();

        cut.WaitForAssertion(() => Assert.Contains("New invite link created.", cut.Markup));
        // The displayed URL ends with the join path for the token the API returned.
        Assert.EndsWith("/join/tok-42", cut.Find("input[data-testid=invite-link-url]").GetAttribute("value"));
        // The role is sent as the enum's integer value.
        Assert.Contains($"\"defaultRole\":{(int)OrgRole.Trainer}", Body(ui, $"POST /api/v1/orgs/{org}/invite/rotate"));
    }

    [Fact]
    public async Task A_failed_invite_link_creation_says_so_and_keeps_the_empty_state()
    {
        await using var ui = new UiContext();
        var org = Guid.NewGuid();
        ui.Api.Status($"GET /api/v1/orgs/{org}/invite", HttpStatusCode.NotFound);
        ui.Api.Status($"POST /api/v1/orgs/{org}/invite/rotate", HttpStatusCode.InternalServerError);

        var cut = Show<InviteLinkCard>(ui, ("OrganizationId", org));
        cut.WaitForElement("button[data-testid=invite-link-create]").Click();

        cut.WaitForAssertion(() => Assert.Contains("Could not create the invite link. Please try again.", cut.Markup));
        Assert.Empty(cut.FindAll("[data-testid=invite-link-url]"));
        Assert.NotNull(cut.Find("button[data-testid=invite-link-create]"));
    }

    [Fact]
    public async Task Rotating_an_existing_invite_link_keeps_its_default_role()
    {
        await using var ui = new UiContext();
        var org = Guid.NewGuid();
        // An existing link with Trainer as its default role; rotating returns the same link with a
        // new token.
        var invite = new InviteLinkDto(Guid.NewGuid(), "tok-41", org, OrganizationKind.Gym, "Riverside", OrgRole.Trainer, 3, DateTimeOffset.UtcNow, null);
        ui.Api.Json($"GET /api/v1/orgs/{org}/invite", invite);
        ui.Api.Json($"POST /api/v1/orgs/{org}/invite/rotate", invite with { Token = "tok-42" });

        var cut = Show<InviteLinkCard>(ui, ("OrganizationId", org));
        cut.WaitForElement("button[data-testid=invite-link-rotate]").Click();

        cut.WaitForAssertion(() => Assert.Contains("New invite link created.", cut.Markup));
        // The test never picks a role, so Trainer in the body must come from the loaded link.
        Assert.Contains($"\"defaultRole\":{(int)OrgRole.Trainer}", Body(ui, $"POST /api/v1/orgs/{org}/invite/rotate"));
    }

    // ── A member's role (/gym/members/{UserId}, MemberAdminActions) ──────────────────────────────

    private static IRenderedComponent<ContainerFragment> OpenRoleDialog(UiContext ui, Guid org, Guid user)
    {
        // Answers the member's detail and current membership; callers register the PUT response
        // before calling this.
        ui.Api.Json($"GET /api/v1/admin/members/{user}", new MemberAdminDetailDto(
            new UserDto(user, "bo@example.org", "Bo Berg", UserRole.Member, "en", true, DateTimeOffset.UtcNow), [], 0, null, [], []));
        ui.Api.Json($"GET /api/v1/orgs/{org}/members/{user}/membership",
            new OrgMemberMembershipDto(user, org, OrgRole.Member, MembershipStatus.Active, DateTimeOffset.UtcNow));

        var cut = Show<MemberDetail>(ui, ("UserId", user));
        cut.WaitForElement("button[data-testid=member-role-change]").Click();
        cut.WaitForElement("[data-testid=member-role-save]");
        Pick(cut, "Role", "Administrator");
        // Returns right after clicking save, leaving the outcome to the caller's assertions.
        cut.Find("button[data-testid=member-role-save]").Click();
        return cut;
    }

    [Fact]
    public async Task Changing_a_members_role_puts_the_new_role_and_confirms()
    {
        await using var ui = new UiContext();
        var org = await AsAdmin(ui);
        var user = Guid.NewGuid();
        ui.Api.Status($"PUT /api/v1/orgs/{org}/members/{user}/role", HttpStatusCode.NoContent);

        var cut = OpenRoleDialog(ui, org, user);

        cut.WaitForAssertion(() => Assert.Contains("Role changed.", cut.Markup));
        // The PUT body carries the role picked in the dialog.
        Assert.Equal(OrgRole.Administrator, Sent<SetOrgMemberRoleRequest>(ui, $"PUT /api/v1/orgs/{org}/members/{user}/role").Role);
        // On success the dialog closes.
        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll("[data-testid=member-role-save]")));
        // The membership is fetched once on load and once more after the change, so the page shows
        // the new role.
        Assert.Equal(2, ui.Api.Calls.Count(c => c.Call == $"GET /api/v1/orgs/{org}/members/{user}/membership"));
    }

    [Fact]
    public async Task A_refused_role_change_warns_and_keeps_the_dialog_open()
    {
        await using var ui = new UiContext();
        var org = await AsAdmin(ui);
        var user = Guid.NewGuid();
        ui.Api.Status($"PUT /api/v1/orgs/{org}/members/{user}/role", HttpStatusCode.Conflict);

        var cut = OpenRoleDialog(ui, org, user);

        // A 409 is shown as the rule that an organisation must keep at least one administrator.
        cut.WaitForAssertion(() => Assert.Contains("an organisation always needs at least one administrator", cut.Markup));
        Assert.DoesNotContain("Role changed.", cut.Markup);
        // The dialog stays open so the user can pick again.
        Assert.NotNull(cut.Find("[data-testid=member-role-save]"));
    }

    // ── Members' billing (/gym/members-billing, OrgMemberBilling) ───────────────────────────────

    [Fact]
    public async Task The_members_billing_page_shows_each_members_plan_status_and_last_payment()
    {
        await using var ui = new UiContext();
        var org = await AsAdmin(ui);
        var paid = new DateTimeOffset(2030, 3, 1, 12, 0, 0, TimeSpan.Zero);
        ui.Api.Json($"GET /api/v1/admin/org/{org}/members/billing/paged", new PagedResult<OrgMemberBillingRowDto>([
            new(Guid.NewGuid(), "Bo Berg", "Gold monthly", OrgMemberSubscriptionStatus.PastDue, paid.AddMonths(1),
                new OrgMemberInvoiceDto(Guid.NewGuid(), 4900, "USD", paid, paid, InvoiceStatus.Paid, null))], 0, 25, 1));

        var cut = Show<GymMembersBillingPage>(ui);

        cut.WaitForAssertion(() => Assert.Contains("Gold monthly", cut.Markup));
        Assert.Contains("Bo Berg", cut.Markup);
        // The status chip shows the enum name PastDue as it is.
        Assert.Contains("PastDue", cut.Find("[data-testid=status-chip]").TextContent);
        // 4900 minor units in USD show as $49.00, followed by the last payment date in local short
        // date format.
        Assert.Contains($"$49.00 ({paid.ToLocalTime():d})", cut.Markup);
    }

    // ── Audit log (/gym/audit-log) ──────────────────────────────────────────────────────────────

    [Fact]
    public async Task The_audit_log_shows_the_gyms_entries_and_narrows_to_the_last_7_days_on_request()
    {
        await using var ui = new UiContext();
        var org = await AsAdmin(ui);
        var queries = new List<string>();
        ui.Api.On("GET /api/v1/admin/audit-log", req =>
        {
            queries.Add(req.RequestUri!.Query);
            // Every call answers with the same single entry, so only the query changes between
            // loads.
            var entry = new AuditLogEntryDto(Guid.NewGuid(), Guid.NewGuid(), "Ada", org, "member.suspended", "Membership", null, "Suspended Bo Berg", DateTimeOffset.UtcNow);
            return new HttpResponseMessage(HttpStatusCode.OK) { Content = JsonContent.Create(new PagedResult<AuditLogEntryDto>([entry], 0, 25, 1)) };
        });

        var cut = Show<GymAuditLog>(ui);
        cut.WaitForAssertion(() => Assert.Contains("Suspended Bo Berg", cut.Markup));
        Assert.Contains("member.suspended", cut.Find("[data-testid=audit-log-action]").TextContent);
        // The first load is scoped to the active organisation and defaults to the last 30 days.
        Assert.Contains($"gymId={org}", queries[0]);
        Assert.Contains("days=30", queries[0]);
        cut.FindAll(".mud-chip").First(c => c.TextContent.Trim() == "Last 7 days").Click();

        cut.WaitForAssertion(() => Assert.Equal(2, queries.Count));
        // Choosing the chip reloads with days=7.
        Assert.Contains("days=7", queries[1]);
    }

    // ── Answer a support ticket (/gym/support-tickets/{TicketId}) ───────────────────────────────

    private static SupportTicketDetailDto Ticket(Guid id, SupportTicketStatus status, params SupportTicketMessageDto[] messages) => new(
        new SupportTicketDto(id, Guid.NewGuid(), "Bo Berg", null, "Locker broken", "My locker won't close.", status,
            SupportTicketPriority.Normal, null, "", DateTimeOffset.UtcNow, DateTimeOffset.UtcNow, TicketNumber: 17),
        messages, ViewerCanReply: true, ViewerIsHandler: true, ViewerCanEscalate: false);

    /// <summary>
    /// A plain message from the given author, with both flags false.
    /// </summary>
    private static SupportTicketMessageDto Message(string author, string body) => new(Guid.NewGuid(), author, false, false, body, DateTimeOffset.UtcNow);

    [Fact]
    public async Task Answering_a_ticket_posts_the_reply_then_saves_the_new_status()
    {
        await using var ui = new UiContext();
        await AsAdmin(ui);
        var id = Guid.NewGuid();
        // The route shared by the GET, POST and PATCH below, without its leading slash.
        var call = $"api/v1/admin/support-tickets/{id}";
        ui.Api.Json($"GET /{call}", Ticket(id, SupportTicketStatus.Open, Message("Bo Berg", "My locker won't close.")));
        ui.Api.Json($"POST /{call}/messages", Message("Ada", "We'll fix it today."));
        // The PATCH answers with just the ticket part of a resolved detail.
        ui.Api.Json($"PATCH /{call}", Ticket(id, SupportTicketStatus.Resolved).Ticket);

        var cut = Show<SupportTicketDetail>(ui, ("TicketId", id));
        // The heading is built from the ticket number and the subject.
        cut.WaitForAssertion(() => Assert.Contains("#17 — Locker broken", cut.Markup));
        Assert.Contains("My locker won't close.", cut.Find("[data-testid=ticket-message]").TextContent);
        cut.Find("textarea[data-testid=ticket-reply-input]").Change("We'll fix it today.");
        // Registered again before sending so that the reload after the POST shows both messages.
        ui.Api.Json($"GET /{call}", Ticket(id, SupportTicketStatus.Open, Message("Bo Berg", "My locker won't close."), Message("Ada", "We'll fix it today.")));
        cut.Find("button[data-testid=ticket-reply-send]").Click();
        // Waits for the reloaded thread before changing the status, so the save follows the reply.
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll("[data-testid=ticket-message]").Count));
        Pick(cut, "Status", "Resolved");
        cut.Find("button[data-testid=ticket-save]").Click();

        cut.WaitForAssertion(() => Assert.Contains("Changes saved.", cut.Markup));
        var reply = Sent<TicketMessageCreateDto>(ui, $"POST /{call}/messages");
        // The reply is sent as a public message, not an internal note.
        Assert.Equal(("We'll fix it today.", false), (reply.Body, reply.IsInternal));
        Assert.Equal(SupportTicketStatus.Resolved, Sent<SupportTicketUpdateDto>(ui, $"PATCH /{call}").Status);
    }

    [Fact]
    public async Task Saving_a_ticket_someone_else_changed_asks_to_refresh_and_retry()
    {
        await using var ui = new UiContext();
        await AsAdmin(ui);
        var id = Guid.NewGuid();
        ui.Api.Json($"GET /api/v1/admin/support-tickets/{id}", Ticket(id, SupportTicketStatus.Open));
        // A 409 on save stands for a ticket that changed after it was loaded.
        ui.Api.Status($"PATCH /api/v1/admin/support-tickets/{id}", HttpStatusCode.Conflict);

        var cut = Show<SupportTicketDetail>(ui, ("TicketId", id));
        cut.WaitForElement("button[data-testid=ticket-save]").Click();

        cut.WaitForAssertion(() => Assert.Contains("This ticket was changed by someone else. Refresh the page and try again.", cut.Markup));
        Assert.DoesNotContain("Changes saved.", cut.Markup);
    }

    // ── Create a club event (/club/events) ──────────────────────────────────────────────────────

    private static ClubEventDto Event(Guid org, string title, string? location, int? capacity) => new(
        Guid.NewGuid(), org, "Riverside", title, null, DateTimeOffset.UtcNow.AddDays(1), DateTimeOffset.UtcNow.AddDays(1).AddHours(2),
        location, capacity, 0, 0, null, null, []);

    [Fact]
    public async Task Creating_a_club_event_posts_it_and_shows_it_in_the_list()
    {
        await using var ui = new UiContext();
        var org = await AsAdmin(ui, OrganizationKind.Club);
        // The event list starts empty.
        ui.Api.Json($"GET /api/v1/orgs/{org}/club-events", Array.Empty<ClubEventDto>());
        ui.Api.Json($"POST /api/v1/orgs/{org}/club-events", Event(org, "Summer run", "Park gate", 20));

        var cut = Show<ClubEventsAdmin>(ui);
        cut.WaitForAssertion(() => Assert.Contains("No events yet.", cut.Markup));
        cut.Find("button[data-testid=club-events-new]").Click();
        cut.WaitForElement("input[data-testid=club-event-title-input]").Change("Summer run");
        // Location and Capacity have no data-testid, so each input is found through the one
        // control whose label text matches.
        cut.FindAll(".mud-input-control").Single(c => c.TextContent.Contains("Location")).QuerySelector("input")!.Change("Park gate");
        cut.FindAll(".mud-input-control").Single(c => c.TextContent.Contains("Capacity")).QuerySelector("input")!.Change("20");
        // Registered again before saving so that the reload after the POST lists the new event.
        ui.Api.Json($"GET /api/v1/orgs/{org}/club-events", new[] { Event(org, "Summer run", "Park gate", 20) });
        cut.Find("button[data-testid=club-event-save]").Click();

        cut.WaitForAssertion(() => Assert.Contains("Event saved.", cut.Markup));
        cut.WaitForAssertion(() => Assert.Contains("Summer run", cut.Find("[data-testid=club-events-row]").TextContent));
        var sent = Sent<CreateClubEventRequestDto>(ui, $"POST /api/v1/orgs/{org}/club-events");
        Assert.Equal(("Summer run", "Park gate", (int?)20), (sent.Title, sent.Location, sent.Capacity));
        // The test never set start or end, so the form's defaults must give a one-hour event
        // starting at 18:00 local time.
        Assert.Equal(TimeSpan.FromHours(1), sent.EndsAt - sent.StartsAt);
        Assert.Equal(18, sent.StartsAt.ToLocalTime().Hour);
    }

    [Fact]
    public async Task A_club_event_cannot_be_saved_without_a_title()
    {
        await using var ui = new UiContext();
        var org = await AsAdmin(ui, OrganizationKind.Club);
        ui.Api.Json($"GET /api/v1/orgs/{org}/club-events", Array.Empty<ClubEventDto>());

        var cut = Show<ClubEventsAdmin>(ui);
        cut.WaitForElement("button[data-testid=club-events-new]").Click();
        cut.WaitForElement("input[data-testid=club-event-title-input]").Change("Summer run");
        Assert.False(cut.Find("button[data-testid=club-event-save]").HasAttribute("disabled"));
        // A title of only spaces counts as missing: save is disabled at once and no POST goes out.
        cut.Find("input[data-testid=club-event-title-input]").Change("   ");

        Assert.True(cut.Find("button[data-testid=club-event-save]").HasAttribute("disabled"));
        Assert.DoesNotContain(ui.Api.Calls, c => c.Call.StartsWith("POST"));
    }

    [Fact]
    public async Task A_refused_club_event_says_it_could_not_be_created_and_keeps_the_dialog_open()
    {
        await using var ui = new UiContext();
        var org = await AsAdmin(ui, OrganizationKind.Club);
        ui.Api.Json($"GET /api/v1/orgs/{org}/club-events", Array.Empty<ClubEventDto>());
        // The POST fails with 400.
        ui.Api.Status($"POST /api/v1/orgs/{org}/club-events", HttpStatusCode.BadRequest);

        var cut = Show<ClubEventsAdmin>(ui);
        cut.WaitForElement("button[data-testid=club-events-new]").Click();
        cut.WaitForElement("input[data-testid=club-event-title-input]").Change("Summer run");
        cut.Find("button[data-testid=club-event-save]").Click();

        cut.WaitForAssertion(() => Assert.Contains("Could not create the event. Please try again.", cut.Markup));
        // The save button is still there, so the dialog stayed open for another try.
        Assert.NotNull(cut.Find("button[data-testid=club-event-save]"));
        Assert.DoesNotContain("Event saved.", cut.Markup);
    }
}
