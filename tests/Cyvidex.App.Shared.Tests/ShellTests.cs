/*
 * Renders the app's Routes component for a signed-in user and checks which layout, navigation and
 * page appear for routes that match no page, both for a plain member and for an organisation
 * administrator.
 */
using System.Net;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace Cyvidex.App.Shared.Tests;

public class ShellTests
{
    [Fact]
    public async Task Routes_renders_the_main_layout_with_the_member_nav_and_the_not_found_page_for_an_unknown_route()
    {
        await using var ui = new UiContext();
        ui.Api.Json("GET /api/v1/me", UiContext.Member("Ada"));
        // Navigating before rendering means Routes resolves this unmatched path on its first
        // render.
        ui.Services.GetRequiredService<NavigationManager>().NavigateTo("/no/such/page");

        var cut = ui.Render<Routes>();

        cut.WaitForAssertion(() => Assert.NotNull(cut.Find("[data-testid=app-shell]")));
        Assert.Contains("Page not found", cut.Markup);
        Assert.Contains("Workouts", cut.Markup);          // member nav
        Assert.Contains("href=\"/training-plans\"", cut.Markup);
        // The error fallback text is absent, so the not-found page is not shown because of a
        // failure.
        Assert.DoesNotContain("Something went wrong", cut.Markup);
        Assert.Contains(ui.Api.Calls, c => c.Call == "GET /api/v1/me");
    }

    [Fact]
    public async Task An_organisation_route_shows_that_organisations_admin_nav()
    {
        await using var ui = new UiContext();
        // The user administers a gym, so an organisation route can show that gym's admin
        // navigation.
        var gym = new OrgLocationDto(Guid.NewGuid(), OrganizationKind.Gym, "Riverside", "riverside") { Roles = OrgRole.Administrator };
        ui.Api.Json("GET /api/v1/me", UiContext.Member("Ada", gym));
        ui.Services.GetRequiredService<NavigationManager>().NavigateTo("/gym/nothing-here");

        var cut = ui.Render<Routes>();

        cut.WaitForAssertion(() => Assert.Contains("href=\"/gym/members\"", cut.Markup));
        // On the organisation route the admin navigation takes the place of the member navigation,
        // so the training plans link is gone.
        Assert.DoesNotContain("href=\"/training-plans\"", cut.Markup);
    }
}
