/*
 * Tests the dashboard layout code on a 12-column grid. The default layout builder picks widgets by
 * scope and organization kind and flows them left to right. LayoutPlacer finds free slots and
 * repairs broken layouts, and LayoutMutator appends missing widgets. WidgetCatalog gates which
 * widgets each scope may add, and ProvisioningMap names the widget an integration brings. X, Y, W
 * and H on DashboardItemDto are grid cells.
 */
using System.Text.Json;
using Cyvidex.Dashboard;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.Tests;

public class DashboardTests
{
    /// <summary>
    /// Every availability signal is off; tests switch on a single one with a with-expression.
    /// </summary>
    private static readonly DashboardAvailability Nothing = new(false, false, false, false, false, false);

    /// <summary>
    /// Builds a Stat tile with no config at the given cell position and size.
    /// </summary>
    private static DashboardItemDto Item(string id, int x, int y, int w, int h) => new(id, "Stat", null, x, y, w, h);

    [Fact]
    public void Default_layout_follows_the_scope_and_org_kind_and_flows_into_twelve_columns()
    {
        var builder = new DefaultDashboardLayoutBuilder();

        var member = builder.Build(new DashboardScopeContext(DashboardScopeKind.Member, null, Nothing with { GlucoseConnected = true }));
        Assert.Equal(["Stat", "Stat", "Stat", "Glucose", "RecentActivity", "TrainingPlans", "NutritionPlans", "ExerciseCatalog"],
            member.Select(i => i.Type));
        Assert.Equal((0, 3), (member[4].X, member[4].Y)); // the 4th 3-wide tile fills the row; the 6-wide one wraps
        Assert.False(LayoutPlacer.HasOverlap(member));

        var practice = builder.Build(new DashboardScopeContext(DashboardScopeKind.Org, OrganizationKind.Practice, Nothing));
        Assert.Equal("PracticeClaims", practice[0].Type);
        var gym = builder.Build(new DashboardScopeContext(DashboardScopeKind.Org, OrganizationKind.Gym, Nothing));
        Assert.Contains(gym, i => i.Type == "PlansCount");
        Assert.Equal("AllOrgsRevenue", builder.Build(new DashboardScopeContext(DashboardScopeKind.AllOrgs, null, Nothing))[0].Type);
        Assert.Equal("PlatformTotals", builder.Build(new DashboardScopeContext(DashboardScopeKind.Platform, null, Nothing))[0].Type);
        // The first Stat tile carries its key as JSON config. It is compared as raw text, so
        // property name casing and spacing matter.
        Assert.Equal("{\"key\":\"WeekSessions\"}", member[0].Config!.Value.GetRawText());
    }

    [Fact]
    public void Placer_finds_the_first_free_slot_and_normalize_repairs_overlaps()
    {
        IReadOnlyList<DashboardItemDto> items = [Item("a", 0, 0, 6, 2), Item("b", 6, 0, 3, 2)];
        // Item a covers x 0 to 5 and item b covers x 6 to 8, both in rows 0 and 1, so a 3-wide
        // tile fits at x 9. A 4-wide tile does not fit there, so the scan moves down to row 2.
        Assert.Equal((9, 0), LayoutPlacer.PlaceNext(items, 3, 2));
        Assert.Equal((0, 2), LayoutPlacer.PlaceNext(items, 4, 1));
        Assert.Equal((0, 2), LayoutPlacer.PlaceNext(items, 40, 1)); // wider than the grid: clamped to 12

        // Item b overlaps item a in cells x 3 to 5 of row 1, and item c runs to x 14, past the
        // grid, so both kinds of repair are needed.
        IReadOnlyList<DashboardItemDto> broken = [Item("a", 0, 0, 6, 2), Item("b", 3, 1, 6, 2), Item("c", 10, 0, 4, 1)];
        var fixedItems = LayoutPlacer.NormalizeIfBroken(broken);
        Assert.False(LayoutPlacer.HasOverlap(fixedItems));
        Assert.All(fixedItems, i => Assert.True(i.X + i.W <= 12));
        // An already valid layout comes back as the very same list instance, not a copy.
        Assert.Same(items, LayoutPlacer.NormalizeIfBroken(items));
    }

