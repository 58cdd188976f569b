/*
 * Configuration keys for feature flags. The colon-separated keys follow the .NET configuration
 * section convention, so Features:AccessControl reads the AccessControl entry under a Features
 * section.
 */
namespace Cyvidex.Domain.FeatureFlags;

public static class FeatureFlagKeys
{
    public const string GlucoseIntegration = "Features:GlucoseIntegration";
    public const string GoogleHealthIntegration = "Features:GoogleHealthIntegration";
    public const string WithingsIntegration = "Features:WithingsIntegration";
    public const string HealthConnectIntegration = "Features:HealthConnectIntegration";
    public const string HealthKitIntegration = "Features:HealthKitIntegration";
    public const string DevContextSwitching = "Dev:ContextSwitching";
    /// <summary>
    /// This key has no section prefix, so it is read from the configuration root, not from under
    /// Features or Dev.
    /// </summary>
    public const string E2eDataCleanup = "E2eDataCleanup";
    public const string TierEntitlements = "Features:TierEntitlements";
    public const string AccessControl = "Features:AccessControl";
    public const string Microsoft365Upsell = "Features:Microsoft365Upsell";
}
