/*
 * Renders the platform-admin pages under bUnit against a scripted API, then checks what the pages
 * show and what they send. Each test scripts the signed-in user through the /me reply and scripts
 * the endpoints the page calls. It renders the page with Show beside the MudBlazor popover, dialog
 * and snackbar providers and drives it through data-testid selectors. Finally it reads the
 * recorded calls back with Sent. Handlers registered with On build a reply per request, so a test
 * can capture query strings or change what a later load returns. Call strings are method plus
 * path; the organisation test asserts its filter through the captured query, so the query is not
 * part of that string.
 */
using System.Net;
using System.Text.Json;
using Bunit.Rendering;
using Cyvidex.App.Shared.Pages.Platform;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;

namespace Cyvidex.App.Shared.Tests.Org;

/// <summary>
/// Tests are grouped by the platform page they drive, each section headed by its route.
/// </summary>
public class PlatformTests
{
    /// <summary>Signs Ada in with the given user roles (PlatformAdmin by default, as PlatformGuard asks).</summary>
    private static Guid SignIn(UiContext ui, UserRole roles = UserRole.Member | UserRole.PlatformAdmin)
    {
        // A fresh id for every call; it is returned so a test can compare it with the assignee id
        // the page later sends.
        var me = Guid.NewGuid();
        // The roles in this reply are the only thing the guard test varies: it signs in with
        // GymManager instead of PlatformAdmin and expects the page to refuse.
        ui.Api.Json("GET /api/v1/me", new MeDto(
            new UserDto(me, "ada@example.org", "Ada", roles, "en", true, DateTimeOffset.UtcNow), [], [], []));
        return me;
    }

    /// <summary>The page inside the providers the layout gives it (popovers, dialogs, snackbars).</summary>
    private static IRenderedComponent<ContainerFragment> Show<TPage>(UiContext ui, params (string Name, object Value)[] parameters)
        where TPage : IComponent => ui.Render(b =>
    {
        // The three providers render empty, next to the page; the create dialogs, the Status
        // select popover and the snackbar texts such as "Created" appear inside them.
        b.OpenComponent<MudPopoverProvider>(0); b.CloseComponent();
        b.OpenComponent<MudDialogProvider>(1); b.CloseComponent();
        b.OpenComponent<MudSnackbarProvider>(2); b.CloseComponent();
        // Sequence numbers 0 to 3 are fixed, so every render of this fragment has the same tree
        // shape.
        b.OpenComponent<TPage>(3);
        // All parameters share sequence number 4; every caller in this class passes at most one
        // (OrgId or TicketId).
        foreach (var (name, value) in parameters) b.AddComponentParameter(4, name, value);
        b.CloseComponent();
    });

    /// <summary>
    /// Opens a MudSelect by mouse-down on the label whose trimmed text equals selectLabel, then
    /// clicks the list item whose trimmed text equals item. Single throws if either is missing or
    /// appears twice.
    /// </summary>
    private static void Pick(IRenderedComponent<ContainerFragment> cut, string selectLabel, string item)
    {
        cut.FindAll(".mud-select label").Single(l => l.TextContent.Trim() == selectLabel).MouseDown();
        // The popover appears only after the mouse-down has re-rendered, so the click is retried
        // inside WaitForAssertion until the open list holds the item.
        cut.WaitForAssertion(() => cut.FindAll(".mud-popover-open .mud-list-item").Single(i => i.TextContent.Trim() == item).Click());
    }

    /// <summary>
    /// Takes the one recorded call with exactly this method-and-path string; Assert.Single fails on
    /// none or on several. Its body is read back with the Web JSON defaults (camelCase names,
    /// case-insensitive matching).
    /// </summary>
    private static T Sent<T>(UiContext ui, string call) =>
        JsonSerializer.Deserialize<T>(Assert.Single(ui.Api.Calls, c => c.Call == call).Body!, JsonSerializerOptions.Web)!;

    private static NavigationManager Nav(UiContext ui) => ui.Services.GetRequiredService<NavigationManager>();

    /// <summary>
    /// A first page (index 0, size 25) whose total equals the number of items given, so an empty
    /// call gives an empty list with total 0.
    /// </summary>
    private static PagedResult<GymDto> Orgs(params GymDto[] orgs) => new(orgs, 0, 25, orgs.Length);

    /// <summary>
    /// Only the organisation and the member count vary; every other figure is fixed and the
    /// trailing list is empty.
    /// </summary>
    private static AdminStatsDto Stats(GymDto org, int members) => new(org.Id, org.Name, members, 1, 1, 0, 0, []);

