/*
 * Checks the domain's lookup helpers: the feature flag catalog, test persona lookup by email,
 * code-to-label helpers, and the default device health and Health Connect registrations. Each test
 * stands alone, and only the last builds state, a service provider that it disposes at the end.
 */
using System.Text.Json;
using Cyvidex.DeviceHealth;
using Cyvidex.Domain.Enums;
using Cyvidex.Domain.FeatureFlags;
using Cyvidex.Domain.Testing;
using Cyvidex.HealthConnect;
using Cyvidex.Shared.Dtos;
using Microsoft.Extensions.DependencyInjection;

namespace Cyvidex.Tests;

public class DomainTests
{
    [Fact]
    public void Feature_flag_catalog_knows_each_flag_its_category_and_default()
    {
        var tiers = FeatureFlagCatalog.Find("Features:TierEntitlements")!;
        Assert.Equal((FeatureFlagCatalog.CategoryBilling, true), (tiers.Category, tiers.Default));
        Assert.False(FeatureFlagCatalog.Find("Dev:ContextSwitching")!.Default);
        // The lowercased key is rejected, so flag lookup is case-sensitive, unlike the email
        // lookup below.
        Assert.False(FeatureFlagCatalog.IsKnown("features:tierentitlements"));
        // Equal counts mean no key appears twice in All.
        Assert.Equal(FeatureFlagCatalog.All.Count, FeatureFlagCatalog.All.Select(f => f.Key).Distinct().Count());
    }

    [Fact]
    public void E2e_personas_are_found_by_email_ignoring_case()
    {
        // The mixed-case address still matches, showing the email comparison ignores case.
        var admin = E2eTestUsers.Find("E2E-Gym-Manager@cyvidex.test")!;
        Assert.True(admin.Roles.HasFlag(UserRole.GymManager));
        // Null input yields null rather than throwing.
        Assert.Null(E2eTestUsers.Find(null));
        Assert.Null(E2eTestUsers.Find("someone@cyvidex.test"));
    }

    [Fact]
    public void Label_helpers_name_codes_and_fall_back_to_unknown()
    {
        Assert.Equal("Heavy", CycleEntryCategory.LabelFor(CycleEntryType.MenstruationFlow, 3));
        Assert.Equal("Positive", CycleEntryCategory.LabelFor(CycleEntryType.OvulationTest, 2));
        Assert.Equal("Egg white", CycleEntryCategory.LabelFor(CycleEntryType.CervicalMucus, 4));
        // Code 9 has no defined label, so it falls back to "Unknown".
        Assert.Equal("Unknown", CycleEntryCategory.LabelFor(CycleEntryType.CervicalMucus, 9));
        // The numeric value 2 in JSON binds to CervicalMucus, and the Web options map the
        // lowercase "type" to the Type property.
        Assert.Equal(CycleEntryType.CervicalMucus, JsonSerializer.Deserialize<CycleEntryDto>("""{"type":2}""", JsonSerializerOptions.Web)!.Type);
        Assert.Equal("REM sleep", HealthActivityLabels.SleepStageLabel(6));
        Assert.Equal("Unknown", HealthActivityLabels.SleepStageLabel(42));
        Assert.Equal("patchtest-v1", SalonConsentVersions.VersionFor(SalonConsentType.PatchTest));
        Assert.Equal(HealthSeriesAggregation.Sum, HealthSeries.AggregationOf(HealthSeriesType.Steps));
        // Steps add up over a period, while heart rate keeps each reading as a series.
        Assert.Equal(HealthSeriesAggregation.Series, HealthSeries.AggregationOf(HealthSeriesType.HeartRate));
    }

    [Fact]
    public async Task Device_health_registrations_report_unavailable_and_return_no_samples()
    {
        // Both registrations share one container, so each client is resolved as registered by its
        // own extension.
        using var services = new ServiceCollection().AddDeviceHealth().AddHealthConnect().BuildServiceProvider();
        var device = services.GetRequiredService<IDeviceHealthClient>();
        var connect = services.GetRequiredService<IHealthConnectClient>();

        Assert.False(device.IsAvailable);
        Assert.Equal(HealthStoreKind.None, device.Kind);
        // A default cancellation token is passed because nothing here cancels.
        Assert.False(await device.RequestPermissionsAsync(default));
        Assert.Empty(await device.ReadAsync(DateTimeOffset.UtcNow.AddDays(-1), default));
        Assert.False(connect.IsAvailable);
        Assert.Empty(await connect.ReadCycleAsync(DateTimeOffset.UtcNow.AddDays(-1), default));
    }
}
