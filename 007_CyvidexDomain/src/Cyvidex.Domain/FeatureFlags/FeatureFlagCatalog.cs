namespace Cyvidex.Domain.FeatureFlags;

/// <summary>
/// One bootstrap-catalog row: its key, bootstrap category, and process-wide default.
/// </summary>
public sealed record FeatureFlagDefinition(string Key, string Category, bool Default);

/// <summary>
/// The fixed bootstrap catalog — the complete canonical list of feature flags, enumerable without any database seed.
/// Adding a flag is a one-line change: add an entry here.
/// </summary>
public static class FeatureFlagCatalog
{
    /// <summary>
    /// Each definition's Category is one of these constants. Nothing checks it, so a new entry
    /// should pass a constant, not a literal, to land in an existing category.
    /// </summary>
    public const string CategoryIntegrations = "Integrations";
    public const string CategoryDeveloper = "Developer";
    /// <summary>
    /// Find compares keys with case-sensitive ordinal equality and returns the first match. A
    /// duplicate key in All would hide the later entry. Keys carry their own prefixes ("Features:",
    /// "Dev:" or none) and must be looked up verbatim.
    /// </summary>
    public const string CategoryBilling = "Billing";
    /// <summary>
    /// A display label with a space; it is never used as a flag key.
    /// </summary>
    public const string CategoryAccessControl = "Access Control";

    /// <summary>Every bootstrap flag, in display order.</summary>
    public static readonly IReadOnlyList<FeatureFlagDefinition> All =
    [
        // Integration gates (Integrations).
        new FeatureFlagDefinition("Features:GlucoseIntegration", CategoryIntegrations, Default: false),
        new FeatureFlagDefinition("Features:GoogleHealthIntegration", CategoryIntegrations, Default: false),
        new FeatureFlagDefinition("Features:WithingsIntegration", CategoryIntegrations, Default: false),
        new FeatureFlagDefinition("Features:HealthConnectIntegration", CategoryIntegrations, Default: false),
        new FeatureFlagDefinition("Features:HealthKitIntegration", CategoryIntegrations, Default: false),
        // Developer — the context switcher; defaults OFF.
        new FeatureFlagDefinition("Dev:ContextSwitching", CategoryDeveloper, Default: false),
        // Developer — kill switch for the test-only "Clean up data & reseed" admin action; defaults OFF.
        new FeatureFlagDefinition("E2eDataCleanup", CategoryDeveloper, Default: false),
        // Billing — tier entitlements; defaults ON.
        new FeatureFlagDefinition("Features:TierEntitlements", CategoryBilling, Default: true),
        // Access Control — the entire feature; defaults ON.
        new FeatureFlagDefinition("Features:AccessControl", CategoryAccessControl, Default: true),
        // Integrations — kill switch for the one-tap Microsoft-login upsell; defaults OFF.
        new FeatureFlagDefinition("Features:Microsoft365Upsell", CategoryIntegrations, Default: false),
    ];

    /// <returns>The catalog entry for <paramref name="key" />, or <c>null</c> when it is not a known flag.</returns>
    public static FeatureFlagDefinition? Find(string key) => All.FirstOrDefault(f => f.Key == key);

    /// <returns><c>true</c> when <paramref name="key" /> is in the bootstrap catalog.</returns>
    public static bool IsKnown(string key) => Find(key) is not null;
}