    // ── Organisations (/platform/organisations, OrganisationCreateDialog) ────────────────────────

    [Fact]
    public async Task Creating_a_club_posts_it_with_the_chosen_kind_and_reloads_the_list()
    {
        await using var ui = new UiContext();
        SignIn(ui);
        // Query string of every list load in order; the last entry shows which filter the latest
        // reload sent.
        var kinds = new List<string>();
        // The handler reads this variable on each request rather than a copy, so reassigning it
        // changes what the next reload returns.
        var list = Orgs();
        ui.Api.On("GET /api/v1/platform/organisations", req =>
        {
            kinds.Add(req.RequestUri!.Query);
            return new HttpResponseMessage(HttpStatusCode.OK) { Content = System.Net.Http.Json.JsonContent.Create(list) };
        });
        var club = new GymDto(Guid.NewGuid(), "Harbour Runners", "harbour-runners", "");
        ui.Api.Json("POST /api/v1/gyms", club);
        ui.Api.Json("GET /api/v1/admin/stats", Stats(club, 12));

        var cut = Show<AllOrganisations>(ui);
        // The chips render after the first load, so the click waits for them; picking Club
        // triggers a reload whose query must carry kind=Club.
        cut.WaitForAssertion(() => cut.FindAll(".mud-chip").First(c => c.TextContent.Trim() == "Club").Click());
        cut.WaitForAssertion(() => Assert.Contains("kind=Club", kinds.Last()));
        cut.Find("button[data-testid=organisation-new]").Click();
        cut.WaitForElement("input[data-testid=organisation-name-input]").Change("Harbour Runners");
        cut.Find("input[data-testid=organisation-slug-input]").Change("harbour-runners");
        // Swapped just before saving, so only a reload after the POST can put the club into a row.
        list = Orgs(club);
        cut.Find("button[data-testid=organisation-save]").Click();

        // The row holding the new club shows the list was fetched again after the create call.
        cut.WaitForAssertion(() => Assert.Contains("Harbour Runners", cut.Find("[data-testid=organisation-row]").TextContent));
        Assert.Contains("Created", cut.Markup);
        var sent = Sent<GymCreateDto>(ui, "POST /api/v1/gyms");
        // The endpoint is /gyms, yet the posted kind must be Club, the kind picked with the chip
        // before the dialog opened.
        Assert.Equal(("Harbour Runners", "harbour-runners", OrganizationKind.Club), (sent.Name, sent.Slug, sent.Kind));
    }

    [Fact]
    public async Task A_taken_slug_keeps_the_organisation_dialog_open_and_says_so()
    {
        await using var ui = new UiContext();
        SignIn(ui);
        ui.Api.Json("GET /api/v1/platform/organisations", Orgs());
        // A 409 Conflict from the create call is the case the page reports as a taken web address.
        ui.Api.Status("POST /api/v1/gyms", HttpStatusCode.Conflict);

        var cut = Show<AllOrganisations>(ui);
        cut.WaitForElement("button[data-testid=organisation-new]").Click();
        cut.WaitForElement("input[data-testid=organisation-name-input]").Change("Iron Bay");
        cut.Find("input[data-testid=organisation-slug-input]").Change("iron-bay");
        cut.Find("button[data-testid=organisation-save]").Click();

        cut.WaitForAssertion(() => Assert.Contains("That web address is already taken. Please choose another one.", cut.Markup));
        // The save button still being present means the dialog did not close after the failed
        // create.
        Assert.NotEmpty(cut.FindAll("button[data-testid=organisation-save]"));
        Assert.DoesNotContain("Created", cut.Markup);
    }

    // ── Gyms (/platform/gyms, GymCreateDialog) ──────────────────────────────────────────────────