    [Fact]
    public void Mutator_appends_a_missing_widget_below_the_lowest_and_skips_one_already_there()
    {
        var steps = JsonSerializer.SerializeToElement(new { series = "Steps" });
        IReadOnlyList<DashboardItemDto> items = [Item("a", 0, 0, 6, 2), Item("b", 6, 0, 6, 4)];

        // The lowest item, b, ends at y 4 (start 0 plus height 4), so the new Metric widget goes
        // to x 0, y 4, at the requested width of 3.
        var added = LayoutMutator.AppendIfMissing(items, "Metric", steps, 3, 2);
        Assert.Equal((0, 4, 3), (added[2].X, added[2].Y, added[2].W));
        // A second append with an equal config, serialized separately, returns the same list.
        // Matching compares config content, not the element instance.
        Assert.Same(added, LayoutMutator.AppendIfMissing(added, "Metric", JsonSerializer.SerializeToElement(new { series = "Steps" }), 3, 2));
        // A different series counts as a different widget and is appended.
        Assert.Equal(4, LayoutMutator.AppendIfMissing(added, "Metric", JsonSerializer.SerializeToElement(new { series = "Sleep" }), 3, 2).Count);
    }

    [Fact]
    public void Catalog_offers_per_scope_gates_by_org_kind_and_member_signals()
    {
        var catalog = new WidgetCatalog();
        var member = catalog.Available(new DashboardScopeContext(DashboardScopeKind.Member, null, Nothing));
        Assert.DoesNotContain(member, e => e.Type == "Glucose");
        Assert.Contains(member, e => e.Type == "Metric" && e.ConfigSeries == "Steps");
        Assert.Contains(catalog.Available(new DashboardScopeContext(DashboardScopeKind.Member, null, Nothing with { GlucoseConnected = true })),
            e => e.Type == "Glucose");

        var gym = catalog.Available(new DashboardScopeContext(DashboardScopeKind.Org, OrganizationKind.Gym, Nothing));
        Assert.Contains(gym, e => e.Type == "PlansCount");
        // Gym scope excludes the practice and cross-org widgets, and also the member Metric
        // widget.
        Assert.DoesNotContain(gym, e => e.Type is "BookingVolume" or "PracticeClaims" or "Metric" or "TopOrgs");
        var practice = catalog.Available(new DashboardScopeContext(DashboardScopeKind.Org, OrganizationKind.Practice, Nothing));
        Assert.Contains(practice, e => e.Type == "PracticeClaims");

        var revenue = catalog.Find("RevenueTrend", null)!;
        // Config fields keep a fixed order, which the index-based checks below rely on.
        Assert.Equal(["title", "color", "range"], revenue.ConfigFields.Select(f => f.Key));
        Assert.Contains(revenue.ConfigFields[1].Options!, o => o.Value == "Primary");
        // Find with a series returns the entry for that series, and its third config field
        // defaults to it.
        Assert.Equal("Steps", catalog.Find("Metric", "Steps")!.ConfigFields[2].Default);
    }

    [Fact]
    public void Provisioning_map_names_the_headline_widget_of_each_integration()
    {
        // HeadlineWidget returns a nullable value; each provider checked here has one.
        Assert.Equal("Glucose", ProvisioningMap.HeadlineWidget(IntegrationProvider.Dexcom)!.Value.Type);
        var withings = ProvisioningMap.HeadlineWidget(IntegrationProvider.Withings)!.Value;
        Assert.Equal(("BodyMetric", "Weight"), (withings.Type, withings.Config!.Value.GetProperty("key").GetString()));
        Assert.Equal("Metric", ProvisioningMap.HeadlineWidget(IntegrationProvider.GoogleHealth)!.Value.Type);
    }
}
