namespace Cyvidex.App.Shared.Services;

/// <summary>
/// Reads device health data and records it for the signed-in member.
/// </summary>
public interface IHealthSyncService
{
    /// <summary>
    /// One-shot sync of what's available now.
    /// </summary>
    /// <param name="since">Start of the window to read, or null for the default.</param>
    Task SyncNowAsync(DateTimeOffset? since = null, CancellationToken ct = default);
}