    [Fact]
    public async Task Creating_a_gym_suggests_the_slug_from_the_name_and_posts_a_gym()
    {
        await using var ui = new UiContext();
        SignIn(ui);
        // The name ends in "!" on purpose: the expected suggested slug "iron-bay-gym" is lower
        // case, joins words with hyphens and drops the punctuation.
        var gym = new GymDto(Guid.NewGuid(), "Iron Bay Gym!", "iron-bay-gym", "");
        ui.Api.Json("GET /api/v1/platform/organisations", Orgs());
        ui.Api.Json("POST /api/v1/gyms", gym);

        var cut = Show<AllGyms>(ui);
        cut.WaitForElement("button[data-testid=gym-new]").Click();
        // Input rather than Change fires the per-keystroke event that the slug suggestion reacts
        // to.
        cut.WaitForElement("input[data-testid=gym-name-input]").Input("Iron Bay Gym!");
        cut.WaitForAssertion(() => Assert.Equal("iron-bay-gym", cut.Find("input[data-testid=gym-slug-input]").GetAttribute("value")));
        // Registered after the first load has been answered with an empty list, so only the reload
        // after saving lists the new gym.
        ui.Api.Json("GET /api/v1/platform/organisations", Orgs(gym));
        ui.Api.Json("GET /api/v1/admin/stats", Stats(gym, 40));
        cut.Find("button[data-testid=gym-save]").Click();

        cut.WaitForAssertion(() => Assert.Contains("Iron Bay Gym!", cut.Find("[data-testid=gym-row]").TextContent));
        var sent = Sent<GymCreateDto>(ui, "POST /api/v1/gyms");
        // Through this page the posted kind is Gym, on the same /gyms endpoint the organisation
        // dialog uses.
        Assert.Equal(("Iron Bay Gym!", "iron-bay-gym", OrganizationKind.Gym), (sent.Name, sent.Slug, sent.Kind));
    }

    [Fact]
    public async Task A_slug_with_capitals_or_spaces_is_refused_before_anything_is_sent()
    {
        await using var ui = new UiContext();
        SignIn(ui);
        ui.Api.Json("GET /api/v1/platform/organisations", Orgs());

        var cut = Show<AllGyms>(ui);
        cut.WaitForElement("button[data-testid=gym-new]").Click();
        cut.WaitForElement("input[data-testid=gym-name-input]").Input("Iron Bay");
        // A space in the slug is the invalid input here; the check runs on input, with no save
        // attempted.
        cut.Find("input[data-testid=gym-slug-input]").Input("iron bay");

        // aria-invalid="true" on the slug input together with a disabled save button are the two
        // visible signs of the refusal.
        cut.WaitForAssertion(() => Assert.Equal("true", cut.Find("input[data-testid=gym-slug-input]").GetAttribute("aria-invalid")));
        Assert.True(cut.Find("button[data-testid=gym-save]").HasAttribute("disabled"));
        // Proves the check is made in the browser: no create request was recorded at all.
        Assert.DoesNotContain(ui.Api.Calls, c => c.Call == "POST /api/v1/gyms");
    }

    // ── Marketplace catalogue (/platform/marketplace/catalogue) ─────────────────────────────────

    private static MarketplaceProductDto Product(string name, bool offered, decimal? sellPrice) => new(
        Guid.NewGuid(), "MPN-1", "Provider", "Backup", name, null, null, null, null, null, "Monthly", 1, [],
        offered, true, 1, null, DateTimeOffset.UtcNow, [new("EUR", "Sell", 5m, 9m, sellPrice, false)]);

    [Fact]
    public async Task Switching_a_product_on_offers_it_with_its_names_kept()
    {
        await using var ui = new UiContext();
        SignIn(ui);
        var product = Product("Cloud Backup", offered: false, sellPrice: 8m);
        ui.Api.Json("GET /api/v1/platform/marketplace/catalogue", new[] { product });
        // The PUT answers with an empty object, so success is judged by the catalogue being
        // fetched again.
        ui.Api.Json($"PUT /api/v1/platform/marketplace/catalogue/{product.Id}", new { });

        var cut = Show<MarketplaceCatalogue>(ui);
        cut.WaitForAssertion(() => Assert.Contains("Cloud Backup", cut.Find("[data-testid=marketplace-row]").TextContent));
        // Change(true) on the checkbox input is the switch to offered; the product starts with
        // offered set to false.
        cut.Find("input[data-testid=marketplace-offer-toggle]").Change(true);

        // Two GETs: the initial load and the reload after the PUT; waiting for the second also
        // means the PUT has been recorded.
        cut.WaitForAssertion(() => Assert.Equal(2, ui.Api.Calls.Count(c => c.Call == "GET /api/v1/platform/marketplace/catalogue")));
        var sent = Sent<UpdateMarketplaceProductRequest>(ui, $"PUT /api/v1/platform/marketplace/catalogue/{product.Id}");
        Assert.True(sent.IsOffered);
        // The update carries the product's existing name and sort order besides the new offered
        // flag, so switching it on does not blank them.
        Assert.Equal(("Cloud Backup", 1), (sent.DisplayNameEn, sent.SortOrder));
    }

