namespace Cyvidex.Domain.FeatureFlags;

/// <summary>
/// One flag as the feature-flag API reports it, with its effective value and override state.
/// </summary>
/// <param name="Enabled">The effective value.</param>
/// <param name="IsOverridden">Whether a per-org override row exists for this org and key.</param>
public sealed record FeatureFlagState(
    string Key,
    string Category,
    bool Enabled,
    bool IsOverridden,
    System.DateTimeOffset? UpdatedAt,
    System.Guid? UpdatedByUserId);
