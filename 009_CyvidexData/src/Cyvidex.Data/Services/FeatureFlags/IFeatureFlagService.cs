using Cyvidex.Domain.FeatureFlags;

namespace Cyvidex.Data.Services.FeatureFlags;

public interface IFeatureFlagService
{
    Task<bool> IsEnabledAsync(string key, CancellationToken ct = default);

    Task<IReadOnlyList<FeatureFlagState>> GetStatesAsync(CancellationToken ct = default);

    /// <summary>False when the key is not in the catalog.</summary>
    Task<bool> SetAsync(string key, bool enabled, Guid? byUserId, CancellationToken ct = default);
}
