/*
 * Component tests that render the gym setup pages through bUnit against a scripted fake API, and
 * check both what each page shows and what it sends. Each test builds a UiContext and signs in a
 * gym manager with AtGym, which also makes a new org id active. It then scripts GET, POST and PUT
 * replies by method and path, renders the page inside MudBlazor's popover, dialog and snackbar
 * providers, and drives it with label-based helpers. Assertions read the rendered markup and
 * decode recorded request bodies with Sent. Creates lets a POST swap the list the next GET
 * returns, which models the page's reload after a save.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using AngleSharp.Dom;
using Bunit.Rendering;
using Cyvidex.App.Shared.Pages.Gym;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using MudBlazor.Services;

namespace Cyvidex.App.Shared.Tests.Org;

/// <summary>Setting up a gym: services, resources, staff hours, packages, door access, dashboard and pricing.</summary>
public class SetupTests
{
    /// <summary>Signs Gina in as the manager of Riverside gym, made the active organisation; returns its id.</summary>
    private static async Task<Guid> AtGym(UiContext ui)
    {
        // The org id is random, so every test builds its API paths from the returned value rather
        // than from a literal.
        var org = Guid.NewGuid();
        var me = UiContext.Member("Gina", new OrgLocationDto(org, OrganizationKind.Gym, "Riverside", "riverside") { Roles = OrgRole.Administrator });
        // The member is an Administrator of the org. The with-expressions copy the profile only to
        // raise the user-level role to GymManager before it is served as the /me reply.
        ui.Api.Json("GET /api/v1/me", me with { User = me.User with { Roles = UserRole.GymManager } });
        // The org is made active before any page renders, so every test calls Show only after
        // awaiting AtGym.
        await ui.Services.GetRequiredService<IActiveGymState>().SetAsync(org);
        return org;
    }

    /// <summary>The page inside the providers the layout gives it (popovers, dialogs, snackbars).</summary>
    private static IRenderedComponent<ContainerFragment> Show<TPage>(UiContext ui) where TPage : IComponent => ui.Render(b =>
    {
        // The providers are rendered as siblings ahead of the page. Without the popover provider,
        // select options never appear for Pick, and without the dialog provider the enrol and
        // pricing dialogs have nowhere to render.
        b.OpenComponent<MudPopoverProvider>(0); b.CloseComponent();
        b.OpenComponent<MudDialogProvider>(1); b.CloseComponent();
        b.OpenComponent<MudSnackbarProvider>(2); b.CloseComponent();
        b.OpenComponent<TPage>(3); b.CloseComponent();
    });

    /// <summary>
    /// Finds the input or textarea of the first input control whose trimmed label text equals the
    /// label. WaitForAssertion retries while First throws, so fields that appear after an async
    /// load are still found. The result is captured in an outer variable because the assertion
    /// callback returns nothing.
    /// </summary>
    private static IElement Field(IRenderedComponent<ContainerFragment> cut, string label)
    {
        IElement? input = null;
        cut.WaitForAssertion(() => input = cut.FindAll(".mud-input-control")
            .First(c => c.QuerySelector("label")?.TextContent.Trim() == label).QuerySelector("input, textarea")!);
        return input!;
    }

    /// <summary>
    /// Returns the first button whose trimmed text matches. Scope is a CSS prefix joined by a
    /// space: the default empty scope searches the whole page, and ".mud-dialog" limits the search
    /// to buttons inside an open dialog.
    /// </summary>
    private static IElement Button(IRenderedComponent<ContainerFragment> cut, string text, string scope = "")
    {
        IElement? button = null;
        cut.WaitForAssertion(() => button = cut.FindAll(scope + " button").First(b => b.TextContent.Trim() == text));
        return button!;
    }

    /// <summary>Opens the select with this label and clicks the option with this text.</summary>
    private static void Pick(IRenderedComponent<ContainerFragment> cut, string label, string option)
    {
        // The select is opened with a mouse-down on its input control rather than a click. Its
        // options render in the popover layer, so the second step looks only inside the open
        // popover. Both steps wait, because the select and then its list items appear only after
        // renders.
        cut.WaitForAssertion(() => cut.FindAll(".mud-select").First(s => s.QuerySelector("label")?.TextContent.Trim() == label)
            .QuerySelector(".mud-input-control")!.MouseDown());
        cut.WaitForAssertion(() => cut.FindAll(".mud-popover-open .mud-list-item").First(i => i.TextContent.Trim() == option).Click());
    }

    /// <summary>
    /// Builds a 200 reply with the object serialised as JSON, for handlers that must do other work
    /// before they answer.
    /// </summary>
    private static HttpResponseMessage Ok(object body) => new(HttpStatusCode.OK) { Content = JsonContent.Create(body) };

    /// <summary>Answers the POST with <paramref name="created"/>, after which the list reads <paramref name="listAfter"/>.</summary>
    private static void Creates(UiContext ui, string path, object created, object listAfter) =>
        ui.Api.On("POST " + path, _ => { ui.Api.Json("GET " + path, listAfter); return Ok(created); });

    /// <summary>
    /// Asserts the call was recorded exactly once, so a missing or doubled request fails the test.
    /// It then reads the body with the web serializer defaults: camelCase and case-insensitive
    /// names.
    /// </summary>
    private static T Sent<T>(UiContext ui, string call) =>
        JsonSerializer.Deserialize<T>(Assert.Single(ui.Api.Calls, c => c.Call == call).Body!, JsonSerializerOptions.Web)!;

    /// <summary>
    /// The service carries 6500 cents in EUR, which matches what the create test expects for a
    /// typed price of 65. That keeps the row returned by the fake API in line with the form input.
    /// </summary>
    private static BookableServiceDto Service(Guid org, string name) =>
        new(Guid.NewGuid(), org, name, null, "Massage", 60, 6500, "EUR", 0, 0, true, []);

    /// <summary>
    /// Each call gets a new random user id, so two staff members built here never share the paths
    /// keyed by that id.
    /// </summary>
    private static AppointmentStaffMemberDto Staff(string name) => new(Guid.NewGuid(), name, OrgRole.Trainer);

    // ── Configure a service with resources and staff (/gym/appointments/services, /resources, /service-setup) ──

    [Fact]
    public async Task Adding_a_service_posts_its_name_price_and_duration_and_lists_it()
    {
        await using var ui = new UiContext();
        var org = await AtGym(ui);
        var path = $"/api/v1/orgs/{org}/appointments/services";
        var massage = Service(org, "Deep tissue massage");
        // The first GET returns an empty list. Creates swaps it for the list holding the new
        // service only once the POST arrives, so the table proves the page reloaded after saving.
        ui.Api.Json("GET " + path, Array.Empty<BookableServiceDto>());
        Creates(ui, path, massage, new[] { massage });

        var cut = Show<GymServicesConfig>(ui);
        // Waiting for the empty-state text makes sure the initial load has finished before the
        // form is opened.
        cut.WaitForAssertion(() => Assert.Contains("No services yet.", cut.Markup));
        cut.Find("button[data-testid=spa-new-service]").Click();
        Field(cut, "Name").Change("Deep tissue massage");
        // The price is typed in whole euros: 65 is expected to go out as 6500 cents and to show in
        // the table as €65.00.
        Field(cut, "Price").Change("65");
        cut.Find("button[data-testid=service-save]").Click();

        cut.WaitForAssertion(() => Assert.Contains("€65.00", cut.Find("table").TextContent));
        Assert.Contains("Deep tissue massage", cut.Find("table").TextContent);
        var sent = Sent<BookableServiceCreateDto>(ui, "POST " + path);
        // Duration 60 and currency EUR are never typed, so this checks the form's defaults as they
        // are sent in the POST.
        Assert.Equal(("Deep tissue massage", 6500L, 60, "EUR"), (sent.Name, sent.PriceCents, sent.BaseDurationMinutes, sent.Currency));
    }

    [Fact]
    public async Task Adding_a_resource_posts_its_name_kind_and_capacity_and_lists_it()
    {
        await using var ui = new UiContext();
        var org = await AtGym(ui);
        var path = $"/api/v1/orgs/{org}/appointments/resources";
        // Kind Chair and capacity 2 match what the test picks and types, so the listed row agrees
        // with the request.
        var chair = new BookableResourceDto(Guid.NewGuid(), org, "Massage chair", ResourceKind.Chair, 2, true);
        ui.Api.Json("GET " + path, Array.Empty<BookableResourceDto>());
        Creates(ui, path, chair, new[] { chair });

        var cut = Show<GymResourcesConfig>(ui);
        cut.WaitForAssertion(() => Assert.Contains("No resources yet.", cut.Markup));
        cut.Find("button[data-testid=resource-new]").Click();
        Field(cut, "Name").Change("Massage chair");
        // Kind is a select, so it goes through Pick rather than Field.
        Pick(cut, "Kind", "Chair");
        Field(cut, "Capacity").Change("2");
        cut.Find("button[data-testid=resource-save]").Click();

        cut.WaitForAssertion(() => Assert.Equal("Massage chair", cut.Find("[data-testid=resource-row]").TextContent));
        var sent = Sent<BookableResourceCreateDto>(ui, "POST " + path);
        Assert.Equal(("Massage chair", ResourceKind.Chair, 2), (sent.Name, sent.Kind, sent.Capacity));
    }

    [Fact]
    public async Task A_resource_without_a_name_cannot_be_saved()
    {
        await using var ui = new UiContext();
        var org = await AtGym(ui);
        ui.Api.Json($"GET /api/v1/orgs/{org}/appointments/resources", Array.Empty<BookableResourceDto>());

        var cut = Show<GymResourcesConfig>(ui);
        cut.WaitForElement("button[data-testid=resource-new]").Click();
        // A name made only of spaces must count as empty, so the save button stays disabled until
        // real text is typed.
        Field(cut, "Name").Change("   ");

        Assert.True(cut.Find("button[data-testid=resource-save]").HasAttribute("disabled"));
        Field(cut, "Name").Change("Sauna");
        Assert.False(cut.Find("button[data-testid=resource-save]").HasAttribute("disabled"));
        // No POST may have been made: neither typing nor the disabled button triggers a save.
        Assert.DoesNotContain(ui.Api.Calls, c => c.Call.StartsWith("POST"));
    }

    [Fact]
    public async Task Service_setup_saves_the_resource_a_service_needs_and_the_staff_who_perform_it()
    {
        await using var ui = new UiContext();
        var org = await AtGym(ui);
        var massage = Service(org, "Deep tissue massage");
        var room = new BookableResourceDto(Guid.NewGuid(), org, "Treatment room", ResourceKind.Room, 1, true);
        var mia = Staff("Mia");
        // The requirement and staff endpoints hang under the chosen service's id, so they are
        // built from the massage service.
        var service = $"/api/v1/orgs/{org}/appointments/services/{massage.Id}";
        ui.Api.Json($"GET /api/v1/orgs/{org}/appointments/services", new[] { massage });
        ui.Api.Json($"GET /api/v1/orgs/{org}/appointments/resources", new[] { room });
        ui.Api.Json($"GET /api/v1/orgs/{org}/appointments/staff", new[] { mia });
        // Both lists start empty, and both PUTs below answer 204 with no body. Only the
        // confirmation messages show that the saves succeeded.
        ui.Api.Json($"GET {service}/resource-requirements", Array.Empty<ServiceResourceRequirementDto>());
        ui.Api.Json($"GET {service}/staff", Array.Empty<StaffEligibilityDto>());
        ui.Api.Status($"PUT {service}/resource-requirements", HttpStatusCode.NoContent);
        ui.Api.Status($"PUT {service}/staff", HttpStatusCode.NoContent);

        var cut = Show<GymServiceSetup>(ui);
        Pick(cut, "Service", "Deep tissue massage");
        // The empty-requirements text appears only after the service's requirements load, which
        // gates the Add resource step.
        cut.WaitForAssertion(() => Assert.Contains("This service doesn't need any resources.", cut.Markup));
        Button(cut, "Add resource").Click();
        Pick(cut, "Resource", "Treatment room");
        cut.Find("button[data-testid=service-requirements-save]").Click();
        cut.WaitForAssertion(() => Assert.Contains("Required resources saved.", cut.Markup));
        // Staff are chosen in their own select, and eligibility is saved with a separate button
        // from the requirements.
        Pick(cut, "Staff who can perform this service", "Mia");
        cut.Find("button[data-testid=service-eligibility-save]").Click();

        cut.WaitForAssertion(() => Assert.Contains("Staff saved.", cut.Markup));
        var requirement = Assert.Single(Sent<ServiceResourceRequirementDto[]>(ui, $"PUT {service}/resource-requirements"));
        // One requirement is sent for the single added row: the room's id, null in the second
        // field and 1 in the third.
        Assert.Equal(new ServiceResourceRequirementDto(room.Id, null, 1), requirement);
        // Staff eligibility is sent as a bare array of user ids.
        Assert.Equal([mia.UserId], Sent<Guid[]>(ui, $"PUT {service}/staff"));
    }

    [Fact]
    public async Task A_required_resource_row_cannot_be_saved_until_a_resource_is_chosen()
    {
        await using var ui = new UiContext();
        var org = await AtGym(ui);
        var massage = Service(org, "Deep tissue massage");
        ui.Api.Json($"GET /api/v1/orgs/{org}/appointments/services", new[] { massage });
        ui.Api.Json($"GET /api/v1/orgs/{org}/appointments/resources",
            new[] { new BookableResourceDto(Guid.NewGuid(), org, "Treatment room", ResourceKind.Room, 1, true) });

        var cut = Show<GymServiceSetup>(ui);
        Pick(cut, "Service", "Deep tissue massage");
        Button(cut, "Add resource").Click();

        // A freshly added row has no resource, so save starts disabled. Picking one enables it,
        // and no PUT goes out in between.
        Assert.True(cut.Find("button[data-testid=service-requirements-save]").HasAttribute("disabled"));
        Pick(cut, "Resource", "Treatment room");
        Assert.False(cut.Find("button[data-testid=service-requirements-save]").HasAttribute("disabled"));
        Assert.DoesNotContain(ui.Api.Calls, c => c.Call.StartsWith("PUT"));
    }

    // ── Set staff availability (/gym/appointments/availability) ────────────────────────────────────

    [Fact]
    public async Task Adding_monday_hours_to_a_staff_members_week_saves_the_whole_week()
    {
        await using var ui = new UiContext();
        var org = await AtGym(ui);
        var mia = Staff("Mia");
        // All working-hour and exception paths are keyed by the staff member's user id.
        var staff = $"/api/v1/orgs/{org}/appointments/staff/{mia.UserId}";
        ui.Api.Json($"GET /api/v1/orgs/{org}/appointments/staff", new[] { mia });
        // One Tuesday row is loaded, which leaves six days shown as Not working.
        ui.Api.Json($"GET {staff}/working-hours", new[] { new StaffWorkingHoursDto((int)DayOfWeek.Tuesday, 600, 840) });
        ui.Api.Json($"GET {staff}/exceptions", Array.Empty<StaffScheduleExceptionDto>());
        ui.Api.Status($"PUT {staff}/working-hours", HttpStatusCode.NoContent);

        var cut = Show<GymStaffAvailability>(ui);
        Pick(cut, "Staff member", "Mia");
        cut.WaitForAssertion(() => Assert.Equal(6, cut.FindAll(".mud-typography").Count(t => t.TextContent.Trim() == "Not working")));
        cut.FindAll("button").First(b => b.TextContent.Trim() == "Add hours").Click();   // Monday comes first
        // Adding hours turns one day into a working day, so the count drops from six to five.
        Assert.Equal(5, cut.FindAll(".mud-typography").Count(t => t.TextContent.Trim() == "Not working"));
        cut.Find("button[data-testid=availability-save]").Click();

        cut.WaitForAssertion(() => Assert.Contains("Working hours saved.", cut.Markup));
        // The PUT carries the whole week, not just the change: the new Monday row with 540 and
        // 1020, followed by the unchanged Tuesday row.
        Assert.Equal(
            [new StaffWorkingHoursDto((int)DayOfWeek.Monday, 540, 1020), new StaffWorkingHoursDto((int)DayOfWeek.Tuesday, 600, 840)],
            Sent<StaffWorkingHoursDto[]>(ui, $"PUT {staff}/working-hours"));
    }

    [Fact]
    public async Task Hours_that_arrive_late_for_the_staff_member_picked_first_stay_out_of_the_next_ones_week()
    {
        await using var ui = new UiContext();
        var org = await AtGym(ui);
        var (mia, noah) = (Staff("Mia"), Staff("Noah"));
        var path = $"/api/v1/orgs/{org}/appointments/staff";
        // The event holds back the first staff member's working-hours reply, so it arrives after
        // the second member has been picked.
        using var miasReply = new ManualResetEventSlim();
        ui.Api.Json("GET " + path, new[] { mia, noah });
        ui.Api.On($"GET {path}/{mia.UserId}/working-hours", _ =>
        {
            // The handler blocks for at most five seconds, so the test cannot hang if the event is
            // never set.
            miasReply.Wait(TimeSpan.FromSeconds(5));
            return Ok(new[] { new StaffWorkingHoursDto((int)DayOfWeek.Monday, 540, 1020) });
        });
        ui.Api.Json($"GET {path}/{noah.UserId}/working-hours", Array.Empty<StaffWorkingHoursDto>());
        ui.Api.Json($"GET {path}/{mia.UserId}/exceptions", Array.Empty<StaffScheduleExceptionDto>());
        ui.Api.Json($"GET {path}/{noah.UserId}/exceptions", Array.Empty<StaffScheduleExceptionDto>());
        ui.Api.Latency = TimeSpan.FromMilliseconds(1);

        var cut = Show<GymStaffAvailability>(ui);
        Pick(cut, "Staff member", "Mia");
        Pick(cut, "Staff member", "Noah");
        // Waiting for the second member's exceptions call shows the page has moved on to them
        // before the held reply is released.
        cut.WaitForAssertion(() => Assert.Contains(ui.Api.Calls, c => c.Call == $"GET {path}/{noah.UserId}/exceptions"));
        // Releasing the event lets the stale Monday hours arrive. The short delay gives any render
        // they might trigger time to happen.
        miasReply.Set();
        await Task.Delay(300);

        // All seven days still read Not working. The second member has no hours, so any working
        // day here could only come from the first member's late reply.
        Assert.Equal(7, cut.FindAll(".mud-typography").Count(t => t.TextContent.Trim() == "Not working"));
    }

    // ── Sell a package (/gym/appointments/packages, /gym/appointments/member-packages) ─────────────

    private static MembershipPackageDto Package(Guid org, string name, long cents) =>
        new(Guid.NewGuid(), org, name, null, cents, "EUR", PackagePeriod.Monthly, null, true, []);

    [Fact]
    public async Task Creating_a_package_posts_a_monthly_price_and_lists_it()
    {
        await using var ui = new UiContext();
        var org = await AtGym(ui);
        var path = $"/api/v1/orgs/{org}/appointments/packages";
        // 4900 cents is what typing 49 into Monthly price should post, and it should be listed as
        // €49.00/mo.
        var gold = Package(org, "Gold", 4900);
        ui.Api.Json("GET " + path, Array.Empty<MembershipPackageDto>());
        Creates(ui, path, gold, new[] { gold });

        var cut = Show<GymPackages>(ui);
        cut.WaitForElement("button[data-testid=package-new]").Click();
        Field(cut, "Name").Change("Gold");
        Field(cut, "Monthly price").Change("49");
        cut.Find("button[data-testid=pkg-save]").Click();

        cut.WaitForAssertion(() => Assert.Equal("Gold", cut.Find("[data-testid=package-row]").TextContent.Trim()));
        Assert.Contains("€49.00/mo", cut.Find("table").TextContent);
        var sent = Sent<MembershipPackageCreateDto>(ui, "POST " + path);
        // Currency EUR and the monthly period are never typed, so this checks the form's defaults.
        Assert.Equal(("Gold", 4900L, "EUR", PackagePeriod.Monthly), (sent.Name, sent.PriceCents, sent.Currency, sent.BillingPeriod));
    }

    /// <summary>
    /// Scripts the packages, the members and an empty assignment list for the given org, and
    /// returns them. It needs an org already made active by AtGym, so callers pass in the awaited
    /// result.
    /// </summary>
    private static (Guid Org, AppointmentMemberDto Ada, MembershipPackageDto Gold, string Path) MemberPackages(UiContext ui, Guid org)
    {
        var ada = new AppointmentMemberDto(Guid.NewGuid(), "Ada Lovelace", "ada@example.org");
        var gold = Package(org, "Gold", 4900);
        var path = $"/api/v1/orgs/{org}/appointments/member-packages";
        ui.Api.Json($"GET /api/v1/orgs/{org}/appointments/packages", new[] { gold });
        ui.Api.Json($"GET /api/v1/orgs/{org}/appointments/members", new[] { ada });
        // Assignments come back as a paged result, empty at first, so the page starts in its empty
        // state.
        ui.Api.Json("GET " + path, PagedResult<MemberPackageDto>.Empty());
        return (org, ada, gold, path);
    }

    [Fact]
    public async Task Assigning_a_package_to_a_member_posts_the_pair_and_lists_the_active_assignment()
    {
        await using var ui = new UiContext();
        var (org, ada, gold, path) = MemberPackages(ui, await AtGym(ui));
        // The created row is Active, and the test expects it to show with a cancel action once the
        // list reloads.
        var row = new MemberPackageDto(Guid.NewGuid(), org, ada.UserId, "Ada Lovelace", gold.Id, "Gold", DateTimeOffset.Now, MemberPackageStatus.Active);
        Creates(ui, path, row, new PagedResult<MemberPackageDto>([row], 0, 25, 1));

        var cut = Show<GymMemberPackages>(ui);
        cut.WaitForAssertion(() => Assert.Contains("No assignments yet.", cut.Markup));
        Pick(cut, "Member", "Ada Lovelace");
        Pick(cut, "Package", "Gold");
        cut.Find("button[data-testid=assign-mp]").Click();

        cut.WaitForAssertion(() => Assert.Contains("Ada Lovelace", cut.Find(".x-grid-wide").TextContent));
        Assert.Contains("Gold", cut.Find(".x-grid-wide").TextContent);
        Assert.NotEmpty(cut.FindAll(".x-grid-wide [data-testid=cancel-mp]"));
        // The POST body holds only the member's user id and the package id.
        Assert.Equal(new AssignMemberPackageDto(ada.UserId, gold.Id), Sent<AssignMemberPackageDto>(ui, "POST " + path));
    }

    [Fact]
    public async Task Assigning_without_choosing_a_member_asks_for_one_and_sends_nothing()
    {
        await using var ui = new UiContext();
        MemberPackages(ui, await AtGym(ui));

        var cut = Show<GymMemberPackages>(ui);
        // Only the package is chosen, so the page's own check stops the assignment with an alert
        // and sends no POST.
        Pick(cut, "Package", "Gold");
        cut.Find("button[data-testid=assign-mp]").Click();

        cut.WaitForAssertion(() => Assert.Contains("Pick a member.", cut.Find(".mud-alert").TextContent));
        Assert.DoesNotContain(ui.Api.Calls, c => c.Call.StartsWith("POST"));
    }

    [Fact]
    public async Task A_package_the_API_refuses_to_assign_says_it_could_not_be_assigned()
    {
        await using var ui = new UiContext();
        var (_, _, _, path) = MemberPackages(ui, await AtGym(ui));
        // A 409 reply stands for an assignment the API refuses. The list GET still returns
        // nothing, so the empty state must remain.
        ui.Api.Status("POST " + path, HttpStatusCode.Conflict);

        var cut = Show<GymMemberPackages>(ui);
        Pick(cut, "Member", "Ada Lovelace");
        Pick(cut, "Package", "Gold");
        cut.Find("button[data-testid=assign-mp]").Click();

        cut.WaitForAssertion(() => Assert.Contains("Could not assign (member may already have an active package).", cut.Find(".mud-alert").TextContent));
        Assert.Contains("No assignments yet.", cut.Markup);
    }

    // ── Enrol an access credential (/gym/access-control) ──────────────────────────────────────────

    private static AccessMemberDto Ada(params AccessCredentialDto[] credentials) =>
        new(Guid.Parse("0197a3c2-0000-7000-8000-00000000a0a0"), "Ada Lovelace", true, null, credentials);

    private static IRenderedComponent<ContainerFragment> OpenEnrolForAda(UiContext ui)
    {
        // The member is served with no credentials, so the row starts as Has access.
        ui.Api.Json("GET /api/v1/access-control/members", new[] { Ada() });
        var cut = Show<GymAccessControl>(ui);
        cut.WaitForAssertion(() => Assert.Contains("Has access", cut.Find("[data-testid=member-row]").TextContent));
        // The enrol button's test id carries the member id. Ada() parses the same fixed Guid on
        // every call, so the id built here matches the one the list was served with.
        cut.Find($"button[data-testid=member-enroll-{Ada().UserId}]").Click();
        Field(cut, "Credential value").Change("4711");
        return cut;
    }

    [Fact]
    public async Task Enrolling_a_pin_for_a_member_posts_it_and_shows_the_new_credential()
    {
        await using var ui = new UiContext();
        await AtGym(ui);
        // The new pin is Active, but its provisioning is Pending, and the row is expected to show
        // this as Setting up.
        var pin = new AccessCredentialDto(Guid.NewGuid(), AccessCredentialType.Pin, AccessCredentialStatus.Active, AccessProvisioningState.Pending, null, null);
        ui.Api.On("POST /api/v1/access-control/credentials", _ =>
        {
            // Once the POST arrives, the member list is re-scripted to include the pin, so the
            // reload after enrolling shows it.
            ui.Api.Json("GET /api/v1/access-control/members", new[] { Ada(pin) });
            return Ok(pin);
        });

        var cut = OpenEnrolForAda(ui);
        cut.Find("button[data-testid=enroll-manual-submit]").Click();

        cut.WaitForAssertion(() => Assert.Contains("Credential enrolled.", cut.Markup));
        cut.WaitForAssertion(() => Assert.Contains("Setting up", cut.Find("[data-testid=member-row]").TextContent));
        // The submit button is gone, meaning the dialog closed after success.
        Assert.Empty(cut.FindAll("[data-testid=enroll-manual-submit]"));
        // No type is picked in the dialog, so Pin here is the type the dialog starts with.
        Assert.Equal(new EnrollCredentialRequest(Ada().UserId, AccessCredentialType.Pin, "4711"),
            Sent<EnrollCredentialRequest>(ui, "POST /api/v1/access-control/credentials"));
    }

    [Fact]
    public async Task A_credential_the_API_rejects_shows_an_error_and_keeps_the_dialog_open()
    {
        await using var ui = new UiContext();
        await AtGym(ui);
        ui.Api.Status("POST /api/v1/access-control/credentials", HttpStatusCode.Conflict);

        var cut = OpenEnrolForAda(ui);
        cut.Find("button[data-testid=enroll-manual-submit]").Click();

        cut.WaitForAssertion(() => Assert.Contains("Could not enrol the credential. Please try again.", cut.Markup));
        Assert.DoesNotContain("Credential enrolled.", cut.Markup);
        // The submit button is still present, so the dialog stayed open for another try.
        Assert.NotEmpty(cut.FindAll("button[data-testid=enroll-manual-submit]"));
    }

    // ── Edit the org dashboard (/gym/dashboard/edit) ──────────────────────────────────────────────

    [Fact]
    public async Task Editing_the_gym_dashboard_adds_an_org_widget_and_saves_the_layout_for_this_org()
    {
        await using var ui = new UiContext();
        var org = await AtGym(ui);
        // The catalog offers one org-level widget to add, and the saved layout already holds a
        // StaffCount widget.
        ui.Api.Json("GET /api/v1/me/dashboard/catalog", new[] { new WidgetCatalogEntryDto("OrgHeadcount", null, "Organization", 3, 2, 2, 1) });
        ui.Api.Json("GET /api/v1/me/dashboard", new DashboardLayoutDto([new DashboardItemDto("w1", "StaffCount", null, 0, 0, 3, 2)], IsDefault: false));
        // The stats reply feeds the StaffCount widget, which is expected to show 7, the third
        // value.
        ui.Api.Json($"GET /api/v1/admin/org/{org}/stats", new OrgStatsDto(40, 32, 7, []));
        // The PUT answers with an empty layout; the test checks what was sent, not what came back.
        ui.Api.Json("PUT /api/v1/me/dashboard", new DashboardLayoutDto([], IsDefault: false));
        // MudBlazor's resize listener asks the browser for the window size through JS interop.
        // Answering 1280 by 900 gives the editor a width, and the test then expects a save keyed
        // to the lg breakpoint.
        ui.JSInterop.Setup<BrowserWindowSize>("mudResizeListener.getBrowserWindowSize").SetResult(new() { Width = 1280, Height = 900 });

        var cut = Show<GymDashboardEdit>(ui);
        cut.WaitForAssertion(() => Assert.Contains("7", cut.Find("[data-testid=widget-StaffCount]").TextContent));
        cut.Find("button[data-testid=palette-OrgHeadcount]").Click();
        // The save click runs on the renderer's dispatcher and is awaited, so its work has started
        // before the calls are read.
        await cut.InvokeAsync(() => cut.Find("button[data-testid=editor-save]").Click());

        // The editor may send more than one PUT, so each body is parsed as raw JSON to read its
        // scope and breakpoint.
        var saves = ui.Api.Calls.Where(c => c.Call == "PUT /api/v1/me/dashboard").Select(c => JsonDocument.Parse(c.Body!).RootElement).ToList();
        // Every save must be scoped as org:{id}, so the layout is stored for this org.
        Assert.All(saves, s => Assert.Equal($"org:{org}", s.GetProperty("scope").GetString()));
        var save = Assert.Single(saves, s => s.GetProperty("breakpointKey").GetString() == "lg");
        // The lg save keeps the existing widget first and appends the new one after it.
        Assert.Equal(["StaffCount", "OrgHeadcount"], save.GetProperty("items").EnumerateArray().Select(i => i.GetProperty("type").GetString()));
        // After saving, the editor is expected to navigate back to the gym page.
        cut.WaitForAssertion(() => Assert.EndsWith("/gym", ui.Services.GetRequiredService<NavigationManager>().Uri));
    }

    // ── Set gym pricing (/gym/pricing) ────────────────────────────────────────────────────────────

    private static OrgPricingPlanDto Plan(string name, string slug, int cents) =>
        new(Guid.NewGuid(), slug, name, name, "", "", cents, "EUR", 0, 0, true, null, null, []);

    private static IRenderedComponent<ContainerFragment> FillNewPlan(UiContext ui, Guid org)
    {
        // Only the payment settings are scripted here. Callers must script the pricing list GET
        // themselves before calling.
        ui.Api.Json($"GET /api/v1/admin/org/{org}/pricing/payment-settings", new OrgPaymentSettingsDto([PaymentMethod.Card], 14));
        var cut = Show<GymPricingPage>(ui);
        // Waiting for the Basic plan's 29,00 € (from 2900 cents) confirms the list has loaded.
        // This page shows prices with a comma and a trailing euro sign, unlike the €65.00 on the
        // service pages.
        cut.WaitForAssertion(() => Assert.Contains("29,00 €", cut.Find("[data-testid=org-pricing-grid]").TextContent));
        cut.Find("button[data-testid=org-pricing-new-btn]").Click();
        Field(cut, "Name").Change("Premium");
        Field(cut, "URL slug").Change("premium");
        // The plan price is typed in cents, so 4900 is sent as is and shown as 49,00 €.
        Field(cut, "Monthly price (cents)").Change("4900");
        // Save is looked up inside the dialog, so a Save button elsewhere on the page is never
        // clicked.
        Button(cut, "Save", ".mud-dialog").Click();
        return cut;
    }

    [Fact]
    public async Task Creating_a_pricing_plan_posts_its_slug_and_monthly_price_and_lists_it()
    {
        await using var ui = new UiContext();
        var org = await AtGym(ui);
        var (basic, premium) = (Plan("Basic", "basic", 2900), Plan("Premium", "premium", 4900));
        var path = $"/api/v1/admin/org/{org}/pricing";
        ui.Api.Json("GET " + path, new[] { basic });
        // After the POST, the list holds both plans, so the grid must show the new 49,00 € price
        // next to the existing one.
        Creates(ui, path, premium, new[] { basic, premium });

        var cut = FillNewPlan(ui, org);

        cut.WaitForAssertion(() => Assert.Contains("49,00 €", cut.Find("[data-testid=org-pricing-grid]").TextContent));
        // Success is also reported in a snackbar, which needs the provider rendered by Show.
        Assert.Contains("Created", cut.Find(".mud-snackbar").TextContent);
        var sent = Sent<OrgPricingPlanCreateDto>(ui, "POST " + path);
        Assert.Equal(("premium", "Premium", 4900, "EUR"), (sent.Slug, sent.Name, sent.MonthlyPriceCents, sent.Currency));
    }

    [Fact]
    public async Task A_plan_whose_web_address_is_taken_says_so_and_stays_open()
    {
        await using var ui = new UiContext();
        var org = await AtGym(ui);
        ui.Api.Json($"GET /api/v1/admin/org/{org}/pricing", new[] { Plan("Basic", "basic", 2900) });
        // A 409 on the POST stands for a slug already in use by another plan.
        ui.Api.Status($"POST /api/v1/admin/org/{org}/pricing", HttpStatusCode.Conflict);

        var cut = FillNewPlan(ui, org);

        cut.WaitForAssertion(() => Assert.Contains("Another plan already uses this web address.", cut.Markup));
        // The dialog stays open so the slug can be changed.
        Assert.NotEmpty(cut.FindAll(".mud-dialog"));
        // The grid gains no Premium row.
        Assert.DoesNotContain("Premium", cut.Find("[data-testid=org-pricing-grid]").TextContent);
    }
}
