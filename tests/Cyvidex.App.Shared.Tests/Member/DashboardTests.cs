/*
 * Renders the member home dashboard and its editor against canned responses registered on
 * UiContext, then checks the rendered markup and the recorded API calls. Each test registers every
 * GET the page needs before rendering, because the components load their data while they start up.
 * The editor test also reads back the PUT bodies to check which layout was saved.
 */
using System.Text.Json;
using Cyvidex.App.Shared.Pages;
using Pages = Cyvidex.App.Shared.Pages;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor.Services;

namespace Cyvidex.App.Shared.Tests.Member;

public class DashboardTests
{
    /// <summary>
    /// Wraps the given widgets in a non-default layout; called with no arguments it yields an empty
    /// layout, used where only the banner matters.
    /// </summary>
    private static DashboardLayoutDto Layout(params DashboardItemDto[] items) => new(items, IsDefault: false);

    private static readonly ExerciseCatalogItemDto Squat = new(Guid.NewGuid(), "squat", "Back squat", ExerciseCategory.Strength,
        default, default, 2, 90, "", "");

    [Fact]
    public async Task The_home_dashboard_renders_the_stored_layout_with_each_widget_showing_its_data()
    {
        await using var ui = new UiContext();
        ui.Api.Json("GET /api/v1/me", UiContext.Member("Ada"));
        // The widget id w1 is what the page turns into the data-testid widget-w1 checked below.
        ui.Api.Json("GET /api/v1/me/dashboard", Layout(new DashboardItemDto("w1", "ExerciseCatalog", null, 0, 0, 4, 2)));
        ui.Api.Json("GET /api/v1/me/workout-sessions", Array.Empty<WorkoutSessionDto>());
        ui.Api.Json("GET /api/v1/exercises", new[] { Squat });

        var cut = ui.Render<Pages.Dashboard>();

        // WaitForAssertion retries until the async loads finish; with one catalog item, Squat, the
        // widget reports 1 exercises.
        cut.WaitForAssertion(() => Assert.Contains("1 exercises", cut.Markup));
        Assert.Contains("Back squat", cut.Markup);
        Assert.NotEmpty(cut.FindAll("[data-testid=widget-w1]"));
        Assert.Empty(cut.FindAll("[data-testid=onboarding-banner]"));
    }

    [Fact]
    public async Task A_member_who_has_not_finished_onboarding_is_shown_the_way_to_finish_it_on_the_home_screen()
    {
        await using var ui = new UiContext();
        var me = UiContext.Member("Ada");
        // Copies the standard member with the nested user flagged as not onboarded, which is what
        // brings up the banner.
        ui.Api.Json("GET /api/v1/me", me with { User = me.User with { IsOnboarded = false } });
        ui.Api.Json("GET /api/v1/me/dashboard", Layout());
        ui.Api.Json("GET /api/v1/me/workout-sessions", Array.Empty<WorkoutSessionDto>());

        var cut = ui.Render<Pages.Dashboard>();

        cut.WaitForAssertion(() => Assert.Contains("You haven't finished setting up your account yet.", cut.Find("[data-testid=onboarding-banner]").TextContent));
        Assert.Equal("/onboarding", cut.Find("[data-testid=onboarding-banner-finish]").GetAttribute("href"));
    }

    [Fact]
    public async Task Editing_the_dashboard_adds_a_widget_from_the_palette_removes_one_and_saves_the_layout()
    {
        await using var ui = new UiContext();
        ui.Api.Json("GET /api/v1/me/dashboard/catalog", new[] { new WidgetCatalogEntryDto("QuickActions", null, "General", 4, 2, 2, 1) });
        ui.Api.Json("GET /api/v1/me/dashboard", Layout(new DashboardItemDto("w1", "ExerciseCatalog", null, 0, 0, 4, 2)));
        ui.Api.Json("PUT /api/v1/me/dashboard", Layout());
        // The editor queries MudBlazor's resize listener through JS interop, so this call gets a
        // fixed 1280 by 900 window.
        ui.JSInterop.Setup<BrowserWindowSize>("mudResizeListener.getBrowserWindowSize").SetResult(new() { Width = 1280, Height = 900 });
        ui.Api.Json("GET /api/v1/exercises", new[] { Squat });

        var cut = ui.Render<DashboardEditor>();
        cut.WaitForAssertion(() => cut.Find("button[data-testid=palette-QuickActions]"));
        cut.Find("button[data-testid=palette-QuickActions]").Click();
        cut.Find("button[data-testid=widget-remove-w1]").Click();
        // The save click runs through InvokeAsync and is awaited, so the async save completes
        // before the recorded calls are read.
        await cut.InvokeAsync(() => cut.Find("button[data-testid=editor-save]").Click());

        // Every recorded PUT body is parsed; exactly one must be for the lg breakpoint, and it
        // must hold only the added QuickActions widget because w1 was removed.
        var saves = ui.Api.Calls.Where(c => c.Call == "PUT /api/v1/me/dashboard").Select(c => JsonDocument.Parse(c.Body!).RootElement).ToList();
        var lg = Assert.Single(saves, s => s.GetProperty("breakpointKey").GetString() == "lg");
        var item = Assert.Single(lg.GetProperty("items").EnumerateArray());
        Assert.Equal("QuickActions", item.GetProperty("type").GetString());
        // After saving, the editor navigates back to the home route.
        cut.WaitForAssertion(() => Assert.EndsWith("/", ui.Services.GetRequiredService<NavigationManager>().Uri));
    }
}