    [Fact]
    public async Task A_product_without_a_sell_price_cannot_be_offered()
    {
        await using var ui = new UiContext();
        SignIn(ui);
        // The helper gives the product a single EUR price row, here with a null sell price.
        ui.Api.Json("GET /api/v1/platform/marketplace/catalogue", new[] { Product("Cloud Backup", offered: false, sellPrice: null) });

        var cut = Show<MarketplaceCatalogue>(ui);

        cut.WaitForAssertion(() => Assert.Contains("No price in EUR", cut.Find("[data-testid=marketplace-no-price]").TextContent));
        // With no sell price the offer toggle is rendered disabled, so the product cannot be
        // switched on at all.
        Assert.True(cut.Find("input[data-testid=marketplace-offer-toggle]").HasAttribute("disabled"));
    }

    // ── One organisation (/platform/organisations/{OrgId}) ───────────────────────────────────────

    /// <summary>The platform's organisations: <paramref name="org"/> alone on the second page of two.</summary>
    private static void OrgOnSecondPage(UiContext ui, GymDto org) => ui.Api.On("GET /api/v1/platform/organisations", r =>
        new HttpResponseMessage(HttpStatusCode.OK)
        {
            Content = System.Net.Http.Json.JsonContent.Create(r.RequestUri!.Query.Contains("page=0")
                ? new PagedResult<GymDto>([new GymDto(Guid.NewGuid(), "Harbour Gym", "harbour", "")], 0, 1, 2)
                : new PagedResult<GymDto>([org], 1, 1, 2)),
        });

    [Fact]
    public async Task An_organisation_opened_from_the_list_shows_its_application_fee_and_saves_a_new_one()
    {
        await using var ui = new UiContext();
        SignIn(ui);
        var org = new GymDto(Guid.NewGuid(), "Riverside Gym", "riverside", "Lift with us", 2.5m);
        // The page holds two organisations, one per page. A query with page=0 gets a different
        // organisation, and any other query gets this one, so the detail page has to load past
        // page 0 to find it.
        OrgOnSecondPage(ui, org);
        // 204 No Content: the save succeeds without a body.
        ui.Api.Status($"PATCH /api/v1/platform/orgs/{org.Id}/app-fee", HttpStatusCode.NoContent);

        var cut = Show<OrganisationDetail>(ui, ("OrgId", org.Id));
        cut.WaitForAssertion(() => Assert.Contains("Riverside Gym", cut.Markup));
        // The stored fee 2.5m is shown in the input as the text "2.5".
        Assert.Equal("2.5", cut.Find("input[data-testid=org-app-fee]").GetAttribute("value"));
        cut.Find("input[data-testid=org-app-fee]").Change("4");
        cut.Find("button[data-testid=org-app-fee-save]").Click();

        cut.WaitForAssertion(() => Assert.Contains("Application fee saved.", cut.Markup));
        // The typed "4" reaches the server as the decimal 4 in the PATCH body.
        Assert.Equal(4m, Sent<SetAppFeeDto>(ui, $"PATCH /api/v1/platform/orgs/{org.Id}/app-fee").ApplicationFeePercent);
    }

    [Fact]
    public async Task A_refused_application_fee_is_shown_as_an_error()
    {
        await using var ui = new UiContext();
        SignIn(ui);
        var org = new GymDto(Guid.NewGuid(), "Riverside Gym", "riverside", "", 2.5m);
        OrgOnSecondPage(ui, org);
        // A 400 from the fee endpoint is the refusal the page must report.
        ui.Api.Status($"PATCH /api/v1/platform/orgs/{org.Id}/app-fee", HttpStatusCode.BadRequest);

        var cut = Show<OrganisationDetail>(ui, ("OrgId", org.Id));
        // The save is clicked without editing, so the unchanged fee is what gets refused.
        cut.WaitForElement("button[data-testid=org-app-fee-save]").Click();

        cut.WaitForAssertion(() => Assert.Contains("Couldn't save the application fee. Please try again.", cut.Markup));
        Assert.DoesNotContain("Application fee saved.", cut.Markup);
    }

    // ── Platform support (/platform/support/{TicketId}) ─────────────────────────────────────────

