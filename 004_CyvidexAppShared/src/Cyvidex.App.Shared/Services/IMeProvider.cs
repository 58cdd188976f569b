using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Services;

/// <summary>
/// App-wide cache of the caller's own identity and capabilities.
/// </summary>
public interface IMeProvider
{
    /// <summary>Returns the caller's identity, loading it if not cached yet.</summary>
    Task<MeDto> GetMeAsync(CancellationToken ct = default);

    /// <summary>
    /// Drops the cached identity, so the next GetMeAsync call loads it again.
    /// </summary>
    void Invalidate();

    Task<MeDto> RefreshAsync(CancellationToken ct = default);
}