    private static SupportTicketDetailDto Ticket(Guid id, SupportTicketStatus status, params SupportTicketMessageDto[] messages) => new(
        new SupportTicketDto(id, Guid.NewGuid(), "Bo Berg", Guid.NewGuid(), "Invoices missing", "No invoices since May.", status,
            SupportTicketPriority.High, null, null!, DateTimeOffset.UtcNow, DateTimeOffset.UtcNow, TicketNumber: 42),
        messages, ViewerCanReply: true, ViewerIsHandler: true, ViewerCanEscalate: false);

    /// <summary>
    /// A message by this author with this body; both boolean flags are false and the time is now.
    /// </summary>
    private static SupportTicketMessageDto Message(string author, string body) => new(Guid.NewGuid(), author, false, false, body, DateTimeOffset.UtcNow);

    [Fact]
    public async Task Answering_a_ticket_as_the_platform_posts_the_reply_then_saves_status_and_assignee()
    {
        await using var ui = new UiContext();
        // This id is the assignee expected from the assign-to-me button.
        var me = SignIn(ui);
        var id = Guid.NewGuid();
        // Shared path with no leading slash; each call string adds the method and "/" in front.
        var call = $"api/v1/platform/support-tickets/{id}";
        ui.Api.Json($"GET /{call}", Ticket(id, SupportTicketStatus.Open, Message("Bo Berg", "No invoices since May.")));
        ui.Api.Json($"POST /{call}/messages", Message("Ada", "Fixed, please check."));
        // The PATCH answers with the ticket part of a resolved detail, not the whole detail.
        ui.Api.Json($"PATCH /{call}", Ticket(id, SupportTicketStatus.Resolved).Ticket);

        var cut = Show<SupportDetail>(ui, ("TicketId", id));
        // The heading joins the helper's ticket number 42 and the subject as "#42 — Invoices
        // missing".
        cut.WaitForAssertion(() => Assert.Contains("#42 — Invoices missing", cut.Markup));
        cut.Find("textarea[data-testid=ticket-reply-input]").Change("Fixed, please check.");
        // Registered before sending, so the reload after the POST returns both messages.
        ui.Api.Json($"GET /{call}", Ticket(id, SupportTicketStatus.Open, Message("Bo Berg", "No invoices since May."), Message("Ada", "Fixed, please check.")));
        cut.Find("button[data-testid=ticket-reply-send]").Click();
        // Waiting for the second message keeps the steps in order: the reply is posted and shown
        // before the status is changed and the ticket saved.
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll("[data-testid=ticket-message]").Count));
        Pick(cut, "Status", "Resolved");
        cut.Find("button[data-testid=ticket-assign-me]").Click();
        cut.Find("button[data-testid=ticket-save]").Click();

        // Exactly one PATCH: the save sends all edits in a single request.
        cut.WaitForAssertion(() => Assert.Single(ui.Api.Calls, c => c.Call == $"PATCH /{call}"));
        var reply = Sent<TicketMessageCreateDto>(ui, $"POST /{call}/messages");
        // The reply goes out as a public message, not an internal note.
        Assert.Equal(("Fixed, please check.", false), (reply.Body, reply.IsInternal));
        var update = Sent<SupportTicketUpdateDto>(ui, $"PATCH /{call}");
        // Priority was not touched and is sent as null; status and assignee carry the picks made
        // above.
        Assert.Equal((SupportTicketStatus.Resolved, (SupportTicketPriority?)null, me), (update.Status!.Value, update.Priority, update.AssignedToUserId!.Value));
    }

    [Fact]
    public async Task Saving_a_ticket_someone_else_changed_shows_an_error()
    {
        await using var ui = new UiContext();
        SignIn(ui);
        var id = Guid.NewGuid();
        ui.Api.Json($"GET /api/v1/platform/support-tickets/{id}", Ticket(id, SupportTicketStatus.Open));
        // 409 Conflict on save stands for the ticket having been changed by someone else in the
        // meantime.
        ui.Api.Status($"PATCH /api/v1/platform/support-tickets/{id}", HttpStatusCode.Conflict);

        var cut = Show<SupportDetail>(ui, ("TicketId", id));
        cut.WaitForElement("button[data-testid=ticket-save]").Click();

        // The conflict is shown with the generic error text, not a message specific to conflicts.
        cut.WaitForAssertion(() => Assert.Contains("Something went wrong. Please try again.", cut.Markup));
    }

    // ── Users (/platform/users) ─────────────────────────────────────────────────────────────────

    [Fact]
    public async Task The_users_list_shows_every_account_and_filters_by_role()
    {
        await using var ui = new UiContext();
        SignIn(ui);
        var queries = new List<string>();
        // Every list load records its query, so the test can compare the filter-free first load
        // with the reload after the chip.
        ui.Api.On("GET /api/v1/platform/users", req =>
        {
            queries.Add(req.RequestUri!.Query);
            // One account has an email and two flags, the other has no email and only Member,
            // covering both shapes of a row.
            return new HttpResponseMessage(HttpStatusCode.OK) { Content = System.Net.Http.Json.JsonContent.Create(new PagedResult<PlatformUserDto>([
                new(Guid.NewGuid(), "Bo Berg", "bo@example.org", UserRole.Member | UserRole.GymManager, 2, DateTimeOffset.UtcNow),
                new(Guid.NewGuid(), "Cy Chen", null, UserRole.Member, 0, DateTimeOffset.UtcNow)], 0, 25, 2)) };
        });

        var cut = Show<AllUsers>(ui);
        cut.WaitForAssertion(() => Assert.Contains("Cy Chen", cut.Markup));
        Assert.Contains("bo@example.org", cut.Markup);
        // The card of the account with the GymManager flag shows the "Gym managers" label.
        Assert.Contains("Gym managers", cut.FindAll(".x-grid-card").Single(c => c.TextContent.Contains("Bo Berg")).TextContent);
        cut.FindAll(".mud-chip").First(c => c.TextContent.Trim() == "Platform admins").Click();

        cut.WaitForAssertion(() => Assert.Equal(2, queries.Count));
        // The first load sends no role filter, which is the "every account" case.
        Assert.DoesNotContain("role=", queries[0]);
        // The Platform admins chip adds role=PlatformAdmin to the reload.
        Assert.Contains("role=PlatformAdmin", queries[1]);
    }

    // ── PlatformGuard ───────────────────────────────────────────────────────────────────────────

    [Fact]
    public async Task Platform_analytics_labels_the_plan_adoption_bars_with_the_plan_names()
    {
        await using var ui = new UiContext();
        SignIn(ui);
        // Every report the page loads is answered, the others empty, so only plan adoption has
        // bars. Note that member retention comes from an admin path, not a platform one.
        ui.Api.Json("GET /api/v1/platform/analytics/revenue", new RevenueTrendDto([], 0, "EUR"));
        ui.Api.Json("GET /api/v1/platform/analytics/gym-signups", new GymSignupReportDto([], 0));
        ui.Api.Json("GET /api/v1/admin/analytics/member-retention", new RetentionReportDto([]));
        ui.Api.Json("GET /api/v1/platform/analytics/plan-adoption", new PlanAdoptionReportDto(
            [new PlanAdoptionEntryDto(Guid.NewGuid(), "Strength 101", 12, 40), new PlanAdoptionEntryDto(Guid.NewGuid(), "Couch to 5k", 7, 21)], []));

        var cut = Show<PlatformAnalytics>(ui);

        cut.WaitForAssertion(() => Assert.Contains("Plan adoption", cut.Markup));
        // Chart labels are SVG text nodes; their trimmed texts are compared as a list.
        var labels = cut.FindAll("svg text").Select(t => t.TextContent.Trim()).ToList();
        Assert.Contains("Strength 101", labels);
        Assert.Contains("Couch to 5k", labels);
    }

    [Fact]
    public async Task A_user_without_the_platform_role_is_sent_home_and_nothing_is_loaded()
    {
        await using var ui = new UiContext();
        // Member plus GymManager, without PlatformAdmin.
        SignIn(ui, UserRole.Member | UserRole.GymManager);
        // A users reply is scripted anyway, so a leak past the guard would show up as a recorded
        // call rather than a failed request.
        ui.Api.Json("GET /api/v1/platform/users", PagedResult<PlatformUserDto>.Empty());
        // Starting at /platform/users makes the redirect observable: afterwards the Uri must equal
        // BaseUri.
        Nav(ui).NavigateTo("/platform/users");

        var cut = Show<AllUsers>(ui);

        cut.WaitForAssertion(() => Assert.Contains("Only platform administrators can open this page.", cut.Markup));
        Assert.Equal(Nav(ui).BaseUri, Nav(ui).Uri);
        // No recorded call path contains /platform/, so the page loaded nothing before or after
        // the refusal.
        Assert.DoesNotContain(ui.Api.Calls, c => c.Call.Contains("/platform/"));
    }
}
